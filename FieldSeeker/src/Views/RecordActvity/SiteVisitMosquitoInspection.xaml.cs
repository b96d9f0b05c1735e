/*
 * Builds a mosquito-inspection form for a site visit, with two ways to build it: a field-scouting
 * constructor that takes polygon attributes, inspection attributes and image streams, and a
 * general constructor that takes an attribute dictionary, an edit flag, related features and
 * habitat/container histories. Both reset the shared Common form state, share the caller's
 * attribute dictionary through AppPreFillData.SiteVisitDictionary, read FeaturesMode, work out
 * whether today's editor may edit, and then call BindForm. In create mode the general constructor
 * restores sample, treatment and attachment data kept in AppSetting after a PTA or treatment
 * drawing. Otherwise it disables Apply and starts EditVisibilityCheck, which finds the inspection
 * feature table online or offline and decides whether the edit and delete frames show.
 */
#region
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Microsoft.Maui.Storage;
#endregion

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    #region Public Variable

    public bool isfirsttime;

    #endregion

    #region Private Variables

    private int TCount;
    private DateTime nextInsDate = DateTime.Today;


    Label ? objLabel;

    private StackLayout ? MainFormLayout;

    private double Number;
    private List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    private bool IsUpdate;

    private string AlertMessage = string.Empty;
    private DateTime MiniEndDate = new DateTime(1900, 1, 1);
    private DateTime MiniStartDate = new DateTime(1900, 1, 1);

    private CustomDatePick ? EndDatePicker;
    private CustomTimePick ? EndTimePicker;

    private CustomDatePick ? InspDatePicker;
    private CustomTimePick ? InspTimePicker;

    /// <summary>
    /// Holds the caller's attribute dictionary itself, not a copy, so keys added here (such as the
    /// ObjectId fallback) also appear in the caller's dictionary and in
    /// AppPreFillData.SiteVisitDictionary.
    /// </summary>
    private Dictionary<string, object> ObjAttributesValueDictionary = new Dictionary<string, object>();
    /// <summary>
    /// Set only by the field-scouting constructor, to the inspection attributes passed in.
    /// </summary>
    private Dictionary<string, object> FielsScoutingAttributesValueDictionary = new Dictionary<string, object>();
    private List<PickerHelper> ObjPickerHelperList = new List<PickerHelper>();
    private bool IsInfoMode;

    private RecordActivityViewModel recordActivityViewModel { get; set; }

    /// <summary>
    /// Sample and treatment lists are filled only when returning from a drawing in create mode, as
    /// copies of the AppSetting lists; their counts feed LblSampleDetailsCount and
    /// LblTreatmentsCount.
    /// </summary>
    private List<Dictionary<string, object>> SVisiteMosQuitoInspectionList = new List<Dictionary<string, object>>();
    private List<Dictionary<string, object>> SVisiteInspectionSampleDetailList = new List<Dictionary<string, object>>();
    private List<Dictionary<string, object>> SVisiteTreatmentList = new List<Dictionary<string, object>>();

    /// <summary>
    /// Image streams keyed by string. The field-scouting constructor replaces this with its
    /// optional argument, which can be null. The general constructor replaces it with the
    /// "ImageMemoryStreamList" attribute when that holds at least one entry.
    /// </summary>
    private Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    private Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();

    private StackLayout ? ImageLayout;
    private TapGestureRecognizer ? GalleryImageTapGestureRecognizer; 
    private string HabitateRelateSelectedValue = string.Empty;
    private string ContainerRelateSelectedValue = string.Empty;
    private Dictionary<string, object> Attributes = new Dictionary<string, object>();
    public event EventHandler<string> OnSiteVisitSaved;
    public bool IsFieldScouting { get; set; }

    private List<string> DeleteImageList = new List<string>();

    /// <summary>
    /// Seeded from the HABITAT attribute; it supplies the text used to highlight the matching
    /// habitat option after binding.
    /// </summary>
    private List<string> HabitatList = new List<string>();
    private List<string> ContainerList = new List<string>();

    private List<string> ActionList = new List<string>();
    private List<string> SitecondList = new List<string>();
    private List<string> LstagesList = new List<string>();
    private string [] action;
    private string [] lstages;
    private string [] sitecond;
    private List<string> fileExtension = new List<string>();

    private TapGestureRecognizer ? DateLabelTapGestureRecognizer;
    private bool isAddNewLineLocationPage;
    private bool IsEditSiteVisit;

    private bool isSymbologyTreatRequired = false;
    private bool treatmentReqIsNo = false;

    /// <summary>
    /// Related features keyed by string, taken either from the constructor argument (and then
    /// mirrored into AppSetting.RelatedData) or, in create mode, from AppSetting.RelatedData.
    /// </summary>
    private Dictionary<string, List<Feature>> RelatedDataInfo;
    private List<Feature> TreatmentData;
    private List<Feature> SampleData;
    /// <summary>
    /// Integer form of the ObjectId attribute; the general constructor first inserts
    /// AppSetting.TempObjID when the attribute is missing.
    /// </summary>
    private int QAObjectId;
    private StackLayout ? CameraView;
    private Label ? DateLabel;
    private int habitatItemsLength;
    private int containerItemsLength;
    private int siteActionsLength;
    private int siteCondLength;
    private Color boxViewColor = Colors.LightGray;
    /// <summary>
    /// True only when last_edited_date falls on today's local calendar day and last_edited_user
    /// equals LoggedUser.UserName; both constructors compute it the same way.
    /// </summary>
    private bool EdittableFlag = false;
    /// <summary>
    /// These start as empty lists and are replaced only when the general constructor receives
    /// non-null histories, so they are never null.
    /// </summary>
    private List<HabitatRelateHistory> HabitatRelateHistories = new List<HabitatRelateHistory>();
    private List<ContainerRelateHistory> ContainerRelateHistories = new List<ContainerRelateHistory>();
    /// <summary>
    /// Typed as object because it holds either a GeodatabaseFeatureTable or a ServiceFeatureTable,
    /// or null, as set by EditVisibilityCheck before it is passed to
    /// Common.ValidateFeatureforUpdate.
    /// </summary>
    private object featureTable;

    private double tempStartingBalance;
    private double tempendingbalance;
    private CustomDatePick ObjDatePicker;
    private CustomTimePick ObjTimePicker;
    Label lblHabitat = null;
    Label lblContainer = null;
    private bool onAttributePage = false;
    FlexLayout flexLayout = null;
    FlexLayout flexLayoutContainer = null;

    private CustomDateTimePicker ? EndDateTimePicker;

    private CustomDateTimePicker ? StartDateTimePicker;
    #endregion

    private string Featuresmode = string.Empty;
    private CustomDateTimePicker objDatePicker;
    private CustomDateTimePicker InspDateTimePicker;
    public bool IsAvailableInInfoMode;
    private List<CodedValueDomain> HabitateCodedValueList;

    /// <summary>
    /// Set to true once the habitat branch of the general constructor has bound the form; the later
    /// create and non-create branches read it so BindForm runs once.
    /// </summary>
    public bool IsBindingFormDone = false;
    private DateTime CurrentDate = DateTime.Now;

    #region Constructor

    /// <summary>
    /// Sets only the view model as binding context; no attributes are read and BindForm is not
    /// called, so the form stays empty.
    /// </summary>
    public SiteVisitMosquitoInspection()
    {
        InitializeComponent();
        BindingContext = recordActivityViewModel = new RecordActivityViewModel();
    }

    public SiteVisitMosquitoInspection(Dictionary<string, object> SitePolygonAttributes,
        Dictionary<string, object> SiteMosquitoAttributes,
        Dictionary<string, MemoryStream>? ObjImageStreamDictionaryLisData = null)
    {
        // Any exception is sent to App Center Crashes and swallowed, so the page can still open
        // with whatever was built before the failure.
        try
        {
            InitializeComponent();

            // This constructor hides the edit and delete frames and never shows them again,
            // because it does not call EditVisibilityCheck.
            EditFormFrameVisibility.IsVisible = false;
            DeleteFrameVisibility.IsVisible = false;


            BindingContext = recordActivityViewModel = new RecordActivityViewModel();
            // Replacing the shared Common collections keeps values from an earlier form out of
            // this one.
            Common.Attributes = new Dictionary<string, object>();
            Common.ObjPickerHelperList = new List<PickerHelper>();
            Common.DateAndTimeList = new List<Dates>();
            IsFieldScouting = true;

            IsInfoMode = false;

            IsEditSiteVisit = true;

            AppPreFillData.SiteVisitDictionary = ObjAttributesValueDictionary = SitePolygonAttributes;
            // The indexer throws when FeaturesMode is missing; the catch below then skips every
            // later step, including BindForm.
            Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            if (ObjAttributesValueDictionary is not null
                && ObjAttributesValueDictionary.ContainsKey("last_edited_date")
                && ObjAttributesValueDictionary.ContainsKey("last_edited_user")
                && ObjAttributesValueDictionary["last_edited_date"] is not null
                && ObjAttributesValueDictionary["last_edited_user"] is not null)
            {
                var currentDate = DateTime.Now;
                // The cast requires a boxed DateTimeOffset. Its DateTime has Unspecified kind,
                // which ToLocalTime treats as UTC, so the clock time is read as UTC. For example
                // 23:30 read as UTC becomes 01:30 on the next day at UTC+2.
                var modifiedDate = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                modifiedDate = modifiedDate.ToLocalTime();
                // Both values are cut to midnight so only the calendar day is compared: an edit at
                // 08:15 and a current time of 17:40 on the same day give Compare == 0.
                currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
                modifiedDate = new DateTime(modifiedDate.Year, modifiedDate.Month, modifiedDate.Day);
                if (DateTime.Compare(currentDate, modifiedDate) == 0 &&
                    ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                {
                    EdittableFlag = true;
                }
            }

            // Stays null when the caller omits the third argument.
            ObjImageStreamDictionaryLis = ObjImageStreamDictionaryLisData;

            // Convert.ToInt32 returns 0 for a null attribute value and throws if the key is
            // absent; this constructor adds no fallback key.
            QAObjectId = Convert.ToInt32(SitePolygonAttributes[AppSetting.Field.ObjectId]);

            FielsScoutingAttributesValueDictionary = SiteMosquitoAttributes;
            // Both constructors assign the XAML stack layout before BindForm; the general
            // constructor later scans its children for MultiOption controls.
            MainFormLayout = MainFormStackLayout;

            // Binding comes before SetImageCount, so the count is worked out from the streams
            // assigned just above.
            BindForm();
            SetImageCount();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    public SiteVisitMosquitoInspection(Dictionary<string, object> AttributesDictionary, bool IsEditFlag = true, Dictionary<string, List<Feature>> DictionaryRelatedData = null,List<HabitatRelateHistory> habitatRelateHistories = null, List<ContainerRelateHistory> containerRelateHistories = null) {
        try {
            InitializeComponent();
            EditFormFrameVisibility.IsVisible = false;
            DeleteFrameVisibility.IsVisible = false;
            BindingContext = recordActivityViewModel = new RecordActivityViewModel();
            Common.Attributes = new Dictionary<string, object>();
            Common.ObjPickerHelperList = new List<PickerHelper>();
            Common.DateAndTimeList = new List<Dates>();
            IsEditSiteVisit = IsEditFlag;
            // A false edit flag marks the page as opened to add a new line location.
            if(!IsEditFlag) { 
                isAddNewLineLocationPage = true;
            }
            if (habitatRelateHistories != null)
            {
                HabitatRelateHistories = habitatRelateHistories;
            }
            if (containerRelateHistories != null)
            {
                ContainerRelateHistories = containerRelateHistories;
            }

            AppPreFillData.SiteVisitDictionary = ObjAttributesValueDictionary = AttributesDictionary;
            Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            // The fallback is written into the caller's dictionary, so the conversion below never
            // meets a missing key.
            if (!AttributesDictionary.ContainsKey(AppSetting.Field.ObjectId))
                AttributesDictionary.Add(AppSetting.Field.ObjectId, AppSetting.TempObjID);
            QAObjectId = Convert.ToInt32(AttributesDictionary[AppSetting.Field.ObjectId]);

            MainFormLayout = MainFormStackLayout;

            if (ObjAttributesValueDictionary.ContainsKey("PageTitle")
                && ObjAttributesValueDictionary["PageTitle"] is not null)
            {
                Title = ObjAttributesValueDictionary["PageTitle"].ToString();
            }

            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode")
                && ObjAttributesValueDictionary["FeaturesMode"] is not null)
            {
                // IsInfoMode becomes true exactly when the FeaturesMode text matches
                // AppConstant.FeaturesMode.Create, so this flag marks create mode.
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() ==
                             AppConstant.FeaturesMode.Create.ToString()
                    ? true
                    : false;
            }
            if (ObjAttributesValueDictionary is not null
                && ObjAttributesValueDictionary.ContainsKey("last_edited_date")
                && ObjAttributesValueDictionary.ContainsKey("last_edited_user")
                && ObjAttributesValueDictionary["last_edited_date"] is not null
                && ObjAttributesValueDictionary["last_edited_user"] is not null)
            {
                var currentDate = DateTime.Now;
                var modifiedDate = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                modifiedDate = modifiedDate.ToLocalTime();
                currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
                modifiedDate = new DateTime(modifiedDate.Year, modifiedDate.Month, modifiedDate.Day);
                if (DateTime.Compare(currentDate, modifiedDate) == 0 && ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                {
                    EdittableFlag = true;
                }

            }
            // Runs only when neither drawing flag is set and HABITAT exists; a null or empty
            // HABITAT value still binds the form, but no option is highlighted.
            if (!AppSetting.IsPtaDraw && !AppSetting.IsTreatmentDraw && ObjAttributesValueDictionary.ContainsKey("HABITAT")) {
                var habitateStr = ObjAttributesValueDictionary["HABITAT"]?.ToString();
                if (!string.IsNullOrEmpty(habitateStr)) {
                    HabitatList.Add(habitateStr);
                }
                BindForm();
                // This flag stops the branches below from binding the form a second time.
                IsBindingFormDone = true;
                var multiOptions = new List<MultiOption>();
                // Matching is by runtime type name, so only controls whose class is named exactly
                // MultiOption are collected.
                foreach (var child in MainFormLayout.Children) {
                    if (child.GetType().Name == "MultiOption") {
                        MultiOption multiOption = (MultiOption)child;
                        multiOptions.Add(multiOption);
                    }
                }
               
                if (multiOptions != null) {
                    foreach (var grp in multiOptions) {
                        try {
                            string mltOptClassName = grp.ClassId;
                            string t1 = mltOptClassName?.Split('-')[0];

                            var stacklayout1 = grp.LogicalChildren;
                            if (HabitatList != null) {
                                // Each logical child is cast to VerticalStackLayout, each flex
                                // item to Frame and each frame content to HorizontalStackLayout; a
                                // failed cast throws and is caught per group below.
                                foreach (VerticalStackLayout view in grp.LogicalChildren) {
                                    foreach (View flxItmview1 in view.Children) {
                                        if (flxItmview1.GetType().Name == "FlexLayout") {
                                            FlexLayout flxLayinfo1 = (FlexLayout)flxItmview1;
                                            foreach (Frame frmView1 in flxLayinfo1.Children) {
                                                var frmViewClass1 = frmView1.ClassId;
                                                foreach(Microsoft.Maui.Controls.View cldview in ((HorizontalStackLayout)frmView1.Content).Children) {
                                                    var optionLabel = (Label)cldview;
                                                    if (cldview.GetType().Name == "Label") {
                                                        foreach (string item in HabitatList) {
                                                            var h100 = string.Empty;
                                                            // Only groups whose ClassId contains "HabitatType"
                                                            // are styled; the other multi-option groups are left
                                                            // unchanged.
                                                            if (mltOptClassName is not null
                                                                && mltOptClassName.Contains("HabitatType")) {
                                                                foreach (var itm in HabitatList) {
                                                                    // The option whose label text equals the HABITAT
                                                                    // value gets white text and the selected background
                                                                    // colour, so a bound habitat shows as already
                                                                    // chosen.
                                                                    if (optionLabel.Text == habitateStr) {
                                                                        optionLabel.TextColor = Colors.White;
                                                                        frmView1.BackgroundColor = Color.FromArgb("#D2121F");
                                                                        if (mltOptClassName is not null
                                                                            && mltOptClassName.Contains("HabitatType") && !HabitatList.Contains(habitateStr)) {
                                                                            HabitatList.Add(habitateStr);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                               
                                            }
                                        }
                                    }
                                }

                            }

                        } catch (Exception ex) {
                            // A failure in one group is reported and the loop goes on to the next
                            // group.
                            Crashes.TrackError(ex);
                        }
                    }

                }
            }
            // Create mode: keeps state that survived a PTA or treatment drawing instead of loading
            // related data.
            if (IsInfoMode) {
                // After a treatment drawing the habitat branch above is skipped, so the HABITAT
                // value is added to the list here.
                if (AppSetting.IsTreatmentDraw && ObjAttributesValueDictionary.ContainsKey("HABITAT")) {
                    var habitateStr = ObjAttributesValueDictionary["HABITAT"]?.ToString();
                    if (!string.IsNullOrEmpty(habitateStr)) {
                        HabitatList.Add(habitateStr);
                    }
                }
                if (AppSetting.RelatedData != null) {
                    RelatedDataInfo = AppSetting.RelatedData;
                }
                // The add-PTA frame shows unless field scouting is visible.
                AddPTAFrameVisibility.IsVisible = true;
                if (AppSetting.IsfieldSoutingVisible)
                {
                    AddPTAFrameVisibility.IsVisible = false;
                }

                if (!IsBindingFormDone)
                {
                    BindForm();
                }
                // Both drawing flags are cleared before the lists are copied, so a later page does
                // not restore the same data again.
                if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw) {
                    AppSetting.IsPtaDraw = false;
                    AppSetting.IsTreatmentDraw = false;
                    // New lists are made, but each dictionary in them is still shared with the
                    // AppSetting lists.
                    SVisiteInspectionSampleDetailList = new List<Dictionary<string, object>>(AppSetting.InspectionSampleDetailList);
                    SVisiteTreatmentList = new List<Dictionary<string, object>>(AppSetting.InspectionTreatmentDetailList);
                    // A count label changes only when its list has entries; with zero entries it
                    // keeps whatever text it already had.
                    if (SVisiteTreatmentList.Count > 0) {
                        LblTreatmentsCount.Text = SVisiteTreatmentList.Count.ToString();
                    }
                    if (SVisiteInspectionSampleDetailList.Count > 0) {
                        LblSampleDetailsCount.Text = SVisiteInspectionSampleDetailList.Count.ToString();
                    }
                    // The attachment flag is cleared whether or not any streams were found, so the
                    // restore is tried once per drawing.
                    if (AppSetting.hasSVAttach)
                    {
                        // The value must be a Dictionary<string, MemoryStream>, or the cast throws
                        // and the outer catch ends the constructor.
                        if (ObjAttributesValueDictionary.ContainsKey("ImageMemoryStreamList") && ObjAttributesValueDictionary["ImageMemoryStreamList"] is not null && ((Dictionary<string, MemoryStream>) ObjAttributesValueDictionary["ImageMemoryStreamList"]).Count > 0)
                        {
                            ObjImageStreamDictionaryLis = ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
                            SetImageCount();
                        }
                        AppSetting.hasSVAttach = false;
                    }
                }

            }
            else {
                // View or edit of an existing record: the form is bound if the habitat branch did
                // not already do it, and Apply starts disabled.
                if (!IsBindingFormDone)
                {
                    BindForm();
                }
                ApplyButton.IsEnabled = false;
                // EditVisibilityCheck is async void: the constructor goes on at its first await,
                // frame visibility changes later, and its exceptions are not caught by this try
                // block.
                EditVisibilityCheck();
                // Related data is copied into AppSetting.RelatedData before GetRelatedData runs,
                // so the check just after it always holds here.
                if (DictionaryRelatedData != null) {
                    RelatedDataInfo = DictionaryRelatedData;
                    AppSetting.RelatedData = RelatedDataInfo;
                    if (AppSetting.RelatedData != null) {
                        GetRelatedData();
                    }
                }
                // Same image restore as in create mode, but without any AppSetting flag.
                if (ObjAttributesValueDictionary.ContainsKey("ImageMemoryStreamList") && ObjAttributesValueDictionary["ImageMemoryStreamList"] is not null
                                                                                                                     && ((Dictionary<string, MemoryStream>)ObjAttributesValueDictionary["ImageMemoryStreamList"]).Count > 0)
                {
                    ObjImageStreamDictionaryLis = ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
                    SetImageCount();
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion

    /// <summary>
    /// Finds the inspection feature table, then sets edit and delete rights in three tiers with
    /// Common.ValidateFeatureforUpdate.
    /// </summary>
    async void EditVisibilityCheck() {
        var mapservlayer = await Common.GetFeatureLayerByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
        ServiceFeatureTable mapserviceSITable = null;
        GeodatabaseFeatureTable mapGeoDatabaseTable = null;
        featureTable = null;
        // Offline, the layer's table is cast to GeodatabaseFeatureTable; when the layer is
        // missing, AppSetting.searchFeatureTable is used, and either cast throws if the table has
        // another type.
        if (AppSetting.IsOffline) {
            if (mapservlayer is not null) {
                mapGeoDatabaseTable = (GeodatabaseFeatureTable)mapservlayer.FeatureTable;
                featureTable = mapGeoDatabaseTable;
            }
            else {
                mapGeoDatabaseTable = (GeodatabaseFeatureTable)AppSetting.searchFeatureTable;
                featureTable = mapGeoDatabaseTable;
            }
        }
        else {
            // When the layer is not found in the web map the table stays null, and the checks
            // below then refuse edit and delete.
            mapserviceSITable = (ServiceFeatureTable)mapservlayer?.FeatureTable;
            featureTable = mapserviceSITable;
        }

        // Full validation shows both edit and delete. A pass only under
        // AppSetting.SiteVisitAddTreatLimit shows edit alone. Otherwise both stay hidden.
        if (Common.ValidateFeatureforUpdate(ObjAttributesValueDictionary, featureTable)) {
            EditFormFrameVisibility.IsVisible = true;
            DeleteFrameVisibility.IsVisible = true;
        }
        else if (Common.ValidateFeatureforUpdate(ObjAttributesValueDictionary, featureTable, AppSetting.SiteVisitAddTreatLimit)) {
            EditFormFrameVisibility.IsVisible = true;
            DeleteFrameVisibility.IsVisible = false;
        }
        else {
            EditFormFrameVisibility.IsVisible = false;
            DeleteFrameVisibility.IsVisible = false;
            // Attachments are disabled only in the last tier, and nothing here enables them again.
            AddAttachmentFrameVisibility.IsEnabled = false;
        }
    }
}
