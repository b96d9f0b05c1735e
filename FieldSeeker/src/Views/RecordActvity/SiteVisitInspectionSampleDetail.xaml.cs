/*
 * Builds an inspection sample form at run time from the ArcGIS field schemas and popup definitions
 * of the inspection sample and sample detail layers, then lets the user fill it in, save it or
 * delete the record. The constructor stores the caller's attribute dictionary, decides whether
 * deleting is allowed, and starts CreateFeaturesForm. That method adds one control per visible
 * field to MainFormLayout, then runs ApplyPrefillData and, outside create mode,
 * BindInformationDataToForm. Each generated control carries a ClassId of the form
 * name-type-nullable-editable, and binding, picker code lookup through ObjPickerHelperList and
 * SaveFeaturesData all find fields by that string. SaveFeaturesData turns the controls back into
 * typed attributes and hands them to a subscriber through one of two events, DeleteInformation
 * removes the sample with its related rows, and IsUpdate drives the data-loss prompts on back and
 * cancel.
 */
using CommunityToolkit.Maui.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeekerMAUI.Models;
using Microsoft.AppCenter.Crashes;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Primitives;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitInspectionSampleDetail : ContentPage
{
    /// <summary>
    /// Holds the label of the chip last tapped in Chkbox_CheckChanged, so a rejected selection can
    /// have its text colour put back.
    /// </summary>
    Label objLabel;
    List<string> SwitchCellSelectedValueList = new List<string>();
    /// <summary>
    /// Points at the XAML stack MainFormStackLayout; CreateFeaturesForm appends every generated
    /// control here, and binding, prefill and save find fields by walking its children in this
    /// order.
    /// </summary>
    StackLayout MainFormLayout;
    /// <summary>
    /// Shared out target for double.TryParse in SaveFeaturesData; it keeps the last parsed value
    /// between calls but is read only right after a successful parse.
    /// </summary>
    double Number;
    /// <summary>
    /// Date and time pickers met while SaveFeaturesData walks the form; the date case reads an
    /// ObjTimePicker left by an earlier time picker, and both are set to null after use.
    /// </summary>
    CustomDatePick ObjDatePicker;
    CustomTimePick ObjTimePicker;
    List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    /// <summary>
    /// Text of the last delete outcome alert; it is reset to empty at the start of each delete
    /// attempt that passes the busy and edit checks.
    /// </summary>
    string AlertMessage = string.Empty;
    /// <summary>
    /// The caller's attribute dictionary itself, shared by reference. Besides field values it is
    /// read for keys such as PageTitle, FeaturesMode, InfoTitle, last_edited_date, last_edited_user
    /// and FeatureCenterPointGeometry.
    /// </summary>
    Dictionary<String, Object> ObjAttributesValueDictionary = new Dictionary<String, Object>();
    /// <summary>
    /// One entry per coded-value or technician option, with PickerType set to the owning picker's
    /// ClassId, PickerValue to the shown text and PickerCode to the stored code; binding maps code
    /// to text and save maps text back to code through it.
    /// </summary>
    List<PickerHelper> ObjPickerHelperList;
    /// <summary>
    /// True only when FeaturesMode is Create; while it is false, CreateFeaturesForm fills the form
    /// from the attribute dictionary.
    /// </summary>
    bool IsInfoMode;
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    Label DateLabel;
    /// <summary>
    /// Dirty flag: set by the change handlers and by SaveFeaturesData, cleared in OnAppearing, and
    /// read by the back and cancel handlers to decide whether to ask before discarding input.
    /// </summary>
    private bool IsUpdate;
    /// <summary>
    /// Serves as BindingContext, so its IsBusy drives the page's busy indicator; DeleteInformation
    /// also reads IsBusy to refuse a second delete while work runs.
    /// </summary>
    RecordActivityViewModel recordActivityViewModel { get; set; }
    /// <summary>
    /// Set from the constructor argument. When false, entries, editors and date fields are created
    /// disabled, Submit does nothing, and the constructor shows the floater and delete frame while
    /// disabling ApplyButton.
    /// </summary>
    bool isEditSiteVisit = false;
    /// <summary>
    /// Character limit of the FIELDSPECIES field, taken from its schema length and used to cap the
    /// combined length of chosen species names.
    /// </summary>
    int fieldSpeciesItemLength = 0;
    /// <summary>
    /// True only when the record was last edited on the current local day by the logged-in user;
    /// both delete paths check it.
    /// </summary>
    bool EdittableFlag = false;
    /// <summary>
    /// Holds the date-time picker most recently created in CreateFeaturesForm or read in
    /// SaveFeaturesData.
    /// </summary>
    CustomDateTimePicker ObjDateTimePicker;
    /// <summary>
    /// Species names chosen in the FIELDSPECIES chips: filled from the stored value during binding,
    /// updated on each chip tap, and joined with "| " by SaveFeaturesData.
    /// </summary>
    List<string> choicelist = new List<string>();

    /// <summary>
    /// Raised by SaveFeaturesData in create mode with the collected attributes; a subscriber is
    /// needed, since with none the raise throws and the catch shows the error.
    /// </summary>
    public event EventHandler<Dictionary<string, Object>> OnInspectionSampleDetail;

    /// <summary>
    /// Raised by SaveFeaturesData in every other mode, after one page pop, with the attributes plus
    /// the object id when the input has one.
    /// </summary>
    public event EventHandler<Dictionary<string, Object>> OnSampleUpdateSave;

    /// <summary>
    /// construtor
    /// </summary>
    /// <param name="AttributesDictionary"></param>
    public SiteVisitInspectionSampleDetail(Dictionary<String, Object> AttributesDictionary, bool _isEditSiteVisit = false)
    {
        try
        {
            InitializeComponent();
            // For busy indicator
            BindingContext = recordActivityViewModel = new RecordActivityViewModel();
            isEditSiteVisit = _isEditSiteVisit;
            // Outside edit mode the floater and delete frame are shown and ApplyButton is
            // disabled; in edit mode these three controls are left untouched.
            if (!isEditSiteVisit)
            {
                dynamicFloater.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
                ApplyButton.IsEnabled = false;
            }
            // Keeps the caller's dictionary itself, so later reads see any change the caller makes
            // to it.
            ObjAttributesValueDictionary = AttributesDictionary;            
            MainFormLayout = MainFormStackLayout;
            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {                
                this.Title = ObjAttributesValueDictionary["PageTitle"].ToString();
            }
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                // Compares the mode by its string form; a mode other than Create, or no mode key
                // at all, leaves IsInfoMode false, which makes CreateFeaturesForm bind stored
                // values.
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() ? true : false;
            }
            // Deleting is allowed only for a record edited today by the current user. Both stamps
            // are cut to midnight, so an edit at any time earlier today counts, while one made
            // late yesterday does not.
            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("last_edited_date") && ObjAttributesValueDictionary.ContainsKey("last_edited_user") && ObjAttributesValueDictionary["last_edited_date"] != null && ObjAttributesValueDictionary["last_edited_user"] != null)
            {
                DateTime CurrentDate = DateTime.Now;
                // The stored stamp has to be a DateTimeOffset; any other type makes the cast
                // throw, and the catch then skips BindForm, leaving the page without fields.
                DateTime LastEditedDate = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                // DateTimeOffset.DateTime drops the offset and yields an Unspecified kind, which
                // ToLocalTime treats as UTC when shifting it to device time.
                LastEditedDate = LastEditedDate.ToLocalTime();
                CurrentDate = new DateTime(CurrentDate.Year, CurrentDate.Month, CurrentDate.Day);
                LastEditedDate = new DateTime(LastEditedDate.Year, LastEditedDate.Month, LastEditedDate.Day);
                // The user check compares the stored editor name with LoggedUser.UserName by
                // exact, case-sensitive string equality.
                if (DateTime.Compare(CurrentDate, LastEditedDate) == 0 && ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                {
                    EdittableFlag = true;
                }
            }
            // BindForm is async void, so the constructor returns before the form is built;
            // CreateFeaturesForm raises IsBusy at its start so the indicator shows meanwhile.
            BindForm();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            // Clears the busy state so that a failed setup does not leave the indicator running.
            recordActivityViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// To bind the form.
    /// </summary>
    public async void BindForm()
    {
        // Awaited inside an async void method, so no caller can await completion;
        // CreateFeaturesForm catches and reports its own exceptions.
        await CreateFeaturesForm();
    }

    /// <summary>
    /// To create the form fields based on pop-up configurations.
    /// </summary>
    /// <returns></returns>
    public async Task CreateFeaturesForm()
    {
        try
        {
            // Set back to false on each return path below and in the catch.
            recordActivityViewModel.IsBusy = true;
            ObservableCollection<string> DropdownOptions = null;
            CustomEditor ObjEditor = null;
            CustomEntryField ObjEntry = null;
            // Detail-layer fields drive the null and empty checks below; sample-layer fields are
            // loaded alongside and shown ahead of them.
            IReadOnlyList<Field> ObjListFields = await Common.GetFieldsByLayerName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
            IReadOnlyList<Field> sampleListFields = await Common.GetFieldsByLayerName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
            if (ObjListFields == null)
            {
                // The alert is not awaited, so the page is popped at once rather than after the
                // user taps OK.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Info!", AppSetting.Layers.InspectionSampleDetail + "  feature layer doesn't exist", "OK");
                    this.Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }
            else if (ObjListFields.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Info!", AppSetting.Layers.InspectionSampleDetail + "  feature layer doesn't have any editable attributes", "OK");
                    this.Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            // Both layers need a popup definition, since it decides the order, label, visibility
            // and editability of each field.
            PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
            PopupDefinition sampleObjPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
            if (ObjPopupDefination == null || sampleObjPopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    this.Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }
            // Sorts each field list by its position in that layer's popup field list. Fields
            // missing from the popup get index -1 and move to the front, and OrderBy is stable, so
            // they keep their schema order. Example: popup order B, A over fields A, B, C gives C,
            // B, A.
            sampleListFields = sampleListFields.OrderBy(x => sampleObjPopupDefination.Fields.ToList().Select(y => y.FieldName).ToList().IndexOf(x.Name)).ToList();
            ObjListFields = ObjListFields.OrderBy(x => ObjPopupDefination.Fields.ToList().Select(y => y.FieldName).ToList().IndexOf(x.Name)).ToList();
            // Sample fields come first, then detail fields; a name present in both layers can
            // yield two controls, one per pass.
            var concatenated = sampleListFields.Concat(ObjListFields);

            //list to save the data into feature 
            ObjPickerHelperList = new List<PickerHelper>();
            // Reused across loop passes; each pass reassigns them when the matching popup
            // definition has fields.
            List<PopupField> listPopupFields = null;
            List<PopupField> listPopupFields2 = null;
            PickerHelper objPickerHelper = null;

            #region == ObjectId ==
            // Header for records that carry a name: a disabled plain Entry reading
            // InfoTitle(name), for example Sample(12), followed by a padded spacer. Being a plain
            // Entry, it is ignored by prefill, binding and saving, which match the custom control
            // types by name.
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
            {
                string ObjectIdFiledLabel = ObjAttributesValueDictionary["InfoTitle"]?.ToString() + "(" + ObjAttributesValueDictionary[AppSetting.Field.Name]?.ToString() + ")";
                StackLayout objParentStackLayout = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 10)
                };

                Frame objTextFrame = new Frame
                {
                    BorderColor = Colors.Transparent,
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6,
                    BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White,
                };

                Entry objTextLabel = new Entry
                {
                    Text = ObjectIdFiledLabel,
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                    BackgroundColor = Colors.Transparent,
                    IsEnabled = false,
                };
                objTextFrame.Content = objTextLabel;
                MainFormLayout.Children.Add(objTextFrame);
                MainFormLayout.Children.Add(objParentStackLayout);
            }
            #endregion == ObjectId ==


            #region dynamic form creation process


            // Makes the missing-required-field alert and page pop queue once, even when several
            // required fields are hidden.
            bool requiredFieldsAlertQueued = false;
            foreach (var item in concatenated)
            {
                // Becomes each control's ClassId. With the editable flag appended below it reads
                // name-type-nullable-editable, for example ZONE-Text-True-False; bool.ToString
                // gives True or False, which bind and save compare against. Split on '-', index 0
                // is the attribute key, 1 the type, 2 nullability and 3 editability.
                string fieldExtraProperty = item.Name + "-" + item.FieldType + "-" + item.IsNullable;
                // Schema editability applies only in edit mode; outside it every entry, editor and
                // date field is built disabled.
                bool IsEditable = isEditSiteVisit ? item.IsEditable : false;
                bool isPopField = false;
                if ((ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0) || (sampleObjPopupDefination != null && sampleObjPopupDefination.Fields.Count > 0))
                {
                    if (sampleObjPopupDefination != null && sampleObjPopupDefination.Fields.Count > 0)
                    {
                        listPopupFields2 = sampleObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                    }
                    if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                    {
                        listPopupFields = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                    }
                    // Detail-layer matches stay first and sample-layer matches are appended, so
                    // for a name defined in both popups the detail entry at index 0 decides
                    // visibility, editability and label.
                    if (listPopupFields2.Count > 0)
                    {
                        listPopupFields.AddRange(listPopupFields2);
                    }
                    // The popup, not the schema, decides here: apart from fieldtech below, a field
                    // with no popup entry is hidden and read-only.
                    isPopField = listPopupFields.Count > 0 ? listPopupFields[0].IsVisible : false;
                    IsEditable = listPopupFields.Count > 0 ? listPopupFields[0].IsEditable : false;
                    IsEditable = isEditSiteVisit ? IsEditable : false;
                    // Adds the fourth ClassId segment; later changes to IsEditable, such as the
                    // fieldtech override, do not reach this string.
                    fieldExtraProperty = fieldExtraProperty + "-" + IsEditable.ToString();
                    // For date fields the popup's date format is pushed into EsriDateFormat, whose
                    // TimeFormatType later decides whether the date picker gets a time part.
                    if (item.FieldType.ToString() == FieldType.Date.ToString() && listPopupFields.Count > 0)
                    {
                        var formatDate = listPopupFields[0].Format?.DateFormat;
                        EsriDateFormat.CreateDateFormat(formatDate?.ToString());
                    }
                }

                bool IsNullable = item.IsNullable;
                int Length = item.Length;
                // The label comes from the first popup entry, falling back to the schema alias.
                string FieldLabel = listPopupFields.Count > 0 ? listPopupFields?[0]?.Label : item.Alias;
                var dropdown = item.Domain;
                // A required sample field hidden in the popup makes the page alert and close once.
                // The loop still continues building the remaining controls.
                if ((!isPopField) && AppSetting.RequiredSampleFieldList.Contains(item.Name) && !requiredFieldsAlertQueued)
                {
                    requiredFieldsAlertQueued = true;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
                        this.Navigation.PopAsync();
                    });
                }
                // The technician field is always shown, whatever the popup says, while its ClassId
                // keeps the editability worked out above.
                if (item.Name.ToLower() == "fieldtech")
                {
                    isPopField = true;
                    IsEditable = true;
                }
                // Object id fields get no control even when the popup shows them.
                if (isPopField && item.FieldType != FieldType.OID)
                {
                    // A star marks fields that are non-nullable in the schema or listed as
                    // required sample fields.
                    if ((!IsNullable) || (AppSetting.RequiredSampleFieldList.Contains(item.Name)))
                    {
                        FieldLabel = FieldLabel + "*";
                    }
                    if (item.Name.ToLower() == "fieldtech")
                    {
                        #region == FIELDTECH - field Technician ==
                        // Technician options use the technician name as both code and display
                        // text, so the value saved for this field is the name string.
                        List<Technician> technicianList = await Common.GetFieldList();
                        DropdownOptions = new ObservableCollection<string>();
                        PickerHelper pickerHelper = null;
                        var lableField = FieldLabel.ToLower();
                        // Lowercases the label, then capitalizes the first letter and any letter
                        // after a period and whitespace. Example: FIELD TECH becomes field tech,
                        // then Field tech.
                        lableField = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture).Replace(lableField, s => s.Value.ToUpper());
                        // Index 0 is a placeholder; SaveFeaturesData treats an index of 0 or less
                        // as no choice.
                        DropdownOptions.Add("Select " + lableField);
                        foreach (Technician technician in technicianList)
                        {
                            DropdownOptions.Add(technician.NAME);
                            pickerHelper = new PickerHelper();
                            pickerHelper.PickerType = fieldExtraProperty;
                            pickerHelper.PickerCode = technician.NAME.ToString();
                            pickerHelper.PickerValue = technician.NAME.ToString();
                            ObjPickerHelperList.Add(pickerHelper);
                        }
                        CustomPicker ObjPicker = new CustomPicker()
                        {
                            Items = DropdownOptions,
                            ClassId = fieldExtraProperty,
                            Placeholder = "Select " + lableField,
                        };
                        ObjPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                        // Preselects the default technician from AppSetting.FieldTech; a name not
                        // in the list gives index -1, that is no selection.
                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList<string>().IndexOf(AppSetting.FieldTech);
                        MainFormLayout.Children.Add(ObjPicker);
                        #endregion
                        // Skips the generic dropdown and input handling below, and also the
                        // end-of-pass resets, which does no harm because both values are
                        // reassigned on the next pass.
                        continue;
                    }
                    else if (dropdown is CodedValueDomain)
                    {
                        DropdownOptions = new ObservableCollection<string>();
                        CodedValueDomain codedValueDmain = (CodedValueDomain)item.Domain;
                        var codedValues = codedValueDmain.CodedValues.ToList();
                        // When sorting is on, options follow display-name order rather than domain
                        // order; this changes shown indexes but not code lookup, which matches by
                        // text.
                        if (AppSetting.SortDomainValue)
                        {
                            codedValues = ((CodedValueDomain)item.Domain).CodedValues.OrderBy(x => x.Name).ToList();
                        }
                        if (codedValues != null)
                        {
                            // FIELDSPECIES gets no PickerHelper entries; its choices travel
                            // through choicelist and are joined into one string on save.
                            if (item.Name == "FIELDSPECIES")
                            {
                                fieldSpeciesItemLength = item.Length;
                                var choices = new List<string>();
                                foreach (var key in codedValues)
                                {
                                    choices.Add(key.Name.ToString());
                                }
                                // The group title is fixed text rather than the popup label, and
                                // the star added above is not shown for it.
                                MultiOption checkboxItems = new MultiOption("FIELD SPECIES", choices, null);
                                checkboxItems.ClassId = fieldExtraProperty;
                                checkboxItems.MultiOptionSelect += Chkbox_CheckChanged;
                                MainFormLayout.Children.Add(checkboxItems);
                            }
                            else
                            {
                                var pickerLabelField = FieldLabel.ToLower();
                                pickerLabelField = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture).Replace(pickerLabelField, s => s.Value.ToUpper());
                                DropdownOptions.Add("Select " + pickerLabelField);
                                // Each option adds a PickerHelper under this picker's ClassId, so
                                // display text and code can be converted both ways.
                                foreach (var key in codedValues)
                                {
                                    DropdownOptions.Add(key.Name);
                                    objPickerHelper = new PickerHelper();
                                    objPickerHelper.PickerType = fieldExtraProperty;
                                    objPickerHelper.PickerCode = key.Code.ToString();
                                    objPickerHelper.PickerValue = key.Name.ToString();
                                    ObjPickerHelperList.Add(objPickerHelper);
                                }
                                CustomPicker ObjPicker = new CustomPicker
                                {
                                    ClassId = fieldExtraProperty,
                                    Placeholder = "Select " + pickerLabelField,
                                    Items = DropdownOptions,
                                };
                                ObjPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                MainFormLayout.Children.Add(ObjPicker);
                            }
                        }
                    }
                    else
                    {
                        // A zero schema length becomes 4 before any control is built; single-line
                        // text entries use Length as their maximum character count.
                        Length = Length == 0 ? 4 : Length;
                        if (item.FieldType.ToString() == FieldType.Text.ToString())
                        {
                            //Comments
                            if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                // Descriptive fields named in AppSetting.Field get a multi-line
                                // editor with no length cap here; other text fields get a
                                // single-line entry.
                                ObjEditor = new CustomEditor
                                {
                                    ClassId = fieldExtraProperty,
                                    Placeholder = FieldLabel,
                                    isEnabled = IsEditable,
                                };
                                ObjEditor.TextChanged += ObjEditor_TextChanged;
                                MainFormLayout.Children.Add(ObjEditor);
                            }
                            else
                            {
                                ObjEntry = new CustomEntryField
                                {
                                    ClassId = fieldExtraProperty,
                                    Placeholder = FieldLabel,
                                    isEnabled = IsEditable,
                                };
                                Length = Length == 0 ? 5 : Length;
                                ObjEntry.Maxlength = Length;
                                ObjEntry.TextChanged += ObjEntry_TextChanged;
                                MainFormLayout.Children.Add(ObjEntry);
                            }
                        }
                        else if (item.FieldType.ToString() == FieldType.Date.ToString())
                        {
                            // When the popup date format includes a time format, the picker is
                            // created with its last flag true and seeded with the current time of
                            // day.
                            DateTime Selecteddate = DateTime.Now;
                            if (EsriDateFormat.TimeFormatType != null)
                            {
                                ObjDateTimePicker = Common.CreateCustomDateTimePicker(fieldExtraProperty, IsEditable, true, null, null, true);
                                ObjDateTimePicker.TimeValue = Selecteddate.TimeOfDay;
                            }
                            else
                            {
                                ObjDateTimePicker = Common.CreateCustomDateTimePicker(fieldExtraProperty, IsEditable, true, null, null, false);
                            }
                            ObjDateTimePicker.PlaceholdervValue = FieldLabel;
                            // Starts with the date grid hidden, so an untouched date field
                            // contributes nothing on save.
                            ObjDateTimePicker.IsDateTimeGridVisible = false;
                            MainFormLayout.Children.Add(ObjDateTimePicker);
                        }
                        else if (item.FieldType.ToString() == FieldType.Int16.ToString() || item.FieldType.ToString() == FieldType.Int32.ToString())
                        {
                            if (item.FieldType.ToString() == FieldType.Int16.ToString())
                            {
                                // Int16 fields: a numeric keyboard, a validation behaviour with
                                // limit 32767, and a range check on every change in
                                // OnEntry_16TypeChanged.
                                ObjEntry = new CustomEntryField
                                {
                                    ClassId = fieldExtraProperty,
                                    Placeholder = FieldLabel,
                                    isEnabled = IsEditable,
                                    Maxlength = 32767
                                };

                                ObjEntry.Placeholder = FieldLabel;
                                ObjEntry.KeyboardType = Keyboard.Numeric;
                                ObjEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumberValidationBehavior { MaxLength = 32767 });
                                ObjEntry.TextChanged += OnEntry_16TypeChanged;
                            }
                            else
                            {
                                // Int32 fields: the same setup with the limit raised to
                                // int.MaxValue and the range check done by OnEntry_32TypeChanged.
                                ObjEntry = new CustomEntryField
                                {
                                    ClassId = fieldExtraProperty,
                                    Placeholder = FieldLabel,
                                    isEnabled = IsEditable
                                };
                                ObjEntry.Placeholder = FieldLabel;
                                ObjEntry.KeyboardType = Keyboard.Numeric;
                                ObjEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumberValidationBehavior { MaxLength = int.MaxValue });
                                ObjEntry.TextChanged += OnEntry_32TypeChanged;
                            }
                            MainFormLayout.Children.Add(ObjEntry);
                        }
                        else if (item.FieldType.ToString() == FieldType.Float32.ToString() || item.FieldType.ToString() == FieldType.Float64.ToString())
                        {
                            ObjEntry = new CustomEntryField
                            {
                                ClassId = fieldExtraProperty,
                                Placeholder = FieldLabel,
                                isEnabled = IsEditable,
                                KeyboardType = Keyboard.Numeric,
                            };
                            ObjEntry.TextChanged += OnEntry_FloatTypeChanged;
                            // Float entries cap input at 8 characters for Float32 and 16 for
                            // Float64; the number itself is parsed only on save.
                            if (item.FieldType.ToString() == FieldType.Float32.ToString())
                            {
                                ObjEntry.Maxlength = 8;
                            }
                            else
                            {
                                ObjEntry.Maxlength = 16;
                            }
                            MainFormLayout.Children.Add(ObjEntry);
                        }
                    }
                }
                fieldExtraProperty = null;
                FieldLabel = null;
            }
            #endregion dynamic form creation process

            // Prefill runs before binding, so a stored value for the same field overwrites the
            // prefilled text.
            ApplyPrefillData(MainFormLayout);

            if (!IsInfoMode)//For Edit Mode or Correction Mode
            {
                // Stored values are copied into the controls, and picker and chip enablement is
                // set from isEditSiteVisit.
                BindInformationDataToForm(ObjAttributesValueDictionary);
            }
            recordActivityViewModel.IsBusy = false;

            // Clears the local references to schema and popup objects once the form is built.
            ObjPopupDefination = null;
            sampleObjPopupDefination = null;

            ObjListFields = null;
            sampleListFields = null;
            listPopupFields = null;
            listPopupFields2 = null;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
        }
    }

    /// <summary>
    /// Delete the inspection sample with respecive container and sample details.
    /// </summary>
    public async void DeleteInformation()
    {
        // Does nothing while busy or when the record was not edited today by the current user; the
        // busy check blocks a second delete while one runs.
        if (!recordActivityViewModel.IsBusy && EdittableFlag)
        {
            AlertMessage = "";
            try
            {
                // Nothing is deleted unless the user confirms.
                bool result = await this.DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel");
                if (result)
                {
                    recordActivityViewModel.IsBusy = true;
                    QueryParameters queryParams = new();
                    ServiceFeatureTable containerRelateTable = null, sampleTable = null, sampleDetailTable = null;
                    GeodatabaseFeatureTable containerRelateGeoTable = null, sampleGeoTable = null, sampleDetailGeoTable = null;
                    // Locates the sample by its global id. new Guid parses InsSample_ID and throws
                    // on a non-GUID value, caught below; its default lowercase form is wrapped in
                    // braces and UPPER, giving a clause like GlobalId = UPPER('{...}').
                    queryParams.WhereClause = AppSetting.Field.GlobalId + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.InsSample_ID].ToString()) + "}')";
                    // Offline, all three tables come from the offline map area's geodatabase;
                    // online, from the web map's service feature tables.
                    if (AppSetting.IsOffline)
                    {
                        sampleGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSample, AppSetting.OfflineMapArea);
                        containerRelateGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ContainerRelate, AppSetting.OfflineMapArea);
                        sampleDetailGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.InspectionSampleDetail, AppSetting.OfflineMapArea);
                    }
                    else
                    {
                        sampleTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSample, WebMapModel.Webmap);
                        containerRelateTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                        sampleDetailTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.InspectionSampleDetail, WebMapModel.Webmap);
                    }
                    FeatureQueryResult selectedFeatures;
                    if (AppSetting.IsOffline)
                    {
                        selectedFeatures = await sampleGeoTable.QueryFeaturesAsync(queryParams);
                    }
                    else
                    {
                        // Online queries load all fields so the GlobalId of each found sample can
                        // be read for the child queries.
                        selectedFeatures = await sampleTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    }
                    // With no matching sample, the loop and deletes are skipped and the success
                    // message below still shows.
                    if (selectedFeatures.Any())
                    {
                        FeatureQueryResult containerRelateSelectOptions = null;
                        // Children go before the parent: for each sample, its container-relate
                        // rows, then its sample-detail rows, and only after the loop the sample
                        // rows themselves.
                        foreach (var feature in selectedFeatures)
                        {
                            // The same QueryParameters object is reused, so each query overwrites
                            // the previous where clause.
                            queryParams.WhereClause = AppSetting.Field.INSPSAMPLEID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()) + "}')";
                            
                            if (AppSetting.IsOffline)
                            {
                                containerRelateSelectOptions = await containerRelateGeoTable.QueryFeaturesAsync(queryParams);
                            }
                            else
                            {
                                containerRelateSelectOptions = await containerRelateTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            }
                            var longFeatures = containerRelateSelectOptions.ToList();

                            // Offline deletes stay in the local geodatabase; online ones are
                            // pushed at once with ApplyEditsAsync and each result is checked.
                            if (AppSetting.IsOffline)
                            {
                                await containerRelateGeoTable.DeleteFeaturesAsync(longFeatures);
                            }
                            else
                            {
                                await containerRelateTable.DeleteFeaturesAsync(longFeatures);
                                var deleteCRResults = await containerRelateTable.ApplyEditsAsync();
                                foreach (var result1 in deleteCRResults)
                                {
                                    // A failed result stops the whole delete with an alert; edits
                                    // already applied to earlier tables stay applied.
                                    if (result1.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await this.DisplayAlert("Info!", AlertMessage, "OK");
                                        this.recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }

                            // Detail rows point to the sample through InsSample_ID, which is
                            // matched against the sample's GlobalId.
                            queryParams.WhereClause = AppSetting.Field.InsSample_ID + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()) + "}')";

                            if (AppSetting.IsOffline)
                            {
                                containerRelateSelectOptions = await sampleDetailGeoTable.QueryFeaturesAsync(queryParams);
                            }
                            else
                            {
                                containerRelateSelectOptions = await sampleDetailTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            }
                            var longCRFeatures = containerRelateSelectOptions.ToList();
                            if (AppSetting.IsOffline)
                            {
                                await sampleDetailGeoTable.DeleteFeaturesAsync(longCRFeatures);
                            }
                            else
                            {
                                await sampleDetailTable.DeleteFeaturesAsync(longCRFeatures);
                                var deleteSampleDetailResults = await sampleDetailTable.ApplyEditsAsync();
                                foreach (var result2 in deleteSampleDetailResults)
                                {
                                    if (result2.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await this.DisplayAlert("Info!", AlertMessage, "OK");
                                        this.recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                        }
                        // The sample rows are removed last, once every child table was cleared
                        // without an error.
                        if (AppSetting.IsOffline)
                        {
                            await sampleGeoTable.DeleteFeaturesAsync(selectedFeatures);
                        }
                        else
                        {
                            await sampleTable.DeleteFeaturesAsync(selectedFeatures);
                            var deleteResults = await sampleTable.ApplyEditsAsync();
                            foreach (var result3 in deleteResults)
                            {
                                if (result3.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                    await this.DisplayAlert("Info!", AlertMessage, "OK");
                                    this.recordActivityViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }
                    }
                    AlertMessage = "Feature deleted successfully.".ToString();
                    await this.DisplayAlert("Info!", AlertMessage, "OK");
                    this.recordActivityViewModel.IsBusy = false;
                    // Flags the review list to reload when it is shown again.
                    Common.IsToRefreshReviewTodaysWork = true;
                    // Trims the stack so that popping returns to the add-location page when it is
                    // on the stack, else to the review page. Each pass removes the page just below
                    // this one until the target sits directly beneath. Example: Root,
                    // AddNewLocation, A, B, this gives index 1 and count 5; B then A are removed,
                    // count drops to 3, and the pop lands on AddNewLocation.
                    if (Navigation.NavigationStack.Any(x => x.GetType() == typeof(AddLocation.AddNewLocation)))
                    {                        
                        var index = Navigation.NavigationStack.ToList().FindIndex(x => x is AddLocation.AddNewLocation);
                        while (index < (Navigation.NavigationStack.Count() - 2))
                        {
                            this.Navigation.RemovePage(this.Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                        }
                    }
                    else
                    {
                        // If the review page is not on the stack FindIndex returns -1, and the
                        // loop removes every page below this one.
                        var index = Navigation.NavigationStack.ToList().FindIndex(x => x is ReviewTodayWork.ReviewTodayWorkPage);
                        while (index < (Navigation.NavigationStack.Count() - 2))
                        {
                            this.Navigation.RemovePage(this.Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                        }
                    }
                    await this.Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                this.recordActivityViewModel.IsBusy = false;
            }
        }
    }

    /// <summary>
    /// Text change event for Apply Bug fix - Valid to show data loss message
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        IsUpdate = true;
    }

    /// <summary>
    /// Text change event for Apply Bug fix - Valid to show data loss message
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjEditor_TextChanged(object sender, object e)
    {
        // Any change in a generated editor marks the form dirty; the entry, float entry and picker
        // handlers nearby do the same.
        IsUpdate = true;
    }

    /// <summary>
    /// Text change event for Apply Bug fix - Valid to show data loss message
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnEntry_FloatTypeChanged(object sender, object e)
    {
        IsUpdate = true;
    }

    /// <summary>
    /// Text change event for Apply Bug fix - Valid to show data loss message
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjEntry_TextChanged(object sender, object e)
    {
        IsUpdate = true;
    }

    /// <summary>
    /// Text change event for Apply Bug fix - Valid to show data loss message
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        IsUpdate = true;
    }

    /// <summary>
    /// Back button click event override - For phone(event called from phone back button)
    /// </summary>
    /// <returns></returns>
    protected override bool OnBackButtonPressed()
    {
        try
        {
            // The prompt cannot be awaited here, so it is queued on the main thread; returning
            // true cancels the default back action, and the queued code pops the page itself after
            // confirmation.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                bool result = true;
                if (IsUpdate)
                {
                    result = await this.DisplayAlert("Info!", "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                }
                if (result)
                {
                    await this.Navigation.PopAsync(true);
                }
            });
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
        return true;
    }

    /// <summary>
    /// Binddata To All fields
    /// </summary>
    public void BindInformationDataToForm(Dictionary<String, Object> ObjAttributesValueDictionary, bool IsEnable = false)
    {
        try
        {
            // Holds the editability segment of a ClassId, not a field name.
            string FieldName = null;
            List<MultiOption> checkboxChildren = new List<MultiOption>();

            // Controls are matched by exact runtime type name, so a subclass of these controls is
            // not picked up.
            foreach (var MenifyChilds in MainFormLayout.Children)
            {
                if (MenifyChilds.GetType().Name == "MultiOption")
                {
                    MultiOption checkbox = (MultiOption)MenifyChilds;

                    checkboxChildren.Add(checkbox);
                }
            }
            if (checkboxChildren != null)
            {
                foreach (MultiOption checkbox in checkboxChildren)
                {
                    try
                    {
                        string classId = Convert.ToString(checkbox.ClassId);
                        string fieldName = classId == null ? "" : classId.Split('-')[0];
                        if (fieldName == "FIELDSPECIES")
                        {
                            object choicevalue = "";
                            // Chip selection is allowed only in edit mode.
                            checkbox.IsEnabled = isEditSiteVisit;
                            checkbox.IsMultioptionListEnabled = isEditSiteVisit;
                            // Throws when the dictionary lacks FIELDSPECIES; the per-group catch
                            // then moves on to the next group.
                            choicevalue = ObjAttributesValueDictionary[fieldName];
                            if (choicevalue != null)
                            {
                                // Stored species are split on '|' and each piece is trimmed,
                                // matching the "| " join in SaveFeaturesData. Example: A| B gives
                                // A and B.
                                string[] FieldValue = choicevalue.ToString().Split('|');
                                // Walks the chip layout: each FlexLayout holds Frames whose
                                // HorizontalStackLayout contains the chip Label; a label whose
                                // text equals a stored name is painted selected, white text on
                                // #D2121F, the colour Chkbox_CheckChanged reads as selected.
                                foreach (VerticalStackLayout vsl in checkbox.LogicalChildren)
                                {
                                    foreach (var flx in vsl.Children)
                                    {
                                        if (flx.GetType().Name == "FlexLayout")
                                        {
                                            FlexLayout fl2 = (FlexLayout)flx;
                                            foreach (Frame st2 in fl2.Children)
                                            {
                                                foreach (var t in (st2.Content as HorizontalStackLayout).Children)
                                                {
                                                    Label lb = t as Label;
                                                    if (t.GetType().Name == "Label")
                                                    {
                                                        foreach (string s in FieldValue)
                                                        {
                                                            string at = s;
                                                            if (lb.Text == at.Trim())
                                                            {
                                                                lb.TextColor = Colors.White;
                                                                st2.BackgroundColor = Color.FromArgb("#D2121F");
                                                                if (classId != null && classId.Contains("FIELDSPECIES"))
                                                                {
                                                                    // Adds each stored name to choicelist once, so
                                                                    // saving without changes writes the same set back.
                                                                    if (!choicelist.Contains(at.Trim()))
                                                                    {
                                                                        choicelist.Add(at.Trim());
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        fl2.IsVisible = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            // For each stored key every control is checked, so the cost grows with keys times
            // controls; a control is filled when its first ClassId segment equals the key.
            foreach (var item in ObjAttributesValueDictionary)
            {
                foreach (var item1 in MainFormLayout.Children)
                {
                    var typeName = item1.GetType().Name;
                    switch (typeName)
                    {
                        case "CustomEntryField":
                            CustomEntryField customEntry = (CustomEntryField)item1;

                            // Get the value of IsEditable for the current Entry
                            if (customEntry.ClassId.Contains("-"))
                            {
                                FieldName = customEntry.ClassId.Split('-')[3];
                            }
                            else
                            {
                                FieldName = "True";
                            }
                            // Both True and False pass, so a four-part entry is filled whatever
                            // its editability; an entry without '-' is treated as editable.
                            if ((FieldName.ToLower() == "True".ToLower() || FieldName.ToLower() == "False".ToLower()) && customEntry.ClassId.Split('-')[0] == item.Key)
                            {
                                customEntry.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                            }
                            break;
                        case "CustomEditor":
                            // Comments are left empty unless copying is turned on; continue here
                            // moves to the next control, not the next key.
                            if (item.Key.ToLower().ToString() == "comments" && !AppSetting.SiteVisitCopyComments)
                            {
                                continue;
                            }
                            CustomEditor customEditor = (CustomEditor)item1;

                            // Get the value of IsEditable for the current Entry
                            if (customEditor.ClassId.Contains("-"))
                            {
                                FieldName = customEditor.ClassId.Split('-')[3];
                            }
                            else
                            {
                                FieldName = "True";
                            }
                            if ((FieldName.ToLower() == "True".ToLower() || FieldName.ToLower() == "False".ToLower()) && customEditor.ClassId.Split('-')[0] == item.Key)
                            {
                                customEditor.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                            }
                            break;
                        case "CustomPicker":
                            CustomPicker ObjPicker = (CustomPicker)item1;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Maps the stored code back to display text: helper entries with
                                // this exact ClassId, then the one whose code string equals the
                                // stored value. Example: stored 2 matches code "2" named Open, so
                                // the picker selects Open's index.
                                List<PickerHelper> ObjPickerHelperListFiltered = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                if (ObjPickerHelperListFiltered.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                {
                                    ObjPickerHelperListFiltered = ObjPickerHelperListFiltered.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                    if (ObjPickerHelperListFiltered != null && ObjPickerHelperListFiltered.Count > 0)
                                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList<string>().IndexOf(ObjPickerHelperListFiltered[0].PickerValue);
                                }
                                // A matching picker is enabled only in edit mode, even when its
                                // value is empty.
                                ObjPicker.isEnabled = isEditSiteVisit;
                                Common.AddOrUpdateControl(ObjPicker);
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
    /// Validation for Int32 Length Limit
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            var value = sender as CustomEntryField;

            // Parsing as Int64 lets values just past the Int32 bounds be caught instead of
            // overflowing; when out of range the alert is not awaited and the last character is
            // removed. Example: 2147483648 becomes 214748364.
            if (value.Text.Length > 0)
            {
                var OldText = ((CustomEntryField)sender).Text;
                // Text that is not a whole number, such as a lone minus sign, makes Convert throw
                // into the catch, and the text is kept as typed.
                long intValue = Convert.ToInt64(value.Text);
                int maxvalue = Int32.MaxValue;
                int minValue = Int32.MinValue;
                if (intValue < minValue || intValue > maxvalue)
                {
                    this.DisplayAlert("Info!", "You can enter upto " + maxvalue, "OK");
                    value.Text = OldText.Remove(OldText.Length - 1);
                }
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Validation for Int16 Length Limit
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            var value = sender as CustomEntryField;

            if (value.Text.Length > 0)
            {
                var OldText = ((CustomEntryField)sender).Text;
                // The limits come from AppConstant; text beyond the Int32 range makes Convert
                // throw into the catch, so it is neither trimmed nor reported.
                int intValue = Convert.ToInt32(value.Text);
                Int32 maxvalue = AppConstant.Max16Value;
                Int32 minValue = AppConstant.Min16Value;
                if (intValue < minValue || intValue > maxvalue)
                {
                    this.DisplayAlert("Info!", "You can enter upto " + maxvalue, "OK");
                    value.Text = OldText.Remove(OldText.Length - 1);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Method to specify default value of each fields.
    /// </summary>
    /// <param name="ObjStackLayout"></param>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null && ObjStackLayout.Children.Count > 0)
            {
                // Only CustomEntryField children are prefilled, matched by the lowercased first
                // ClassId segment; each matched entry is disabled even when no value is found.
                foreach (CustomEntryField ObjEntry in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                {
                    switch (ObjEntry.ClassId.Split('-')[0].ToLower())
                    {
                        case "fieldtech":
                            ObjEntry.Text = LoggedUser.UserName;
                            // Disabling changes only the control; the ClassId still carries the
                            // popup editability, which decides whether SaveFeaturesData reads the
                            // entry.
                            ObjEntry.isEnabled = false;
                            break;
                        case "zone":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                                }
                            }
                            ObjEntry.isEnabled = false;
                            break;
                        case "zone2":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();
                                }
                            }
                            ObjEntry.isEnabled = false;
                            break;
                        case "locationname":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                                }
                            }
                            ObjEntry.isEnabled = false;
                            break;
                        // The qainsp_id entry is filled from the LOC_ID key.
                        case "qainsp_id":
                            if (ObjAttributesValueDictionary.Keys.Contains("LOC_ID"))
                            {
                                if (ObjAttributesValueDictionary["LOC_ID"] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary["LOC_ID"].ToString();
                                }
                            }
                            ObjEntry.isEnabled = false;
                            break;
                        case "loctype":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE))
                            {
                                if (ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                                {
                                    ObjEntry.Text = ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE].ToString();
                                }
                            }
                            ObjEntry.isEnabled = false;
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
    /// MultiOption select index changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void Chkbox_CheckChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            // The event argument is the tapped chip Frame, and its ClassId is the species name.
            Frame frame = (Frame)e;
            string SelectedItemId = frame.ClassId;
            foreach (var t in (frame.Content as HorizontalStackLayout).Children)
            {
                if (t.GetType().Name == "Label")
                {
                    objLabel = (Label)t;
                }
            }
            // A chip already painted #D2121F is handled as a new selection, any other colour as a
            // deselection.
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (choicelist.Count > 0)
                {
                    // Refuses a name that would push the summed length of chosen names past the
                    // field length, and repaints the chip as unselected. Example: limit 10, chosen
                    // names of lengths 3 and 2, new name of length 6 gives 11, so it is refused.
                    // The first choice skips this check.
                    if (choicelist.Sum(x => x.Length) + SelectedItemId.Length > fieldSpeciesItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await this.DisplayAlert("Information", "FieldSpecies-type field length limit has reached.", "Ok");
                        return;
                    }
                }
                choicelist.Add(SelectedItemId);
            }
            else
            {
                if (choicelist.Contains(SelectedItemId))
                {
                    choicelist.Remove(SelectedItemId);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Attribute required toggle button validation
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Cell_OnChanged(object sender, ToggledEventArgs e)
    {
        try
        {
            var Field = (sender as SwitchCell).ClassId.Split('-')[0].Trim();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Save/update the information base on edit mode and correct mode
    /// </summary>
    public async void SaveFeaturesData()
    {
        try
        {
            // Leaves the form marked dirty, so leaving after a validation alert still asks before
            // discarding input.
            IsUpdate = true;
            Dictionary<String, Object> attributes = new Dictionary<String, Object>();
            if (MainFormLayout != null)
            {
                // Controls are read in form order; the first empty mandatory entry, editor or
                // picker stops the save with an alert.
                foreach (var item in MainFormLayout.Children)
                {
                    string FieldName = string.Empty;
                    switch (item.GetType().Name)
                    {
                        case "CustomEntryField":
                            CustomEntryField currenctEntry = (CustomEntryField)item;

                            // Get the value of IsEditable for the current Entry
                            if (currenctEntry.ClassId.Contains("-"))
                            {
                                FieldName = currenctEntry.ClassId.Split('-')[3];
                            }
                            else
                            {
                                FieldName = "True";
                            }

                            // Read-only fields, whose fourth ClassId segment is not True, are left
                            // out of the attributes, though fallbacks below may still add some of
                            // them.
                            if (FieldName.ToLower() != "True".ToLower())
                            {
                                continue;
                            }

                            var inputValue = ((CustomEntryField)item).Text;
                            var splitBysign = ((CustomEntryField)item).ClassId.Split('-');

                            // Values are converted by the type segment. Example:
                            // DEPTH-Float64-True-True with text 2.5 adds DEPTH as the double 2.5;
                            // text that fails to parse as a double is skipped without a message.
                            if (inputValue != null && inputValue.Trim().Length > 0)
                            {
                                if (splitBysign[1].ToString() == FieldType.Float64.ToString() || splitBysign[1].ToString() == FieldType.Float32.ToString())
                                {
                                    if (!double.TryParse(inputValue, out Number))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        attributes.Add(splitBysign[0], Number);
                                    }
                                }
                                else if (splitBysign[1].ToString() == FieldType.Int16.ToString())
                                {
                                    // Convert.ToInt16 throws on text outside its range, which ends
                                    // the save in the catch with the error message shown.
                                    attributes.Add(splitBysign[0], Convert.ToInt16(inputValue));
                                }
                                else if (splitBysign[1].ToString() == FieldType.Int32.ToString())
                                {
                                    attributes.Add(splitBysign[0], Convert.ToInt32(inputValue));
                                }
                                else
                                {
                                    // Dictionary.Add throws on a repeated key, so one field name
                                    // held by two editable controls ends the save in the catch.
                                    attributes.Add(splitBysign[0], inputValue);//Feature
                                }
                            }
                            else
                            {
                                // A third segment of False means the schema forbids nulls, so an
                                // empty editable entry blocks the save.
                                if (splitBysign[2].ToString() == "False" && string.IsNullOrEmpty(inputValue))
                                {
                                    await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                    return;
                                }
                            }
                            break;
                        case "CustomEditor":
                            CustomEditor customEditor = (CustomEditor)item;

                            // Get the value of IsEditable for the current Entry
                            if (customEditor.ClassId.Contains("-"))
                            {
                                FieldName = customEditor.ClassId.Split('-')[3];
                            }
                            else
                            {
                                FieldName = "True";
                            }

                            if (FieldName.ToLower() != "True".ToLower())
                            {
                                continue;
                            }

                            inputValue = ((CustomEditor)item).Text;
                            splitBysign = ((CustomEditor)item).ClassId.Split('-');

                            // Editor text is stored unchanged as a string, including leading and
                            // trailing spaces.
                            if (inputValue != null && inputValue.Trim().Length > 0)
                            {
                                attributes.Add(splitBysign[0], inputValue);
                            }
                            else
                            {
                                if (splitBysign[2].ToString() == "False" && string.IsNullOrEmpty(inputValue))
                                {
                                    await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                    return;
                                }
                            }
                            break;
                        case "CustomPicker":
                            CustomPicker currenctPicker = (CustomPicker)item;
                            // Get the value of IsEditable for the current Entry
                            if (currenctPicker.ClassId.Contains("-"))
                            {
                                FieldName = currenctPicker.ClassId.Split('-')[3];
                            }
                            else
                            {
                                FieldName = "True";
                            }
                            if (FieldName.ToLower() != "True".ToLower())
                            {
                                continue;
                            }

                            CustomPicker ObjPicker = (CustomPicker)item;
                            int pickVal = ObjPicker.SelectedIndex;
                            var splitBy = ((CustomPicker)item).ClassId.Split('-');
                            // Index 0 is the placeholder and -1 means nothing chosen, so both
                            // count as empty.
                            if (pickVal > 0)
                            {
                                if (((CustomPicker)item).ClassId != null && ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
                                {
                                    // Maps the shown text back to its code through the helper
                                    // entries of this ClassId. Example: choosing Closed finds the
                                    // helper whose PickerValue is Closed and stores its PickerCode
                                    // converted to the field type, so "2" for an Int32 field
                                    // becomes 2.
                                    string PickerSelectedValue = ObjPicker.Items[ObjPicker.SelectedIndex];
                                    var ObjPickerHelperListFiltered = ObjPickerHelperList.Where(x => x.PickerType == ((CustomPicker)item).ClassId.ToString()).ToList();
                                    if (splitBy[1].ToString() == FieldType.Float32.ToString() || splitBy[1].ToString() == FieldType.Float64.ToString())
                                    {
                                        if (ObjPickerHelperListFiltered.Count > 0)
                                        {
                                            ObjPickerHelperListFiltered = ObjPickerHelperListFiltered.Where(y => y.PickerValue == PickerSelectedValue).ToList();

                                            if (!double.TryParse(ObjPickerHelperListFiltered[0].PickerCode, out Number))
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                attributes.Add(splitBy[0], Number);// Feature
                                            }
                                        }
                                    }
                                    else if (splitBy[1].ToString() == FieldType.Int16.ToString())
                                    {
                                        if (ObjPickerHelperListFiltered.Count > 0)
                                        {
                                            ObjPickerHelperListFiltered = ObjPickerHelperListFiltered.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            attributes.Add(splitBy[0], Convert.ToInt16(ObjPickerHelperListFiltered[0].PickerCode));// Feature
                                        }
                                    }
                                    else if (splitBy[1].ToString() == FieldType.Int32.ToString())
                                    {
                                        if (ObjPickerHelperListFiltered.Count > 0)
                                        {
                                            ObjPickerHelperListFiltered = ObjPickerHelperListFiltered.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            attributes.Add(splitBy[0], Convert.ToInt32(ObjPickerHelperListFiltered[0].PickerCode));
                                        }
                                    }
                                    else
                                    {
                                        if (ObjPickerHelperListFiltered.Count > 0)
                                        {
                                            ObjPickerHelperListFiltered = ObjPickerHelperListFiltered.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            attributes.Add(splitBy[0], ObjPickerHelperListFiltered[0].PickerCode);// Feature
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // An empty picker blocks saving only when the field is
                                // non-nullable; required sample fields are checked again after the
                                // loop.
                                if (splitBy[2].ToString().ToLower() == "False".ToLower())
                                {
                                    await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                    return;
                                }
                            }
                            break;
                        case "CustomDatePick":
                            {
                                // Date-only values become midnight local time converted to UTC;
                                // when a time picker was seen earlier, its time is added first.
                                ObjDatePicker = (CustomDatePick)item;
                                if (ObjDatePicker != null && ObjDatePicker.IsVisible)
                                {//if date is only exist get it
                                    var splitByfield = ((CustomDatePick)item).ClassId.Split('-').ToArray();
                                    DateTime datevalue = ObjDatePicker.DateValue;
                                    DateTime selecteddate = new DateTime(datevalue.Year, datevalue.Month, datevalue.Day);
                                    DateTime newdate = Convert.ToDateTime(selecteddate.ToString());
                                    newdate = newdate.ToUniversalTime();
                                    ObjDatePicker = null;
                                    if (ObjTimePicker != null)// get time value if time is also exist
                                    {
                                        // timevalue 
                                        selecteddate = new DateTime(datevalue.Year, datevalue.Month, datevalue.Day);
                                        selecteddate = selecteddate.Add(ObjTimePicker.Time);
                                        newdate = Convert.ToDateTime(selecteddate.ToString());
                                        newdate = newdate.ToUniversalTime();
                                        ObjTimePicker = null;
                                    }
                                    attributes.Add(splitByfield[0], newdate);
                                }
                                else if (ObjDatePicker == null)
                                {
                                    recordActivityViewModel.IsBusy = false;
                                    await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                    return;
                                }
                            }
                            break;
                        case "CustomDateTimePicker":
                            {
                                ObjDateTimePicker = (CustomDateTimePicker)item;
                                // Date-time values are read only when the grid is visible, that is
                                // after a date was picked. Example: a picked day at 14:30 on a
                                // device at UTC+2 is stored as 12:30 UTC.
                                if (ObjDateTimePicker.IsDateTimeGridVisible)
                                {//a date is shown only once it is picked
                                    DateTime datevalue = ObjDateTimePicker.DateValue;
                                    DateTime selecteddate = new DateTime(datevalue.Year, datevalue.Month, datevalue.Day);
                                    if (ObjDateTimePicker.IsTimeFrameVisible)
                                    {
                                        selecteddate = selecteddate.Add(ObjDateTimePicker.TimeValue);
                                    }
                                    attributes.Add(ObjDateTimePicker.ClassId.Split('-')[0], selecteddate.ToUniversalTime());
                                }
                            }
                            break;
                        case "CustomTimePick":
                            {
                                ObjTimePicker = (CustomTimePick)item;
                                if (ObjDatePicker != null && ObjDatePicker.IsVisible)
                                {//if date is only exist get it
                                    var splitByfield = ObjDatePicker.ClassId.Split('-');
                                    DateTime datevalue = ObjDatePicker.DateValue;
                                    DateTime selecteddate = new DateTime(datevalue.Year, datevalue.Month, datevalue.Day);
                                    DateTime newdate = Convert.ToDateTime(selecteddate.ToString());
                                    newdate = newdate.ToUniversalTime();
                                    ObjDatePicker = null;
                                    if (ObjTimePicker != null)// get time value if time is also exist
                                    {
                                        // timevalue 
                                        selecteddate = new DateTime(datevalue.Year, datevalue.Month, datevalue.Day);
                                        selecteddate = selecteddate.Add(ObjTimePicker.Time);
                                        newdate = Convert.ToDateTime(selecteddate.ToString());
                                        newdate = newdate.ToUniversalTime();
                                        ObjTimePicker = null;
                                    }
                                }
                            }
                            break;
                    }
                }
                string FieldSpecies = String.Empty;
                // Joins chosen species with "| ". Example: A, B and C become A| B| C.
                foreach (var item in choicelist)
                {
                    if (String.IsNullOrEmpty(FieldSpecies))
                    {
                        FieldSpecies = item;
                    }
                    else
                    {
                        FieldSpecies = FieldSpecies + "| " + item;
                    }
                }

                // Species are added only when no control already supplied FIELDSPECIES, and not at
                // all when none are chosen.
                if (!attributes.ContainsKey("FIELDSPECIES"))
                {
                    if (!string.IsNullOrEmpty(FieldSpecies))
                    {
                        attributes.Add("FIELDSPECIES", FieldSpecies);
                    }
                }

                // Each field in AppSetting.RequiredSampleFieldList must be present by now,
                // including FIELDSPECIES when it is listed.
                foreach (var requiredfield in AppSetting.RequiredSampleFieldList)
                {
                    if (!attributes.ContainsKey(requiredfield))
                    {
                        await this.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                        return;
                    }
                }

                // Fields no editable control supplied fall back to other values: technician from
                // AppSetting.FieldTech, location name from the record name, zones and InsObjectID
                // from the input, and QAInsp_ID from the record's GlobalId.
                if (!attributes.ContainsKey(AppSetting.Field.FieldTech))
                {
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                }
                if (!attributes.ContainsKey(AppSetting.Field.LOCATIONNAME))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name))
                    {
                        if (ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                        {
                            attributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.Name]!);
                        }
                    }
                }
                if (!attributes.ContainsKey(AppSetting.Field.Zone))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone))
                    {
                        if (ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                        {
                            attributes.Add(AppSetting.Field.Zone, ObjAttributesValueDictionary[AppSetting.Field.Zone]!);
                        }
                    }
                }
                if (!attributes.ContainsKey(AppSetting.Field.Zone2))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2))
                    {
                        if (ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                        {
                            attributes.Add(AppSetting.Field.Zone2, ObjAttributesValueDictionary[AppSetting.Field.Zone2]!);
                        }
                    }
                }
                if (!attributes.ContainsKey(AppSetting.Field.QAInsp_ID))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.GlobalId))
                    {
                        if (ObjAttributesValueDictionary[AppSetting.Field.GlobalId] != null)
                        {
                            attributes.Add(AppSetting.Field.QAInsp_ID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                        }
                    }
                }
                if (!attributes.ContainsKey(AppSetting.Field.InsObjectID))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.InsObjectID))
                    {
                        if (ObjAttributesValueDictionary[AppSetting.Field.InsObjectID] != null)
                        {
                            attributes.Add(AppSetting.Field.InsObjectID, ObjAttributesValueDictionary[AppSetting.Field.InsObjectID]);
                        }
                    }
                }
                // The centre point geometry is passed on under the key FeatureGeometry.
                if (ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
                {
                    attributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);
                }
                this.recordActivityViewModel.IsBusy = false;
                // The FeaturesMode key has to exist here; its absence throws into the catch.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                {
                    OnInspectionSampleDetail(this, attributes);
                }
                else
                {
                    // Updates carry the object id of the edited feature.
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ObjectId))
                    {
                        attributes.Add(AppSetting.Field.ObjectId, ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
                    }
                    // In update mode two pages are popped, this one before raising the event and
                    // the one beneath after it; in create mode one pop follows the event.
                    await this.Navigation.PopAsync();
                    OnSampleUpdateSave(this, attributes);
                }
                await this.Navigation.PopAsync();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Page appearing event to clear the update flag
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on each appearance, including a return from a page pushed on top, so edits made
        // before then no longer trigger the data-loss prompt.
        IsUpdate = false;
    }

    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Only a dirty form asks first; on Continue the form's inputs are reset before leaving.
        if (IsUpdate)
        {
            var result = await DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel");
            if (result)
            {
                try
                {
                    Common.ResetDataForm(MainFormStackLayout);
                    await Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            await Navigation.PopAsync();
        }
    }

    private void SubmitButton_Clicked(object sender, EventArgs e)
    {
        // Saving is possible only in edit mode; SaveFeaturesData is async void, so this handler
        // returns before it finishes.
        if (isEditSiteVisit)
        {
            SaveFeaturesData();
        }
    }

    private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
    {
        // The flag is checked here to show a refusal message; DeleteInformation checks it again
        // together with the busy state.
        if (EdittableFlag)
        {
            DeleteInformation();
        }
        else
        {
            await this.DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
        }
    }
}
