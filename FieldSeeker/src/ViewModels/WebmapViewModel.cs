/*
 * Drives the main map screen: bindable visibility, margin, label and measurement properties let
 * the page show or hide its floating frames and toolbars, and the mode-entry methods switch the
 * map into a sketching or move state. Each entry path (a bottom-menu choice in AddLocationType, a
 * site-visit call, or a static event from AddNewLocation or AcceptedService) sets the shared
 * static GeometryType and the BottomMenuType. It then hides map tools as needed, may add the
 * submit bottom menu to MainScreenGrid, and calls DrawButtonClick with 0, 1 or 2, the codes this
 * file passes for point, line and polygon choices. Most errors in these paths are reported with
 * Crashes.TrackError and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.UI;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeekerMAUI.Constants;
using static FieldSeekerMAUI.Helpers.Common;
using static FieldSeeker.Models.AppSetting;
using static FieldSeekerMAUI.Constants.AppConstant;
using Grid = Microsoft.Maui.Controls.Grid;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.ViewModels;

public partial class WebmapViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
{
    #region Properties

    /// <summary>
    /// Backing fields for the properties below; writing them directly skips OnPropertyChanged, so
    /// bound views only see changes made through the properties.
    /// </summary>
    private bool controlFrameVisibility;
    private bool ptaFrameVisibility;
    private bool submitFrameVisibility;
    private bool uLVBarrierDetainsVisibility;
    private string lblRouteNameVal;
    private string lblZoneVal;
    private string lblZone2Val;
    private string btnActivity;

    /// <summary>
    /// Like most properties here, this setter raises OnPropertyChanged on every assignment, even
    /// when the value is unchanged. ExpanderHeaderFrameVisibility, UndoFrameVisibility,
    /// DeleteFrameVisibility, IsIconVisible and IsActionButtonVisible compare first and notify only
    /// on a real change.
    /// </summary>
    public bool ControlFrameVisibility
    {
        get => controlFrameVisibility;
        set
        {
            controlFrameVisibility = value;
            OnPropertyChanged(nameof(ControlFrameVisibility));
        }
    }

    public bool PTAFrameVisibility
    {
        get => ptaFrameVisibility;
        set
        {
            ptaFrameVisibility = value;
            OnPropertyChanged(nameof(PTAFrameVisibility));
        }
    }

    private ContentView StormDrainView;
    private Frame FilterFrame;




    /// <summary> The current Envelope
    /// </summary>
    private Geometry CurrentEnvolope;
    public bool FilledAttributes = false;
    public bool SubmitFrameVisibility
    {
        get => submitFrameVisibility;
        set
        {
            submitFrameVisibility = value;
            OnPropertyChanged(nameof(SubmitFrameVisibility));
        }
    }

    public bool ULVBarrierDetainsVisibility
    {
        get => uLVBarrierDetainsVisibility;
        set
        {
            uLVBarrierDetainsVisibility = value;
            OnPropertyChanged(nameof(ULVBarrierDetainsVisibility));
        }
    }

    public string LblRouteNameVal
    {
        get => lblRouteNameVal;
        set
        {
            lblRouteNameVal = value;
            OnPropertyChanged(nameof(LblRouteNameVal));
        }
    }

    public string LblZoneVal
    {
        get => lblZoneVal;
        set
        {
            lblZoneVal = value;
            OnPropertyChanged(nameof(LblZoneVal));
        }
    }

    public string LblZone2Val
    {
        get => lblZone2Val;
        set
        {
            lblZone2Val = value;
            OnPropertyChanged(nameof(LblZone2Val));
        }
    }

    public string BtnActivity
    {
        get => btnActivity;
        set
        {
            btnActivity = value;
            OnPropertyChanged(nameof(BtnActivity));
        }
    }

    /// <summary>
    /// Plain auto-property with no change notification, so bound views are not told when it
    /// changes. It holds the name of an AppConstant.BottomMenuType member (Location, MoveTo,
    /// IsTreatmentDraw) chosen by the mode-entry methods.
    /// </summary>
    public string BottomMenuType { get; set; }

    public bool IsStromDrainTreatFromMapSelected { get; set; } = false;

    private bool isStormDrainTreatmentInProgress { get; set; } = false;
    public FeatureLayer SelectedFeatureLayer { get; set; }

    #endregion

    #region BottomMenuItems

    private StackLayout ImageLayout;
    public bool isDirectTreatment = false;
    public ObservableCollection<ProductInventory> GetAllProductList;

    #endregion

    #region Fields

    #region Public

    /// <summary>
    /// Static event, so handlers attach to the type and are shared by every instance of the view
    /// model.
    /// </summary>
    public static event EventHandler<OfflineInformation> OnDownloadOffline;
    /// <summary>
    /// Set once in the constructor to a Command that calls OnMeasurementDone; the private setter
    /// keeps outside code from replacing it.
    /// </summary>
    public ICommand MeasurementDoneCommand { get; private set; }
    #endregion

    public List<Feature> FeaturesData;
    private ArcGISFeature restrictedAreaSelectedFeature;

    private Dictionary<string, object> tempAttributeValueDictionary;
    public int TotalSelectedStormDarin = 0;
    public bool isSingleStormDrain = false;
    private FeatureLayer tempLayer;
    private ActivityStromDrainInformation objStormDrainGroupInformation;
    /// <summary>
    ///  Measurment
    /// </summary>

    public Geometry SketchedGeometry { get; set; }

    private Label MeasurementLabel;
    /// <summary>
    /// Static, so the mode name written here is shared by every instance and by any code reading
    /// WebmapViewModel.GeometryType. The value is a GeomType member name such as Point, PTAPolygon
    /// or NonFieldseeker.
    /// </summary>
    public static string GeometryType { get; set; }
    // Perimeter Geometrty
    public static Polygon GetPolygonGeometry => PolygonBuilderObject.ToGeometry();

    /// <summary>
    /// Each read calls ToGeometry on the shared static builder, so it returns a new polyline built
    /// from the builder's vertices at that moment. GetPolygonGeometry above does the same for the
    /// polygon builder.
    /// </summary>
    public static Polyline GetPolylineGeometry => PolylineBuilderObject.ToGeometry();

    private Geometry PolygonGeometry;

    /// <summary>
    ///  Measurment
    /// </summary>
    private MapPoint previousTapLocation;
    #region Private




    private string layerName;
    private StormDrainInformation ObjStormDrainInformation;

    private Geometry Buffers = null;
    public int ProductDuration;
    public int FirstProductDuration = 0;
    public int SecondProductDuration = 0;



    #endregion

    #endregion

    #region public fields

    public bool Compositetype = false;
    public Map MainMap;
    #endregion

    #region Offline edits
    private ServiceFeatureTable _featureTable;
    #endregion

    #region Add NonFieldSeeker

    private ServiceFeatureTable pointFeatureTable;
    private ServiceFeatureTable lineFeatureTable;
    private ServiceFeatureTable polyFeatureTable;
    #endregion


    #region For PTA creation and move
    private bool btnOfflineClicked;
    private bool isFromOffline = false;
    public bool IsPTA = false;
    public bool IsTreatment = false;

    public List<FieldScoutingIdentity> ObjFieldScoutingIdentityList;

    /// <summary>
    /// Static overlay field, shared across instances rather than owned by one view model.
    /// </summary>
    private static GraphicsOverlay _sketchOverlay;
    #endregion

    #region For add location for non-fieldseeker
    /// <summary>
    /// Geometry type of the non-FieldSeeker layer chosen in AddLocationType's default branch;
    /// static, so the last choice made by any instance is the one held.
    /// </summary>
    private static Esri.ArcGISRuntime.Geometry.GeometryType nonFieldseekerGeomType;
    /// <summary>
    /// Layer name cut from the menu text in AddLocationType's default branch, then used to look up
    /// that layer's feature table.
    /// </summary>
    internal string selectedNonFieldseekerLayer;
    public Dictionary<string, object> ObjAttributeValueDictionary;
    #endregion


    #region For dynamic height
    string message;
    bool warningMessage = false;
    bool selectOneFrommap = false;
    ContentView loadingView;
    #endregion

    private ActivityStromDrainInformation objStormDrainInformation;
    private StormDrainParams storedParams;

    #region All Measurements

    private string _measurementValue;

    public string MeasurementValue
    {
        get => _measurementValue;
        set
        {
            _measurementValue = value;
            OnPropertyChanged(nameof(MeasurementValue));
        }
    }

    #endregion

    #region Visibility

    private bool _ExpanderHeaderFrameVisibility = false;

    /// <summary>
    /// Compares before assigning, so repeated writes of the same value raise no PropertyChanged
    /// event.
    /// </summary>
    public bool ExpanderHeaderFrameVisibility
    {
        get => _ExpanderHeaderFrameVisibility;
        set
        {
            if (_ExpanderHeaderFrameVisibility != value)
            {
                _ExpanderHeaderFrameVisibility = value;
                OnPropertyChanged(nameof(ExpanderHeaderFrameVisibility));
            }
        }
    }

    private bool _UndoFrameVisibility = false;

    public bool UndoFrameVisibility
    {
        get => _UndoFrameVisibility;
        set
        {
            if (_UndoFrameVisibility != value)
            {
                _UndoFrameVisibility = value;
                OnPropertyChanged(nameof(UndoFrameVisibility));
            }
        }
    }

    private bool _DeleteFrameVisibility = false;

    public bool DeleteFrameVisibility
    {
        get => _DeleteFrameVisibility;
        set
        {
            if (_DeleteFrameVisibility != value)
            {
                _DeleteFrameVisibility = value;
                OnPropertyChanged(nameof(DeleteFrameVisibility));
            }
        }
    }

    private bool _measurementValueFrameVisibility;

    public bool MeasurementValueFrameVisibility
    {
        get => _measurementValueFrameVisibility;
        set
        {
            _measurementValueFrameVisibility = value;
            OnPropertyChanged(nameof(MeasurementValueFrameVisibility));
        }
    }

    private bool _editFormFrameVisibility;

    public bool EditFormFrameVisibility
    {
        get => _editFormFrameVisibility;
        set
        {
            _editFormFrameVisibility = value;
            OnPropertyChanged(nameof(EditFormFrameVisibility));
        }
    }

    /// <summary>
    /// The profile, refresh, tools, layer-manager, GPS and compass frames start visible. The move
    /// and draw paths set all of them false except refresh.
    /// </summary>
    private bool _profileFrameVisibility = true;

    public bool ProfileFrameVisibility
    {
        get => _profileFrameVisibility;
        set
        {
            _profileFrameVisibility = value;
            OnPropertyChanged(nameof(ProfileFrameVisibility));
        }
    }

    private bool _refreshFrameVisibility = true;

    public bool RefreshFrameVisibility
    {
        get => _refreshFrameVisibility;
        set
        {
            _refreshFrameVisibility = value;
            OnPropertyChanged(nameof(RefreshFrameVisibility));
        }
    }



    /// <summary>
    /// Starts false; the move and draw paths that hide the tool frames set it true.
    /// </summary>
    private bool _dynamicFloaterFrameVisibility;


    public bool DynamicFloaterFrameVisibility
    {
        get => _dynamicFloaterFrameVisibility;
        set
        {
            _dynamicFloaterFrameVisibility = value;
            OnPropertyChanged(nameof(DynamicFloaterFrameVisibility));
        }
    }


    private bool _StormDrainFloaterFrameVisibility;
    public bool StormDrainFloaterFrameVisibility
    {
        get => _StormDrainFloaterFrameVisibility;
        set
        {
            _StormDrainFloaterFrameVisibility = value;
            OnPropertyChanged(nameof(StormDrainFloaterFrameVisibility));
        }
    }

    private bool _filterFrameVisibility;

    public bool FilterFrameVisibility
    {
        get => _filterFrameVisibility;
        set
        {
            _filterFrameVisibility = value;
            OnPropertyChanged(nameof(FilterFrameVisibility));
        }
    }

    private bool _toolsFrameVisibility = true;

    public bool ToolsFrameVisibility
    {
        get => _toolsFrameVisibility;
        set
        {
            _toolsFrameVisibility = value;
            OnPropertyChanged(nameof(ToolsFrameVisibility));
        }
    }

    private bool _layerManagerFrameVisibility = true;

    public bool LayerManagerFrameVisibility
    {
        get => _layerManagerFrameVisibility;
        set
        {
            _layerManagerFrameVisibility = value;
            OnPropertyChanged(nameof(LayerManagerFrameVisibility));
        }
    }

    private bool _gPSFrameVisibility = true;

    public bool GPSFrameVisibility
    {
        get => _gPSFrameVisibility;
        set
        {
            _gPSFrameVisibility = value;
            OnPropertyChanged(nameof(GPSFrameVisibility));
        }
    }

    private bool _compassFrameVisibility = true;

    public bool CompassFrameVisibility
    {
        get => _compassFrameVisibility;
        set
        {
            _compassFrameVisibility = value;
            OnPropertyChanged(nameof(CompassFrameVisibility));
        }
    }



    private bool _DryVisibility = false;

    public bool DryVisibility
    {
        get => _DryVisibility;
        set
        {
            _DryVisibility = value;
            OnPropertyChanged(nameof(DryVisibility));
        }
    }

    private bool _AddNewVisibility = true;

    public bool AddNewVisibility
    {
        get => _AddNewVisibility;
        set
        {
            _AddNewVisibility = value;
            OnPropertyChanged(nameof(AddNewVisibility));
        }
    }

    private bool _SummaryVisibility = false;

    public bool SummaryVisibility
    {
        get => _SummaryVisibility;
        set
        {
            _SummaryVisibility = value;
            OnPropertyChanged(nameof(SummaryVisibility));
        }
    }

    private bool _CancelVisibility = false;

    public bool CancelVisibility
    {
        get => _CancelVisibility;
        set
        {
            _CancelVisibility = value;
            OnPropertyChanged(nameof(CancelVisibility));
        }
    }

    /// <summary>
    /// Thickness order is left, top, right, bottom. The default keeps a 20-unit top margin, and the
    /// move and draw paths raise the top to 80 while the tool frames are hidden.
    /// </summary>
    private Thickness _profileRefreshStackMargin = new Thickness(0, 20, 20, 0);

    public Thickness ProfileRefreshStackMargin
    {
        get => _profileRefreshStackMargin;
        set
        {
            _profileRefreshStackMargin = value;
            OnPropertyChanged(nameof(ProfileRefreshStackMargin));
        }
    }

    #endregion

    #region Statics

    private double LineConversionValue;
    private bool IsExecute;
    private int ListCount;
    private int JobCount;
    private bool synCompleted;
    public bool isTreatmentClicked = true;
    private List<string> DeleteImageList = new List<string>();


    private Dictionary<string, MemoryStream> ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>();
    private Dictionary<string, string> ObjImageFilePath = new Dictionary<string, string>();
    public string Activity = string.Empty;
    private string StromDrain = string.Empty;
    public string StormDrainMsg = string.Empty;
    public string FieldQuantity = string.Empty;
    public string FieldQuantitySecondProduct = string.Empty;
    public string StormDrainType = string.Empty;
    public string TreatArea = string.Empty;
    private string ObjectIDList = "";
    private string Messsage = string.Empty;

    private List<string> fileExtension = new List<string>();
    #endregion




    #region IntialProperties

    private string _loaderLabelText;
    /// <summary> Text set as Loader Label in StormDrain Treatmnet
    /// </summary>
    public string LoaderLabelText
    {
        get => _loaderLabelText;
        set
        {
            _loaderLabelText = value;
            OnPropertyChanged(nameof(LoaderLabelText));
        }
    }

    private string _titleLableContent;

    /// <summary>/// Text set as Title in StormDrain Treatmnet Form
    /// </summary>
    public string TitleLableContent
    {
        get => _titleLableContent;
        set
        {
            _titleLableContent = value;
            OnPropertyChanged(nameof(TitleLableContent));
        }
    }
    /// <summary>/// Set icon in StormDrain Treatmnet Form
    /// </summary>

    private bool _isIconVisible;
    public bool IsIconVisible
    {
        get => _isIconVisible;
        set
        {
            if (_isIconVisible != value)
            {
                _isIconVisible = value;
                OnPropertyChanged(nameof(IsIconVisible));
            }
        }
    }

    private bool _IsActionButtonVisible;
    public bool IsActionButtonVisible
    {
        get => _IsActionButtonVisible;
        set
        {
            if (_IsActionButtonVisible != value)
            {
                _IsActionButtonVisible = value;
                OnPropertyChanged(nameof(IsActionButtonVisible));
            }
        }
    }


    #endregion
    TapGestureRecognizer GalleryImageTapGestureRecognizer;
    private bool ShowPopup = false;

    #region Constructor

    /// <summary> Default ViewModel for WebMap-View - ViewModel for Index-Page
    /// </summary>
    /// <param name="WebMap">An instance of the MaUI MapView UI control - to interact with the ArcGIS runtime</param>
    /// <param name="mainScreenGrid">The main grid containing all content in the app.</param>
    /// <param name="IsMainMapInitialized">Boolean value - based on the Offline & Online mode</param>
    public WebmapViewModel(MapView WebMap, Grid mainScreenGrid, Frame filterFrame, bool IsMainMapInitialized = false)
    {
        #region Drawing Perimeter
        // The handlers attached below pass MainScreenGrid to AddSubmitBottomMenu, so the grid and
        // map view are stored before any of those events can fire.
        WebMapView = WebMap;
        MainScreenGrid = mainScreenGrid;
        FilterFrame = filterFrame;
        MeasurementDoneCommand = new Command(() => OnMeasurementDone());

        #endregion

        // These are static events, so each constructed view model adds its own subscriptions and
        // stays referenced by those events while the handlers remain attached.
        AddNewLocation.CreateTreatment += AddNewLocation_CreateTreatment;
        AcceptedService.OnMoveServiceRequest += AcceptedService_OnMoveServiceRequest;
        AddNewLocation.OnMoveStormDrain += AddNewLocation_OnMoveStormDrain;

        // MapInitialize runs only when the caller reports that the main map is not yet
        // initialized. The parameter defaults to false, so omitting it always initializes.
        if (!IsMainMapInitialized)
        {
            MapInitialize();
        }
    }

    /// <summary>
    /// Switches into move mode for a service request: GeometryType becomes ServiceRequestUpdate and
    /// the bottom menu becomes MoveTo. The measurement, edit-form, profile, tools, layer-manager,
    /// GPS and compass frames are hidden and the floater is shown. The submit menu is then added
    /// and point drawing (code 0) starts.
    /// </summary>
    private void AcceptedService_OnMoveServiceRequest(object sender, EventArgs e)
    {
        GeometryType = GeomType.ServiceRequestUpdate.ToString();
        BottomMenuType = AppConstant.BottomMenuType.MoveTo.ToString();
        MeasurementValueFrameVisibility = false;
        EditFormFrameVisibility = false;
        ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
        ProfileFrameVisibility = false;
        DynamicFloaterFrameVisibility = true;
        ToolsFrameVisibility = false;
        LayerManagerFrameVisibility = false;
        GPSFrameVisibility = false;
        CompassFrameVisibility = false;
        AddSubmitBottomMenu(MainScreenGrid, 1, this);
        DrawButtonClick(0);
    }

    /// <summary>
    /// The sender is cast with as, so a sender of another type gives null and the next line throws
    /// a NullReferenceException, which is not caught here.
    /// </summary>
    private void AddNewLocation_CreateTreatment(object sender, string e)
    {
        var AddNewLocation = sender as AddNewLocation;
        // The ObjectId value is read only when the popup holds attributes; the indexer throws
        // KeyNotFoundException if that key is missing. With null attributes, CommaSeperatedObject
        // keeps its previous value.
        if (AddNewLocation.ObjAttributesValueDictionary != null)
        {
            CommaSeperatedObject = AddNewLocation.ObjAttributesValueDictionary[AppSetting.Field.ObjectId].ToString();
        }

        isTreatmentClicked = true;
        // CreateTreatmentFromPopUp receives the event string and null for its other two arguments,
        // after isTreatmentClicked has been set.
        CreateTreatmentFromPopUp(e, null, null);
    }

    /// <summary>
    /// Enters PTA polygon drawing for a site visit with the same frame layout as the draw option in
    /// AddPTALOcation. It also sets BottomMenuType to Location, always adds the submit menu, and
    /// does not redraw field-scouting graphics.
    /// </summary>
    public void AddPtaFromSiteVisit()
    {
        try
        {
            GeometryType = GeomType.PTAPolygon.ToString();
            ClearAllGraphicsOverlay();
            BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
            EditFormFrameVisibility = true;
            MeasurementValueFrameVisibility = false;
            ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
            ProfileFrameVisibility = false;
            DynamicFloaterFrameVisibility = true;
            ToolsFrameVisibility = false;
            LayerManagerFrameVisibility = false;
            GPSFrameVisibility = false;
            CompassFrameVisibility = false;
            AddSubmitBottomMenu(MainScreenGrid, 1, this);
            // A sketch starts with polygon code 2 only when PloygonFieldScouting is null or empty.
            // Otherwise the frames change, but no drawing begins.
            if (string.IsNullOrEmpty(PloygonFieldScouting))
            {
                DrawButtonClick(2);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    public void Gps_Tapped()
    {
        try
        {
            // The follow flag is set before the null check, so it becomes true even when there is
            // no map view to recenter.
            AppSetting.FollowGPSSwtToggled = true;
            if (WebMapView == null)
            {
                return;
            }
            // Recenter keeps the device location in view and re-pans the map when the location
            // leaves the visible area. Enabling the display afterwards starts location updates if
            // they are not already running.
            WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Recenter;
            if (!WebMapView.LocationDisplay.IsEnabled)
            {
                WebMapView.LocationDisplay.IsEnabled = true;
            }
        }
        catch (Exception ex)
        {
            // Failures here are only written to the console; the other methods report through
            // Crashes.TrackError.
            Console.WriteLine(ex);
        }
    }

    /// <summary>
    /// Starts a treatment-area polygon sketch from a site visit. Unlike the other draw paths, it
    /// leaves the tool and info frames as they are and sets only the geometry type, the bottom menu
    /// and the submit menu before drawing.
    /// </summary>
    public void AddTreatmentDrawFromSiteVisit()
    {
        try
        {
            IsBusy = true;

            GeometryType = GeomType.SVTreatmentArea.ToString();
            ClearAllGraphicsOverlay();
            BottomMenuType = AppConstant.BottomMenuType.IsTreatmentDraw.ToString();
            // This second assignment is the one that remains, so the submit menu is added while
            // BottomMenuType is Location.
            BottomMenuType = AppConstant.BottomMenuType.Location.ToString();

            AddSubmitBottomMenu(MainScreenGrid, 1, this);
            // IsBusy is cleared before DrawButtonClick, so the busy state covers only the setup
            // steps, not the sketch itself.
            IsBusy = false;
            DrawButtonClick(2);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Rebuilds the field-scouting markers: all graphics overlays are removed, then one new overlay
    /// gets a graphic for each entry in the static FieldScoutingIdentity.FieldScoutingList, using
    /// that entry's point and marker symbol.
    /// </summary>
    public void SaveByFieldScounting()
    {
        try
        {
            // Clearing runs at once on the calling thread, while the new overlay is added later
            // through the main-thread queue. A null or empty list leaves the map with no graphics
            // overlays.
            WebMapView.GraphicsOverlays.Clear();
            ObjFieldScoutingIdentityList = FieldScoutingIdentity.FieldScoutingList;
            if (ObjFieldScoutingIdentityList != null && ObjFieldScoutingIdentityList.Count > 0)
            {
                // The new overlay is also kept in Graphicoverlay, replacing whatever that field
                // referenced before.
                Graphicoverlay = new GraphicsOverlay();
                foreach (var graphic in ObjFieldScoutingIdentityList)
                {
                    var newGraphic = new Graphic(graphic.Point, graphic.MarkerSymology);
                    Graphicoverlay.Graphics.Add(newGraphic);
                }
                Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
                {
                    WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                });
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// async void, so callers cannot await it; exceptions are caught inside and reported through
    /// Crashes.TrackError.
    /// </summary>
    public async void AddPTALOcation()
    {
        try
        {
            // DisplayActionSheet returns the text of the tapped button; Cancel ends the flow
            // without changing any map state.
            string ChoiceIndex1 = await Application.Current.MainPage.DisplayActionSheet("Add Location", "Cancel", null, CreateNewLocationPTA);
            if (ChoiceIndex1 == "Cancel")
            {
                return;
            }
            // The choice is mapped back to its position in CreateNewLocationPTA. Index 0 opens the
            // existing-location list for PTA locations and index 1 starts drawing; any other
            // index, including -1 for text not in the list, matches no case and does nothing.
            int ItemIndex = CreateNewLocationPTA.ToList().IndexOf(ChoiceIndex1);
            switch (ItemIndex)
            {
                case 0:
                    // IsPtaNearby and IsDrawInPartial are always written as opposites: true/false
                    // when picking an existing location, false/true when drawing.
                    IsPtaNearby = true;
                    IsDrawInPartial = false;
                    await Application.Current.MainPage.Navigation.PushAsync(new ExistingLocationList(Enums.NewLocationType.PTALocation));
                    break;
                case 1:
                    IsPtaNearby = false;
                    IsDrawInPartial = true;
                    GeometryType = GeomType.PTAPolygon.ToString();
                    ClearAllGraphicsOverlay();
                    EditFormFrameVisibility = true;
                    MeasurementValueFrameVisibility = false;
                    ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                    ProfileFrameVisibility = false;
                    DynamicFloaterFrameVisibility = true;
                    ToolsFrameVisibility = false;
                    LayerManagerFrameVisibility = false;
                    GPSFrameVisibility = false;
                    CompassFrameVisibility = false;
                    // The submit menu is added only while the field-scouting view is not visible.
                    if (!IsfieldSoutingVisible)
                    {
                        AddSubmitBottomMenu(MainScreenGrid, 1, this);
                    }

                    if (string.IsNullOrEmpty(PloygonFieldScouting))
                    {
                        DrawButtonClick(2);
                    }
                    // Runs after the sketch has been started and clears all graphics overlays on
                    // the map before redrawing the field-scouting markers.
                    SaveByFieldScounting();
                    break;

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    #endregion
    #region Methods

    #region Bottom Menu Options Actions

    /// <summary>
    /// Dispatches a bottom-menu choice by its display text. Each fixed FieldSeeker choice sets a
    /// GeomType name and the Location menu, clears overlays, and starts drawing: 0 for point types,
    /// 1 for Line, 2 for Polygon. Text not listed falls to the default branch and is treated as a
    /// non-FieldSeeker layer name.
    /// </summary>
    public async void AddLocationType(string ChoiceIndex)
    {
        try
        {
            // The three choices handled by their own methods skip this layout. Every other choice,
            // unmatched ones included, shows the edit form and floater and hides the tools, layer
            // manager and profile before the switch runs.
            if (ChoiceIndex != "Proposed Treatment Area" && ChoiceIndex != "ULV Spray Treatment" && ChoiceIndex != "Barrier Spray Treatment")
            {
                EditFormFrameVisibility = true;
                ToolsFrameVisibility = false;
                LayerManagerFrameVisibility = false;
                DynamicFloaterFrameVisibility = true;
                ProfileFrameVisibility = false;
            }

            switch (ChoiceIndex)
            {
                case "Point":
                    GeometryType = GeomType.Point.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "Rodent Location":
                    GeometryType = GeomType.RodentLocationPoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "Line":
                    GeometryType = GeomType.Line.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(1);
                    break;
                case "Polygon":
                    GeometryType = GeomType.Polygon.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(2);
                    break;
                case "Proposed Treatment Area":
                    AddPTALOcation();
                    break;
                case "Service Request":
                    // When IsSrCreate is false the method returns after the alert, with the frame
                    // changes made above already applied.
                    if (!IsSrCreate)
                    {
                        await Application.Current.MainPage.DisplayAlert("Info!", "This operation is not allowed", "Ok");
                        return;
                    }
                    GeometryType = GeomType.ServicePoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "ULV Spray Treatment":
                    AddULVSpray();
                    break;
                case "Barrier Spray Treatment":
                    AddBarrierSpray();
                    break;
                case "Trap Location":
                    GeometryType = GeomType.TrapLocationPoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "Landing Count Location":
                    GeometryType = GeomType.LandingCountPoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "Sample Location":
                    GeometryType = GeomType.SampleLocationPoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                case "Storm Drain":
                    GeometryType = GeomType.StormDrainPoint.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    ClearAllGraphicsOverlay();
                    DrawButtonClick(0);
                    break;
                default:
                    // When LayerNameSplitter is not 'N', the layer name is the segment after the
                    // first hyphen: "Utilities - Hydrants" gives "Hydrants". Text with no hyphen
                    // makes index 1 out of range, and the catch below reports it. With 'N', the
                    // whole trimmed text is used.
                    selectedNonFieldseekerLayer = LayerNameSplitter != 'N' ? ChoiceIndex.Split('-')[1].Trim() : ChoiceIndex.Trim();
                    // Offline mode reads the geometry type from the offline map area's geodatabase
                    // table; online mode reads it from the web map's service feature table.
                    if (IsOffline)
                    {
                        nonFieldseekerGeomType = (await GetGeoDatabaseTableName(selectedNonFieldseekerLayer, OfflineMapArea)).GeometryType;
                    }
                    else
                    {
                        nonFieldseekerGeomType = (await GetServiceFeatureTableByName(selectedNonFieldseekerLayer, WebMapModel.Webmap)).GeometryType;
                        // Online only, a choice named WetLandsLine in any letter case is forced to
                        // Polyline, overriding the type the table reports.
                        if (ChoiceIndex.ToLower() == "WetLandsLine".ToLower())
                        {
                            nonFieldseekerGeomType = Esri.ArcGISRuntime.Geometry.GeometryType.Polyline;
                        }
                    }
                    // Point, polyline and polygon layers map to draw codes 0, 1 and 2. Any other
                    // geometry type starts no sketch and leaves existing overlays in place, yet
                    // GeometryType and BottomMenuType are still set below.
                    if (nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Point)
                    {
                        ClearAllGraphicsOverlay();
                        DrawButtonClick(0);
                    }
                    else if (nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Polyline)
                    {
                        ClearAllGraphicsOverlay();
                        DrawButtonClick(1);
                    }
                    else if (nonFieldseekerGeomType == Esri.ArcGISRuntime.Geometry.GeometryType.Polygon)
                    {
                        ClearAllGraphicsOverlay();
                        DrawButtonClick(2);
                    }
                    // Here the mode names are set after drawing starts; the fixed choices set
                    // GeometryType before calling DrawButtonClick.
                    GeometryType = GeomType.NonFieldseeker.ToString();
                    BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                    break;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }

    #endregion
    #endregion
    #region Offline editing

    /// <summary>
    /// Static event, so handlers attach to the type and are shared by every instance.
    /// </summary>
    public static event EventHandler<EventArgs> SubmitTreatment;
    #endregion
}
