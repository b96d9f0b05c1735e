/*
 * Builds an editable form for one accepted service request, fills it from the attribute dictionary
 * given to the constructor, and loads that request's attachments from the ServiceRequest feature
 * layer. The constructor resets shared Common collections, then starts IsAttached without awaiting
 * it; IsAttached reads the layer's attachment capability, builds the controls from the view
 * model's accepted field definitions with CreateFeaturesForm, and then downloads attachments into
 * ObjImageStreamDictionaryLis. BindInformationDataToForm matches each attribute key to a control's
 * ClassId prefix, copies the value in, and leaves only the action fields editable. The Add Action
 * button saves Common.Attributes together with the attachment streams. Tapping an issue chip adds
 * its value to IssueReportedList or removes it, within a length limit.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Primitives;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
namespace FieldSeeker.Views.ServiceRequestManager;
public partial class AcceptedService : ContentPage
{
    /// <summary>
    /// Points at the page's MainFormStackLayout; every generated control is added here, and
    /// BindInformationDataToForm scans its children to find them again.
    /// </summary>
    private StackLayout MainFormLayout;
    private StackLayout ImageLayout;
    private List<string> fileExtension = new List<string>();
    private List<string> SwitchCellSelectedValueList = new List<string>();
    private List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    /// <summary>
    /// The request's attribute values keyed by field name; its ObjectId entry identifies the
    /// feature whose attachments are queried.
    /// </summary>
    private Dictionary<string, object> ObjAttributesValueDictionary;
    private bool DisablePickerEvent = false;
     
    private TapGestureRecognizer GalleryImageTapGestureRecognizer;
    private List<MemoryStream> ObjImageStreamList = new List<MemoryStream>();
    /// <summary>
    /// Attachment name to in-memory stream for the current request; replaced by getAttachmentFiles
    /// and passed to SaveFeaturesData when an action is added.
    /// </summary>
    private Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    private Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();
    private List<string> DeleteImageList = new List<string>();
    private Label LblImageCount = null;
    /// <summary>
    /// One PickerHelper per picker built by CreateFeaturesForm; BindInformationDataToForm finds a
    /// picker's helper by comparing its PickerType with the picker's full ClassId.
    /// </summary>
    private List<PickerHelper> ObjPickerHelperList = new List<PickerHelper>();
    private List<CodedValueDomain> StatusCodedeDomainValue;
    /// <summary>
    /// Display name for the status whose code is FieldRectified; keeps this default unless
    /// InitializeCodedDomainValue finds a matching coded value.
    /// </summary>
    public string StattusOfFieldRectified { get; set; } = "FieldRectified";
    private string AlertMessage = string.Empty;
    
    public bool IsAttachment { get; set; }
    private ServiceRequestPageViewModel serviceRequestPageViewModel { get; set; }
    private TapGestureRecognizer DateLabelTapGestureRecognizer;
    private Label DateLabel;
    private Button BtnAddAction;
    private PickerHelper ObjPickerHelper;
    private CustomDateTimePicker ObjDateTimePicker;
    /// <summary>
    /// Set to true by BindInformationDataToForm when it meets an editable action field (REQFLDNOTES
    /// or NEXTACTION), and reset to false at the start of each binding pass.
    /// </summary>
    private bool isAddActionBtn = false;
    /// <summary>
    /// When true, fields whose name contains "CLR" are hidden, except the CLRANON picker itself;
    /// set from the CLRANON attribute during binding.
    /// </summary>
    public bool AnonCaller = false;
    public static event EventHandler OnMoveServiceRequest;
    public AcceptedService()
    {
        InitializeComponent();
    }
    /// <summary>
    /// The three Common collections are shared static state, so they are replaced with empty ones
    /// here before any control is built or registered for this page.
    /// </summary>
    public AcceptedService(Dictionary<string, object> AttributesValueDictionary)
    {
        try
        {
            InitializeComponent();
            BindingContext = serviceRequestPageViewModel = new ServiceRequestPageViewModel();
            // BtnAddAction_Clicked reads Common.Attributes to decide whether there is anything to
            // save, so it must start empty for each new page.
            Common.Attributes = new Dictionary<string, object>();
            Common.ObjPickerHelperList = new List<PickerHelper>();
            Common.DateAndTimeList = new List<Dates>();
            ObjAttributesValueDictionary = AttributesValueDictionary;
            IsNavigation = true;
            MainFormLayout = MainFormStackLayout;
            Title = "Accepted Service Requests";
            // IsAttached reads the attachment capability, then builds the form and loads attachments.
            IsAttached();
            // This lookup also runs at the end of CreateFeaturesForm, so StattusOfFieldRectified
            // is set by whichever of the two calls finishes last.
            InitializeCodedDomainValue();
            // The handler runs on every Appearing event; a shared flag limits its prompt to the
            // first time.
            Appearing += AfterSavedSiteRequest;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        
    }
    public bool IsNavigation { get; set; }
    /// <summary>
    /// Upper bound that IsssueMultiOptionSelect compares against the summed character lengths of
    /// the selected issues.
    /// </summary>
    private int IssueReportedItemLength;
    /// <summary>
    /// Issue values currently selected, with no duplicates; filled from stored data during binding
    /// and changed by chip taps.
    /// </summary>
    private List<string> IssueReportedList = new List<string>();
    /// <summary>
    /// Holds the last Label found inside the most recently tapped issue chip, so its text colour
    /// can be reset when a selection is refused.
    /// </summary>
    private Label objLabel;
    private   async void IsAttached()
    {
        // Stores whether the ServiceRequest layer supports attachments, then builds the form and
        // loads attachment files when supported.
        IsAttachment = await Common.GetLayerAttachmnetCapability(AppSetting.Layers.ServiceRequest);
        // The form is built only after IsAttachment is known, because CreateFeaturesForm places
        // the attachment controls differently depending on that flag.
        await CreateFeaturesForm();
        if (IsAttachment)
        {
            getAttachmentFiles();
        }
    }
    private FeatureLayer SelectedFeatureLayer;
    /// <summary>
    /// Selects the request's feature by ObjectId, reads its attachments, and keeps only those whose
    /// content type is an image, video, PDF, text or Office document. The files are held as
    /// MemoryStreams keyed by name. The loading indicator is switched off on both success and
    /// failure.
    /// </summary>
    private async void getAttachmentFiles()
    {
        try
        {
            DisplayLoading(true);
            var queryParams = new QueryParameters();
            // With an ObjectId of 42 the clause reads "<ObjectId field> = 42". Convert.ToInt32
            // throws if the entry is missing or not numeric, and the catch below then hides the
            // loader.
            queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString();
            queryParams.ReturnGeometry = false;
            FeatureQueryResult SelectedServiceAttachments = null ;
            // Both branches select with SelectionMode.New, which replaces any existing selection
            // on the layer, and then read the selected features back as the query result.
            if (AppSetting.IsOffline) {
                    var SelectedFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                    // Select the features
                    var selectQueryResult = await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    SelectedServiceAttachments = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
                   
            }
            else {
                    var SelectedFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                    var serviceFeatureTable=await Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                    var selectQueryResult = await SelectedFeatureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                    SelectedServiceAttachments = await SelectedFeatureLayer.GetSelectedFeaturesAsync();
            }
            // The where clause matches a single ObjectId, so this loop normally runs once.
            foreach (Feature row in SelectedServiceAttachments)
            {
                var AttachmentsResult = await ((ArcGISFeature)row).GetAttachmentsAsync();
                var ObjImageStreamDictionary = new Dictionary<string, MemoryStream>();
                foreach (Attachment item in AttachmentsResult)
                {
                    // Each test is a case-sensitive substring match on the MIME type, so upper-
                    // and lower-case PDF types are both listed, and a value such as "image/png"
                    // passes through "image/".
                    if (item.ContentType.Contains("image/") || item.ContentType.Contains("application/PDF")
                    || item.ContentType.Contains("video/mp4") ||
                     item.ContentType.Contains("application/pdf") || item.ContentType.Contains("application/vnd.ms-excel") || item.ContentType.Contains("application/octet-stream")
                    || item.ContentType.Contains("application/msword")
                    || item.ContentType.Contains("text/")
                    || item.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                    || item.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                    {
                        using (var fullImage = await item.GetDataAsync())
                        {
                            // When two attachments share a name, only the first is kept; the later
                            // one is skipped rather than overwriting it.
                            if (!ObjImageStreamDictionary.ContainsKey(item.Name))
                            {
                                // The data is copied into a MemoryStream that outlives this block.
                                ObjImageStreamDictionary.Add(item.Name, await Common.CopyToMemoryStream(fullImage));
                            }
                        }
                    }
                }
                // The field is replaced after each feature, so if several features matched, only
                // the last feature's attachments would remain.
                ObjImageStreamDictionaryLis = ObjImageStreamDictionary;
            }
            // The count is updated from the field, which still holds its previous dictionary when
            // the query returned no features.
            SetImageCount(ObjImageStreamDictionaryLis);
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
        }

    }
    /// <summary>
    /// Offers to close the request as Field Rectified. The shared AppPreFillData.IsLoadFirstTime
    /// flag is cleared before the alert, so later Appearing events do not prompt again until that
    /// flag is set true once more.
    /// </summary>
    private async void AfterSavedSiteRequest(object sender,EventArgs e)
    {
        if (AppPreFillData.IsLoadFirstTime)
        {
            AppPreFillData.IsLoadFirstTime = false;
            var result = await DisplayAlert("Info!", "Would you like to mark the request Field Rectified?", "OK", "Cancel");
            if (result)
            {
                ServiceRequestClose();
            }
        }
    }

    /// <summary>
    /// Reads the coded-value domain of the ServiceRequest Status field and stores the display name
    /// of the code that matches "FieldRectified" in either letter case.
    /// </summary>
    public async void InitializeCodedDomainValue()
    {
        try
        {
            StatusCodedeDomainValue = await Common.GetCodedValueByLayerName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap, AppSetting.Field.Status);
            if (StatusCodedeDomainValue != null && StatusCodedeDomainValue.Count > 0)
            {
               // Only the first returned domain is searched.
               var CodedVal = StatusCodedeDomainValue[0].CodedValues;
                if (CodedVal != null && CodedVal.Count > 0)
                {
                    // Both sides are lower-cased, so codes such as "fieldrectified" or
                    // "FIELDRECTIFIED" also match. If the matching entry's Name is "Field
                    // Rectified", that text becomes StattusOfFieldRectified.
                    var SelectedDomainValue = CodedVal.Where(x => x.Code.ToString().ToLower() == "FieldRectified".ToLower()).ToList();
                    if (SelectedDomainValue != null && SelectedDomainValue.Count > 0)
                    {
                        StattusOfFieldRectified = SelectedDomainValue[0].Name;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Copies stored attribute values into the controls built by CreateFeaturesForm in two passes.
    /// The first pass highlights the issue chips named in ISSUESREPORTED. The second pass visits
    /// every attribute and every child of the form, matches the key against the part of the ClassId
    /// before the first '-', fills the control, and disables everything except the action fields.
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary)
    {
        try
        {
            var MultiOptionList = new List<Controls.MultiOption>();
            foreach (var element in MainFormLayout.Children)
            {
                if (element.GetType().Name == "MultiOption")
                {
                    var MultiOption = (Controls.MultiOption)element;
                    MultiOptionList.Add(MultiOption);
                }
            }
            if (MultiOptionList != null && MultiOptionList.Count > 0)
            {
                foreach (var item in MultiOptionList)
                {
                    try
                    {
                        var ClassId = item.ClassId;
                        // A ClassId of "ISSUESREPORTED-1" yields "ISSUESREPORTED"; a null ClassId
                        // yields "", which matches no field.
                        var ClassIdValue = ClassId == null ? "" : ClassId.Split('-')[0];
                        var ItemChildren = item.LogicalChildren;
                        if (ClassIdValue == "ISSUESREPORTED")
                        {
                            object storedValue = "";
                            // The dictionary indexer throws if the key is absent; the inner catch
                            // then writes the error to the console and moves on to the next
                            // multi-option.
                            storedValue = ObjAttributesValueDictionary[ClassIdValue];
                            item.IsEnabled = true;
                            item.IsMultioptionListEnabled = true;
                            item.ViewChip = true;
                                if (storedValue!=null) {
                                // A stored value of "Standing water | Larvae" splits into
                                // "Standing water " and " Larvae", and each part is trimmed before
                                // it is compared with the chip labels.
                                var SplittedList = storedValue.ToString().Split('|');
                                foreach (var row2 in item.LogicalChildren)
                                {
                                    foreach (var element in ((VerticalStackLayout)row2).Children)
                                    {
                                        if (element.GetType().Name == "FlexLayout")
                                        {
                                            var ObjFlexLayout = (FlexLayout)element;
                                            foreach (Microsoft.Maui.Controls.Frame framitem in ObjFlexLayout.Children)
                                            {
                                                var ClassIdv = framitem.ClassId;
                                                foreach (var Item in (framitem.Content as HorizontalStackLayout).Children)
                                                {
                                                    var ObjView = Item;
                                                    var chipLabel = (Microsoft.Maui.Controls.Label)ObjView;
                                                    if (ObjView.GetType().Name == "Label")
                                                    {
                                                        foreach (var storedPart in SplittedList)
                                                        {
                                                            // A match gives the chip the selected look: white
                                                            // text on #D2121F, the same colour
                                                            // IsssueMultiOptionSelect checks to decide whether a
                                                            // chip is selected.
                                                            if (chipLabel.Text == storedPart.Trim())
                                                            {
                                                                chipLabel.TextColor = Colors.White;
                                                                framitem.BackgroundColor = Color.FromArgb("#D2121F");
                                                                if (ClassIdValue == "ISSUESREPORTED")
                                                                {
                                                                    // Prevents duplicates when a stored value repeats or
                                                                    // binding runs more than once.
                                                                    if (IssueReportedList.Contains(storedPart.Trim()) != true) 
                                                                    IssueReportedList.Add(storedPart.Trim());
                                                                }
                                                            }
                                                        } 
                                                        // The chip container is shown once any Label chip
                                                        // has been visited, whether or not it matched.
                                                        ObjFlexLayout.IsVisible = true;
                                                    }
                                                }
                                                }
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }

                }
            }
            isAddActionBtn = false;
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.CLRANON.ToString()))
            {
                // Convert.ToBoolean accepts a bool or a string such as "True". An incompatible
                // value throws, which ends the whole binding through the outer catch.
                AnonCaller = Convert.ToBoolean(ObjAttributesValueDictionary[AppSetting.Field.CLRANON]);
            }
            // Each attribute is compared with every child of the form, so the work grows with
            // attributes times controls; a control is touched only by the attribute whose key
            // equals its ClassId prefix.
            foreach (var item in ObjAttributesValueDictionary)
            {
                foreach (var row2 in MainFormStackLayout.Children)
                {
                    var RowItemName = row2.GetType().Name;
                    switch (RowItemName)
                    {
                        case "CustomEntryField":
                            {
                                var ObjEntryField = row2 as Controls.CustomEntryField;
                                if (ObjEntryField.ClassId.Split('-')[0] == item.Key)
                                {
                                    ObjEntryField.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                    // Only the REQFLDNOTES entry stays editable, and finding it
                                    // enables the Add Action button if that button exists.
                                    if (ObjEntryField.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                    {
                                        ObjEntryField.isEnabled = false;
                                    }
                                    else
                                    {
                                        isAddActionBtn = true;
                                        if (BtnAddAction != null)
                                        {
                                            BtnAddAction.IsEnabled = true;
                                        }
                                    }
                                    if (AnonCaller)
                                    {
                                        // This test matches "CLR" anywhere in the name, not only
                                        // at its start.
                                        if (ObjEntryField.ClassId.Split('-')[0].Contains("CLR"))
                                        {
                                            ObjEntryField.IsVisible = false;
                                        }
                                    }



                                    // Rebuilds the program-actions text from three pieces: the
                                    // text up to the first "on" plus three characters, whatever
                                    // Common.getBetween returns between "on" and "by", and the
                                    // text from the character before "by" to the end.
                                    if (ObjEntryField.ClassId.Split('-')[0] == AppSetting.Field.REQPROGRAMACTIONS)
                                    {
                                        string treatedOn = string.Empty;
                                        string treatedBy = string.Empty;
                                        // Ordinal IndexOf finds the first "on" anywhere, including
                                        // inside a word. A match at index 0 is ignored because of
                                        // the indexOfOn > 0 test.
                                        var indexOfOn = ObjEntryField.Text.IndexOf("on", StringComparison.Ordinal);
                                        if (indexOfOn > 0)
                                        {
                                            // For "Sprayed on Monday by Tech", "on" is at index 8,
                                            // so this takes the first 11 characters, "Sprayed on
                                            // ". Math.Min stops the length from running past the
                                            // end of the string.
                                            treatedOn = ObjEntryField.Text.Substring(0, Math.Min(indexOfOn + 3, ObjEntryField.Text.Length));
                                        }
                                        var indexOfBy = ObjEntryField.Text.IndexOf("by", StringComparison.Ordinal);
                                        if (indexOfBy > 0)
                                        {
                                            // In the same example "by" is at index 18, so the
                                            // substring starts at 17 and runs for 8 characters,
                                            // giving " by Tech".
                                            treatedBy = ObjEntryField.Text.Substring(indexOfBy - 1, ObjEntryField.Text.Length - (indexOfBy - 1));
                                        }
                                        ObjEntryField.Text = treatedOn + Common.getBetween(ObjEntryField.Text, "on", "by") + treatedBy;
                                    }
                                }
                            }
                            break;
                        case "CustomEditor":
                            {
                                var ObjEditor = row2 as Controls.CustomEditor;
                                if (ObjEditor.ClassId.Split('-')[0] == item.Key)
                                {
                                    // The UI update is queued to the main thread and not awaited,
                                    // so the editor text and isAddActionBtn may change after this
                                    // loop has already moved on.
                                    MainThread.InvokeOnMainThreadAsync(() => 
                                    { 
                                        ObjEditor.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                        if(ObjEditor.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                        {
                                            ObjEditor.isEnabled = false;
                                        }
                                        else
                                        {
                                            isAddActionBtn = true;
                                            if (BtnAddAction != null)
                                            {
                                                BtnAddAction.IsEnabled = true;
                                            }
                                        }
                                    });
                                }
                                // This test sits outside the key match, so the NEXTACTION and
                                // REQFLDNOTES editors are passed to Common.AddOrUpdateControl once
                                // for every attribute in the dictionary.
                                if (ObjEditor.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || ObjEditor.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES
                                   )


                                {
                                    Common.AddOrUpdateControl(ObjEditor);
                                }
                            }
                            break;
                        case "CustomPicker":
                            {
                                var ObjPicker = row2 as Controls.CustomPicker;
                                if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                                {
                                    // Helpers are matched on the full ClassId, while the control
                                    // itself was matched on the prefix before '-'.
                                    var SelectedPicker = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                    if (SelectedPicker.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                    {
                                        // The stored value is treated as a domain code and turned
                                        // into its display text through the helper's PickerCode
                                        // and PickerValue pairs.
                                        SelectedPicker = SelectedPicker.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                        if (SelectedPicker != null && SelectedPicker.Count > 0)
                                        {
                                           // IndexOf returns -1 when the display text is not among
                                           // the picker items, which leaves the picker with no
                                           // selection.
                                           ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(SelectedPicker[0].PickerValue);
                                        } else
                                        {
                                            // An assigned technician not found in the domain list
                                            // is added to the items as raw text so it can still be
                                            // shown selected.
                                            if( item.Key.ToLower() == "assignedtech")
                                            {
                                               ObjPicker.Items.Add(item.Value.ToString());
                                                ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(item.Value.ToString());
                                            }
                                        }
                                    }
                                    // Only the NEXTACTION picker stays editable; finding it
                                    // enables the Add Action button.
                                    if (ObjPicker.ClassId.Split('-')[0] != AppSetting.Field.NEXTACTION)
                                    {
                                        ObjPicker.isEnabled = false;
                                    }
                                    else
                                    {
                                        isAddActionBtn = true;
                                        if (BtnAddAction != null)
                                        {
                                            BtnAddAction.IsEnabled = true;
                                        }
                                    }
                                    if (AnonCaller)
                                    {
                                        // CLRANON is kept visible even for anonymous callers, so
                                        // the flag that hides the other caller fields stays on
                                        // screen.
                                        var Values = ObjPicker.ClassId.Split('-');
                                        if (Values[0].Contains("CLR"))
                                        {
                                            if (Values[0] != "CLRANON")
                                            {
                                                ObjPicker.IsVisible = false;
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case "CustomDateTimePicker":
                            {
                                var ObjDateTimePicker = row2 as Controls.CustomDateTimePicker;
                                // The null check guards the `as` cast, which gives null when the
                                // child is not a CustomDateTimePicker.
                                if (ObjDateTimePicker is not null && ObjDateTimePicker.ClassId.Split('-')[0] == item.Key)
                                {
                                    if (item.Value != null)
                                    {
                                        var SelectedTypeName = item.Value.GetType();
                                        DateTime dtval;
                                        if (item.Key.ToLower() == "accepteddate")
                                        {
                                            if (SelectedTypeName.Name == "DateTimeOffset")
                                            {
                                                // DateTimeOffset.DateTime drops the offset and
                                                // yields an Unspecified value, which ToLocalTime
                                                // treats as UTC: 14:00 with offset +02:00 becomes
                                                // 14:00 UTC before conversion. A value that is
                                                // neither DateTime nor DateTimeOffset fails the cast
                                                // and ends binding through the outer catch.
                                                dtval = ((DateTimeOffset)item.Value).DateTime.ToLocalTime();
                                            }
                                            else
                                            {
                                                dtval = ((DateTime)item.Value).ToLocalTime();
                                            }
                                        }
                                        else
                                        {
                                            if (SelectedTypeName.Name == "DateTimeOffset")
                                            {
                                                dtval = ((DateTimeOffset)item.Value).DateTime.ToLocalTime();
                                            }
                                            else
                                            {
                                                dtval = ((DateTime)item.Value).ToLocalTime();
                                            }
                                        }
                                        ObjDateTimePicker.DateValue = dtval;
                                        ObjDateTimePicker.IsDateTimeGridVisible = true;
                                        ObjDateTimePicker.IsDateLabelFrameVisible = false;
                                        ObjDateTimePicker.TimeValue = dtval.TimeOfDay;
                                        ObjDateTimePicker.isEnabled = false;
                                    }
                                     // The picker is disabled even when the stored value is null.
                                     ObjDateTimePicker.isEnabled = false;
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Saves the action entered on the form. Common.Attributes is empty until something fills it
    /// after the constructor reset; in that case the user is asked for an action instead.
    /// </summary>
    private async void BtnAddAction_Clicked(object sender, EventArgs e) {
        try
        {
            Dictionary<string, object> _Attributes = new Dictionary<string, object>();
            _Attributes = Common.Attributes;
            if (_Attributes.Count > 0)   {
                // The save is tagged as an ActionUpdate and carries the current attachment streams
                // and file paths.
                await SaveFeaturesData(_Attributes, AppConstant.MessageType.ActionUpdate.ToString(), ObjImageStreamDictionaryLis, ObjImageFilePath);
            } else {
                await DisplayAlert("Info!", "Please  provide service related action", "OK"); 
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    public async void BindForm()
    {
        await CreateFeaturesForm();
    }
    /// <summary>
    /// Adds one control per named field definition, in the order the definitions appear, and uses
    /// each definition's Name as the control's ClassId so that BindInformationDataToForm can find
    /// it later.
    /// </summary>
    public async Task CreateFeaturesForm()
    {
        Label objLabel = null;
        // Without attachment capability, a fixed "Attachment" label and camera controls go at the
        // top. With it, they are added where the CustomImageSelector definition appears instead.
        if(!IsAttachment)
        {
            objLabel = new Label()
            {
                Text = "Attachment",
                TextColor = Color.FromArgb("#6e6e6e"),
                FontSize = 15,
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(5)
            };
            ImageLayout = new StackLayout();
            Common.AddCameraImageObjects(MainFormLayout, objLabel, ImageLayout, true);
        }
       
        // The Type string decides which control is created; definitions with an unknown type are
        // skipped without error.
        foreach (var Items in serviceRequestPageViewModel._FieldInfoJson.accepted)
        {
            // Definitions without a Name are skipped because the Name is the only link between a
            // control and its attribute.
            if (Items.Name != null)
            {
                switch (Items.Type)
                {
                    case "CustomEntryField":
                    {
                        var ObjEntryField = new Controls.CustomEntryField()
                        {
                            ClassId = Items.Name,
                            Placeholder=Items.Title,
                            KeyboardType = Keyboard.Text,
                            EntryFontSize = 15,
                            BackgroundColor = Color.FromArgb("#fdfdfd"),
                            EntryFontColor = Color.FromArgb("#121212"),
                            BorderColor = Color.FromArgb("#fdfdfd"),
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Start,
                        };
                        // AnonCaller is normally set only while binding, so fields are hidden here
                        // only if it was already true; BindInformationDataToForm applies the same
                        // rule again after it reads CLRANON.
                        if (AnonCaller == true)
                        {
                            if (ObjEntryField.ClassId.Split('-')[0].Contains("CLR"))
                            {
                                ObjEntryField.IsVisible = false;
                            }
                        }
                        Common.AddControlToLayout(MainFormLayout, ObjEntryField);
                    }
                    break;
                    case "CustomEditor":
                    {
                    var ObjEditor = new Controls.CustomEditor()
                    {
                            ClassId = Items.Name,
                            Placeholder=Items.Title,
                            KeyboardType = Keyboard.Text,
                            EditorFontSize = 15,
                            BackgroundColor = Color.FromArgb("#fdfdfd"),
                            EditorFontColor = Color.FromArgb("#121212"),
                            BorderColor = Color.FromArgb("#fdfdfd"),
                            HorizontalOptions = LayoutOptions.Fill,
                            VerticalOptions = LayoutOptions.Start,

                        };
                    if (AnonCaller == true) {
                            if (ObjEditor.ClassId.Split('-')[0].Contains("CLR"))
                            {
                                  ObjEditor.IsVisible = false;
                            }
                    }
                    Common.AddControlToLayout(MainFormLayout, ObjEditor);
                    }
                    break;
                    case "CustomSwitchCell":
                    {
                        var ObjSwitchCell = new Controls.CustomSwitchCell()
                            {
                                ClassId = Items.Name,
                                Title=Items.Title,
                        };
                       Common.AddControlToLayout(MainFormLayout, ObjSwitchCell);
                    }
                    break;
                case "CustomPicker":
                    {
                        // The helper is stored in ObjPickerHelperList so that binding can later
                        // translate stored codes into the display values listed here.
                        PickerHelper _PickerHelper = new PickerHelper()
                        {
                            PickerTitle = Items.Title,
                            PickerType = Items.Name,
                            ClassValues = "CustomPicker",
                            SelectedConfiguration = Items.Code != "" ? Items.Code : null,
                        };
                        ObjPickerHelperList.Add(_PickerHelper);
                        var ObjPicker = new Controls.CustomPicker()
                        {
                            ClassId = Items.Name,
                            Placeholder = Items.Title,
                            Items = new(_PickerHelper.DomainValueList.Select(x => x.PickerValue))
                        };

                        if (AnonCaller == true)
                        {
                            var Values = ObjPicker.ClassId.Split('-');
                            if (Values[0].Contains("CLR"))
                            {
                                if (Values[0] != "CLRANON")
                                {
                                    ObjPicker.IsVisible = false;
                                }
                            }
                        }
                        Common.AddControlToLayout(MainFormLayout, ObjPicker);
                    }
                    break;
                case "CustomDateTimePicker":
                    {
                    }
                    break;
                    case "CustomImageSelector":
                    {
                        var objLabell  = new Label()
                        {
                            Text = Items.Title,
                            TextColor = Color.FromArgb("#6e6e6e"),
                            FontSize = 15,
                            HorizontalOptions = LayoutOptions.Start,
                            Margin = new Thickness(5)
                        };
                            // ImageLayout is replaced with a new layout here, so it points at the
                            // one created for the last image selector.
                            if (IsAttachment)
                            {
                                ImageLayout = new StackLayout();
                                Common.AddCameraImageObjects(MainFormLayout, objLabell, ImageLayout, true);
                            }


                            var ObjStackLayout = new StackLayout()
                            {
                                BackgroundColor=Color.FromArgb("White"),
                                Orientation = StackOrientation.Vertical,
                                ClassId = Items.Name,
                                Margin = new Thickness(0, 0, 0, 0),
                                Padding = new Thickness(0, 5, 0, 0),
                            };
                        
                            Label objLable = new Label()
                            {
                                Text = Items.Title,
                                FontSize = 15,
                                TextColor = Color.FromArgb("#6e6e6e"),
                                Margin = new Thickness(5)
                            };
                        ObjStackLayout.Children.Add(objLable);
                            // The REQPIC section is added but kept hidden.
                            if (Items.Name == AppSetting.Field.REQPIC)
                            {
                                ObjStackLayout.IsVisible = false;
                            }
                            MainFormLayout.Children.Add(ObjStackLayout);
                           
                       }
                        break;
                    }
            }
        }
        // InitializeCodedDomainValue is async void, so the task Task.Run returns completes once
        // that method reaches its first await; awaiting it does not wait for the status lookup to
        // finish.
        await Task.Run(() =>  InitializeCodedDomainValue());
    }
   
    /// <summary>
    /// Handles a tap on an issue chip; e is the tapped Frame, and its ClassId is the issue value. A
    /// chip shown in #D2121F counts as a new selection and is added, while any other colour counts
    /// as a deselection and is removed.
    /// </summary>
    private async void IsssueMultiOptionSelect(object sender, object e) {
        try {
            var ObjFrame = (Microsoft.Maui.Controls.Frame)e;
            var DataValue = ObjFrame.ClassId;
            foreach (var item in ((HorizontalStackLayout)ObjFrame.Content).Children)
            {
                if (item.GetType().Name == "Label")
                {
                    // If the chip holds more than one Label, the last one is kept.
                    objLabel = (Label)item;
                }
            }
            // This colour test is how the handler tells a new selection from a deselection.
            if (ObjFrame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                // The length limit is checked only when selections already exist, so the first
                // selection is always accepted whatever its length.
                if (IssueReportedList.Count > 0) {
                    var Tmp = IssueReportedList.Sum(x => x.Length);
                    var IssueReportedLengths = Tmp + DataValue.Length;
                    if (IssueReportedLengths > IssueReportedItemLength)
                    {
                        // For existing selections of 14 and 6 characters and a new value of 16,
                        // the total is 36; with a limit of 30 the chip is set back to the
                        // unselected colours and an alert is shown. Separators are not counted in
                        // the total.
                        ObjFrame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Issue Reported field length limit has reached.", "Ok");
                        return;
                    }
                    // A value already in the list is not added again.
                    if (IssueReportedList.Contains(DataValue))
                    {
                        return;
                    }
                    else
                    {
                        IssueReportedList.Add(DataValue);
                    }
                }
                 else
                {
                    IssueReportedList.Add(DataValue);
                }
            }
            else
            {
                // Deselecting removes only the first occurrence, which is enough because the list
                // keeps no duplicates.
                if (IssueReportedList.Contains(DataValue))
                {
                    IssueReportedList.Remove(DataValue);
                }

            }
           
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
       
    }
}
