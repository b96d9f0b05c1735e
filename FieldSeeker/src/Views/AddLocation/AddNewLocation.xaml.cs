using System.Net;
using System.Text.Json;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    public static event EventHandler OnMoveStormDrain;
    public static NewLocationType NewLocationType { get; set; }

    private bool IsSybologyChanged = false;
    private bool IsEditFlag = false;
    private bool IsEditAttachment = false;
    public bool IsFireChangedEvent { get; set; } = false;
    private bool IsNearByPTA = false;
    public bool IsNavigation { get; set; } = false;
    public bool IsAttachment { get; set; } = false;
    public static event EventHandler<string> CreateTreatment;

    private AddLocationViewModel addNewLocationViewModel { get; set; }
    private string commentsCheck = string.Empty;
    private string estCompTimeCheck = string.Empty;
    private string statusCheck = string.Empty, layerType = string.Empty, Featuresmode = string.Empty, ReqStatus = string.Empty, Lenth_Unit = string.Empty, Zone2Area = string.Empty, ZoneArea = string.Empty;
    private GeometryTypeLocal geometryTypeLocal = GeometryTypeLocal.Point;
    private StackLayout MainFormLayout = null;
    private Dictionary<string, string> SymbologyDictionary = null;
    public Dictionary<string, object> ObjAttributesValueDictionary;
    private bool IsInfoMode = false;
    private StackLayout ImageLayout;
    private TapGestureRecognizer GalleryImageTapGestureRecognizer;
    private TapGestureRecognizer DateLabelTapGestureRecognizer;
    List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    List<PickerHelper> ObjPickerHelperList;
    public bool IsCreateDynamicChipsEnabled = false;
    public FlexLayout IssueRepotedFlexLayout;
    private Label DateLabel;
    private CustomDatePick NextDatePicker;
    private CustomTimePick NextTimePicker;
    private CustomDatePick LastDatePicker;
    private CustomTimePick LastTimePicker;
    private FeatureLayer SelectedFeatureLayer;
    private string AlertMessage = "";
    private string SymbologyCheck = "";
    private bool EdittableFlag;
    private bool isLoadng;
    private Image ImgEditDone;
    private Image ImgHistory;
    private Image ImgActivity;
    private Image ImgEditAttachment;
    private Image ImgReposition;
    private bool IsUpdate;
    private Dictionary<string, MemoryStream> ImageStreamDictionaryLis = new(); // var for saving image in memory stream 
    private Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new(); // var for saving image in memory stream 
    private Dictionary<string, MemoryStream> ObjVideoStreamDictionaryLis = new();
    private Dictionary<string, string> ObjImageFilePath = new();
    private bool dataUpdate = true;
    private CustomDatePick ObjDatePicker;
    private CustomTimePick ObjTimePicker;
    private CustomDateTimePicker objDatePicker;
    private CustomDateTimePicker nextDateTimePicker;
    private CustomDateTimePicker lastDateTimePicker;
    public bool AnonCaller = false;
    public string HectareData = string.Empty;
    public string AcresData = string.Empty;
    private List<string> DeleteImageList = new List<string>();
    private Dictionary<string, object> _formAttributes = new();
    private bool isFirstTimeLoad = true;
    private List<PickerHelper> _formPickerList = new();
    private List<FieldSeekerMAUI.Helpers.Dates> _formDateTimeList = new();

    List<string> fileExtension = new List<string>();

    List<string> IssueReportedList = new List<string>();
    List<string> SiteConditionList = new List<string>();
    int IssueReportedItemLength;
    int SiteConditionItemLength;
    Label objLabel;
    private string acreVal = "";
    private string hectareVal = "";

    public AddNewLocation()
    {
        InitializeComponent();
    }

    public AddNewLocation(Dictionary<string, object> AttributesValueDictionary, NewLocationType newLocationType)
    {
        #region local variable reset params 
        commentsCheck = string.Empty;
        estCompTimeCheck = string.Empty;
        statusCheck = string.Empty; layerType = string.Empty; Featuresmode = string.Empty; ReqStatus = string.Empty; Lenth_Unit = string.Empty; Zone2Area = string.Empty; ZoneArea = string.Empty;
        ObjMultiSelectList = new List<MultiSelectOption>();
        AlertMessage = "";
        SymbologyCheck = "";
        ImageStreamDictionaryLis = new();
        ObjImageStreamDictionaryLis = new();
        ObjVideoStreamDictionaryLis = new();
        ObjImageFilePath = new();
        dataUpdate = true;
        HectareData = string.Empty;
        AcresData = string.Empty;
        DeleteImageList = new List<string>();
        _formAttributes = new();
        isFirstTimeLoad = true;
        _formPickerList = new();
        _formDateTimeList = new();
        fileExtension = new List<string>();
        IssueReportedList = new List<string>();
        SiteConditionList = new List<string>();
        acreVal = "";
        hectareVal = "";

        #endregion
        InitializeComponent();

        BindingContext = addNewLocationViewModel = new AddLocationViewModel();
        // Resetting common static methods for local checks
        FieldSeekerMAUI.Helpers.Common.Attributes = new Dictionary<string, object>();
        FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = new List<PickerHelper>();
        FieldSeekerMAUI.Helpers.Common.DateAndTimeList = new List<FieldSeekerMAUI.Helpers.Dates>();

        // Each check value is taken only when its key exists with a non-null value. Otherwise it
        // stays an empty string.
        if (AttributesValueDictionary.ContainsKey("COMMENTS") && AttributesValueDictionary["COMMENTS"] is not null)
        {
            commentsCheck = AttributesValueDictionary["COMMENTS"].ToString();
        }
        if (AttributesValueDictionary.ContainsKey("ESTCOMPLETEDATE") && AttributesValueDictionary["ESTCOMPLETEDATE"] is not null)
        {
            estCompTimeCheck = AttributesValueDictionary["ESTCOMPLETEDATE"].ToString();
        }
        if (AttributesValueDictionary.ContainsKey("STATUS") && AttributesValueDictionary["STATUS"] is not null)
        {
            statusCheck = AttributesValueDictionary["STATUS"].ToString();
        }

        NewLocationType = newLocationType;
        addNewLocationViewModel.TitleLableContent = $"{newLocationType}";
        addNewLocationViewModel.IsIconVisible = false;
        addNewLocationViewModel.IsActionButtonVisible = false;

        if (newLocationType == NewLocationType.ServiceRequestLocation)
        {
            // locationSR is global and is cleared for every other type, so it always reflects the
            // page opened last.
            FieldSeeker.Models.AppSetting.locationSR = "ServiceRequest";

        }
        else
        {
            FieldSeeker.Models.AppSetting.locationSR = string.Empty;
        }

        if (AttributesValueDictionary.ContainsKey("IsPTANearBy"))
        {
            // bool.Parse accepts only "True" or "False", ignoring case. Any other text throws, and
            // a null value throws when ToString is called on it.
            IsNearByPTA = bool.Parse(AttributesValueDictionary["IsPTANearBy"].ToString());
        }

        // This must run before BindForm, because the form lookup and the attachment check both use
        // layerType.
        SetLayerType();
        SymbologyDictionary = new Dictionary<string, string>();


        // storing all data in here..
        MainFormLayout = MainFormStackLayout;
        // This keeps the caller's dictionary by reference. The LOCTYPE written below is therefore
        // also visible to the caller.
        ObjAttributesValueDictionary = AttributesValueDictionary;
        // checking the page loaded for create or information based on that we are enabling the things in APP....
        if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] is not null)
        {
            // IsInfoMode is true only when FeaturesMode equals Create. It stays false when the key
            // is missing or null.
            IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString() ? true : false;
        }

        // setting the location type manually based on the page loads enum..for reference purpose only
        if (ObjAttributesValueDictionary is not null && ObjAttributesValueDictionary.Count > 0 && ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
        {

            // LOCTYPE is always forced to match the page type (PT, PL, LN or SR) and overwrites
            // any incoming value. Other page types leave it unchanged.
            if (!AttributesValueDictionary.ContainsKey(AppSetting.Field.LOCTYPE))
            {
                if (NewLocationType == NewLocationType.PointLocation)
                {
                    ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "PT");
                }
                else if (NewLocationType == NewLocationType.PolygonLocation)
                {
                    ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "PL");
                }
                else if (NewLocationType == NewLocationType.LineLocation)
                {
                    ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "LN");
                }
                else if (NewLocationType == NewLocationType.ServiceRequestLocation)
                {
                    ObjAttributesValueDictionary.Add(AppSetting.Field.LOCTYPE, "SR");
                }
            }
            else
            {
                if (NewLocationType == NewLocationType.PointLocation)
                {
                    ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "PT";
                }
                else if (NewLocationType == NewLocationType.PolygonLocation)
                {
                    ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "PL";
                }
                else if (NewLocationType == NewLocationType.LineLocation)
                {
                    ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "LN";
                }
                else if (NewLocationType == NewLocationType.ServiceRequestLocation)
                {
                    ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] = "SR";
                }
            }

            // storing the feature mode - just for reference purpose.
            Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Status))
            {
                // When the Status key is present its value must not be null, because ToString is
                // called on it directly.
                ReqStatus = ObjAttributesValueDictionary[AppSetting.Field.Status].ToString();
            }
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
            {
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Unit) && ObjAttributesValueDictionary[AppSetting.Field.Unit] is not null)
                {
                    Lenth_Unit = ObjAttributesValueDictionary[AppSetting.Field.Unit].ToString();
                }

                if (NewLocationType == NewLocationType.PTALocation)
                {
                    if (!IsNearByPTA)
                    {
                        // Set SR and PTA Zone 
                        if (ObjAttributesValueDictionary["FeatureGeometry"] is not null)
                        {
                            // get the zone..if there 
                            ZoneArea = FieldSeekerMAUI.Helpers.Common.GetCurrentZoneSpatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                            Zone2Area = FieldSeekerMAUI.Helpers.Common.GetCurrentZone2Spatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);

                            // AppSetting.ZoneArea is global, so the zone of the most recently
                            // created location is what other code reads.
                            AppSetting.ZoneArea = ZoneArea;

                            // Alert if zone terratory is empty
                            if (ZoneArea == string.Empty)
                            {
                                // A constructor cannot await, so the alert is queued on the main
                                // thread instead of shown inline.
                                MainThread.BeginInvokeOnMainThread(async () =>
                                {
                                    await Task.Delay(100);
                                    await DisplayAlert("Info!", $"Location will be created without Zone/Map Area", "OK");
                                });
                            }

                        }
                    }
                    else
                    {
                        // A nearby PTA takes its zones from the passed values rather than a
                        // spatial lookup. Missing or null values leave the zones empty.
                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone) && ObjAttributesValueDictionary[AppSetting.Field.Zone] is not null)
                        {
                            ZoneArea = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                        }
                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone2) && ObjAttributesValueDictionary[AppSetting.Field.Zone2] is not null)
                        {
                            Zone2Area = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();
                        }
                    }


                }
                else
                {
                    IsFireChangedEvent = true;

                    // Set Zone 
                    if (ObjAttributesValueDictionary["FeatureGeometry"] is not null)
                    {
                        // get the zone..if there 
                        ZoneArea = FieldSeekerMAUI.Helpers.Common.GetCurrentZoneSpatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
                        Zone2Area = FieldSeekerMAUI.Helpers.Common.GetCurrentZone2Spatial(ObjAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);

                        AppSetting.ZoneArea = ZoneArea;

                        // Alert if zone terratory is empty
                        if (ZoneArea == string.Empty)
                        {
                            MainThread.BeginInvokeOnMainThread(async () =>
                            {
                                await Task.Delay(100);
                                await DisplayAlert("Info!", $"Location will be created without Zone/Map Area", "OK");
                            });
                        }

                    }
                }

                IsNavigation = false;
            }
            else
            {
                // Every mode except Create is treated as navigation, and the length field is then
                // read-only.
                IsNavigation = true;
            }

        }
        // This flag is reset for every page before the form is built.
        AppSetting.AcresHectaresBothPresent = false;

        // after all local checks calling below fuctin for implementing the rest of things...in form..
        BindForm();
    }



    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (!IsInfoMode)
        {
            // dealy for form IsDataLoading local flag restting- for safety mesaures..needto keep it 300 ms..bcoz data gathering is taking time..
            await Task.Delay(300);
        }

        IsUpdate = false;

        // if first time form load we cant do anything..else wsith sharedattributes which saved in local for this reason..we are binding the new form..
        if (isFirstTimeLoad)
        {
            isFirstTimeLoad = false;
        }
        else
        {
            // When the page reappears, another page may have replaced the shared static attribute,
            // picker and date lists. This restores them from this page's own snapshots, but only
            // when a snapshot has entries. An empty snapshot leaves the shared list as it is.
            if (_formAttributes is not null && _formAttributes.Count > 0)
            {
                // Attributes
                if (FieldSeekerMAUI.Helpers.Common.Attributes is not null && FieldSeekerMAUI.Helpers.Common.Attributes.ContainsKey(AppSetting.Field.Symbology) && _formAttributes.ContainsKey(AppSetting.Field.Symbology))
                {
                    _formAttributes[AppSetting.Field.Symbology] = FieldSeekerMAUI.Helpers.Common.Attributes[AppSetting.Field.Symbology];
                }
                // Dictionary.Add throws on a duplicate key, so the shared attributes must be
                // emptied before the saved snapshot is copied back in.
                FieldSeekerMAUI.Helpers.Common.Attributes.Clear();
                foreach (var attribute in _formAttributes)
                {
                    FieldSeekerMAUI.Helpers.Common.Attributes.Add(attribute.Key, attribute.Value);
                }

            }

            // Design PickerList
            if (_formPickerList is not null && _formPickerList.Count > 0)
            {
                FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Clear();
                FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.AddRange(_formPickerList);
            }

            // Date Time List
            if (_formDateTimeList is not null && _formDateTimeList.Count > 0)
            {
                FieldSeekerMAUI.Helpers.Common.DateAndTimeList.Clear();
                FieldSeekerMAUI.Helpers.Common.DateAndTimeList.AddRange(_formDateTimeList);
            }
        }
    }

    private void SetLayerType()
    {
        // Only Line, Point and Polygon change geometryTypeLocal. All other types keep the Point
        // default, and an unknown type leaves layerType empty.
        switch (NewLocationType)
        {
            case NewLocationType.LineLocation:
                layerType = AppSetting.Layers.LineLocation;
                geometryTypeLocal = GeometryTypeLocal.Line;
                break;
            case NewLocationType.PointLocation:
                layerType = AppSetting.Layers.PointLocation;
                geometryTypeLocal = GeometryTypeLocal.Point;
                break;
            case NewLocationType.PolygonLocation:
                layerType = AppSetting.Layers.PolygonLocation;
                geometryTypeLocal = GeometryTypeLocal.Polygon;
                break;
            case NewLocationType.TrapLocation:
                layerType = AppSetting.Layers.TrapLocation;
                break;
            case NewLocationType.SampleLocation:
                layerType = AppSetting.Layers.SampleLocation;
                break;
            case NewLocationType.LandingCountLocation:
                layerType = AppSetting.Layers.LandingCountLocation;
                break;
            case NewLocationType.PTALocation:
                layerType = AppSetting.Layers.ProposedTreatmentArea;
                break;
            case NewLocationType.ServiceRequestLocation:
                layerType = AppSetting.Layers.ServiceRequest;
                break;
            case NewLocationType.StormDrainLocation:
                layerType = AppSetting.Layers.StormDrain;
                break;
            case NewLocationType.TreatmentLine:
                layerType = AppSetting.Layers.TreatmentLine;
                break;
            case NewLocationType.RodentLocation:
                layerType = AppSetting.Layers.RodentLocation;
                break;
            default:
                break;
        }
    }

    public async void BindForm()
    {
        // The attachment capability is awaited before the menus are set, so the menu code sees the
        // current value of IsAttachment.
        IsAttachment = await FieldSeekerMAUI.Helpers.Common.GetLayerAttachmnetCapability(layerType);

        if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
        {
            MainMenuVisibility();
        }
        else
        {
            if (Featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString())
            {
                // In Information mode Apply is disabled until the edit menu enables editing.
                ApplyButton.IsEnabled = false;
                if (NewLocationType != NewLocationType.ServiceRequestLocation)
                {
                    if (NewLocationType != NewLocationType.PTALocation || NewLocationType != NewLocationType.StormDrainLocation)
                    {
                        EditFormFrameVisibility.IsVisible = true;
                        DeleteFrameVisibility.IsVisible = true;
                        EditMenuVisibility();
                    }
                }
                // The stored value must be a Dictionary<string, MemoryStream>. Any other type
                // makes the as-cast null and the Count call throws.
                if (ObjAttributesValueDictionary.ContainsKey("ImageMemoryStreamList") && ObjAttributesValueDictionary["ImageMemoryStreamList"] != null && (ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>).Count > 0)
                {
                    ObjImageStreamDictionaryLis = ObjAttributesValueDictionary["ImageMemoryStreamList"] as Dictionary<string, MemoryStream>;
                    if (NewLocationType != NewLocationType.ServiceRequestLocation)
                    {
                        SetImageCount();
                    }
                }

                // Service Requests always get the edit and delete frames and an image count, even
                // with no stored images. Other types count images only when some are present.
                if (NewLocationType == NewLocationType.ServiceRequestLocation)
                {
                    EditFormFrameVisibility.IsVisible = true;
                    DeleteFrameVisibility.IsVisible = true;
                    EditMenuVisibility();


                    SetImageCount();

                    // A Service Request whose status is "closed", compared case-insensitively,
                    // hides Delete while Edit stays visible. An empty status leaves Delete shown.
                    if (!(ReqStatus.ToLower() == "closed"))
                    {
                        EditFormFrameVisibility.IsVisible = true;
                        DeleteFrameVisibility.IsVisible = true;
                    }
                    else
                    {
                        DeleteFrameVisibility.IsVisible = false;
                    }
                }


            }
        }

        await GetLayerFeatures();
    }
    // Another code base's form builder on a field model that exists nowhere; BindForm uses GetLayerFeatures (.FormBuilder).
#if OTHER_CODEBASE_FORM
    public async Task CreateFeaturesForm()
    {
        // Both limits start at 0 on every build, so a field dropped from the metadata cannot keep
        // an old limit.
        IssueReportedItemLength = 0;
        SiteConditionItemLength = 0;
        try
        {
            // reset params...
            HectareData = string.Empty;
            AcresData = string.Empty;

            // taking service data from local..to bind dynamic form..it has all data
            var searchResult = new Dictionary<string, object>();
            // The layer's cached service result is looked up under Species_Of followed by
            // layerType.
            searchResult = FieldSeekerMAUI.Helpers.Common.GetLayerServiceResult(FieldSeekerMAUI.Helpers.Common.Species_Of + layerType);

            // The form is built only when both the Url and Id entries exist. The Id entry must
            // hold a List<AttributesData>.
            if (searchResult is not null && searchResult.Count > 0 && searchResult.Any(x => x.Key == FieldSeekerMAUI.Constants.AppConstant.Url) && searchResult.Any(x => x.Key == FieldSeekerMAUI.Constants.AppConstant.Id))
            {
                // sucess - getting data
                List<AttributesData> data = new List<AttributesData>();
                data = (List<AttributesData>)searchResult[FieldSeekerMAUI.Constants.AppConstant.Id];
                List<FieldDescription> featureAttributesList = new List<FieldDescription>();
                featureAttributesList = FieldSeekerMAUI.Helpers.Common.GetFieldDescription(data);

                if (featureAttributesList is not null && featureAttributesList.Count > 0)
                {
                    // creating main layout..having all inside ...

                    StackLayout stackLayout = new StackLayout();
                    List<string> specieslst = new List<string>();
                    List<string> faclst = new List<string>();
                    List<string> condititions = new List<string>();
                    List<string> problems = new List<string>();
                    int i = 0;
                    foreach (var feature in featureAttributesList)
                    {
                        try
                        {
                            #region Dynamic FormBinding 

                            bool IsNotMandatory = false;
                            string name = string.Empty;
                            // specifying the field length to  add the length to the box - text storing 
                            if (feature.Name == KeyConstants.ISSUERPTD)
                            {
                                IssueReportedItemLength = feature.length;
                                var issueReportedResult = FieldSeekerMAUI.Helpers.Common.GetLayerServiceResult(AppConstant.ServiceRequest_Issuerptd);
                                if (issueReportedResult != null && issueReportedResult.Count > 0)
                                {
                                    var temporaryData = (List<UniqueValue>)issueReportedResult[KeyConstants.CodesList];
                                    // This replaces IssueReportedList with every HTML-decoded code
                                    // from the domain, not with the values stored on the feature.
                                    IssueReportedList = temporaryData.ToList<UniqueValue>().Select(x => WebUtility.HtmlDecode(x.Code)).ToList();
                                }

                                // Chips are drawn only for editable, non-user-defined fields.
                                // Otherwise the field gets the standard layout.
                                if (feature.IsEditable && !feature.UserDefined)
                                {
                                    //create button
                                    Frame createButton = new Frame
                                    {
                                        BackgroundColor = Colors.Transparent,
                                        BorderColor = Color.FromArgb("#A19B9B"),
                                        Padding = new Thickness(18, 3, 18, 3),
                                        HorizontalOptions = LayoutOptions.Start,
                                        CornerRadius = 8
                                    };

                                    //label 
                                    Label label = new Label
                                    {
                                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                                        FontFamily = FieldSeekerMAUI.Constants.AppConstant.FontFamilies.Inter_Regular,
                                        Text = FieldSeekerMAUI.Constants.AppConstant.NaValue,
                                        TextColor = Colors.Black,
                                        LineBreakMode = LineBreakMode.TailTruncation,
                                        MaximumWidthRequest = 80,
                                        InputTransparent = true
                                    };
                                    createButton.Content = label;
                                    // The tap handler reads ClassId as the chip's code, so an
                                    // empty ClassId stands for no code.
                                    createButton.ClassId = string.Empty;

                                    // creating artificial chips..  
                                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                                    tapGestureRecognizer.Tapped += IsssueMultiOptionSelect;
                                    createButton.GestureRecognizers.Add(tapGestureRecognizer);
                                    // The heading label is added only when this is the first
                                    // counted field. For a chip field further down the list, only
                                    // the chip itself is added.
                                    if (i == 0)
                                    {
                                        stackLayout.Add(new Label()
                                        {
                                            Text = WebUtility.HtmlDecode(feature.Label),
                                            HorizontalOptions = LayoutOptions.Start,
                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                            FontFamily = FieldSeekerMAUI.Constants.AppConstant.FontFamilies.Inter_Medium,
                                            Margin = new Thickness(0, 5, 0, 0)
                                        });
                                    }
                                    stackLayout.Add(createButton);
                                }
                                else
                                {
                                    FieldSeekerMAUI.Helpers.Common.CreateLayout(feature, ref stackLayout);
                                }
                            }
                            else if (feature.Name == KeyConstants.SITECONDITIONS)
                            {
                                SiteConditionItemLength = feature.length;

                                // Retrieve codes for Site conditions
                                var SiteResult = FieldSeekerMAUI.Helpers.Common.GetLayerServiceResult(AppConstant.ServiceRequest_SiteConditions);
                                if (SiteResult != null && SiteResult.Count > 0)
                                {
                                    var temporaryData = (List<UniqueValue>)SiteResult[KeyConstants.CodesList];
                                    // This replaces SiteConditionList with every HTML-decoded code
                                    // from the domain.
                                    SiteConditionList = temporaryData.ToList<UniqueValue>().Select(x => WebUtility.HtmlDecode(x.Code)).ToList();
                                }
                                // Chips
                                if (feature.IsEditable && !feature.UserDefined)
                                {
                                    // create button
                                    Frame createButton = new Frame
                                    {
                                        BackgroundColor = Colors.Transparent,
                                        BorderColor = Color.FromArgb("#A19B9B"),
                                        Padding = new Thickness(18, 3, 18, 3),
                                        HorizontalOptions = LayoutOptions.Start,
                                        CornerRadius = 8
                                    };

                                    // Label
                                    Label label = new Label
                                    {
                                        FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                                        FontFamily = FieldSeekerMAUI.Constants.AppConstant.FontFamilies.Inter_Regular,
                                        Text = FieldSeekerMAUI.Constants.AppConstant.NaValue,
                                        TextColor = Colors.Black,
                                        LineBreakMode = LineBreakMode.TailTruncation,
                                        MaximumWidthRequest = 80,
                                        InputTransparent = true
                                    };
                                    createButton.Content = label;
                                    createButton.ClassId = string.Empty;

                                    //creating artificial chips..  
                                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                                    tapGestureRecognizer.Tapped += SiteConditionMultiOptionSelect;
                                    createButton.GestureRecognizers.Add(tapGestureRecognizer);
                                    if (i == 0)
                                    {
                                        stackLayout.Add(new Label()
                                        {
                                            Text = WebUtility.HtmlDecode(feature.Label),
                                            HorizontalOptions = LayoutOptions.Start,
                                            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                            FontFamily = FieldSeekerMAUI.Constants.AppConstant.FontFamilies.Inter_Medium,
                                            Margin = new Thickness(0, 5, 0, 5)
                                        });
                                    }
                                    stackLayout.Add(createButton);
                                }
                                else
                                {
                                    FieldSeekerMAUI.Helpers.Common.CreateLayout(feature, ref stackLayout);
                                }
                            }
                            else if (feature.ControlType == AppSetting.ControlTypeName.CustomTextInputLayout && feature.FieldType == EsriFieldType.ESRIFieldTypeOID)
                            {
                                // OID fields are skipped before the separator, the default
                                // collection and the counter increment. They add no row and do not
                                // advance i.
                                continue;
                            }
                            else if (feature.ControlType == AppSetting.ControlTypeName.CustomTextInputLayout && feature.FieldType == EsriFieldType.ESRIFieldTypeGlobalID)
                            {
                                // GlobalID fields are never drawn. Their value goes into the
                                // snapshot that OnAppearing restores, with an empty string when
                                // the incoming value is missing or null. TryAdd keeps the first
                                // value if the same field name comes again.
                                if (ObjAttributesValueDictionary.ContainsKey(feature.Name) && ObjAttributesValueDictionary[feature.Name] != null)
                                {
                                    _formAttributes.TryAdd(feature.Name, ObjAttributesValueDictionary[feature.Name]);
                                }
                                else
                                {
                                    _formAttributes.TryAdd(feature.Name, "");
                                }
                            }
                            else if (feature.FieldType == EsriFieldType.ESRIFieldTypeDate || feature.FieldType == EsriFieldType.ESRIFieldTypeTime)
                            {
                                // One date/time entry is created per field name. The lookup after
                                // it adds nothing when no entry with that name exists.
                                if (!_formDateTimeList.Any(x => x.Name == feature.Name))
                                {
                                    new CustomDateTimePicker(_formDateTimeList, feature, ObjAttributesValueDictionary);
                                }
                                _formDateTimeList.FirstOrDefault(x => x.Name == feature.Name)?.CreateLayout(feature, ref stackLayout);
                            }
                            else if (feature.Name == stackLayout.ClassId)
                            {
                                stackLayout.Add(new Label()
                                {
                                    Text = WebUtility.HtmlDecode(feature.Label),
                                    HorizontalOptions = LayoutOptions.Start,
                                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                    FontFamily = FieldSeekerMAUI.Constants.AppConstant.FontFamilies.Inter_Medium,
                                    FontAttributes = feature.IsEditable ? FontAttributes.None : FontAttributes.None,
                                    IsEnabled = feature.IsEditable

                                });
                            }
                            else if (feature.IsVisible == true)
                            {
                                if (ObjAttributesValueDictionary.ContainsKey(feature.Name))
                                {
                                    IsNotMandatory = FieldSeekerMAUI.Helpers.Common.CheckNonMandatoryForAddnewLocation(feature.Name, ObjAttributesValueDictionary[feature.Name]);

                                    // For a nearby PTA, the unit abbreviation field is filled from
                                    // Lenth_Unit instead of the stored attribute.
                                    if (feature.Name.ToLower() == AppSetting.Field.UnitAbbreviation.ToLower() && ObjAttributesValueDictionary.ContainsKey("IsPTANearBy") && ObjAttributesValueDictionary["IsPTANearBy"] is not null)
                                    {
                                        FieldSeekerMAUI.Helpers.Common.CreateLayout(feature, ref stackLayout, Lenth_Unit, null, IsInfoMode, IsNotMandatory);
                                    }
                                    else
                                    {
                                        // The field name is passed on only when the request status
                                        // equals the closed value, compared case-insensitively.
                                        name = ReqStatus.ToLower() == AppConstant.ClosedValue.ToLower() ? feature.Name : string.Empty;
                                        FieldSeekerMAUI.Helpers.Common.CreateLayout(feature, ref stackLayout, ObjAttributesValueDictionary[feature.Name], null, IsInfoMode, IsNotMandatory, string.Empty, name);
                                    }
                                }
                                else
                                {
                                    FieldSeekerMAUI.Helpers.Common.CreateLayout(feature, ref stackLayout, null, null, IsInfoMode, IsNotMandatory);
                                }
                            }
                            #endregion

                            // A separator follows every field that reaches this point, including
                            // GlobalID fields that draw nothing.
                            stackLayout.Add(FieldSeekerMAUI.Helpers.Common.CreateSeperatorLine(LineOption.Option1, true));

                            FieldSeekerMAUI.Helpers.Common.UpdateChildBindingContext(stackLayout);
                        }
                        catch (Exception ex)
                        {
                            // Error
                            Crashes.TrackError(ex);
                        }
                        // Defaults are collected only for fields with a non-empty default that are
                        // absent from the incoming attributes.
                        if (feature.defaultValue != "" && ObjAttributesValueDictionary.Count > 0)
                        {
                            if (!ObjAttributesValueDictionary.ContainsKey(feature.Name) && feature.Name == "SPECIES")
                            {
                                specieslst.Add(feature.defaultValue);
                            }
                            if (!ObjAttributesValueDictionary.ContainsKey(feature.Name) && feature.Name == "PROBLEMS")
                            {
                                problems.Add(feature.defaultValue);
                            }
                            if (!ObjAttributesValueDictionary.ContainsKey(feature.Name) && feature.Name == "CONDITIONS")
                            {
                                condititions.Add(feature.defaultValue);
                            }
                            if (!ObjAttributesValueDictionary.ContainsKey(feature.Name) && feature.Name == "FACILITYID")
                            {
                                faclst.Add(feature.defaultValue);
                            }
                        }
                        i++;
                    }

                    // The main layout is cleared and replaced only when field metadata exists.
                    // Otherwise its old contents stay.
                    MainFormLayout.ClassId = layerType;
                    MainFormLayout.Clear();
                    MainFormLayout.Add(stackLayout);
                }
            }
            // One trailing separator is appended on every build, whether or not the layout was
            // replaced.
            MainFormLayout.Add(FieldSeekerMAUI.Helpers.Common.CreateSeperatorLine(LineOption.Option1, true));

            if (Lenth_Unit == null && Featuresmode == AppConstant.FeaturesMode.Create.ToString())
            {
                if (!MainFormLayout.OfType<Element>().Any(x => x.ClassId == AppConstant.Field.Length) && !ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
                {
                    IsFireChangedEvent = NewLocationType is not (NewLocationType.PTALocation or NewLocationType.ServiceRequestLocation or NewLocationType.PointLocation or NewLocationType.TrapLocation or NewLocationType.StormDrainLocation or NewLocationType.LandingCountLocation or NewLocationType.RodentLocation or NewLocationType.SampleLocation);
                    CustomTextInputLayout LenthCustomLayout = new CustomTextInputLayout(new FieldDescription()
                    {
                        IsVisible = true,
                        IsEditable = IsNavigation == false,
                        IsRequired = false,
                        Label = AppConstant.Field.Length,
                        Name = AppConstant.Field.Length,
                        defaultValue = "0"
                    }, Lenth_Unit, 0, true);

                    MainFormLayout.Children.Add(LenthCustomLayout);
                }
            }
        }
        catch (Exception ex)
        {
            // Error
            Crashes.TrackError(ex);
        }
        // When no ISSUERPTD or SITECONDITIONS field came from metadata, or its length was 0, the
        // chip budget falls back to 500 characters.
        if (IssueReportedItemLength == 0)
        {
            IssueReportedItemLength = 500;
        }
        if (SiteConditionItemLength == 0)
        {
            SiteConditionItemLength = 500;
        }
    }
#endif

    private async void IsssueMultiOptionSelect(object sender, object e)
    {
        try
        {
            // This marks the form as changed. OnAppearing sets it back to false.
            IsUpdate = true;
            Frame frame = (Frame)e;
            string content = frame.ClassId;
            // objLabel ends up holding the last Label child of the chip's layout. It is a page
            // field, so the most recent tap overwrites it.
            foreach (var item in (frame.Content as HorizontalStackLayout).Children)
            {
                if (item.GetType().Name == "Label")
                {
                    objLabel = (Label)item;
                }
            }

            // A chip whose background is D2121F counts as selected. Any other colour means the tap
            // deselected it.
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (IssueReportedList.Count > 0)
                {
                    // The limit is checked on summed code lengths only, with no separators
                    // counted. For example, with a limit of 500 and selected codes totalling 495
                    // characters, a 14-character code gives 509 and is refused. The chip is then
                    // turned back to the unselected colours.
                    if (IssueReportedList.Sum(x => x.Length) + content.Length > IssueReportedItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Issue Reported field length limit has reached.", "Ok");
                        return;
                    }
                    else
                    {
                        // A code already in the list is not added a second time.
                        if (IssueReportedList.Contains(content))
                        {
                            return;
                        }
                        else
                        {
                            IssueReportedList.Add(content);
                        }
                    }
                }
                else
                {
                    // Into an empty list the first code is added with no length check, so even a
                    // code longer than the limit is accepted here.
                    IssueReportedList.Add(content);
                }
            }
            else
            {
                // Deselecting removes one occurrence, and only when the code is present.
                if (IssueReportedList.Contains(content))
                {
                    IssueReportedList.Remove(content);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    private async void SiteConditionMultiOptionSelect(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            Frame frame = (Frame)e;
            string content = frame.ClassId;
            foreach (var item in (frame.Content as HorizontalStackLayout).Children)
            {
                if (item.GetType().Name == "Label")
                {
                    objLabel = (Label)item;
                }
            }
            if (frame.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (SiteConditionList.Count > 0)
                {
                    // The same budget rule as Issue Reported applies: summed code lengths plus the
                    // new code must not exceed SiteConditionItemLength.
                    if ((SiteConditionList.Sum(x => x.Length)) + content.Length > SiteConditionItemLength)
                    {
                        frame.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Site Condition Reported field length limit has reached.", "Ok");
                        return;
                    }
                    else
                    {
                        if (SiteConditionList.Contains(content))
                        {
                            return;
                        }
                        else
                        {
                            SiteConditionList.Add(content);
                        }
                    }
                }
                else
                {
                    // The first code into an empty list is added without the length check.
                    SiteConditionList.Add(content);
                }
            }
            else
            {
                if (SiteConditionList.Contains(content))
                {
                    SiteConditionList.Remove(content);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
