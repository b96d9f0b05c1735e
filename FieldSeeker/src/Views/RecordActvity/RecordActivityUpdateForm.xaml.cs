/*
 * Builds and drives a data-entry page for one feature record, whose kind is given by
 * NewLocationType and whose values and control keys arrive in a single attribute dictionary. The
 * constructor resets the shared static Common collections, creates the view model, and picks the
 * layer through SetLayerType. It then marks the record editable when it was last edited today by
 * the logged user. Per location type, it reads FeaturesMode and PageTitle and sets the floating
 * toolbar frames. Every branch ends in BindForm, which loads product inventory, restores
 * attachment streams, then calls LoadDynamicFieldsWithPopup. Two tap handlers keep the selected
 * multi-select options within a length limit.
 */
using System.Collections.ObjectModel;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Common = FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Holds the model passed as ObjSLocation, but only in the ActivitiesTime branch. There its
    /// FeaturesMode decides IsInfoMode when the dictionary has no FeaturesMode key.
    /// </summary>
    private ActivitesAndTimeInformation ObjFeaturesModal = new ActivitesAndTimeInformation();
    NewLocationType _newLocationType;
    Dictionary<string, object> FieldAttributes;
    RecordActivityUpdateFormViewModel recordActivityUpdateFormViewModel { get; set; }
    bool IsEditFlag;
    /// <summary>
    /// Caller-supplied attribute dictionary. Besides field values, the constructor and BindForm
    /// read control keys from it: PageTitle, FeaturesMode, HasAttachment, ImageMemoryStreamList,
    /// Layer, last_edited_date and last_edited_user.
    /// </summary>
    Dictionary<string, object> ObjAttributesValueDictionary;
    /// <summary>
    /// Becomes true only when last_edited_date falls on the current local calendar day and
    /// last_edited_user equals LoggedUser.UserName.
    /// </summary>
    bool EdittableFlag = false;
    /// <summary>
    /// Set once by SetLayerType. It stays empty for location types that the switch does not list.
    /// </summary>
    private string layerType = string.Empty;
    /// <summary>
    /// Assigned only for trap, sample, landing count, treatment, service request and rodent
    /// inspection types; every other type keeps the enum's default value.
    /// </summary>
    ActivityTrackType activityTrackType;
    /// <summary>
    /// True when the FeaturesMode value equals the Create mode string, and false for any other
    /// mode.
    /// </summary>
    bool IsInfoMode;
    /// <summary>
    /// Set only on the SampleLocation path, and only when the form was opened with IsEditFlag
    /// false.
    /// </summary>
    bool IsEditSample;
    string AlertMessage = string.Empty;
    StackLayout MainFormLayout;
    ObservableCollection<ProductInventory> GetAllProductList;
    /// <summary>
    /// Read from HasAttachment only in the constructor's final branch. BindForm restores attachment
    /// streams only when it is true.
    /// </summary>
    bool isAttachment;
    bool IsEditAttachment;
    /// <summary>
    /// Attachment streams keyed by name. In Create mode BindForm replaces it with the dictionary
    /// passed under ImageMemoryStreamList, and its Count is what SetImageCount shows.
    /// </summary>
    Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    StackLayout ImageLayout;
    StackLayout ImageLayoutWithImages;
    Label LblAttachment;
    TapGestureRecognizer GalleryImageTapGestureRecognizer;
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    List<PickerHelper> ObjPickerHelperList = new List<PickerHelper>();
    List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    CustomDateTimePicker EndDateTimePicker;
    CustomDateTimePicker ObjDateTimePicker;
    CustomDateTimePicker StartDateTimePicker;
    CustomPicker ProductPicker;
    CustomDatePick EndDatePicker;
    CustomTimePick EndTimePicker;
    DateTime MiniStartDate = new DateTime(1900, 1, 1);

    CustomDateTimePicker ReviewedDateTimePicker;
    CustomDateTimePicker objDatePicker;
    public bool IsFirstTime;
    CustomDatePick ObjStartDatePicker;
    CustomTimePick ObjStartTimePicker;
    DateTime MiniEndDate = new DateTime(1900, 1, 1);
    CustomDatePick ObjDatePicker;
    CustomTimePick ObjTimePicker;
    bool IsUpdate;
    public bool isfirsttime = false;

    /// <summary>
    /// Gets well as sets a value indicating whether is fire changed event.
    /// </summary>
    public bool IsFireChangedEvent { get; set; }
    public bool IsAvailableInInfoMode = false;
    /// <summary>
    /// Static, so one value is shared by every instance of this page.
    /// </summary>
    public static double Quantity;
    double Number = 0;

    double qty = 0;
    bool dataUpdate = true;
    string Featuresmode = string.Empty;
    public event EventHandler<Dictionary<string, object>> OnQALarvCountUpdateSave;
    public event EventHandler<Dictionary<string, object>> OnQALarvCountSave;
    /// <summary>
    /// Saves the updated features event to get notified for saving the features.
    /// </summary>
    public event EventHandler<Dictionary<string, object>> OnQAProductObservationUpdateSave;

    public event EventHandler<Dictionary<string, object>> OnQAProductObservationSave;

    /// <summary>
    /// Stores the image string for sync the feature in dictionary format
    /// </summary>
    Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();

    /// <summary>
    ///Stores the attachment paths to delete
    /// </summary>
    List<string> DeleteImageList = new List<string>();
    /// <summary>
    /// Label of the last selected multi-select option
    /// </summary>
    Label objLabel;
    /// <summary>
    ///Stores the length limit of the Site Condition Reported List
    /// </summary>
    int SiteConditionItemLength;
    /// <summary>
    /// Stores the Local Site Condition Reported List
    /// </summary>
    List<string> SiteConditionList = new List<string>();
    /// <summary>
    ///Stores the length limit of the Site Condition ActionTaken List
    /// </summary>
    int ActiontakenItemLength;
    /// <summary>
    /// Stores the Local Site Condition ActionTaken List
    /// </summary>
    List<string> ActiontakenList = new List<string>();
    /// <summary>
    /// Stores the length limit of the Site Condition RodentEvidence List
    /// </summary>
    int RodentEvidenceItemLength;
    /// <summary>
    /// Stores the Local Site Condition RodentEvidence List
    /// </summary>
    List<string> RodentEvidenceList = new List<string>();

    /// <summary>
    ///Stores the length limit of the Site Condition FoodSource List
    /// </summary>
    int FoodSourceItemLength;
    /// <summary>
    /// Stores the Local Site Condition FoodSourceList
    /// </summary>
    List<string> FoodSourceList = new List<string>();

    double tempStartingBalance;
    double tempendingbalance;
    bool isLoading = false;

    List<string> fileExtension = new List<string>();

    /// <summary>
    /// The optional IsHistoryType and ObjSLocation go to the view model. ObjSLocation is kept
    /// locally only on the ActivitiesTime path.
    /// </summary>
    public RecordActivityUpdateForm(Dictionary<string, object> AttributesDictionary, NewLocationType newLocationType, bool IsEditFlag = false, bool IsHistoryType = false, ActivitesAndTimeInformation ObjSLocation = null)
    {
        // Must run first, because MainFormStackLayout and mainAbsoluteLayout are XAML-created
        // elements that the view model receives on the next line.
        InitializeComponent();
        BindingContext = recordActivityUpdateFormViewModel = new RecordActivityUpdateFormViewModel(AttributesDictionary, newLocationType, MainFormStackLayout, mainAbsoluteLayout, IsHistoryType: IsHistoryType, ObjSLocation: ObjSLocation);



        // Common holds static state shared across pages. Replacing these collections keeps
        // attributes, pickers and dates from an earlier form out of this one.
        Common.Attributes = new Dictionary<string, object>();
        Common.ObjPickerHelperList = new List<PickerHelper>();
        Common.DateAndTimeList = new List<Dates>();
        _newLocationType = newLocationType;
        ObjAttributesValueDictionary = AttributesDictionary;
        // Must follow the two assignments above, because SetLayerType switches on _newLocationType
        // and, for NonFieldseekerLayer, reads the Layer key from ObjAttributesValueDictionary.
        SetLayerType();
        dynamicFloater.IsVisible = false;
        // Both edit keys must exist and be non-null before the ownership check; otherwise
        // EdittableFlag stays false.
        if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("last_edited_date") && ObjAttributesValueDictionary.ContainsKey("last_edited_user") && ObjAttributesValueDictionary["last_edited_date"] != null && ObjAttributesValueDictionary["last_edited_user"] != null)
        {
            var currentdate = DateTime.Now;
            // An unboxing cast, so the stored value must be a DateTimeOffset or an
            // InvalidCastException is thrown.
            var editdate = (DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"];
            // DateTimeOffset.DateTime drops the offset and has Kind Unspecified, so ToLocalTime
            // treats that clock time as UTC when converting.
            var date = editdate.DateTime.ToLocalTime();
            // Both values are cut to midnight so that an edit at any hour of the current local day
            // compares equal to now.
            currentdate = new DateTime(currentdate.Year, currentdate.Month, currentdate.Day);
            date = new DateTime(date.Year, date.Month, date.Day);
            if (DateTime.Compare(currentdate, date) == 0 && ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
            {
                EdittableFlag = true;
            }
        }


        // QA product observation: the mode is read, the page is greyed when opened for edit, and
        // BindForm runs. No toolbar frame is changed, so dynamicFloater stays hidden from the
        // earlier line.
        if (_newLocationType == NewLocationType.QAProductObservation)
        {
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                // A string comparison against the Create member's name. A missing or null
                // FeaturesMode leaves IsInfoMode false and Featuresmode empty.
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
                Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            }
            if (IsEditFlag)
            {
                this.mainAbsoluteLayout.BackgroundColor = Colors.Gray;
            }
            ObjAttributesValueDictionary = AttributesDictionary;
            this.IsEditFlag = IsEditFlag;
            MainFormLayout = MainFormStackLayout;
            // When a title is supplied, it replaces the header, and the header icon and action
            // button are hidden. The same pattern repeats in each branch.
            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                recordActivityUpdateFormViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                recordActivityUpdateFormViewModel.IsIconVisible = false;
                recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
            }
            BindForm();
        }

        else if (_newLocationType == NewLocationType.SampleLocation)
        {

            // A sample opened without the edit flag is marked with IsEditSample.
            if (!IsEditFlag)
            {
                IsEditSample = true;
            }
            ObjAttributesValueDictionary = AttributesDictionary;
            this.IsEditFlag = IsEditFlag;
            MainFormLayout = MainFormStackLayout;
            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                recordActivityUpdateFormViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                recordActivityUpdateFormViewModel.IsIconVisible = false;
                recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
            }
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
                Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            }
            // BindForm is async void, so the constructor does not wait for it. The visibility
            // settings below run once BindForm reaches an await that has not completed, and
            // exceptions after that point are not caught here.
            BindForm();
            // In Create mode Apply is enabled and the floating toolbar is hidden. In Information
            // mode Apply is disabled and the toolbar shows Edit and Delete but not Attachment. Any
            // other mode string leaves the controls as they are.
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
            {
                ApplyButton.IsEnabled = true;
                dynamicFloater.IsVisible = false;
                EditFrameVisibility.IsVisible = false;
                AttachmentFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = false;
            }
            else if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
            {
                ApplyButton.IsEnabled = false;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = true;
            }

        }
        else if (_newLocationType == NewLocationType.TrapLocation)
        {
            ObjAttributesValueDictionary = AttributesDictionary;
            this.IsEditFlag = IsEditFlag;
            MainFormLayout = MainFormStackLayout;
            if (ObjAttributesValueDictionary != null)
            {

                if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
                {
                    recordActivityUpdateFormViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                    recordActivityUpdateFormViewModel.IsIconVisible = false;
                    recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
                }
                if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
                {
                    IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
                    Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
                }
            }
            BindForm();
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
            {
                ApplyButton.IsEnabled = true;
                dynamicFloater.IsVisible = false;
                EditFrameVisibility.IsVisible = false;
                AttachmentFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = false;
            }
            else if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
            {
                ApplyButton.IsEnabled = false;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = false;
                DeleteFrameVisibility.IsVisible = true;
            }
        }
        else if (_newLocationType == NewLocationType.ActivitiesTime)
        {
            dynamicFloater.IsVisible = true;
            EditFrameVisibility.IsVisible = false;
            AttachmentFrameVisibility.IsVisible = true;
            DeleteFrameVisibility.IsVisible = false;
            ObjAttributesValueDictionary = AttributesDictionary;
            // FieldAttributes is assigned only on this path.
            FieldAttributes = AttributesDictionary;
            ObjFeaturesModal = ObjSLocation;
            this.IsEditFlag = IsEditFlag;
            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                recordActivityUpdateFormViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                recordActivityUpdateFormViewModel.IsIconVisible = false;
                recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
            }
            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
                Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            }
            else
            {
                // Fallback when the dictionary has no mode. Featuresmode stays empty here, so
                // later mode string checks match neither Create nor Information.
                IsInfoMode = ObjFeaturesModal.FeaturesMode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
            }
            MainFormLayout = MainFormStackLayout;
            BindForm();
            // Set after BindForm, so this fixed title replaces any PageTitle applied above.
            recordActivityUpdateFormViewModel.TitleLableContent = "Activities and Time";
            recordActivityUpdateFormViewModel.IsIconVisible = false;
            recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
        }
        else
        {
            // All remaining types: FeaturesMode is read before the dictionary is reassigned, and
            // the toolbar is configured before BindForm runs.
            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
                Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            }
            ObjAttributesValueDictionary = AttributesDictionary;
            this.IsEditFlag = IsEditFlag;
            MainFormLayout = MainFormStackLayout;
            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                recordActivityUpdateFormViewModel.TitleLableContent = ObjAttributesValueDictionary["PageTitle"].ToString();
                recordActivityUpdateFormViewModel.IsIconVisible = false;
                recordActivityUpdateFormViewModel.IsActionButtonVisible = false;
            }
            if (ObjAttributesValueDictionary.ContainsKey("HasAttachment") && ObjAttributesValueDictionary["HasAttachment"] != null)
            {
                // An unboxing cast, so HasAttachment must hold a bool.
                isAttachment = (bool)ObjAttributesValueDictionary["HasAttachment"];
            }
            // Landing count and QA larva count never take the Create or Information layouts. They
            // fall to the last case: toolbar shown, Edit hidden, action button shown, and Apply,
            // Attachment and Delete left as the XAML sets them.
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() && _newLocationType != NewLocationType.LandingCountLocation && _newLocationType != NewLocationType.QALarvCount)
            {
                ApplyButton.IsEnabled = true;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = false;
                AttachmentFrameVisibility.IsVisible = true;
                DeleteFrameVisibility.IsVisible = false;
            }
            else if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString() && _newLocationType != NewLocationType.LandingCountLocation && _newLocationType != NewLocationType.QALarvCount)
            {
                ApplyButton.IsEnabled = false;
                dynamicFloater.IsVisible = true;
                EditFrameVisibility.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
            }
            else
            {
                this.dynamicFloater.IsVisible = true;
                this.EditFrameVisibility.IsVisible = false;
                recordActivityUpdateFormViewModel.IsActionButtonVisible = true;
            }
            BindForm();
        }
    }


    /// <summary>
    /// Maps the location type to its layer name and, for some types, an activity track type. Types
    /// with no case leave both untouched.
    /// </summary>
    private void SetLayerType()
    {
        switch (_newLocationType)
        {
            case NewLocationType.TrapLocation:
                layerType = AppSetting.Layers.TrapData;
                activityTrackType = ActivityTrackType.TRAP;
                break;
            case NewLocationType.SampleLocation:
                layerType = AppSetting.Layers.SampleCollection;
                activityTrackType = ActivityTrackType.SAMPLE;
                break;
            case NewLocationType.LandingCountLocation:
                layerType = AppSetting.Layers.LandingCount;
                activityTrackType = ActivityTrackType.LC;
                break;
            case NewLocationType.SiteVisitTreatmentList:
                layerType = AppSetting.Layers.Treatment;
                activityTrackType = ActivityTrackType.TREATMENT;
                break;
            case NewLocationType.QALarvCount:
                layerType = AppSetting.Layers.QALarvCount;
                break;
            case NewLocationType.QAProductObservation:
                layerType = AppSetting.Layers.QAProductObservation;
                break;
            case NewLocationType.ActivitiesTime:
                layerType = AppSetting.Layers.TimeCard;
                break;
            case NewLocationType.NonFieldseekerLayer:
                // This type depends on the caller supplying a Layer key; without it the dictionary
                // indexer throws KeyNotFoundException.
                layerType = ObjAttributesValueDictionary["Layer"].ToString();
                break;
            case NewLocationType.ServiceRequestLocation:
                layerType = AppSetting.Layers.ServiceRequest;
                activityTrackType = ActivityTrackType.CREATESR;
                break;
            case NewLocationType.RodentInspection:
                layerType = AppSetting.Layers.RodentInspection;
                activityTrackType = ActivityTrackType.RODENTINSPECTION;
                break;
        }
    }


    /// <summary>
    /// Marks the view model busy, then fetches the product inventory for AppSetting.VehicleName.
    /// Next it restores any attachment streams and only then awaits LoadDynamicFieldsWithPopup.
    /// Being async void, callers cannot await its completion.
    /// </summary>
    public async void BindForm()
    {
        recordActivityUpdateFormViewModel.IsBusy = true;
        GetAllProductList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName);

        // Restoring needs all four: HasAttachment true, Create mode, the ImageMemoryStreamList key
        // present and non-null, and at least one entry. Otherwise the field keeps its empty
        // dictionary.
        if (isAttachment)
        {
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() && ObjAttributesValueDictionary.ContainsKey("ImageMemoryStreamList") && ObjAttributesValueDictionary["ImageMemoryStreamList"] != null)
            {
                if ((ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>).Count > 0)
                {
                    // The as cast keeps a reference to the caller's dictionary. Changes made
                    // through this field are therefore visible to whoever passed it in.
                    ObjImageStreamDictionaryLis = ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
                    SetImageCount();
                }
            }
        }
        await LoadDynamicFieldsWithPopup();
    }

    /// <summary>
    /// Writes the attachment count to CountBtn, for example "3" for three streams and "0" for none.
    /// Nothing happens if the dictionary or button is null, and errors are reported to App Center
    /// instead of being thrown.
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
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Tap handler for Site Condition options. The tapped Frame arrives as e, its ClassId holds the
    /// option text, and any tap sets IsUpdate. The frame's current background decides the action:
    /// D2121F adds the option, any other color removes it. A length limit guards each add.
    /// </summary>
    private async void SiteConditionMultiOptionSelect(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            var frame = (Frame)e;
            var dynamicGroup = frame.ClassId;
            // If the frame content holds more than one Label, the last one found ends up in
            // objLabel.
            foreach (var item in (frame.Content as HorizontalStackLayout).Children)
            {
                if (item.GetType().Name == "Label")
                    objLabel = (Label)item;
            }

            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (SiteConditionList.Count > 0)
                {
                    // Only the summed option lengths are counted, with no separators. With a limit
                    // of 20, a list holding "Standing water" (14) plus a new "Tall grass" (10)
                    // gives 24 > 20, so the frame is set back to FFE5E7 with D2121F text and an
                    // alert is shown.
                    if (SiteConditionList.Sum(x => x.Length) + dynamicGroup.Length > SiteConditionItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");

                        await DisplayAlert("Information", "Site Condition Reported field length limit has reached.", "Ok");


                    }
                    else
                    {
                        // A duplicate tap returns without changing the list.
                        if (SiteConditionList.Contains(dynamicGroup))
                            return;
                        else
                        {
                            SiteConditionList.Add(dynamicGroup);

                        }
                    }
                }
                else
                {
                    // The empty-list case skips the limit check, so a first option is added even
                    // when its own length exceeds the limit.
                    SiteConditionList.Add(dynamicGroup);
                }

            }
            else
            {
                // Deselecting an option that was never stored, for example one rejected by the
                // limit, does nothing.
                if (SiteConditionList.Contains(dynamicGroup))
                {
                    SiteConditionList.Remove(dynamicGroup);
                }
            }
        }
        catch (Exception objE)
        {
            // Exceptions, including a failed cast of e or its content, are reported to App Center
            // and not rethrown.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(objE);
        }
    }

    /// <summary>
    /// Same selection rules as SiteConditionMultiOptionSelect, applied to ActiontakenList with
    /// ActiontakenItemLength.
    /// </summary>
    private async void ActionTakenMultiOptionSelect(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            var frame = (Frame)e;
            var dynamicGroup = frame.ClassId;
            foreach (var item in (frame.Content as HorizontalStackLayout).Children)
            {
                if (item.GetType().Name == "Label")
                    objLabel = (Label)item;
            }
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (ActiontakenList.Count > 0)
                {
                    // With a limit of 15, stored options of 8 and 4 characters plus a new
                    // 5-character option give 17 > 15. The option is reverted and the alert is
                    // shown.
                    if (ActiontakenList.Sum(x => x.Length) + dynamicGroup.Length > ActiontakenItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");

                        await DisplayAlert("Information", "ActionTaken Reported field length limit has reached.", "Ok");


                    }
                    else
                    {
                        if (ActiontakenList.Contains(dynamicGroup))
                            return;
                        else
                            ActiontakenList.Add(dynamicGroup);
                    }
                }
                else
                {
                    // As with site conditions, the first option is added without a length check.
                    ActiontakenList.Add(dynamicGroup);
                }

            }
            else
            {
                // Removal runs for any background other than D2121F and only changes the list when
                // the option is present.
                if (ActiontakenList.Contains(dynamicGroup))
                {
                    ActiontakenList.Remove(dynamicGroup);
                }
            }
        }
        catch (Exception objE)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(objE);
        }
    }
}
