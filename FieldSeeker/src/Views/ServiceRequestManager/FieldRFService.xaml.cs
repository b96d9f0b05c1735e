/*
 * Shows one service request as a form built at runtime from the ServiceRequest layer's fields,
 * which the layer's popup definition orders and filters. In Information mode the form is filled
 * from the attribute dictionary given to the constructor and everything is locked except the field
 * notes and the next-action picker. Edits to those two fields reach the shared Common.Attributes
 * store through AddOrUpdateControl. The Save Field Notes button writes that store to the feature,
 * offline or through the service feature table. Loaded attachments, plus newly picked or captured
 * files, go into ObjImageStreamDictionaryLis, which drives the count button, the gallery page and
 * the viewers.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Graphics;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class FieldRFService : ContentPage
{
    List<string> SwitchCellSelectedValueList = new List<string>();
    /// <summary>
    /// Points at MainFormStackLayout once the constructor runs. CreateFeaturesForm adds every
    /// generated control here, and the binding and notes handlers later find controls by scanning
    /// its children and splitting their ClassId.
    /// </summary>
    StackLayout MainFormLayout;
    StackLayout ImageLayout;
    /// <summary>
    /// Gets one MultiSelectOption per coded value of a field named NotRequired, with Name set to
    /// the code and Category set to the field name, when CreateFeaturesForm builds that field's
    /// switch list.
    /// </summary>
    List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    /// <summary>
    /// Attributes of the record being shown. Keys such as FeaturesMode, Title, STATUS, ZONE,
    /// REQCITY, RECDATETIME and FeatureGeometry are read with the indexer, so a missing key throws
    /// KeyNotFoundException inside the reading method's try block. A present key holding null is
    /// checked before use.
    /// </summary>
    Dictionary<string, object> ObjAttributesValueDictionary = new Dictionary<string, object>();
    Button BtnDirection;
    /// <summary>
    /// Becomes true when a NEXTACTION picker is bound in Information mode, or after any NEXTACTION
    /// selection. ObjPicker_SelectedIndexChanged stores a NEXTACTION pick only while this is
    /// already true.
    /// </summary>
    bool DisablePickerEvent;
    List<MemoryStream> ObjImageStreamList = new List<MemoryStream>();
    /// <summary>
    /// Maps each generated attachment name to the path of its source file. Dictionary.Add throws on
    /// a repeated name, so names must be unique. The pick methods add here only after the stream
    /// dictionary has accepted the same name.
    /// </summary>
    Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();
    /// <summary>
    /// Maps attachment name to in-memory content. getAttachmentFiles replaces it with the server's
    /// attachments, the pick and capture methods add to it, and BTNDelete_Clicked removes from it.
    /// Several methods reassign it to the result of Common.SortImageDictionary. Its Count is what
    /// SetImageCount shows.
    /// </summary>
    Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    /// <summary>
    /// One recognizer shared by every thumbnail and document label in the gallery.
    /// CreateImageGalleryView creates a new one on each build and subscribes the tap handler, and
    /// AddImageToImageLayout attaches whichever one is current.
    /// </summary>
    TapGestureRecognizer GalleryImageTapGestureRecognizer;
    Label LblImageCount;
    /// <summary>
    /// Rows that link a picker's full ClassId to a stored code and its display text.
    /// CreateFeaturesForm fills it and copies it to Common.ObjPickerHelperList.
    /// BindInformationDataToForm uses it to turn a stored code into the picker item to select.
    /// </summary>
    List<PickerHelper> ObjPickerHelperList;
    /// <summary>
    /// String form of the FeaturesMode attribute, compared with AppConstant.FeaturesMode values
    /// converted by ToString. Only Create mode shows the gallery's Add and delete buttons and skips
    /// the no-attachment alert.
    /// </summary>
    string Featuresmode = string.Empty;
    /// <summary>
    /// Set by IsAttach. It is true only when the layer reports attachment capability and
    /// EnterpriseAttachmentVisibility is off.
    /// </summary>
    public bool IsAttachment { get; set; }
    /// <summary>
    /// Extensions allowed for the next FilePicker pick. AddMedia clears it and refills it for the
    /// chosen category. AddPDF accepts a file only when its last dot-separated segment matches one
    /// entry, ignoring case.
    /// </summary>
    List<string> fileExtension = new List<string>();
    /// <summary>
    /// Names of attachments removed from the gallery, appended by the delete handlers in the order
    /// they are removed.
    /// </summary>
    List<string> DeleteImageList = new List<string>();
    bool IsEditAttachment;
    bool IsUpdate;
    
    bool _isPreviousPageClosedSR = false;
    /// <summary>
    /// The last date-time picker made by CreateFeaturesForm for a Date field.
    /// BindInformationDataToForm uses a local variable of the same name, not this field.
    /// </summary>
    CustomDateTimePicker ObjDateTimePicker;
    string AlertMessage = string.Empty;
    Label DateLabel;
    /// <summary>
    /// Set to true by BindInformationDataToForm when it binds the REQFLDNOTES control or the
    /// NEXTACTION picker, and read when the Save Field Notes button is created. The form is built
    /// before binding, so the flag is still false when the button is created, and the binding code
    /// enables the button directly later.
    /// </summary>
    bool isAddActionBtn;
    Button BtnAddAction;
    /// <summary>
    /// Read from the CLRANON attribute when that key is present. While true, binding hides entries
    /// whose field name contains CLR, and also hides CLR pickers other than CLRANON.
    /// </summary>
    public bool AnonCaller;
    /// <summary>
    /// Length of the ISSUESREPORTED field from the layer schema. IsssueMultiOptionSelect uses it as
    /// the cap on the summed lengths of the selected issues.
    /// </summary>
    int IssueReportedItemLength;
    /// <summary>
    /// Issue values currently selected. It is filled from the stored ISSUESREPORTED text during
    /// build and binding, then kept in step with chip taps. Contains checks keep each value in the
    /// list once.
    /// </summary>
    List<string> IssueReportedList = new List<string>();
    /// <summary>
    /// Label of the chip frame tapped most recently, so that the chip's text color can be reset
    /// when a selection is refused.
    /// </summary>
    Label objLabel;
    DatePicker ObjDatePicker;
    TimePicker ObjTimePicker;
    public bool IsNavigation { get; set; }

    private FieldSeeker.ViewModels.ServiceRequestPageViewModel serviceRequestPageViewModel {
        get; set;
    }
    
    /// <summary>
    /// Resets the shared Common stores for attributes, picker rows and dates, keeps the caller's
    /// dictionary by reference, and starts the form build. BindForm and IsAttach are async void and
    /// run without being awaited. So the title is set and the attachment query starts while the
    /// form is still being built. Any exception, such as a missing FeaturesMode key, is reported to
    /// AppCenter and leaves the page partly built.
    /// </summary>
    public FieldRFService(Dictionary<string, object> AttributesValueDictionary, bool isPreviousPageClosedSR = false)
    {
        try
        {
            InitializeComponent();
            // The view model is both the binding context and the holder of IsBusy, which
            // DisplayLoading and Done use.
            this.BindingContext = serviceRequestPageViewModel = new FieldSeeker.ViewModels.ServiceRequestPageViewModel();
            FieldSeekerMAUI.Helpers.Common.Attributes = new Dictionary<string, object>();
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = new List<PickerHelper>();
            FieldSeekerMAUI.Helpers.Common.DateAndTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();
            ObjAttributesValueDictionary = AttributesValueDictionary;
            // FeaturesMode is required. A missing key throws here, before the form build starts,
            // and the catch below handles it.
            Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            MainFormLayout = MainFormStackLayout;
            // BindForm is async void, so the constructor goes on before the form exists.
            BindForm();
            // IsRejectLoad is a static flag on ServiceRequestPage, so the title reflects whatever
            // that page last set.
            if (ServiceRequestPage.IsRejectLoad)
            {
                this.Title = "Rejected Service Request";
            }
            else
            this.Title = "Field Rectified Service Requests";
            // Attachments load independently of the form. Whichever finishes first, SetImageCount
            // updates CountBtn when the attachments are read.
            IsAttach();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);            
        }
    }

    /// <summary>
    /// Handles the hardware back button itself and returns true on every path, so the platform's
    /// default pop never runs. On platforms other than Android it just pops this page, without
    /// awaiting. On Android with fewer than three pages on the main stack it does nothing, and the
    /// press is still consumed.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        if(DeviceInfo.Platform == DevicePlatform.Android)
        {
            if (Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.NavigationStack.Count >= 3)
            {
                List<Page> currentPage = Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.NavigationStack.ToList();
                // Looks at the page directly beneath this one. When it is a ServiceRequestPage, a
                // plain pop is enough to return to it.
                var lastControl = Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.NavigationStack[Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.NavigationStack.Count - 2];
                if (lastControl is ServiceRequestPage)
                {
                    Navigation.PopAsync();
                }
                else
                {
                    // Otherwise a fresh ServiceRequestPage is pushed, without awaiting, and the
                    // stack snapshot taken above is trimmed. controlToKeep is the lowest
                    // ServiceRequestPage in the snapshot. The loop removes every snapshot page
                    // above it, then that page too. Example: Home, ServiceRequestPage, X, this
                    // page becomes Home plus the new ServiceRequestPage. With no
                    // ServiceRequestPage in the snapshot, only the push happens.
                    Navigation.PushAsync(new ServiceRequestPage(null, ""), true);
                    Page controlToKeep = currentPage.FirstOrDefault(page => page is ServiceRequestPage);

                    if (controlToKeep != null)
                    {
                        // Start removing from the end of the list
                        for (int i = currentPage.Count - 1; i >= 0; i--)
                        {
                            Page page = currentPage[i];
                            if (page != controlToKeep)
                            {
                                // currentPage is the snapshot, so its Count does not shrink as
                                // pages are removed from the live stack.
                                if (currentPage.Count > 1)
                                {
                                    Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.RemovePage(page);
                                }
                            }
                            else
                            {
                                System.Diagnostics.Debug.WriteLine("Reached desired control, stopping removal.");
                                Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.RemovePage(page);
                                break; // Stop when you reach the control you want to keep
                            }
                        }
                    }
                }
            }
        }
        else
        {
             Navigation.PopAsync();
        }
        return true;
    }

    /// <summary>
    /// Asks whether the ServiceRequest layer supports attachments, stores the answer in
    /// IsAttachment when the query completes, then loads the attachments.
    /// </summary>
    private async void IsAttach()
    {
        // Awaits Common's query of the ServiceRequest layer's attachment capability. The
        // enterprise setting below overrides a positive answer.
        IsAttachment = await FieldSeekerMAUI.Helpers.Common.GetLayerAttachmnetCapability(AppSetting.Layers.ServiceRequest);
        if(AppSetting.EnterpriseAttachmentVisibility)
        {
            IsAttachment = false;
        }
        if(IsAttachment)
        {
            getAttachmentFiles();
        }
    }

    /// <summary>
    /// Loads the record's attachments into memory. The record is found by selecting it on the
    /// feature layer with SelectionMode.New, which replaces any selection already on that layer,
    /// then reading the selection back. The loading state is shown throughout and cleared on both
    /// success and failure.
    /// </summary>
    private async void getAttachmentFiles()
    {
        try
        {
            DisplayLoading(true);
            FeatureLayer _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
            ServiceFeatureTable _serviceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
            QueryParameters query = new QueryParameters();
            // Builds the where clause from the object id field name and the record's id. For
            // example, an id of 42 gives that field name followed by " = 42". Convert.ToInt32
            // throws on a missing or non-numeric id, which lands in the catch below.
            query.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString();
            query.ReturnGeometry = false;
            // The selection is awaited before GetSelectedFeaturesAsync reads it back, and it stays
            // on the layer after this method.
            await _featureLayer.SelectFeaturesAsync(query, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
            FeatureQueryResult SelectedResult = await _featureLayer.GetSelectedFeaturesAsync();
            // Each selected feature gets a fresh dictionary, which replaces the field once that
            // feature's attachments are read. With several matches the last one wins, and with
            // none the field keeps its current content.
            foreach (Feature feature in SelectedResult)
            {
                ArcGISFeature arcGISFeature = feature as ArcGISFeature;
                var collection = await arcGISFeature.GetAttachmentsAsync();
                Dictionary<string, MemoryStream> ObjImageStreamDictionaryList = new Dictionary<string, MemoryStream>();
                foreach (Attachment attachment in collection)
                {
                    // Filters by substring on the content type, so the checks are case-sensitive.
                    // Both PDF spellings are listed, text/ covers any text subtype, and any type
                    // not listed is skipped.
                    if (attachment.ContentType.Contains("image/") || attachment.ContentType.Contains("application/PDF")
                        || attachment.ContentType.Contains("application/pdf") || attachment.ContentType.Contains("application/octet-stream")
                        || attachment.ContentType.Contains("application/msword") || attachment.ContentType.Contains("application/vnd.ms-excel")
                        || attachment.ContentType.Contains("text/") || attachment.ContentType.Contains("video/mp4")
                        || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                    {
                        // The source stream is disposed once its bytes have been copied into a
                        // MemoryStream that the dictionary keeps.
                        using (Stream AttachmentStream = await attachment.GetDataAsync())
                        {
                            // When two attachments share a name, only the first is kept.
                            if(!ObjImageStreamDictionaryList.ContainsKey(attachment.Name))
                            {
                                ObjImageStreamDictionaryList.Add(attachment.Name, await Common.CopyToMemoryStream(AttachmentStream));
                            }                                        
                                
                        }
                    }
                }
                ObjImageStreamDictionaryLis = ObjImageStreamDictionaryList;
            }
            // The count updates after the loop, so the button shows the size of the last feature's
            // dictionary.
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
    /// Shows directions to the record's geometry when the FeatureGeometry value is non-null. A
    /// value that is not a Geometry becomes null through the as cast and is passed on as null. A
    /// missing key throws, and the exception is reported.
    /// </summary>
    private async void NavigationFrame_Tapped(object sender, TappedEventArgs e)
    {
        try
        {
            if (ObjAttributesValueDictionary["FeatureGeometry"] != null)
            {
                var geometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                await FieldSeekerMAUI.Helpers.Common.ShowDirection(geometry);
            }
                
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    
    /// <summary>
    /// Fills the already built form from an attribute dictionary. In Information mode,
    /// CreateFeaturesForm calls it after disabling the form. The first pass marks the selected
    /// chips of the ISSUESREPORTED MultiOption. The second walks every attribute against every
    /// control, matching on the field name taken from ClassId. It sets values and disables
    /// everything but the notes controls and the NEXTACTION picker.
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary)
    {
        try
        {
            List<FieldSeeker.Controls.MultiOption> Lstmultioption = new List<FieldSeeker.Controls.MultiOption>();
            #region "dynamic Control"
            // Matching is by exact runtime type name, so only controls whose type is named
            // MultiOption are collected.
            foreach (var item in MainFormLayout.Children)
            {
                if (item.GetType().Name == "MultiOption")
                {
                    FieldSeeker.Controls.MultiOption element = (FieldSeeker.Controls.MultiOption)item;
                    Lstmultioption.Add(element);
                }
            }
            if (Lstmultioption != null && Lstmultioption.Count > 0)
            {
                foreach (var element in Lstmultioption)
                {
                    try
                    {
                        var fieldName = element.ClassId;
                        // ClassId is built as name, field type and nullability joined by dashes,
                        // for example ISSUESREPORTED-Text-True, so the first segment is the field
                        // name. A null ClassId gives an empty name, which matches nothing.
                        string ctrlFldName = fieldName == null ? "" : fieldName.Split('-')[0];
                        var ctrlname = element.LogicalChildren;
                        if (ctrlFldName == "ISSUESREPORTED")
                        {
                            object ISSUESREPORTED = "";
                            // Reads with the indexer. A missing ISSUESREPORTED key throws, the
                            // inner catch writes it to the console, and the loop moves to the next
                            // MultiOption.
                            ISSUESREPORTED = ObjAttributesValueDictionary[ctrlFldName];
                            FieldSeeker.Controls.MultiOption Element = element;
                            Element.IsEnabled = true;
                            Element.IsMultioptionListEnabled = true;
                            Element.ViewChip = true;
                            
                            if (ISSUESREPORTED != null)
                            {
                                
                                // The stored value is pipe-separated, and each piece is trimmed
                                // before it is compared with a chip label's text. For example, "A
                                // | B" selects the chips labelled A and B.
                                string[] CheckedissuesArray = ISSUESREPORTED.ToString().Split('|');
                                foreach (var child in Element.LogicalChildren)
                                {
                                    // Walks the control's layout as MultiOption builds it. Each
                                    // logical child is cast to VerticalStackLayout, FlexLayout
                                    // children are cast to Frame, and each frame's content is read
                                    // as a HorizontalStackLayout. A layout of any other shape
                                    // throws, and the exception is caught per MultiOption.
                                    foreach (var vstackchild in ((VerticalStackLayout)child).Children)
                                    {
                                        if (vstackchild.GetType().Name == "FlexLayout")
                                        {
                                            FlexLayout flexLayout = (FlexLayout)vstackchild;
                                            foreach (var frameChild in flexLayout.Children)
                                            {
                                                var fields2 = ((Frame)frameChild).ClassId;
                                                foreach (var horizontalChild in (((Frame)frameChild).Content as HorizontalStackLayout).Children)
                                                {
                                                    // The as cast runs before the type check, but label
                                                    // is used only after the type name is confirmed as
                                                    // Label.
                                                    Label label = horizontalChild as Label;
                                                    if (horizontalChild.GetType().Name == "Label")
                                                    {
                                                        foreach (string str in CheckedissuesArray)
                                                        {
                                                            if (label.Text == str.Trim())
                                                            {
                                                                // A matching chip is drawn in the selected colors.
                                                                // IsssueMultiOptionSelect checks these same colors
                                                                // to decide whether a tap selected or cleared a
                                                                // chip.
                                                                label.TextColor = Microsoft.Maui.Graphics.Colors.White;                                                                                                                                                            
                                                                ((Frame)frameChild).BackgroundColor = Color.FromArgb("#D2121F");
                                                                if(ctrlFldName == "ISSUESREPORTED" && !IssueReportedList.Contains(str.Trim()))
                                                                {
                                                                    IssueReportedList.Add(str.Trim());
                                                                }                                                                    
                                                            }                                                                
                                                        }
                                                        // The chip area is made visible once any label has
                                                        // been examined, whether or not it matched.
                                                        flexLayout.IsVisible = true;   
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
            #endregion

            // Reset so that only the binding below decides whether the notes controls count as
            // present.
            this.isAddActionBtn = false;
            // Convert.ToBoolean throws on a value it cannot convert, which ends the binding in the
            // outer catch.
            if(ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.CLRANON.ToString()))
            {
                AnonCaller = Convert.ToBoolean(ObjAttributesValueDictionary[AppSetting.Field.CLRANON]);
            }
            // Every attribute is compared with every child control, so the cost is attributes
            // times controls. AddOrUpdateControl runs for each control once per attribute, whether
            // or not it matched.
            foreach (KeyValuePair<string, object> item in ObjAttributesValueDictionary)
            {
                foreach (var uiControl in MainFormStackLayout.Children)
                {
                    switch (uiControl.GetType().Name)
                    {
                        //All Entry Field
                        case nameof(CustomEntryField):
                            var tempentry = uiControl as CustomEntryField;
                            var ObjEntr = tempentry.ClassId.Split('-');
                            if (ObjEntr[0] == item.Key)
                            {
                                CustomEntryField CustomEntryField = tempentry;
                                // A null attribute value becomes empty text.
                                CustomEntryField.Text = ObjAttributesValueDictionary[item.Key]==null?string.Empty:ObjAttributesValueDictionary[item.Key].ToString();
                                // Every matched entry except REQFLDNOTES is disabled. REQFLDNOTES
                                // instead sets the save flag and enables the Save Field Notes
                                // button if it already exists.
                                if (tempentry.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                {
                                    tempentry.isEnabled = false;                                    
                                }
                                else
                                {
                                    this.isAddActionBtn = true;
                                    if(BtnAddAction != null)
                                        BtnAddAction.IsEnabled = true;
                                }                                    

                                // For an anonymous caller, entries whose field name contains CLR
                                // anywhere are hidden.
                                if(AnonCaller == true)
                                {
                                    if (tempentry.ClassId.Split('-')[0].Contains("CLR"))
                                    {
                                        tempentry.IsVisible = false;
                                    }
                                }

                                // Rebuilds the program actions text around its first "on" and its
                                // first "by", both found by ordinal search anywhere, even inside a
                                // word. Take "Treated on site by crew": "on" is at 8, so the
                                // prefix is the first 11 characters, "Treated on ". "by" is at 16,
                                // so the suffix starts one character earlier and is " by crew".
                                // The middle comes from Common.getBetween. A match at index 0, or
                                // no match, gives an empty part.
                                if (tempentry.ClassId.Split('-')[0] == AppSetting.Field.REQPROGRAMACTIONS)
                                {
                                    var requestprogramactions = string.Empty;
                                    var requestcompletedby = string.Empty;
                                    int Ind = tempentry.Text.IndexOf("on", StringComparison.Ordinal);
                                    if (Ind > 0)
                                    {
                                        // Math.Min keeps the prefix inside the text when "on" sits
                                        // at the very end.
                                        requestprogramactions = tempentry.Text.Substring(0, Math.Min(Ind + 3, tempentry.Text.Length));
                                    }

                                    int ind2 = tempentry.Text.IndexOf("by", StringComparison.Ordinal);
                                    if (ind2 > 0)
                                    {
                                        requestcompletedby = tempentry.Text.Substring(ind2 - 1, tempentry.Text.Length - (ind2 - 1));
                                    }
                                    tempentry.Text = requestprogramactions + FieldSeekerMAUI.Helpers.Common.getBetween(tempentry.Text, "on", "by") + requestcompletedby;
                                }
                            }

                            break;
                        //Editor Field
                        case nameof(CustomEditor):
                            var tempeditor = uiControl as CustomEditor;
                            var ObjEditor = tempeditor.ClassId.Split('-');
                            if (ObjEditor[0] == item.Key)
                            {
                                CustomEditor entry = tempeditor;
                                entry.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();
                                if (tempeditor.ClassId.Split('-')[0] != AppSetting.Field.REQFLDNOTES)
                                {
                                    tempeditor.isEnabled = false;
                                }
                                else
                                {
                                    this.isAddActionBtn = true;
                                    if (BtnAddAction != null)
                                        BtnAddAction.IsEnabled = true;
                                }
                            }
                            break;
                        case nameof(CustomPicker):
                            {
                                var temppicker = uiControl as CustomPicker;
                                var ObjPickerType = temppicker.ClassId.Split('-');
                                if (ObjPickerType[0] == item.Key)
                                {
                                    // Narrows the picker rows to this picker's full ClassId, then
                                    // to the row whose code equals the stored value, and selects
                                    // that row's display text. Item 0 is the "Select ..."
                                    // placeholder, so a found code selects index 1 or higher. Text
                                    // missing from Items gives -1. A null or empty value leaves
                                    // the selection alone.
                                    var tempPickerHelperModel = ObjPickerHelperList.ToList().Where(x => x.PickerType == temppicker.ClassId
                                    .ToString()).ToList();
                                    if (tempPickerHelperModel.Count > 0)
                                    {
                                        if (item.Value != null && item.Value.ToString() != string.Empty)
                                        {
                                            tempPickerHelperModel = tempPickerHelperModel.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                            if (tempPickerHelperModel != null && tempPickerHelperModel.Count > 0)
                                            {
                                                CustomPicker ObjPicker = temppicker;
                                                ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(tempPickerHelperModel[0].PickerValue);
                                            }
                                        }
                                    }
                                    // Only NEXTACTION stays enabled. Binding it sets
                                    // DisablePickerEvent, so later selections on it are stored.
                                    if (temppicker.ClassId.Split('-')[0] != AppSetting.Field.NEXTACTION)
                                    {
                                        temppicker.isEnabled = false;
                                    }
                                    else
                                    {
                                        this.isAddActionBtn = true;
                                        DisablePickerEvent = true;
                                    }
                                        

                                    // For an anonymous caller, pickers for CLR fields are hidden,
                                    // except the CLRANON picker itself.
                                    if (AnonCaller)
                                    {
                                        string[] columnname = temppicker.ClassId.Split('-');
                                        if(columnname[0].Contains("CLR"))
                                        {
                                            if (columnname[0] != "CLRANON")
                                            {
                                                temppicker.IsVisible = false;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                        // Date controls take their value from the attribute only in Information
                        // mode with a non-null value. Otherwise they get the current date and
                        // time, and show the label frame instead of the date-time grid.
                        case nameof(CustomDateTimePicker):
                            var tempdatetimepicker = uiControl as CustomDateTimePicker;
                            var ObjDateTimePicker = tempdatetimepicker.ClassId.Split('-');
                            if (ObjDateTimePicker[0] == item.Key)
                            {
                                CustomDateTimePicker CustomDateTimePicker = tempdatetimepicker;
                                DateTime SetDate;
                                // ACCEPTEDDATE and REJECTEDDATE, in any letter case, are converted
                                // to local time for both value types. Other DateTime values are
                                // used as stored, and other DateTimeOffset values are converted. A
                                // DateTimeOffset's DateTime has Kind Unspecified, which
                                // ToLocalTime treats as UTC, so 14:00+00:00 shows as 09:00 on a
                                // device at UTC-5.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    Type type = item.Value.GetType();
                                    if(item.Key.ToLower() == "accepteddate" || item.Key.ToLower()== "rejecteddate")
                                    {
                                        if (type.Name != "DateTimeOffset")
                                        {
                                            SetDate = ((DateTime)item.Value).ToLocalTime();
                                        }
                                        else
                                        {
                                            SetDate = ((DateTimeOffset)item.Value).DateTime.ToLocalTime();
                                        }
                                    }
                                    else if (type.Name != "DateTimeOffset")
                                    {
                                        SetDate = (DateTime)item.Value;
                                    }
                                    else
                                    {
                                        SetDate = ((DateTimeOffset)item.Value).DateTime.ToLocalTime();
                                    }

                                    CustomDateTimePicker.DateValue = SetDate.Date;
                                    CustomDateTimePicker.IsDateLabelFrameVisible = false;
                                    CustomDateTimePicker.IsDateTimeGridVisible = true;
                                    CustomDateTimePicker.TimeValue = SetDate.TimeOfDay;
                                }
                                else
                                {
                                    SetDate = DateTime.Now;
                                    CustomDateTimePicker.DateValue = SetDate.Date;
                                    CustomDateTimePicker.IsDateLabelFrameVisible = true;
                                    CustomDateTimePicker.IsDateTimeGridVisible = false;
                                    CustomDateTimePicker.TimeValue = SetDate.TimeOfDay;
                                }
                            }
                            // This runs for every date-time picker on every attribute pass,
                            // matched or not, so all date pickers end up disabled.
                            tempdatetimepicker.isEnabled = false;
                            break;
                        default:
                            break;
                    }
                    // After the switch, Common.AddOrUpdateControl registers each control in the
                    // shared store.
                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(uiControl);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Saves what the shared Common.Attributes store holds, which AddOrUpdateControl fills from the
    /// notes and NEXTACTION handlers. The new dictionary on the first line is replaced at once by
    /// that shared instance. An empty store shows a prompt instead of saving.
    /// </summary>
    private async void BtnAddAction_Clicked(object sender, EventArgs e)
    {
        try
        {
            Dictionary<string, object> attributesDictionary = new Dictionary<string, object>();
            attributesDictionary = FieldSeekerMAUI.Helpers.Common.Attributes;
            if (attributesDictionary.Count > 0)
            {
                await SaveFeaturesData(attributesDictionary);
            }
            else
            {
                await DisplayAlert("Info!", "Please  provide service related action", "OK");
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// A fire-and-forget wrapper, so the constructor can start the build. CreateFeaturesForm
    /// catches its own exceptions.
    /// </summary>
    public async void BindForm()
    {
        await CreateFeaturesForm();
    }

    /// <summary>
    /// Builds one control per visible field of the ServiceRequest layer. It needs the layer's field
    /// list and popup definition, and leaves the page with an alert when either is missing or the
    /// list is empty. It orders the fields as the popup lists them and fills the header labels. It
    /// picks a control type from name, domain and field type. It then publishes the picker rows to
    /// Common and, in Information mode, binds the record's values.
    /// </summary>
    public async Task CreateFeaturesForm()
    {
        try
        {
            DisplayLoading(true);
            ObservableCollection<string> items = null;
            CustomEditor ObjEditor = null;
            CustomEntryField ObjEntry = null;
            IReadOnlyList<Field> FEaturesFieldsList = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
            // The alert and the pop are queued on the main thread and not awaited. The method
            // clears loading and returns without waiting for either.
            if (FEaturesFieldsList == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!",AppSetting.Layers.ServiceRequest + "  feature layer doesn't exist", "OK");                        
                    Navigation.PopAsync();
                });
                DisplayLoading(false);
                return;
            }
            if (FEaturesFieldsList.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!",AppSetting.Layers.ServiceRequest + "  feature layer doesn't have any editable attributes", "OK");
                    Navigation.PopAsync();
                });
                DisplayLoading(false);
                return;
            }
            //For getting dynamic order as preet on popup configuration
            PopupDefinition ObjPopupDefination = await FieldSeekerMAUI.Helpers.Common.GetLayerPopupDefinationByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
            if (ObjPopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                });
                await Navigation.PopAsync();
                return;
            }
            // Sorts fields by their position in the popup field list. Fields the popup does not
            // list get -1 and come first, and OrderBy is stable. For example, popup order B, A
            // with fields A, B, C gives C, B, A.
            FEaturesFieldsList = FEaturesFieldsList.ToList().OrderBy(x => ObjPopupDefination.Fields.ToList().Select(y => y.FieldName).ToList().IndexOf(x.Name)).ToList();
            List<PopupField> PopupList = null;
            ObjPickerHelperList = new List<PickerHelper>();
            PickerHelper Objpickerhelper = null;
            // To bind Feature values like Status,Zone,ReqCity and Date and time
            Servereqinfo.IsVisible = true;
            // These header keys are read with the indexer, so each one must be present. A null
            // value leaves the label text unchanged.
            if (ObjAttributesValueDictionary["Title"] != null)
            {
                lblLocation.Text = ObjAttributesValueDictionary["Title"].ToString();
            }
            if (ObjAttributesValueDictionary["STATUS"] != null)
            {
                lblStatus.Text = ObjAttributesValueDictionary["STATUS"].ToString();
            }
            if (ObjAttributesValueDictionary["ZONE"] != null)
            {
                lblZone.Text = ObjAttributesValueDictionary["ZONE"].ToString();
            }
            if (ObjAttributesValueDictionary["REQCITY"] != null)
            {
                lblReqCity.Text = ObjAttributesValueDictionary["REQCITY"].ToString();
            }
            if (ObjAttributesValueDictionary["RECDATETIME"] != null)
            {
                lblDateTime.Text = ObjAttributesValueDictionary["RECDATETIME"].ToString();
            }

            foreach (var item in FEaturesFieldsList)
            {
                FieldType fieldType = item.FieldType;
                // The ClassId format for every generated control: name, field type name and
                // nullability joined by dashes, for example NOTES-Text-True. Handlers take the
                // name with Split('-')[0], and picker rows match on the whole string.
                string FieldName = item.Name + "-" + fieldType.ToString() + "-" + item.IsNullable.ToString();
                bool IsChecked = false;
                bool IsEnabled = false;
                if (ObjPopupDefination != null)
                {
                    if (ObjPopupDefination.Fields.Count > 0)
                    {
                        // A field is shown only when the popup lists it as visible, and is
                        // editable only when the popup marks it editable. For Date fields, the
                        // popup's date format is handed to EsriDateFormat.
                        PopupList = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                        IsChecked = PopupList.Count > 0 ? PopupList[0].IsVisible : false;
                        IsEnabled = PopupList.Count > 0 ? PopupList[0].IsEditable : false;
                        if (fieldType.ToString() == FieldType.Date.ToString() && PopupList.Count > 0)
                        {
                            EsriDateFormat.CreateDateFormat(PopupList[0].Format.DateFormat.ToString());
                        }
                    }
                }
                bool IsFieldNullable = item.IsNullable;
                int FieldLength = item.Length;
                string AliasName = item.Alias;
                Domain domain = item.Domain;
                // The field named fieldtech, in any letter case, is always shown and editable,
                // whatever the popup says.
                if (item.Name.ToLower() == "fieldtech")
                {
                    IsChecked = true;
                    IsEnabled = true;
                }
                // Object id fields are never rendered. Required fields get an asterisk after their
                // alias.
                if (IsChecked && fieldType != FieldType.OID)
                {
                    if (!IsFieldNullable)
                    {
                        AliasName += "*";
                    }
                    if(item.Name == "ISSUESREPORTED")
                    {
                        this.IssueReportedItemLength = item.Length;
                        // The field's domain is cast to CodedValueDomain. A field without one
                        // throws here, and the catch ends the whole build.
                        CodedValueDomain CVD_IssueReported = (CodedValueDomain)item.Domain;
                        var codedValues = CVD_IssueReported.CodedValues;
                        // With SortDomainValue set, coded values are ordered by name, which sets
                        // both the chip order and the later picker order.
                        if (AppSetting.SortDomainValue)
                        {
                            codedValues = CVD_IssueReported.CodedValues.OrderBy(x => x.Name).ToList();
                        }
                        List<string> codedValuesList = new List<string>();
                        foreach (var codedValue in codedValues)
                        {
                            codedValuesList.Add(codedValue.Name.ToString());
                        }
                        // The MultiOption shows coded value names, while the loop below matches
                        // stored pieces against coded value codes.
                        FieldSeeker.Controls.MultiOption element = new FieldSeeker.Controls.MultiOption("Issue reported", codedValuesList);
                        element.ClassId = FieldName;
                        element.MultiOptionSelect += IsssueMultiOptionSelect;

                        foreach (var codedValue in codedValues)
                        {
                            // For each coded value, the stored pipe-separated text is split again.
                            // Any trimmed piece equal to that code is added to IssueReportedList
                            // once.
                            if (ObjAttributesValueDictionary.Keys.Contains("ISSUESREPORTED") && ObjAttributesValueDictionary["ISSUESREPORTED"] != null)
                            {
                                string[] checkedissusreported = ObjAttributesValueDictionary["ISSUESREPORTED"].ToString().Split('|');
                                foreach (string val in checkedissusreported)
                                {
                                    if(val.Trim().ToString() == codedValue.Code.ToString() && !IssueReportedList.Contains(val.Trim()))
                                    {
                                        IssueReportedList.Add(val.Trim());
                                    }                                    
                                }
                            }
                        }
                        MainFormLayout.Children.Add(element);
                    }
                    else
                    if (item.Name.ToLower() == "fieldtech")
                    {
                        // The technician picker lists the placeholder, then the names from
                        // Common.GetFieldList. Each name gets a picker row whose code and display
                        // text are both the name. The picker preselects AppSetting.FieldTech, and
                        // a name not in the list gives index -1. This picker has no selection
                        // handler.
                        List<FieldSeeker.Models.Technician> techlist = await FieldSeekerMAUI.Helpers.Common.GetFieldList();
                        items = new ObservableCollection<string>();
                        string input = AliasName.ToLower();
                        // Capitalizes the first letter of the lowercased alias, and the letter
                        // after a period and spaces. ExplicitCapture stops the unnamed groups from
                        // capturing, and the whole match is uppercased. For example, FIELD TECH
                        // becomes "Field tech", so the placeholder reads "Select Field tech".
                        Regex rx = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                        string replaceName = rx.Replace(input, s => s.Value.ToUpper());
                        items.Add("Select " + replaceName);
                        foreach (var item1 in techlist)
                        {
                            items.Add(item1.NAME);
                            Objpickerhelper = new PickerHelper();
                            Objpickerhelper.PickerType = FieldName;
                            Objpickerhelper.PickerCode = item1.NAME.ToString();
                            Objpickerhelper.PickerValue = item1.NAME.ToString();
                            ObjPickerHelperList.Add(Objpickerhelper);
                        }
                        CustomPicker ObjPicker = new CustomPicker();
                        ObjPicker.Items = items;
                        ObjPicker.ClassId = FieldName;
                        ObjPicker.Placeholder = "Select " + replaceName;
                        //Checking Field tech as login user
                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(AppSetting.FieldTech);
                        MainFormLayout.Children.Add(ObjPicker);
                    }
                    else if (domain != null && item.Domain.GetType() == typeof(CodedValueDomain))
                    {
                        items = new ObservableCollection<string>();
                        CodedValueDomain CVD = (CodedValueDomain)item.Domain;
                        var codedValues = CVD.CodedValues;
                        if (AppSetting.SortDomainValue)
                        {
                            codedValues = CVD.CodedValues.OrderBy(x => x.Name).ToList();
                        }
                        if (codedValues != null)
                        {
                            // A field named NotRequired becomes a table of switch cells, one per
                            // code, with 45 units of height per value, so 4 values give 180. After
                            // it comes an entry from Common.CreateEntry with the same ClassId.
                            if (item.Name == "NotRequired")
                            {
                                var height = codedValues.Count * 45;
                                MultiSelectOption objMultiSelect = null;
                                TableView tblView = new TableView() { ClassId = item.Name, HeightRequest = height, RowHeight = 30 };
                                TableSection tblSection = new TableSection();
                                foreach (var obj in codedValues)
                                {
                                    objMultiSelect = new MultiSelectOption();
                                    objMultiSelect.Name = obj.Code.ToString();
                                    objMultiSelect.Category = item.Name;
                                    ObjMultiSelectList.Add(objMultiSelect);
                                    SwitchCell cell = new SwitchCell { Text = obj.Code.ToString(), On = false, ClassId = FieldName, IsEnabled = IsEnabled };
                                    tblSection.Add(cell);
                                }
                                tblView.Root.Add(tblSection);
                                MainFormLayout.Children.Add(tblView);
                                MainFormLayout.Children.Add(FieldSeekerMAUI.Helpers.Common.CreateEntry(FieldName, false));
                            }
                            else
                            {
                                CustomPicker ObjPicker = null;
                                string input = AliasName.ToLower();
                                Regex rx = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                                string replaceName = rx.Replace(input, s => s.Value.ToUpper());
                                // Item 0 is the placeholder, so coded value names start at index
                                // 1. Each name gets a picker row holding its code for later
                                // lookup.
                                items.Add("Select " + replaceName);
                                foreach (var obj in codedValues)
                                {
                                    items.Add(obj.Name);
                                    Objpickerhelper = new PickerHelper();
                                    Objpickerhelper.PickerType = FieldName;
                                    Objpickerhelper.PickerCode = obj.Code.ToString();
                                    Objpickerhelper.PickerValue = obj.Name.ToString();
                                    ObjPickerHelperList.Add(Objpickerhelper);
                                }
                                ObjPicker = new CustomPicker();
                                ObjPicker.Items = items;
                                ObjPicker.isEnabled = IsEnabled;
                                ObjPicker.ClassId = FieldName;
                                ObjPicker.Placeholder = "Select " + replaceName;
                                // Selection changes go to ObjPicker_SelectedIndexChanged with
                                // empty event args.
                                ObjPicker.SelectionChanged += (picker, args) => ObjPicker_SelectedIndexChanged(picker, EventArgs.Empty);
                                MainFormLayout.Children.Add(ObjPicker);
                            }
                        }
                    }
                    else
                    {
                        // A reported field length of 0 is treated as 4 characters.
                        FieldLength = (FieldLength == 0) ? 4 : FieldLength;
                        if (fieldType.ToString() == FieldType.Text.ToString())
                        {                            
                            // The long-text fields listed here get a multi-line editor. Other text
                            // fields get a single-line entry limited to the field length.
                            if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc
                                || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                ObjEditor = new CustomEditor();
                                ObjEditor.Placeholder = AliasName;
                                ObjEditor.isEnabled = IsEnabled;
                                ObjEditor.ClassId = FieldName;
                                ObjEditor.TextChanged += ObjEditor_TextChanged;
                                MainFormLayout.Children.Add(ObjEditor);
                                if (item.Name == AppSetting.Field.REQFLDNOTES)
                                {
                                    // The Save Field Notes button follows the notes editor. It
                                    // takes its enabled state from isAddActionBtn when created,
                                    // before binding has run, so binding is what enables it.
                                    this.BtnAddAction = new Button() { Text = "Save Field Notes" };
                                    this.BtnAddAction.HorizontalOptions = LayoutOptions.Start;
                                    this.BtnAddAction.VerticalOptions = LayoutOptions.Center;
                                    this.BtnAddAction.IsEnabled = this.isAddActionBtn;
                                    MainFormLayout.Children.Add(this.BtnAddAction);
                                    this.BtnAddAction.Clicked += BtnAddAction_Clicked;
                                }

                            }
                            else
                            {
                                //For Normal Entry
                                ObjEntry = new CustomEntryField();
                                ObjEntry.ClassId = FieldName;
                                ObjEntry.isEnabled = IsEnabled;
                                ObjEntry.Maxlength = FieldLength;
                                ObjEntry.Placeholder = AliasName;
                                ObjEntry.TextChanged += ObjEntry_TextChanged;
                                MainFormLayout.Children.Add(ObjEntry);
                            }

                        }
                        else if (fieldType.ToString() == FieldType.Date.ToString())
                        {                            
                            DateTime dt = DateTime.Now;
                            // The current time is preset only when EsriDateFormat carries a time
                            // format type, as set from a popup date format.
                            ObjDateTimePicker = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(FieldName, IsEnabled);
                            ObjDateTimePicker.PlaceholdervValue = AliasName;
                            if (EsriDateFormat.TimeFormatType != null)
                            {
                                ObjDateTimePicker.TimeValue = dt.TimeOfDay;
                            }
                            MainFormLayout.Children.Add(ObjDateTimePicker);
                        }
                        else if (fieldType.ToString() == FieldType.Int16.ToString() || fieldType.ToString() == FieldType.Int32.ToString())
                        {
                            if (fieldType.ToString() == FieldType.Int16.ToString())
                            {
                                ObjEntry = new CustomEntryField();
                                ObjEntry.ClassId = FieldName;
                                ObjEntry.isEnabled = IsEnabled;
                                ObjEntry.Placeholder = AliasName;
                                // Maxlength here is 32767 characters. OnEntry_16TypeChanged checks
                                // the actual numeric range.
                                ObjEntry.Maxlength = 32767;//Int16
                                ObjEntry.KeyboardType = Keyboard.Numeric;
                                ObjEntry.TextChanged += OnEntry_16TypeChanged;
                                ObjEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumericValidationBehavior { MaxLength = 32767 });
                            }
                            else
                            {
                                ObjEntry = new CustomEntryField();
                                ObjEntry.ClassId = FieldName;
                                ObjEntry.isEnabled = IsEnabled;
                                ObjEntry.Placeholder = AliasName;
                                ObjEntry.KeyboardType = Keyboard.Numeric;
                                // The character limit is int.MaxValue, and OnEntry_32TypeChanged
                                // enforces the Int32 range.
                                ObjEntry.Maxlength = int.MaxValue;//Int32
                                ObjEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumericValidationBehavior { MaxLength = int.MaxValue });
                                ObjEntry.TextChanged += OnEntry_32TypeChanged;
                            }

                            MainFormLayout.Children.Add(ObjEntry);
                        }
                        else if (fieldType.ToString() == FieldType.Float32.ToString() || fieldType.ToString() == FieldType.Float64.ToString())
                        {                            
                            ObjEntry = new CustomEntryField();
                            ObjEntry.ClassId = FieldName;
                            ObjEntry.isEnabled = IsEnabled;
                            ObjEntry.Placeholder = AliasName;
                            ObjEntry.KeyboardType = Keyboard.Numeric;
                            // Float fields get a character limit only: 8 for Float32 and 16 for
                            // Float64.
                            if (fieldType.ToString() == FieldType.Float32.ToString())
                            {
                                ObjEntry.Maxlength = 8;
                            }
                            else
                            {
                                ObjEntry.Maxlength = 16;
                            }
                            ObjEntry.TextChanged += OnFloatEntry_TextChanged;
                            MainFormLayout.Children.Add(ObjEntry);
                        }
                    }
                }
            }
            // Publishes the picker rows, so Common code shares the same code-to-name table.
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = ObjPickerHelperList;
            // In Information mode, after a 700 ms wait, the whole form layout is disabled and then
            // filled. RequestFieldNotes_Clicked is what enables it again.
            if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
            {
                await Task.Delay(700);
                MainFormStackLayout.IsEnabled = false;
                BindInformationDataToForm(ObjAttributesValueDictionary);
            }
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
        }
    }
    
    /// <summary>
    /// Tap handler for issue chips. e is the tapped Frame, and its ClassId is the issue value. The
    /// chip's colors when the event fires decide the action: the selected color means add, anything
    /// else means remove. An add is refused, with the colors reset and an alert shown, when the
    /// lengths of the values already selected plus the new one exceed the field length. With length
    /// 50 and selections of 20 and 25 characters, a 10-character issue gives 55 and is refused.
    /// Separators are not counted.
    /// </summary>
    private async void IsssueMultiOptionSelect(object sender, object e)
    {
        try
        {
            Frame frame = (Frame)e;
            var result = frame.ClassId;
            // The last Label inside the frame becomes objLabel.
            foreach (var child in (frame.Content as HorizontalStackLayout).Children)
            {
                if(child.GetType().Name.ToLower() == "label")
                {
                    objLabel = (Label)child;
                }
            }
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if(IssueReportedList.Count > 0)
                {
                    int count = IssueReportedList.Sum(x => x.Length);
                    if(count + result.Length > IssueReportedItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Issue Reported field length limit has reached.", "Ok");
                    }
                    else if(IssueReportedList.Contains(result))
                    {
                        // A value already in the list is left as it is.
                        return; 
                    }
                    else
                    {
                        IssueReportedList.Add(result);
                    }
                }
                else
                {
                    IssueReportedList.Add(result);
                }                
            }
            else
            {
                // Clearing a chip removes its value from the list if present.
                if(IssueReportedList.Contains(result))
                {
                    IssueReportedList.Remove(result);
                }                
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Forwards only NEXTACTION and REQFLDNOTES entries to the shared store. Changes in other
    /// fields do not reach it from here.
    /// </summary>
    private void ObjEntry_FloatTypeChanged(object sender, TextChangedEventArgs e)
    {
        Entry ObjEntry = (Entry)sender;
        if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
        {
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
        }
    }

    /// <summary>
    /// Editors follow the same filter: only the NEXTACTION and REQFLDNOTES editors update the
    /// shared store on each text change.
    /// </summary>
    private void ObjEditor_TextChanged(object sender, object e)
    {
        CustomEditor ObjEditor = (CustomEditor)sender;
        if (ObjEditor.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || ObjEditor.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
        {
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEditor);
        }
    }

    /// <summary>
    /// Text entries follow the same rule. Other text entries are never registered from this
    /// handler.
    /// </summary>
    private void ObjEntry_TextChanged(object sender, object e)
    {
        CustomEntryField ObjEntry = (CustomEntryField)sender;
        if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION || ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
        {
            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
        }
    }

    /// <summary>
    /// Range-checks Int32 entries on each change. The text is parsed as Int64, so values just past
    /// the Int32 range still parse. Out-of-range text triggers an alert that is not awaited and
    /// loses its last character: 2147483648 becomes 214748364, which raises TextChanged again. Text
    /// that does not parse, such as a lone minus sign, throws and is only reported, so that text is
    /// not registered.
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            CustomEntryField TxtBox = sender as CustomEntryField;
            if (TxtBox.Text.Length > 0)
            {
                string savetext = ((CustomEntryField)sender).Text;
                long a = Convert.ToInt64(TxtBox.Text);
                var MaxValue = int.MaxValue;
                var MinValue = int.MinValue;
                if (a < MinValue || a > MaxValue)
                {
                    DisplayAlert("Info!", "Value should be between  " + MinValue.ToString() + " and " + MaxValue.ToString(), "OK");
                    TxtBox.Text = savetext.Remove(savetext.Length - 1);
                }
                // Unlike the text handlers, numeric entries are registered in the shared store
                // whatever their field name, including when emptied.
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(TxtBox);
            }
            else
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(TxtBox);
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Marks the page as updated, then forwards only NEXTACTION and REQFLDNOTES float entries. A
    /// null ClassId skips the forward.
    /// </summary>
    private void OnFloatEntry_TextChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomEntryField Ctrl = (CustomEntryField)sender;
            if (Ctrl.ClassId != null)
            {
                var fields = Ctrl.ClassId.Split('-')[0];
                if ((Ctrl.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION) || (Ctrl.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES))
                {
                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(Ctrl);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Same flow as the Int32 handler, with bounds from AppConstant.Max16Value and Min16Value.
    /// Parsing is as Int32, so text beyond the Int32 range throws and is only reported.
    /// </summary>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            CustomEntryField TxtBox = sender as CustomEntryField;
            if (TxtBox.Text.Length > 0)
            {
                string savetext = ((CustomEntryField)sender).Text;
                int a = Convert.ToInt32(TxtBox.Text);
                var MaxValue = AppConstant.Max16Value;
                var MinValue = AppConstant.Min16Value;
                if (a < MinValue || a > MaxValue)
                {
                    DisplayAlert("Info!", "Value should be between  " + MinValue.ToString() + " and " + MaxValue.ToString(), "OK");
                    TxtBox.Text = savetext.Remove(savetext.Length - 1);
                }
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(TxtBox);
            }
            else
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(TxtBox);
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Binding the NEXTACTION picker sets DisablePickerEvent, because setting its SelectedIndex
    /// raises no SelectionChanged. The picks after that that have a selection are written to the
    /// shared store.
    /// </summary>
    private void ObjPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Stores a NEXTACTION selection only when DisablePickerEvent was already true, the index
        // is not -1, and the name is literally NEXTACTION or nextaction. The flag is set only
        // after this check. So when binding has not set it, the first NEXTACTION change only arms
        // it without being stored. Other pickers are never stored here.
        try
        {
            CustomPicker picker = sender as CustomPicker;
            if (DisablePickerEvent == true)
            {
                if (picker.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION)
                {
                    if (picker.SelectedIndex != -1)
                    {
                        Dictionary<string, object> attributes = new Dictionary<string, object>();
                        string fieldname = picker.ClassId.Split('-')[0];
                        if (fieldname == "NEXTACTION" || fieldname == "nextaction")
                        {
                            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(picker);
                        }
                    }
                }
            }
            if (picker.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTION)
            {
                DisablePickerEvent = true;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Writes the attribute dictionary to the record. Offline, Common.EditFeature edits it by
    /// object id, and its boolean result picks the alert. Online, the record is selected by id and
    /// loaded, each key is overwritten, and the feature is updated in the table. ApplyEditsAsync
    /// then sends every pending edit on that table, and one alert is shown per edit result. Any
    /// exception clears loading and shows its message through Common.
    /// </summary>
    public async Task SaveFeaturesData(Dictionary<string, object> attributes)
    {
        try
        {
            DisplayLoading(true); 
            if (AppSetting.IsOffline == true)
            {
                bool res = await FieldSeekerMAUI.Helpers.Common.EditFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), false, null, null, attributes, AppSetting.Layers.ServiceRequest);
                if (res == true)
                {
                    await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");
                }
                else
                {
                    await DisplayAlert("Info!", "Request Action Not Updated Successfully".ToString(), "OK");
                }

            }
            else
            {
                FeatureLayer _featureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                ServiceFeatureTable ObjServiceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                QueryParameters query = new QueryParameters();
                query.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString();
                query.ReturnGeometry = false;
                // Same id lookup as getAttachmentFiles. The layer's selection is replaced with
                // this record.
                await _featureLayer.SelectFeaturesAsync(query, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                FeatureQueryResult SelectedResult = await _featureLayer.GetSelectedFeaturesAsync();
                foreach (Feature feature in SelectedResult)
                {
                    ArcGISFeature FeaturesInfo = feature as ArcGISFeature;
                    await FeaturesInfo.LoadAsync();
                    foreach (KeyValuePair<string, object> att in attributes)
                    {
                        // Keys must be field names of the layer. Listed keys replace existing
                        // values, and fields not in the dictionary keep their current values.
                        FeaturesInfo.Attributes[att.Key] = att.Value;
                    }
                    await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                }
                IReadOnlyList<EditResult> editResult = await ObjServiceFeatureTable.ApplyEditsAsync();
                foreach (EditResult edit in editResult)
                {
                    // A result counts as failed only when it completed with errors and carries an
                    // Error.
                    if (edit.CompletedWithErrors && edit.Error != null)
                    {
                        await DisplayAlert("Info!", "Request Action Not Updated Successfully".ToString(), "OK");
                    }
                    else
                    {
                        await DisplayAlert("Info!", "Request Action Updated Successfully".ToString(), "OK");
                    }
                }
            }
            DisplayLoading(false);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayLoading(false);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Builds the list of active technicians from the Technician layer. Features with an empty Role
    /// get Technician in memory. Only features with a non-empty name become entries, holding object
    /// id and name. Returns null when the query finds nothing or anything throws, and otherwise a
    /// list that may be empty.
    /// </summary>
    private async Task<List<FieldSeeker.Models.Technician>> GetTechnicianList()
    {
        Map objMap = WebMapModel.Webmap;
        FieldSeeker.Models.Technician objTechnicianTable = null;
        List<FieldSeeker.Models.Technician> ObjTechnicianList = null;
        try
        {
            await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(AppSetting.Layers.Technician, objMap);
            ServiceFeatureTable _serviceFeatureTable = await FieldSeekerMAUI.Helpers.Common.GetServiceFeatureTableByName(AppSetting.Layers.Technician, objMap);
            QueryParameters query = new QueryParameters();
            // Selects rows whose Active field is the string '1' and whose Role field is
            // 'Technician', for example Active = '1' AND Role = 'Technician' when those are the
            // configured field names.
            query.WhereClause = AppSetting.Field.Active + " = '" + 1.ToString() + "'" + " AND " + AppSetting.Field.Role + " = 'Technician'";
            query.ReturnGeometry = false;
            var featurequeryresult = await _serviceFeatureTable.QueryFeaturesAsync(query, QueryFeatureFields.LoadAll);
            var serviceRequestFeatures = featurequeryresult.ToList();
            if (serviceRequestFeatures.Any())
            {
                ObjTechnicianList = new List<FieldSeeker.Models.Technician>();
                foreach (Feature feature in serviceRequestFeatures)
                {
                    // The Role default is set on the local feature object only, and nothing is
                    // written back.
                    if (feature.GetAttributeValue(AppSetting.Field.Role) == null || feature.GetAttributeValue(AppSetting.Field.Role).ToString() == "")
                    {
                        feature.Attributes[AppSetting.Field.Role] = "Technician";
                    }
                    objTechnicianTable = new FieldSeeker.Models.Technician();
                    if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                    {
                        objTechnicianTable.OBJECTID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            objTechnicianTable.NAME = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }
                        ObjTechnicianList.Add(objTechnicianTable);
                    }
                }
            }
            return ObjTechnicianList;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            return null;
        }
    }
    
    /// <summary>
    /// Shows the attachment count on CountBtn. An empty dictionary shows 0, the same text
    /// Count.ToString gives. A null dictionary or button leaves the text as it is.
    /// </summary>
    public void SetImageCount()
    {
        try
        {
            if (ObjImageStreamDictionaryLis != null && CountBtn != null)
            {
                CountBtn.Text = string.Empty;
                CountBtn.Text = ObjImageStreamDictionaryLis.Count == 0 ? "0" : ObjImageStreamDictionaryLis.Count.ToString();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }        
    
    /// <summary>
    /// Swaps the expander icon between plus and cross, each with light and dark variants, and keeps
    /// its size at 30 by 30.
    /// </summary>
    private void dynamicFloater_ExpandedChanged(object? sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        if (dynamicFloater.IsExpanded != true)
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
        else
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            expanderImage.HeightRequest = 30;
            expanderImage.WidthRequest = 30;
        }
    }

    /// <summary>
    /// Re-sorts the attachments and opens the gallery only when there is at least one.
    /// </summary>
    private void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
        {

            CreateImagGallery();

        }
    }

    /// <summary>
    /// Outside Create mode, a count text of 0 shows a no-attachment alert. Any other count, and
    /// every tap in Create mode, goes to AddMedia. AddMedia opens the gallery when attachments
    /// exist and otherwise offers the add menu.
    /// </summary>
    private void AttachmentOption_Tapped(object sender, TappedEventArgs e)
    {
        if (Featuresmode != FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
        {
            if (CountBtn.Text == "0")
            {
                DisplayAlert("Attachment not found!", "No attachment available for this location", "OK");
            }
            else
            {
                AddMedia();
            }
        }
        else
        {
            AddMedia();
        }
        
    }

    /// <summary>
    /// Opens the gallery when attachments exist, unless isInside is true. The gallery's Add button
    /// passes true to reach the add menu directly. The menu answer is matched by position in
    /// AppConstant.fileOptions: 0 takes a picture, and 1 to 4 set the allowed extensions for
    /// videos, PDF, documents or spreadsheets and open the file picker. An answer not in the list
    /// gives -1 and matches no case.
    /// </summary>
    private async void AddMedia(bool isInside = false)
    {        
        if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0 && isInside== false)
        {
            CreateImagGallery();
        }
        else
        {
            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Choose", "Cancel", null, AppConstant.fileOptions);
            if (action == "Cancel")
            {
                return;
            }
            int index = AppConstant.fileOptions.ToList().IndexOf(action);
            // Cleared before each choice, so only the chosen category's extensions are accepted.
            fileExtension.Clear();
            switch (index)
            {
                case 0:
                    TakePicture();
                    break;
                case 1:
                    {
                        fileExtension.Add("MP4");
                        fileExtension.Add("AVI");
                        fileExtension.Add("MOV");
                        AddPDF();
                    }
                    break;
                case 2:
                    {
                        fileExtension.Add("PDF");
                        AddPDF();
                    }
                    break;
                case 3:
                    {
                        fileExtension.Add("DOC");
                        fileExtension.Add("DOCX");
                        fileExtension.Add("RTF");
                        fileExtension.Add("TXT");

                        AddPDF();
                    }
                    break;
                case 4:
                    {
                        fileExtension.Add("XLS");
                        fileExtension.Add("XLSX");
                        fileExtension.Add("CSV");

                        AddPDF();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Adds a picked file as an attachment. The extension is the text after the last dot,
    /// lowercased, so report.final.PDF gives pdf, and a name without a dot is compared whole. A
    /// type outside fileExtension is refused with an alert. The stored name is the current
    /// date-time text plus the extension in upper case, which keeps AddImageToImageLayout's
    /// case-sensitive checks on the document branch.
    /// </summary>
    private async void AddPDF()
    {
        try
        {
            string savefilepath = string.Empty;
            string checkFileExtension = string.Empty;

            var result = await FilePicker.PickAsync();
            if (result == null)
            {
                return;
            }
            string[] extention = result.FileName.Split('.');
            checkFileExtension = extention[extention.Length - 1];
            checkFileExtension = checkFileExtension.ToLower();
            bool isAccept = false;
            for (int i = 0; i < fileExtension.Count; i++)
            {
                if (checkFileExtension == fileExtension[i].ToLower())
                {
                    isAccept = true;
                    break;
                }
            }
            if (!isAccept)
            {
                await DisplayAlert("Info!", "Wrong File Type is Selected", "OK");
                return;
            }
            var stream = await result.OpenReadAsync();
            MemoryStream memoryStream = new MemoryStream();
            // The whole file is copied into memory. The same MemoryStream is kept in the
            // dictionary, and its bytes feed the gallery row.
            stream.CopyTo(memoryStream);
            byte[] memoryByteArray = memoryStream.ToArray();



            savefilepath = result.FullPath;
            string filename = FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + "." + checkFileExtension.ToUpper();
            // The stream dictionary is updated first, so a repeated name throws here, before the
            // count, the layout or the path map change.
            ObjImageStreamDictionaryLis.Add(filename, memoryStream);
            ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            SetImageCount();
            AddImageToImageLayout(filename, memoryByteArray);
            ObjImageFilePath.Add(filename, savefilepath);


        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Asks camera or gallery. The index follows AppConstant.MediaOptions, 0 for camera and 1 for
    /// gallery, and any other answer does nothing.
    /// </summary>
    private async void TakePicture()
    {
        try
        {
            IsUpdate = true;
            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
            if (action == "Cancel")
            {
                return;
            }
            int index = AppConstant.MediaOptions.ToList().IndexOf(action);
            switch (index)
            {
                // Camera
                case 0:
                    TakePictureByCamera();
                    break;
                // Gallery  
                case 1:
                    TakePictureFromGallery();
                    break;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Adds a gallery photo. The name is the PointLocation layer name plus the current date-time
    /// text plus .png, whatever the source format. The recorded path joins the cache directory and
    /// the picked file name, and this method writes no file there.
    /// </summary>
    private async void TakePictureFromGallery()
    {
        try
        {
            var savefilepath = string.Empty;
            await Task.Delay(100);
            {
                var result = await MediaPicker.PickPhotoAsync();

                if (result == null)
                    return;

                var stream = await result.OpenReadAsync();
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                byte[] memoryByteArray = memoryStream.ToArray();

                savefilepath = System.IO.Path.Combine(FileSystem.CacheDirectory, result.FileName);
                string filename = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
                ObjImageStreamDictionaryLis.Add(filename, memoryStream);
                ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(filename, memoryByteArray);
                ObjImageFilePath.Add(filename, savefilepath);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Same as the gallery path but captures a new photo, and only on iOS or Android. On other
    /// platforms it returns after the delay without doing anything.
    /// </summary>
    private async void TakePictureByCamera()
    {
        try
        {
            var savefilepath = string.Empty;
            await Task.Delay(100);
            if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.Android)
            {
                var result = await MediaPicker.CapturePhotoAsync();

                if (result == null)
                    return;

                var stream = await result.OpenReadAsync();
                MemoryStream memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                byte[] memoryByteArray = memoryStream.ToArray();

                savefilepath = System.IO.Path.Combine(FileSystem.CacheDirectory, result.FileName);
                string filename = AppSetting.Layers.PointLocation + FieldSeekerMAUI.Helpers.Common.GetCurrentDateTime().ToString() + ".png";
                ObjImageStreamDictionaryLis.Add(filename, memoryStream);
                ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
                SetImageCount();
                AddImageToImageLayout(filename, memoryByteArray);
                ObjImageFilePath.Add(filename, savefilepath);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Opens the gallery when attachments exist. Otherwise the camera-or-gallery menu appears only
    /// when IsEditAttachment is true.
    /// </summary>
    private async void EditPicture()
    {
        try
        {
            IsUpdate = true;
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                CreateImagGallery();
            }
            else
            {
                if (IsEditAttachment == true)
                {
                    string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
                    if (action == "Cancel")
                    {
                        return;
                    }
                    int index = AppConstant.MediaOptions.ToList().IndexOf(action);
                    switch (index)
                    {
                        // Camera  
                        case 0:
                            TakePictureByCamera();
                            break;
                        // Gallery  
                        case 1:
                            TakePictureFromGallery();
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
    /// Same camera-or-gallery choice as TakePicture, and it also marks the page as updated.
    /// </summary>
    private async void CaptureImage()
    {
        try
        {
            IsUpdate = true;
            string action = await FieldSeeker.Helpers.CurrentPage.Instance.DisplayActionSheet("Take Picture", "Cancel", null, AppConstant.MediaOptions);
            if (action == "Cancel")
            {
                return;
            }
            int index = AppConstant.MediaOptions.ToList().IndexOf(action);
            switch (index)
            {
                // Camera 
                case 0:
                    TakePictureByCamera();
                    break;
                // Gallery 
                case 1:
                    TakePictureFromGallery();
                    break;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Rebuilds the gallery layout from the current attachments and pushes it, inside a ScrollView,
    /// as a new page. The push is not awaited. Items added later through AddImageToImageLayout go
    /// into this same layout.
    /// </summary>
    public void CreateImagGallery()
    {
        try
        {
            CreateImageGalleryView();
            ContentPage ObjContentPage = new ContentPage()
            {
                
                Title = "Image Gallery",
                Content = new ScrollView
                {
                    Content = ImageLayout
                }
            };
            Navigation.PushAsync(ObjContentPage, true);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Creates a fresh ImageLayout with Add and Done buttons, then one row per attachment after
    /// sorting. A name counts as a document when its lowercase form contains any of the listed
    /// extension strings anywhere, and is shown as a label. Other names are shown as a 150 by 150
    /// thumbnail. The Add button and every delete button are visible only in Create mode. The
    /// shared tap recognizer is subscribed once, after the loop.
    /// </summary>
    public void CreateImageGalleryView()
    {
        try
        {
            ImageLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(10, 50, 10, 10)
            };

            var ButtonsStacklayout = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 10, 10, 10),
                Children =
                {
                            new Button
                            {
                                Text = "Add",
                                HorizontalOptions = LayoutOptions.Start,
                                Command = new Command(() =>
                                {
                                    AddMedia(true);
                                }),
                                IsVisible = (Featuresmode != FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString()) ? false : true
                            },
                    new Button
                    {
                        Text = "Done",
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Command = new Command(() =>
                        {
                            Navigation.PopAsync();
                        })
                    }
                }
            };

            ImageLayout.Add(ButtonsStacklayout);
            ObjImageStreamDictionaryLis = FieldSeekerMAUI.Helpers.Common.SortImageDictionary(ObjImageStreamDictionaryLis);
            if (ObjImageStreamDictionaryLis != null && ObjImageStreamDictionaryLis.Count > 0)
            {
                SetImageCount();
                GalleryImageTapGestureRecognizer = new TapGestureRecognizer();
                // Iterates over a ToList copy, so the dictionary itself is not enumerated while
                // rows are built.
                foreach (KeyValuePair<string, MemoryStream> item in ObjImageStreamDictionaryLis.ToList())
                {
                    if (item.Key.ToLower().Contains("pdf") || item.Key.ToLower().Contains("doc") || item.Key.ToLower().Contains("docx") || item.Key.ToLower().Contains("txt") || item.Key.ToLower().Contains("rtf") || item.Key.ToLower().Contains("xls") || item.Key.ToLower().Contains("xlsx") || item.Key.ToLower().Contains("csv") || item.Key.ToLower().Contains("mp4")
                        || item.Key.ToLower().Contains("avi") || item.Key.ToLower().Contains("mov"))
                    {
                        var ObjStackLayout = new StackLayout()
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(10, 10, 10, 10),
                            ClassId = item.Key

                        };
                        var Objlabel = new Label()
                        {
                            ClassId = item.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            FontSize = 12,
                            Text = item.Key + "   ",

                        };
                        var ObjDeleteImage = new ImageButton
                        {
                            ClassId = item.Key,
                            IsVisible = (Featuresmode != FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString()) ? false : true,
                            BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",

                        };
                        ObjDeleteImage.Clicked += BTNDelete_Clicked;
                        ObjStackLayout.Children.Add(Objlabel);
                        ObjStackLayout.Children.Add(ObjDeleteImage);
                        ImageLayout.Add(ObjStackLayout);
                        Objlabel.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                    else
                    {
                        var ObjStackLayout = new StackLayout()
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            Margin = new Thickness(100, 10, 10, 10),
                            ClassId = item.Key

                        };
                        // The source factory copies the stored bytes into a new stream each time
                        // it is called, so the stored stream is never handed to the image.
                        var ObjImage = new Image
                        {
                            Source = ImageSource.FromStream(() => new MemoryStream(item.Value.ToArray())),
                            HeightRequest = 150,
                            WidthRequest = 150,
                            ClassId = item.Key,
                            HorizontalOptions = LayoutOptions.Center,
                            Aspect = Aspect.AspectFill
                        };
                        var ObjDeleteImage = new ImageButton
                        {
                            ClassId = item.Key,
                            IsVisible = (Featuresmode != FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString()) ? false : true,
                            BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGray,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Start,
                            Source = "cross_in_circle.png",

                        };
                        ObjDeleteImage.Clicked += BTNDelete_Clicked;
                        ObjStackLayout.Children.Add(ObjImage);
                        ObjStackLayout.Children.Add(ObjDeleteImage);
                        ImageLayout.Add(ObjStackLayout);
                        ObjImage.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                    }
                }
                GalleryImageTapGestureRecognizer.Tapped += OnTapGestureRecognizerTapped_Tapped;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
     
    /// <summary>
    /// Finds the row whose ClassId matches the tapped button among ImageLayout's direct StackLayout
    /// children and removes it from the gallery. It then drops the entry from the attachment
    /// dictionary, records the name in DeleteImageList and refreshes the count. The name is
    /// appended to DeleteImageList even when it is already gone from the dictionary.
    /// </summary>
    private void BTNDelete_Clicked(object sender, EventArgs e)
    {
        try
        {
            StackLayout StackLayout = null;
            ImageButton ObjImageButton = (ImageButton)sender;
            foreach (var item in ImageLayout.Children)
            {
                if (item.GetType().Name == "StackLayout")
                {
                    StackLayout ItemStackLayout = (StackLayout)item;
                    if (ItemStackLayout.ClassId == ObjImageButton.ClassId)
                    {
                        StackLayout = ItemStackLayout;
                    }
                }
            }
            if (StackLayout != null)
            {
                ImageLayout.Children.Remove(StackLayout);
            }
            ObjImageStreamDictionaryLis.Remove(ObjImageButton.ClassId);
            DeleteImageList.Add((ObjImageButton.ClassId));
            SetImageCount();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message); 
        }
    }
    /// <summary>
    /// Searches a layout tree for an ImageButton with the sender's ClassId, recursing into nested
    /// StackLayouts, and removes any match from ImageLayout's children. The dictionary removal, the
    /// DeleteImageList append and the count refresh run at the end of every call, nested ones
    /// included.
    /// </summary>
    private void FindAndManipulateImageButton(StackLayout parent, object sender)
    {
        ImageButton ObjImageButton = (ImageButton)sender;
        foreach (var child in parent.Children)
        {
            if (child is ImageButton imageButton)
            {
                if (((ImageButton)child).ClassId == ObjImageButton.ClassId)
                {
                    ImageLayout.Children.Remove(child);

                }
                Console.WriteLine("ImageButton found and event handler added.");
            }
            else if (child is StackLayout innerStackLayout)
            {
                FindAndManipulateImageButton(innerStackLayout, sender); // Recursive call
            }
        }
        ObjImageStreamDictionaryLis.Remove(ObjImageButton.ClassId);
        DeleteImageList.Add((ObjImageButton.ClassId));
        SetImageCount();
    }
    /// <summary>
    /// Opens an attachment from the gallery. A Label means a document: the extension comes from the
    /// name's suffix, and the bytes are written to the cache directory as the name, a dot and that
    /// extension. A stored name X.PDF is written as X.PDF.pdf. PDFs open in a pushed WebView, other
    /// types through the system launcher. An Image opens full size on a new page with an Exit
    /// button. A name missing from the dictionary makes the [0] index throw, and the message is
    /// shown.
    /// </summary>
    private async void OnTapGestureRecognizerTapped_Tapped(object sender, EventArgs e)
    {
        try
        {
            if (sender is Label)
            {
                Label label = sender as Label;
                string ext = string.Empty;
                var objImage = ObjImageStreamDictionaryLis.Where(x => x.Key == label.ClassId).FirstOrDefault();
                string saveFileWithExtension = objImage.Key;

                if (label.ClassId.ToLower().EndsWith("MP4".ToLower()) || label.ClassId.ToLower().EndsWith("MOV".ToLower()) || label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("MP4".ToLower()))
                    {
                        ext = "mp4";
                    }
                    else if (label.ClassId.ToLower().EndsWith("MOV".ToLower()))
                    {
                        ext = "mov";
                    }
                    else if (label.ClassId.ToLower().EndsWith("AVI".ToLower()))
                    {
                        ext = "avi";
                    }
                }
                // The suffix checks compare lowercased text, so the upper-case names from AddPDF
                // match too.
                if (label.ClassId.ToLower().EndsWith("DOC".ToLower()) || label.ClassId.ToLower().EndsWith("DOCX".ToLower()) || label.ClassId.ToLower().EndsWith("RTF".ToLower()) || label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("DOCX".ToLower()))
                    {
                        ext = "docx";
                    }
                    else if (label.ClassId.ToLower().EndsWith("DOC".ToLower()))
                    {
                        ext = "doc";
                    }
                    else if (label.ClassId.ToLower().EndsWith("RTF".ToLower()))
                    {
                        ext = "rtf";
                    }
                    else if (label.ClassId.ToLower().EndsWith("TXT".ToLower()))
                    {
                        ext = "txt";
                    }
                }
                if (label.ClassId.ToLower().EndsWith("XLS".ToLower()) || label.ClassId.ToLower().EndsWith("XLSX".ToLower()) || label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                {
                    if (label.ClassId.ToLower().EndsWith("XLSX".ToLower()))
                    {
                        ext = "xlsx";
                    }
                    else if (label.ClassId.ToLower().EndsWith("XLS".ToLower()))
                    {
                        ext = "xls";
                    }
                    else if (label.ClassId.ToLower().EndsWith("CSV".ToLower()))
                    {
                        ext = "csv";
                    }
                }
                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    ext = "pdf";
                }
                // With no recognised suffix, ext stays empty and the file is written with a
                // trailing dot.
                string filename = Path.Combine(FileSystem.CacheDirectory, saveFileWithExtension + "." + ext);
                var ObjImageArray = ObjImageStreamDictionaryLis.Where(x => x.Key == label.ClassId).ToList();
                File.WriteAllBytes(filename, ObjImageArray[0].Value.ToArray());
                if (label.ClassId.ToLower().EndsWith("PDF".ToLower()))
                {
                    var webView = new WebView();
                    // The WebView loads the written file through its file URI.
                    webView.Source = new UrlWebViewSource { Url = new Uri(filename).AbsoluteUri };
                    ContentPage ObjContentPage = new ContentPage()
                    {
                        Title = "PDFViewer",
                        Content = webView
                    };
                    // The PDF page is pushed on the main page's navigation stack.
                    await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PushAsync(ObjContentPage, true);
                }
                else
                {
                    await Launcher.Default.OpenAsync(new OpenFileRequest(saveFileWithExtension + "." + ext, new ReadOnlyFile(filename)));
                }
            }
            else
            {
                var ImageObj = (Microsoft.Maui.Controls.Image)sender;
                StackLayout ObjStackLayout = new StackLayout();
                var bytearray = ObjImageStreamDictionaryLis.Where(x => x.Key == ImageObj.ClassId).ToList();
                var child = new StackLayout()
                {
                    Spacing = 0,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10, 10, 10, 10),
                    Children =
                    {
                        new Button
                        {
                            Text = "Exit",
                            HorizontalOptions = LayoutOptions.EndAndExpand,
                            Command = new Command(() =>
                            {
                                Done();
                            })
                        }
                    }
                };
                var image = new Image
                {
                    Source = ImageSource.FromStream(() => new MemoryStream(bytearray[0].Value.ToArray()))
                };
                ObjStackLayout.Children.Add(child);
                ObjStackLayout.Children.Add(image);
                Page page = new ContentPage()
                {
                    Content = ObjStackLayout
                };
                page.Title = "Image Gallery";
                // The image page is pushed on this page's navigation, so the pop in Done returns
                // to the gallery.
                await Navigation.PushAsync(page, true);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            FieldSeekerMAUI.Helpers.Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Pops the full-size image page unless the page is busy, as set by DisplayLoading.
    /// </summary>
    public void Done()
    {
        if (!this.serviceRequestPageViewModel.IsBusy)
        {
            Navigation.PopAsync();
            return;
        }
    }
    /// <summary>
    /// Adds one item to an open gallery layout. When the gallery has not been built yet, nothing is
    /// added here, and the item appears the next time CreateImageGalleryView runs. The checks are
    /// case-sensitive on upper-case tokens, so names from AddPDF take the label branch. Delete
    /// buttons added here are visible in every mode.
    /// </summary>
    public void AddImageToImageLayout(string ClassID, byte[] ImgBytArray)
    {
        try
        {
            if(!ClassID.Contains("PDF") && !ClassID.Contains("DOC") && !ClassID.Contains("DOCX") && !ClassID.Contains("RTF") && !ClassID.Contains("TXT") && !ClassID.Contains("XLS") && !ClassID.Contains("XLSX") && !ClassID.Contains("CSV") && !ClassID.Contains("MP4")      
                && !ClassID.Contains("AVI") && !ClassID.Contains("MOV"))
            {                
                if (ImageLayout != null)
                {
                    var ObjStackLayout = new StackLayout()
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(100, 10, 10, 10),
                        ClassId = ClassID
                    };
                    // The thumbnail reads from the byte array captured when the item was added.
                    var ObjImage = new Image
                    {
                        Source = ImageSource.FromStream(() => new MemoryStream(ImgBytArray)),
                        HeightRequest = 150,
                        WidthRequest = 150,
                        ClassId = ClassID,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        Aspect = Aspect.AspectFill
                    };
                    var ObjDeleteImage = new ImageButton
                    {
                        ClassId = ClassID,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.LightGray,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle.png",
                    };
                    ObjDeleteImage.Clicked += BTNDelete_Clicked;
                    ObjStackLayout.Children.Add(ObjImage);
                    ObjStackLayout.Children.Add(ObjDeleteImage);
                    ImageLayout.Children.Add(ObjStackLayout);
                    ObjImage.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }
            else
            {
                if (ImageLayout != null)
                {
                    var ObjStackLayout = new StackLayout()
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Margin = new Thickness(10, 10, 10, 10),
                        ClassId = ClassID
                    };
                    var Objlabel = new Label()
                    {
                        ClassId = ClassID,
                        HorizontalOptions = LayoutOptions.Center,
                        FontSize = 12,
                        Text = ClassID + "   ",
                    };
                    var ObjDeleteImage = new ImageButton
                    {
                        ClassId = ClassID,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Start,
                        Source = "cross_in_circle.png",
                    };
                    ObjDeleteImage.Clicked += BTNDelete_Clicked;
                    ObjStackLayout.Children.Add(Objlabel);
                    ObjStackLayout.Children.Add(ObjDeleteImage);
                    ImageLayout.Children.Add(ObjStackLayout);
                    Objlabel.GestureRecognizers.Add(GalleryImageTapGestureRecognizer);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Sets IsBusy on the view model; Done checks the same flag.
    /// </summary>
    public void DisplayLoading(bool IsLaoding)
    {
        try
        {
            this.serviceRequestPageViewModel.IsBusy = IsLaoding;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }

    /// <summary>
    /// Enables the whole form again, undoing the Information-mode lock, and focuses each editor
    /// whose field is REQFLDNOTES. Controls disabled one by one during binding keep their own
    /// isEnabled setting.
    /// </summary>
    private async void RequestFieldNotes_Clicked(object sender, TappedEventArgs e)
    {
        MainFormStackLayout.IsEnabled = true;
        List<CustomEditor> Editorlist = new List<CustomEditor>();
        foreach (var item in MainFormLayout.Children)
        {
            if (item.GetType().Name == "CustomEditor")
            {
                CustomEditor Editor = (CustomEditor)item;
                if (Editor.ClassId.Split('-')[0] == AppSetting.Field.REQFLDNOTES)
                {
                    Editor.Focus();
                }
            }
        }
    }

    public enum MessageType
    {
        Accepted,
        Rejected,
        ActionUpdate
    }
}
