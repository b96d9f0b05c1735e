/*
 * Shows one service request's details in a page that can be in pending or closed mode. The page
 * also downloads the request's attachments and lets the user save a follow-up action. The
 * constructor resets the shared static state in Common and reads the feature mode. It then starts
 * several async void loads that are not awaited: the status display names, the form binding and
 * the attachment query. Their completion order is therefore not fixed. BindInformationDataToForm
 * fills form controls by matching each control's ClassId prefix to an attribute key, and it locks
 * every field except the notes and next-action controls. BtnAddAction_Clicked saves whatever
 * Common.Attributes holds, and it shows an alert when that dictionary is empty.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Font = Microsoft.Maui.Font;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Graphics;
using static System.Net.WebRequestMethods;
using Microsoft.Maui.Authentication;
using File = Microsoft.Maui.Storage.FileSystem;
using Microsoft.Maui.Graphics.Text;
using Microsoft.AppCenter.Crashes;
using Plugin.Firebase.CloudMessaging;
using static FieldSeekerMAUI.Constants.AppConstant;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
    string RequestFieldNotes = string.Empty;
    string REJECTEDREASON;
    Dictionary<string, object> ObjAttributes;
    StackLayout MainFormLayout;
    StackLayout ImageLayout;
    List<string> SwitchCellSelectedValueList = new List<string>();
    Dictionary<string, object> ObjAttributesValueDictionary;
    /// <summary>
    /// Default label for accepted requests. InitializeCodedDomainValue replaces it with the
    /// domain's display name when the Status domain has a code equal to "accepted" in any letter
    /// case.
    /// </summary>
    public string StattusOfAccepted { get; set; } = "Assigned";
    /// <summary>
    /// Default label for rejected requests. It is replaced the same way when the domain has a
    /// "rejected" code.
    /// </summary>
    public string StattusOfRejected { get; set; } = "Rejected";
    string AlertMessage = string.Empty;
    List<FieldSeeker.Helpers.MultiSelectOption> ObjMultiSelectList = new List<FieldSeeker.Helpers.MultiSelectOption>();
    List<MemoryStream> ObjImageStreamList = new List<MemoryStream>();
    Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();
    /// <summary>
    /// Attachment streams keyed by attachment name. getAttachmentFiles replaces the whole
    /// dictionary for each feature it reads, not merge into it.
    /// </summary>
    Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    List<string> DeleteImageList = new List<string>();
    List<string> fileExtension = new List<string>();
    bool DisablePickerEvent = false;
    TapGestureRecognizer GalleryImageTapGestureRecognizer;
    Label LblImageCount;
    List<PickerHelper> ObjPickerHelperList;
    /// <summary>
    /// Copied from the "FeaturesMode" attribute in the constructor. BindInformationDataToForm
    /// compares it to FeaturesMode.Information to decide whether date pickers show the stored value
    /// or the current time.
    /// </summary>
    string Featuresmode = string.Empty;
    List<CodedValueDomain> StatusCodedeDomainValue;
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    Label DateLabel;
    /// <summary>
    /// When true, the page is titled as closed and the Accept and Reject buttons are hidden.
    /// </summary>
    bool _isPreviousPageClosedSR = false;
    /// <summary>
    /// Set only after the attachment-capability query in IsAttached completes, so it reads false
    /// until then.
    /// </summary>
    public bool IsAttachment { get; set; }
    public bool IsNavigation { get; set; }
    FeatureLayer SelectedFeatureLayer;
    Button BtnAddAction;
    /// <summary>
    /// Becomes true during binding once a notes field or a next-action picker is matched to an
    /// attribute.
    /// </summary>
    bool isAddActionBtn;
    /// <summary>
    /// Comes from the CLRANON attribute. When true, caller fields whose key contains "CLR" are
    /// hidden during binding.
    /// </summary>
    public bool AnonCaller = false;
    /// <summary>
    /// Trimmed issue names read from the stored ISSUESREPORTED value. Each name is added only once,
    /// even if the stored text repeats it.
    /// </summary>
    List<string> IssueReportedList = new List<string>();
    int IssueReportedItemLength;
    public string BottomMenuType { get; set; }
    Label objLabel;
    private FieldSeeker.Controls.CustomDatePick ObjDatePicker;
    private FieldSeeker.Controls.CustomTimePick ObjTimePicker;
    FieldSeeker.Controls.CustomDateTimePicker ObjDateTimePicker;

    public PendingServiceRequests()
    {
        InitializeComponent();
    }

    private ServiceRequestPageViewModel serviceRequestPageViewModel
    {
        get; set;
    }

    /// <summary>
    /// Expects AttributesValueDictionary to contain a "FeaturesMode" key. A missing key throws
    /// KeyNotFoundException, which the catch below logs before hiding the loader.
    /// </summary>
    public PendingServiceRequests(Dictionary<string, object> AttributesValueDictionary, bool isPreviousPageClosedSR = false)
	{
        try
        {
            InitializeComponent();

            // The view model is stored and set as the binding context before any loader call,
            // because DisplayLoading is invoked right after.
            this.BindingContext = serviceRequestPageViewModel = new ServiceRequestPageViewModel();

            DisplayLoading(true);

            // These shared static collections are reset for each new page, so values gathered for
            // an earlier request do not leak into this one's save.
            FieldSeekerMAUI.Helpers.Common.Attributes = new Dictionary<string, object>();
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = new List<PickerHelper>();
            FieldSeekerMAUI.Helpers.Common.DateAndTimeList = new List<Dates>();
            ObjAttributesValueDictionary = AttributesValueDictionary;

            Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            IsNavigation = true;

            // MainFormLayout must be assigned before BindForm runs, because
            // BindInformationDataToForm walks its children.
            MainFormLayout = MainFormStackLayout;
            // Both calls are async void and return at their first incomplete await. Binding can
            // therefore begin while the status display names are still the defaults.
            InitializeCodedDomainValue();
            BindForm();

            this.Title = "Pending Service Requests";
            // Starts the attachment-capability check without awaiting it. Exceptions from it are
            // not seen by the catch in this constructor.
            IsAttached();
            _isPreviousPageClosedSR = isPreviousPageClosedSR;
            if (_isPreviousPageClosedSR)
            {
                this.Title = "Closed Service Requests";
                AcceptButton.IsVisible = false;
                RejectButton.IsVisible = false;
            }
            else
            {
                this.Title = "Pending Service Requests";
            }
            BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.MainMenu.ToString();

            // The handler runs on every appearance. It is guarded by a global flag, so the prompt
            // is shown at most once per flag reset.
            this.Appearing += AfterSavedSiteRequest;
        }
        catch (Exception ex)
        {
            // Catches only errors thrown synchronously here, such as a missing "FeaturesMode" key.
            // Failures inside the fire-and-forget loads are handled in those methods.
            Crashes.TrackError(ex);
            DisplayLoading(false);
        }
    }

    /// <summary>
    /// The caller cannot await this, so IsAttachment changes whenever the capability query
    /// finishes, and the attachments are loaded then.
    /// </summary>
    private async void IsAttached()
    {
        IsAttachment = await FieldSeekerMAUI.Helpers.Common.GetLayerAttachmnetCapability(AppSetting.Layers.ServiceRequest);
        // Attachments are fetched only when the service-request layer reports attachment support.
        if (IsAttachment)
        {
            getAttachmentFiles();
        }
    }

    /// <summary>
    /// Queries the service-request feature by its object id. It reads from the offline geodatabase
    /// when AppSetting.IsOffline is set, and otherwise selects the feature on the web map layer. It
    /// then copies each accepted attachment into a MemoryStream keyed by name.
    /// </summary>
    private async void getAttachmentFiles()
    {
        try
        {
            DisplayLoading(true);
            QueryParameters queryParams = new QueryParameters();
            // Builds a where clause such as "<object id field> = 42". Convert.ToInt32 throws on a
            // non-numeric id, and the catch below then hides the loader.
            queryParams.WhereClause = $"{AppSetting.Field.ObjectId} = {Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId])}";
            // Only attachments are needed, so geometry is not returned.
            queryParams.ReturnGeometry = false;
            if (AppSetting.IsOffline)
            {
                FeatureTable serviceRequestTable = await FieldSeekerMAUI.Helpers.Common.GetGeoDatabaseTableName(AppSetting.Layers.ServiceRequest, AppSetting.OfflineMapArea);
                FeatureQueryResult items = await serviceRequestTable.QueryFeaturesAsync(queryParams);
                foreach (Esri.ArcGISRuntime.Data.Feature item in items)
                {
                    // The cast is needed because attachments are exposed on ArcGISFeature. A
                    // feature of another type would throw InvalidCastException.
                    IReadOnlyList<Attachment> _valueDomainOperation = await ((ArcGISFeature)item).GetAttachmentsAsync();
                    Dictionary<string, MemoryStream> ObjImageStreamDictionaryList = new Dictionary<string, MemoryStream>();

                    foreach (Attachment attachment in _valueDomainOperation)
                    {
                        // These are substring checks, and Contains is case-sensitive, so PDF is
                        // listed in both letter cases. "text/" admits any text subtype, such as
                        // text/plain or text/csv. Attachments with any other content type are
                        // skipped.
                        if (attachment.ContentType.Contains("image/") || attachment.ContentType.Contains("application/PDF") || attachment.ContentType.Contains("application/pdf") || attachment.ContentType.Contains("video/mp4") || attachment.ContentType.Contains("application/msword") ||
                        attachment.ContentType.Contains("application/vnd.ms-excel") || attachment.ContentType.Contains("application/octet-stream") || attachment.ContentType.Contains("text/") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                        {
                            // The source stream is disposed after its bytes have been copied into
                            // the MemoryStream that is kept.
                            using (Stream stream = await attachment.GetDataAsync())
                            {
                                // When two attachments share a name, only the first is kept, which
                                // avoids the exception Add throws on a duplicate key.
                                if (!ObjImageStreamDictionaryList.ContainsKey(attachment.Name))
                                {
                                    ObjImageStreamDictionaryList.Add(attachment.Name, await Common.CopyToMemoryStream(stream));
                                }
                            }
                        }
                    }
                    // Assigned once per feature. If the query returned several features, only the
                    // last feature's attachments would remain.
                    ObjImageStreamDictionaryLis = ObjImageStreamDictionaryList;
                }
            }
            else
            {
                FeatureLayer _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                // The returned table is not used.
                await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);

                // SelectionMode.New replaces any existing selection on the layer with this one
                // feature, so this also changes what the map highlights.
                await _featureLayer.SelectFeaturesAsync(queryParams, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var selectedFeatures = await _featureLayer.GetSelectedFeaturesAsync();

                foreach (Esri.ArcGISRuntime.Data.Feature item in selectedFeatures)
                {
                    IReadOnlyList<Attachment> _valueDomainOperation = await ((ArcGISFeature)item).GetAttachmentsAsync();
                    Dictionary<string, MemoryStream> ObjImageStreamDictionaryList = new Dictionary<string, MemoryStream>();
                    foreach (Attachment attachment in _valueDomainOperation)
                    {
                        if (attachment.ContentType.Contains("image/") || attachment.ContentType.Contains("application/PDF") || attachment.ContentType.Contains("application/pdf") || attachment.ContentType.Contains("video/mp4") || attachment.ContentType.Contains("application/msword") ||
                        attachment.ContentType.Contains("application/vnd.ms-excel") || attachment.ContentType.Contains("application/octet-stream") || attachment.ContentType.Contains("text/") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                        {
                            using (Stream stream = await attachment.GetDataAsync())
                            {
                                if (!ObjImageStreamDictionaryList.ContainsKey(attachment.Name))
                                {
                                    ObjImageStreamDictionaryList.Add(attachment.Name, await Common.CopyToMemoryStream(stream));
                                }
                            }
                        }
                    }
                    ObjImageStreamDictionaryLis = ObjImageStreamDictionaryList;
                }
            }
            // Runs after either path so the count reflects the final dictionary. It also runs when
            // no attachment passed the filter.
            SetImageCount();
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
        }
    }

    /// <summary>
    /// Uses AppPreFillData.IsLoadFirstTime as a one-shot switch. OK starts ServiceRequestClose
    /// without awaiting it, and Cancel pops this page.
    /// </summary>
    private async void AfterSavedSiteRequest(Object sender, EventArgs e)
    {
        if (AppPreFillData.IsLoadFirstTime)
        {
            // The flag is cleared before the dialog is awaited. If Appearing fires again while the
            // alert is open, it does not stack a second prompt.
            AppPreFillData.IsLoadFirstTime = false;
            var answer = await DisplayAlert("Info!", "Would you like to mark the request Field Rectified?", "OK", "Cancel");
            if (answer)
                ServiceRequestClose();
            else
                await Navigation.PopAsync();
        }
    }


    /// <summary>
    /// Only the first coded-value domain returned for the Status field is used. Codes are compared
    /// in lowercase. For example, a code "ACCEPTED" with the name "Crew Assigned" sets
    /// StattusOfAccepted to "Crew Assigned". When there is no match, the default is kept.
    /// </summary>
    public async void InitializeCodedDomainValue()
    {
        try
        {
            StatusCodedeDomainValue = await FieldSeekerMAUI.Helpers.Common.GetCodedValueByLayerName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap, AppSetting.Field.Status);
            if (StatusCodedeDomainValue != null && StatusCodedeDomainValue.Count > 0)
            {
                var codedVAlueList = StatusCodedeDomainValue[0].CodedValues;
                if(codedVAlueList!=null && codedVAlueList.Count>0)
                {
                    var AcceptedStattusList = codedVAlueList.Where(x => x.Code.ToString().ToLower() == "Accepted".ToLower()).ToList();
                    if(AcceptedStattusList!=null && AcceptedStattusList.Count>0)
                    {
                        StattusOfAccepted = AcceptedStattusList[0].Name;
                    }

                    var RejectedStattusList = codedVAlueList.Where(x => x.Code.ToString().ToLower() == "Rejected".ToLower()).ToList();
                    if (RejectedStattusList != null && RejectedStattusList.Count > 0)
                    {
                        StattusOfRejected = RejectedStattusList[0].Name;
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
    /// Works in two passes. The first pass marks the stored issues on ISSUESREPORTED chips. The
    /// second pass writes each attribute into its matching control and disables every control
    /// except the notes editor or entry and the next-action picker.
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary)
    {
        try
        {
            List<FieldSeeker.Controls.MultiOption> multiOptionsList = new List<FieldSeeker.Controls.MultiOption>();
            foreach (View childView in MainFormLayout.Children)
            {
                var uiName = childView.GetType().Name;
                if (uiName == "MultiOption")
                {
                    var multiOptionsView = (FieldSeeker.Controls.MultiOption)childView;
                    multiOptionsList.Add(multiOptionsView);
                }
            }
            if (multiOptionsList != null && multiOptionsList.Count > 0)
            {
                foreach (FieldSeeker.Controls.MultiOption multiOptionsView in multiOptionsList)
                {
                    try
                    {
                        var multiOptionlClassId = multiOptionsView.ClassId;
                        // The ClassId part before the first '-' is the attribute key. For example,
                        // "ISSUESREPORTED-2" yields "ISSUESREPORTED". A null ClassId yields an
                        // empty type, which matches nothing.
                        var type = multiOptionlClassId == null ? "" : multiOptionlClassId.Split('-')[0];
                        var multiOptionChildrens = multiOptionsView.LogicalChildren;
                        if (type == "ISSUESREPORTED")
                        {
                            dynamic value = "";
                            // The indexer throws if the key is absent. The inner catch only writes
                            // the error to the console and moves on to the next MultiOption, so
                            // the rest of the binding still runs.
                            value = ObjAttributesValueDictionary[type];
                            multiOptionsView.IsEnabled = true;
                            multiOptionsView.IsMultioptionListEnabled = true;
                            multiOptionsView.ViewChip = true;
                            if (value != null)
                            {
                                // The stored value is pipe-separated and each part is trimmed
                                // before comparing. For example, "Standing water | Larvae"
                                // highlights the chips labelled "Standing water" and "Larvae".
                                var storedParts = value.ToString().Split('|');
                                foreach (var items in multiOptionsView.LogicalChildren)
                                {
                                    var a = items as VerticalStackLayout;
                                    foreach (var item in a.Children)
                                    {
                                        var uiName = item.GetType().Name;
                                        if (uiName == "FlexLayout")
                                        {

                                            var FlexLayout = (FlexLayout)item;
                                            // Every child of the FlexLayout is cast to Frame. A
                                            // child of any other type throws, and that exception
                                            // ends this MultiOption's processing through the inner
                                            // catch.
                                            foreach (Frame child in FlexLayout.Children)
                                            {
                                                var childClasIndex = child.ClassId;
                                                var ch = child.Content as HorizontalStackLayout;
                                                foreach (var itemp in ch.Children)
                                                {
                                                    var itempuiName = itemp.GetType().Name;
                                                    var Label = (Microsoft.Maui.Controls.Label)itemp;
                                                    if (itempuiName == "Label")
                                                    {
                                                        foreach (string storedPart in storedParts)
                                                        {
                                                            if (Label.Text == storedPart.Trim())
                                                            {
                                                                Label.TextColor = Colors.White;
                                                                // A matched chip is shown with a red background and
                                                                // white text.
                                                                child.BackgroundColor = Color.FromArgb("#D2121F");
                                                                if (type == "ISSUESREPORTED" && IssueReportedList.Contains(storedPart.Trim()) == false)
                                                                {
                                                                    IssueReportedList.Add(storedPart.Trim());
                                                                }

                                                            }
                                                        }
                                                        // The chip row is made visible whenever any label is
                                                        // processed, whether or not it matched a stored
                                                        // part.
                                                        FlexLayout.IsVisible = true;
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
            // Convert.ToBoolean returns false for a null value, so a present but empty CLRANON
            // leaves caller fields visible.
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.CLRANON.ToString()))
            {
                AnonCaller = Convert.ToBoolean(ObjAttributesValueDictionary[AppSetting.Field.CLRANON]);
            }
            // For each attribute, every child of the form is scanned, which costs attributes times
            // children. A control matches when its ClassId prefix equals the key. A null ClassId
            // throws, and the outer catch then abandons the remaining binding.
            foreach (KeyValuePair<string, object> item in ObjAttributesValueDictionary)
            {
                foreach (View childView in MainFormStackLayout.Children)
                {
                    var uiName = childView.GetType().Name;
                    switch (uiName)
                    {
                        case "CustomEntryField":
                            var ObjCustomEntryField = childView as CustomEntryField;
                            if (ObjCustomEntryField.ClassId.Split('-')[0] == item.Key)
                            {
                                var ObjEntry = ObjCustomEntryField;
                                var val = ObjAttributesValueDictionary[item.Key] == null ? string.Empty :
                                ObjAttributesValueDictionary[item.Key].ToString();
                                ObjEntry.Text = val;
                                // Only the field-notes entry stays editable. Matching it also
                                // enables the Add Action button, if that button has already been
                                // created.
                                if (ObjCustomEntryField.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                {
                                    ObjCustomEntryField.isEnabled = false;
                                }
                                else
                                {
                                    isAddActionBtn = true;
                                    if (BtnAddAction != null)
                                        this.BtnAddAction.IsEnabled = true;
                                }
                                // For entry fields, any key containing "CLR" is hidden for
                                // anonymous callers, including CLRANON itself. Pickers below
                                // exempt CLRANON.
                                if (AnonCaller && ObjCustomEntryField.ClassId.Split('-')[0].Contains("CLR"))
                                {
                                    ObjCustomEntryField.IsVisible = false;
                                }
                                if (ObjCustomEntryField.ClassId.Split('-')[0] == AppSetting.Field.REQPROGRAMACTIONS)
                                {
                                    string ObjTreatedOn = string.Empty;
                                    string ObjTreatedBy = string.Empty;

                                    // Both searches are ordinal and case-sensitive, and they find
                                    // the first "on" anywhere, including inside words. For
                                    // "Sprayed on Monday by Team A", "on" is at index 8, so the
                                    // prefix is "Sprayed on ". A match at index 0, or no match,
                                    // leaves the prefix empty.
                                    int IndexOfOnCharecter = ObjCustomEntryField.Text.IndexOf("on", StringComparison.Ordinal);
                                    if (IndexOfOnCharecter > 0)
                                    {
                                        ObjTreatedOn = ObjCustomEntryField.Text.Substring(0, Math.Min(IndexOfOnCharecter + 3, ObjCustomEntryField.Text.Length));
                                    }
                                    int IndexOfBy = ObjCustomEntryField.Text.IndexOf("by", StringComparison.Ordinal);
                                    if (IndexOfBy > 0)
                                    {
                                        // Starts one character before "by" so the leading space is
                                        // kept. In the example, "by" is at index 18, so the suffix
                                        // is " by Team A". The middle part comes from
                                        // Common.getBetween on the original text.
                                        ObjTreatedBy = ObjCustomEntryField.Text.Substring(IndexOfBy - 1, ObjCustomEntryField.Text.Length - (IndexOfBy - 1));
                                    }


                                    ObjCustomEntryField.Text = ObjTreatedOn + FieldSeekerMAUI.Helpers.Common.getBetween(ObjCustomEntryField.Text, "on", "by") + ObjTreatedBy;
                                }
                            }
                            break;
                        case "CustomEditor":
                            var ObjCustomEditor = childView as CustomEditor;
                            if (ObjCustomEditor.ClassId.Split('-')[0] == item.Key)
                            {
                                var ObjEntry = ObjCustomEditor;
                                ObjEntry.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();
                                if (ObjCustomEditor.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                {
                                    ObjCustomEditor.isEnabled = false;
                                }
                                else
                                {
                                    isAddActionBtn = true;
                                    if (BtnAddAction != null)
                                        this.BtnAddAction.IsEnabled = true;
                                }
                            }
                            // This check sits outside the ClassId match. Every next-action or
                            // notes editor is therefore passed to AddOrUpdateControl on every
                            // attribute iteration, not only when its own key is matched.
                            if (ObjCustomEditor.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || ObjCustomEditor.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
                            {
                                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjCustomEditor);
                            }
                            break;
                        case "CustomPicker":
                            FieldSeeker.Controls.CustomPicker ObjPicker = childView as FieldSeeker.Controls.CustomPicker;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Helpers are matched on the full ClassId, not its prefix. The
                                // stored code is then mapped to its display value. If that value
                                // is not among the picker's items, IndexOf returns -1, which
                                // leaves the picker with no selection.
                                var ObjPickerHelpList = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                if (ObjPickerHelpList.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                {
                                    ObjPickerHelpList = ObjPickerHelpList.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                    if (ObjPickerHelpList != null && ObjPickerHelpList.Count > 0)
                                    {
                                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(ObjPickerHelpList[0].PickerValue); ;
                                    }
                                }


                                // Only the next-action picker stays editable. Unlike the notes
                                // controls, matching it does not enable BtnAddAction here.
                                if (ObjPicker.ClassId.Split('-')[0] != AppSetting.Field.NEXTACTION)
                                {
                                    ObjPicker.isEnabled = false;
                                }
                                else
                                {
                                    isAddActionBtn = true;
                                }
                                if (AnonCaller)
                                {
                                    var classIdParts = ObjPicker.ClassId.Split('-');

                                    if (classIdParts[0].Contains("CLR") && classIdParts[0] != "CLRANON")
                                    {
                                        ObjPicker.IsVisible = false;
                                    }
                                }

                            }
                            break;
                        case "CustomDateTimePicker":
                            FieldSeeker.Controls.CustomDateTimePicker ObjCustomDateTimePicker = childView as FieldSeeker.Controls.CustomDateTimePicker;
                            if (ObjCustomDateTimePicker.ClassId.Split('-')[0] == item.Key)
                            {
                                if (Featuresmode == FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    // The cast requires the stored value to be a DateTimeOffset.
                                    // Its DateTime has an unspecified kind, which ToLocalTime
                                    // treats as UTC before converting it to device time.
                                    var ObjDate = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).DateTime.ToLocalTime();
                                    ObjCustomDateTimePicker.DateValue = ObjDate.Date;
                                    ObjCustomDateTimePicker.IsDateLabelFrameVisible = false;
                                    ObjCustomDateTimePicker.IsDateTimeGridVisible = true;
                                    ObjCustomDateTimePicker.TimeValue = ObjDate.TimeOfDay;
                                }
                                else
                                {
                                    // Outside Information mode, or when the value is null, the
                                    // current time is shown and the date label frame is visible
                                    // instead of the grid.
                                    DateTime ObjDate = System.DateTime.Now;
                                    ObjCustomDateTimePicker.DateValue = ObjDate.Date;
                                    ObjCustomDateTimePicker.IsDateLabelFrameVisible = true;
                                    ObjCustomDateTimePicker.IsDateTimeGridVisible = false;
                                    ObjCustomDateTimePicker.TimeValue = ObjDate.TimeOfDay;
                                }
                                ObjCustomDateTimePicker.isEnabled = false;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
        }
    }

    /// <summary>
    /// Saves the action values collected in the shared Common.Attributes dictionary, using the
    /// ActionUpdate message type. If that dictionary is empty, the user is asked to enter an action
    /// and nothing is saved.
    /// </summary>
    private async void BtnAddAction_Clicked(object sender, EventArgs e)
    {
        try
        {
            Dictionary<string, object> FeaturesAttributes = new Dictionary<string, object>();
            // Replaces the new dictionary created on the line above with the shared instance, so
            // any later change through this variable changes Common.Attributes itself.
            FeaturesAttributes = FieldSeekerMAUI.Helpers.Common.Attributes;
            if (FeaturesAttributes.Count > 0)
            {
                await SaveFeaturesData(FeaturesAttributes, MessageType.ActionUpdate.ToString());
            }
            else
            {
                await this.DisplayAlert("Info!", "Please  provide service related action", "OK");
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Async void: exceptions from DataBindServReqDetailsForm are not seen by the constructor's catch.
    /// </summary>
    public async void BindForm()
    {
        // The awaited method runs synchronously until its first incomplete await. Part of the
        // binding can therefore happen before the constructor moves on.
        await DataBindServReqDetailsForm();
    }
}
