/*
 * Hosts the map page and its WebmapViewModel, and reacts to app-wide state kept in AppSetting,
 * Common and AppPreFillData. The constructor builds and binds the view model, shows the offline
 * state on the switch, and starts a location-tracking timer and a repeating restricted-area timer.
 * GetRestrictedAreaInfo buffers the current position, queries the restricted-area table from the
 * offline geodatabase or the online service, lists the hits in an action sheet and selects the one
 * picked. InsertScoutingLogData writes a field-scouting point when the device has moved far enough
 * since the previous fix. OnAppearing then adds or removes the scouting overlay, resumes
 * storm-drain work and site-visit prefills, and reattaches GPS following.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks.Offline;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Models;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Helpers;
using System.Text.Json;
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Devices.Sensors;
using Esri.ArcGISRuntime.ArcGISServices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using System;
using System.Collections.Generic;
using System.Linq;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Views.Webmap;

public partial class WebmapView : ContentPage
{
    #region "Global Variable"

    #region ToggleSwitch for bottom item click event
    /// <summary>
    /// Seconds between location-tracking ticks, read from AppSetting.TimeInterval once in the
    /// constructor.
    /// </summary>
    double Time;
    double FieldScoutingTime;
    /// <summary>
    /// Rebuilt by InsertScoutingLogData for each two-point segment and read through
    /// GetPolylineGeometry, so it stays null until the first segment is built.
    /// </summary>
    private PolylineBuilder PolylineBuilderObject;
    private IDispatcherTimer _dispatcherTimer;
    private IDispatcherTimer timer;
    /// <summary>
    /// True while the restricted-area action sheet or its follow-up alert is open, and false again
    /// once either closes.
    /// </summary>
    bool isRestrictedPopUpVisible = false;
    /// <summary>
    /// The restricted feature last picked from the action sheet; when it is set, the previous
    /// layer's selection is cleared before a new feature is selected.
    /// </summary>
    private ArcGISFeature restrictedAreaSelectedFeature;
    /// <summary>
    /// The layer that holds the current restricted-area selection, so that selection can be cleared
    /// later.
    /// </summary>
    private FeatureLayer tempLayer;
    #endregion

    #region OnlineToggleSwitch
    private WebmapViewModel webmapViewModel
    {
        get; set;
    }

    bool ignoreNextToggle = false;

    //variables for BaseMapSelection
    string defaultZone = string.Empty;
    #endregion
    #endregion

    /// <summary>
    /// Opens the map: "measure" starts a measurement, isFieldScouting shows the scouting overlay,
    /// isStormDrain the storm drain floater, and isMainMapInitialized reuses the loaded map.
    /// isPreload builds the page only to load the map, so it logs no location track; no caller
    /// sets isReserved.
    /// </summary>
    public WebmapView(string measurementType = null, bool isFieldScouting = false, bool isMainMapInitialized = false, bool isStormDrain = false, bool isPreload = false, bool isReserved = false)
    {
        InitializeComponent();
        try
        {
            // These flags are only ever set to true here, so passing false leaves an earlier true
            // value in AppSetting and OnAppearing still acts on it.
            if (isFieldScouting)
            {
                AppSetting.IsfieldSoutingVisible = true;
            }
            if (isStormDrain)
            {
                AppSetting.IsStormDrainVisible = true;
            }
            // The view model gets the map view, grid and filter frame it drives, and is bound
            // before any later step reads webmapViewModel.
            webmapViewModel = new WebmapViewModel(WebMapView, mainScreenGrid, filterFrame, isMainMapInitialized);
            BindingContext = webmapViewModel;
            if (AppSetting.IsOffline)
            {
                // The page opens offline: the switch and its label say so, and ignoreNextToggle keeps this
                // setting from starting an offline switch.
                ignoreNextToggle = true;
                OnlineToggleSwitch.IsToggled = false;
                OnlineToggleText.Text = "Offline";
                OnlineToggleText.TextColor = (Color)App.ResourceDictionary["Colors"]["SecondaryGrey"];
            }
            AddBottomBar();
            Time = AppSetting.TimeInterval;
            // Tracking needs a positive interval and a non-preload page; for example, TimeInterval
            // 30 ticks every 30 seconds, while 0 or a negative value starts no timer.
            if (Time > 0 && !isPreload)
            {
                _dispatcherTimer = Dispatcher.CreateTimer();
                _dispatcherTimer.Interval = TimeSpan.FromSeconds(Time);
                _dispatcherTimer.Tick += OnLocationTrackingTick;
                _dispatcherTimer.Start();
            }
            if (AppSetting.RestrictedInterval > 0)
            {
                // Dispatcher.StartTimer keeps repeating while the callback returns true, so
                // RefreshRestrictedAreaInfo decides how long this runs; a value of 0 or less
                // starts nothing.
                Dispatcher.StartTimer(TimeSpan.FromSeconds(AppSetting.RestrictedInterval), RefreshRestrictedAreaInfo);
            }
            if (measurementType != null)
            {
                DashboardToMeasure(measurementType);
            }
        }
        catch (Exception ex)
        {
            // Errors are reported to App Center and swallowed, so a failure part-way leaves the
            // later steps, such as the timers, undone while the page still opens.
            Crashes.TrackError(ex);
        }
    }
    #region "Webmap cs design Implemented here"
    /// <summary>
    /// Return polyline object from PolylineBuilder
    /// </summary>
    public Polyline GetPolylineGeometry
    {
        // Only valid after InsertScoutingLogData has created the builder; each read converts the
        // current points into a new Polyline.
        get { return PolylineBuilderObject.ToGeometry(); }
    }

    /// <summary>
    /// Being async void, callers cannot await it, so every exception has to be caught inside.
    /// </summary>
    private async void GetRestrictedAreaInfo()
    {
        try
        {
            string UnitMessage = string.Empty;
            if (AppSetting.RestrictedToggeled) {
                Geometry restrictedGeom = null;
                
                // X comes from CurrentXLat and Y from CurrentYLon, in the web map's spatial
                // reference.
                MapPoint mp = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);

                // The "US" check ignores case and picks feet; any other setting uses meters. For
                // example, a distance of 100 with "US" gives a 100-foot geodesic buffer and the
                // text "100 Feet".
                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                {
                    UnitMessage = AppSetting.RestrictedAreaDistance.ToString()+ " Feet";
                    restrictedGeom = Esri.ArcGISRuntime.Geometry.GeometryEngine.BufferGeodetic(mp, AppSetting.RestrictedAreaDistance, LinearUnits.Feet, double.NaN, GeodeticCurveType.Geodesic);
                }
                else
                {
                    UnitMessage = AppSetting.RestrictedAreaDistance.ToString() + " Meters";
                    restrictedGeom = Esri.ArcGISRuntime.Geometry.GeometryEngine.BufferGeodetic(mp, AppSetting.RestrictedAreaDistance, LinearUnits.Meters, double.NaN, GeodeticCurveType.Geodesic);
                }
                    
                    
                   
                // Matches every restricted feature whose geometry touches the buffer around the
                // current position.
                QueryParameters queryparams = new QueryParameters
                {
                    ReturnGeometry = true,
                    Geometry = restrictedGeom,
                    SpatialRelationship = SpatialRelationship.Intersects
                };

                // Stays empty when the table cannot be found, and then no sheet is shown.
                List<Feature> FeatureList = new List<Feature>();
                if (AppSetting.IsOffline)
                {

                    //Get restricted area offline table
                    var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.RestrictedArea, AppSetting.OfflineMapArea);
                    if (table != null)
                    {
                        FeatureQueryResult queryresults = await table.QueryFeaturesAsync(queryparams);
                        FeatureList = queryresults.ToList();
                    }
                }
                else
                {
                    //Get restricted area online table

                    ServiceFeatureTable objServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.RestrictedArea, webmapViewModel.MainMap);
                    if (objServiceFeatureTable != null)
                    {
                        // LoadAll fetches every field online, so the name and warning attributes
                        // read below are available.
                        FeatureQueryResult queryresults = await objServiceFeatureTable.QueryFeaturesAsync(queryparams, QueryFeatureFields.LoadAll);

                        FeatureList = queryresults.ToList();
                    }
                }
                if (FeatureList.Any())
                {
                    int warningIndex = 0;
                    List<string> warningList = new List<string>();
                    // Makes one entry per feature, numbered from 1 in query order. For example, a
                    // second feature named "Pond" with no tech warning and a 100-foot setting
                    // gives "2. Name: Pond, Restricted area within 100 Feet".
                    foreach (Feature feature in FeatureList)
                    {
                        warningIndex = warningIndex + 1;
                        if (feature.GetAttributeValue(AppSetting.Field.TechnicianWarningInUpperCase) != null && feature.GetAttributeValue(AppSetting.Field.TechnicianWarningInUpperCase).ToString() != "")
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                                warningList.Add(warningIndex.ToString() + ". Name: " + feature.GetAttributeValue(AppSetting.Field.Name).ToString() + ", Tech Warning: " + feature.GetAttributeValue(AppSetting.Field.TechnicianWarningInUpperCase).ToString());
                            else
                                warningList.Add(warningIndex.ToString() + ". Tech Warning: " + feature.GetAttributeValue(AppSetting.Field.TechnicianWarningInUpperCase).ToString());
                        }
                        else
                        {
                            if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                                warningList.Add(warningIndex.ToString() + ". Name: " + feature.GetAttributeValue(AppSetting.Field.Name).ToString() + ", Restricted area within " + UnitMessage);
                            else
                                warningList.Add(warningIndex.ToString() + ". Restricted area within " + UnitMessage);
                        }

                    }
                    isRestrictedPopUpVisible = true;
                     // The sheet returns the tapped text, "Cancel", or null if it is dismissed
                     // without a choice.
                     var optionSelected = await this.DisplayActionSheet("Info!", "Cancel", null, warningList.ToArray());
                    if (optionSelected == "Cancel" || optionSelected == null)
                    {
                        isRestrictedPopUpVisible = false;
                        return;
                    }
                    int index = 0;
                    // The number prefix keeps the entries distinct, and since there is one entry
                    // per feature, the position found here is also the feature's position in
                    // FeatureList.
                    int selectedIndex = warningList.IndexOf(optionSelected);
                    var selectedFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.RestrictedArea, webmapViewModel.MainMap);
                    foreach (Feature feature in FeatureList)
                    {
                        if (index == selectedIndex)
                        {
                            // Clears the earlier selection only when a feature was picked before,
                            // then records this layer as the owner of the new selection.
                            if (restrictedAreaSelectedFeature != null)
                            {
                                if (tempLayer != null)
                                {
                                    tempLayer.ClearSelection();
                                }
                            }
                            tempLayer = selectedFeatureLayer;
                            string featuresInfo = warningList[index].ToString();
                            ArcGISFeature ObjArcGISFeature = (ArcGISFeature)feature;
                            // The feature is loaded before it is selected, and the stored
                            // selection is only updated after the alert closes.
                            await ObjArcGISFeature.LoadAsync();
                            selectedFeatureLayer.SelectFeature(ObjArcGISFeature);
                            await this.DisplayAlert("", featuresInfo, "Ok");
                            restrictedAreaSelectedFeature = ObjArcGISFeature;
                            isRestrictedPopUpVisible = false;
                            break;
                        }
                        index++;
                    }
                    // Reset here as well, for the case where the loop matches nothing.
                    isRestrictedPopUpVisible = false;
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion

    #region "Webmap cs design Implemented here"

    // insert scouting log into layer
    private async void InsertScoutingLogData()
    {
        try
        {
            double Dist = 0;
            // Skips the whole step when either coordinate is exactly 0.
            if (Common.CurrentXLat != 0.0 && Common.CurrentYLon != 0.0)
            {
                MapPoint newPoint = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);
                    // With an earlier fix, a two-point polyline from that fix to this one is built
                    // and measured by Common.GetTrackLogDistance.
                    if (AppSetting.PreviousScoutingMapPoint != null)
                    {
                        List<MapPoint> tracklist = new List<MapPoint>();
                        tracklist.Add(AppSetting.PreviousScoutingMapPoint);
                        tracklist.Add(newPoint);

                        PolylineBuilderObject = new PolylineBuilder(WebMapModel.Webmap.SpatialReference);
                        if (tracklist.Count > 1)
                        {
                            PolylineBuilderObject.AddPoints(tracklist);
                        Dist = Common.GetTrackLogDistance(this.GetPolylineGeometry);
                        }
                    }

                    // Writes on the very first fix, or when the distance is at least
                    // TracklogProximity and both X and Y changed. For example, with a proximity of
                    // 10 and a distance of 12, nothing is written if X is unchanged.
                    if ((AppSetting.PreviousScoutingMapPoint == null) || (Dist >= AppSetting.TracklogProximity && AppSetting.PreviousScoutingMapPoint.Extent.XMin != newPoint.Extent.XMin && AppSetting.PreviousScoutingMapPoint.Extent.YMin != newPoint.Extent.YMin))
                    {
                        Dictionary<string, object> attributes = new Dictionary<string, object>();
                        string layerName = string.Empty;

                        layerName = AppSetting.Layers.FieldScoutingLog;
                    Geometry geom = newPoint;

                        attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                        DateTime newTime = DateTime.Now;
                        var YearMnthDayStr = string.Empty;
                        // Rebuilds the current local time from date plus time of day, then
                        // round-trips it through its string form, which drops the sub-second part;
                        // ToString never returns null, so the check always passes.
                        var CreateDate = new DateTime(newTime.Year, newTime.Month, newTime.Day);
                        CreateDate = CreateDate.Add(newTime.TimeOfDay);
                        YearMnthDayStr = CreateDate.ToString();
                        if (YearMnthDayStr != null)
                        {
                            var ShortDateTIme = Convert.ToDateTime(YearMnthDayStr);
                            attributes.Add("DATETIMESTAMP", ShortDateTIme);
                        }
                        // Offline, the feature is only added to the local geodatabase table;
                        // online, the service table is loaded, the feature is added, and
                        // ApplyEditsAsync sends it to the service.
                        if (AppSetting.IsOffline)
                        {
                            var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.FieldScoutingLog, AppSetting.OfflineMapArea);

                            var newFeature = (ArcGISFeature)table.CreateFeature(attributes, geom);
                            await table.AddFeatureAsync(newFeature);
                        }
                        else
                        {
                            // The online write looks up the table in WebMapModel.Webmap, while the
                            // restricted-area query uses webmapViewModel.MainMap.
                            var NewFeaturesTable = await Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
                            await NewFeaturesTable.LoadAsync();
                        var newFeature = (ArcGISFeature)NewFeaturesTable.CreateFeature(attributes, geom);
                            await NewFeaturesTable.AddFeatureAsync(newFeature);
                            await NewFeaturesTable.ApplyEditsAsync();
                        }
                        AppSetting.PreviousScoutingMapPoint = newPoint;
                    }
                    // Updated after every valid fix, even when nothing was written, so each check
                    // measures from the previous fix rather than from the last logged point.
                    AppSetting.PreviousScoutingMapPoint = newPoint;
                }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Trigger when Page Appear
    /// </summary>
    protected async override void OnAppearing()
    {
        try
        {
            base.OnAppearing();

            // Resets the app-wide handler counter every time the page appears.
            FieldSeekerMAUI.App.HandlerCount = 0;
            Weakreferences();
            UpdateUI();
            // When GPS following is on, the icon is set to gps_off first and then Gps_Tapped runs
            // as if the user had tapped it.
            if (AppSetting.FollowGPSSwtToggled)
            {
                gpsToggle.Source = "gps_off.png";
                Gps_Tapped(this, null);
            }
            // Applies a basemap chosen elsewhere, if there is one.
            if (Common.BaseMapItem != null)
            {
                WebMapView.Map.Basemap = Common.BaseMapItem;
            }
                // The overlay is added only once, detected by the type name "FieldScouting"; it
                // hides the tools, profile, layer manager, GPS, compass and refresh frames and
                // shows the dynamic floater, and GPS following is switched on on every appearance.
                if (AppSetting.IsfieldSoutingVisible)
                {
                var LauchFieldScoutingView = AbsoluteWebview.Children.Any(x => x.GetType().Name == "FieldScouting");
                if (!LauchFieldScoutingView)
                {
                    var fieldScoutingView = new FieldSeeker.Views.FieldScouting.FieldScouting(webmapViewModel);
                    AbsoluteWebview.Children.Add(fieldScoutingView);

                    webmapViewModel.MeasurementValueFrameVisibility = false;
                    webmapViewModel.EditFormFrameVisibility = false;
                    webmapViewModel.ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                    webmapViewModel.ProfileFrameVisibility = false;
                    webmapViewModel.DynamicFloaterFrameVisibility = true;
                    webmapViewModel.ToolsFrameVisibility = false;
                    webmapViewModel.LayerManagerFrameVisibility = false;
                    webmapViewModel.GPSFrameVisibility = false;
                    webmapViewModel.CompassFrameVisibility = false;
                    webmapViewModel.RefreshFrameVisibility = false;
                }
                AppSetting.FollowGPSSwtToggled = true;
            }
            else
            {
                // Without scouting, any leftover overlay is removed and the frames it hid are
                // shown again.
                var IsFieldScoutingVisible = AbsoluteWebview.Children.Any(x => x.GetType().Name == "FieldScouting");
                if (IsFieldScoutingVisible)
                {
                    var fieldScoutingView = AbsoluteWebview.Children.Where(x => x.GetType().Name == "FieldScouting").FirstOrDefault();
                    AbsoluteWebview.Children.Remove(fieldScoutingView);

                    webmapViewModel.MeasurementValueFrameVisibility = false;
                    webmapViewModel.EditFormFrameVisibility = false;
                    webmapViewModel.ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                    webmapViewModel.ProfileFrameVisibility = true;
                    webmapViewModel.DynamicFloaterFrameVisibility = false;
                    webmapViewModel.ToolsFrameVisibility = true;
                    webmapViewModel.LayerManagerFrameVisibility = true;
                    webmapViewModel.GPSFrameVisibility = true;
                    webmapViewModel.CompassFrameVisibility = true;
                    webmapViewModel.RefreshFrameVisibility = true;
                }

            }

            // After ActivityStromDrain, following is set up only when the storm-drain record menu
            // is active, no treatment was picked from the map, and GPS following is on; this
            // subscription adds the handler without removing an earlier one.
            if (AppSetting.IsStormDrainVisible)
            {
                await webmapViewModel.ActivityStromDrain();
                if (webmapViewModel.BottomMenuType == AppConstant.BottomMenuType.RecordActivityStromDrain.ToString() && !webmapViewModel.IsStromDrainTreatFromMapSelected && AppSetting.FollowGPSSwtToggled)
                {
                    await Common.GetCurrentLocation();

                    if (WebMapView.LocationDisplay != null)
                    {
                        WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Recenter;
                        if (WebMapView.LocationDisplay.IsEnabled == false)
                        {
                            WebMapView.LocationDisplay.IsEnabled = true;
                        }
                        WebMapView.LocationDisplay.LocationChanged += OnLocationChanged;

                    }
                }
            }
            // Each prefill flag is one-shot: it is cleared before the view model acts on it, so it
            // runs on a single appearance only.
            if (FieldSeeker.Helpers.AppPreFillData.IsSitevisit)
            {
                webmapViewModel.IsPTA = true;
                AppPreFillData.IsSitevisit = false;
                webmapViewModel.AddPtaFromSiteVisit();

            }
            if (FieldSeeker.Helpers.AppPreFillData.IsSVTreatment)
            {
                webmapViewModel.IsTreatment = true;
                AppPreFillData.IsSVTreatment = false;
                webmapViewModel.AddTreatmentDrawFromSiteVisit();

            }
            // Saves the first stored attribute dictionary unless the Location menu is open or a
            // partial draw is in progress; a partial draw only clears the flag, and the Location
            // menu without a partial draw leaves it set for a later appearance.
            if (AppPreFillData.IsExistingPTALocation)
            {
                if (webmapViewModel.BottomMenuType != AppConstant.BottomMenuType.Location.ToString() && !AppSetting.IsDrawInPartial)
                {
                    if (AppSetting.myList.Count > 0 && AppSetting.myList[0] != null)
                        FeaturesSubmitModel.FeatureAtteributesDictionary = (Dictionary<string, object>)AppSetting.myList[0];
                    await webmapViewModel.SaveDataOnConfirm();
                    AppSetting.myList.Clear();
                    AppPreFillData.IsExistingPTALocation = false;
                    Common.ClearFeaturesSubmitModelData();
                }
                else if (AppSetting.IsDrawInPartial)
                {
                    AppPreFillData.IsExistingPTALocation = false;
                }

            }
            // On platforms other than Android, the handler is removed before it is added, so
            // repeated appearances keep a single subscription.
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                if (AppSetting.FollowGPSSwtToggled)
                {
                    if (WebMapView?.LocationDisplay != null)
                    {
                        WebMapView.LocationDisplay.AutoPanMode = LocationDisplayAutoPanMode.Recenter;
                        if (WebMapView.LocationDisplay.IsEnabled == false)
                        {
                            WebMapView.LocationDisplay.IsEnabled = true;
                        }
                        WebMapView.LocationDisplay.LocationChanged -= OnLocationChanged;
                        WebMapView.LocationDisplay.LocationChanged += OnLocationChanged;

                    }
                }

            }
            defaultZone = Microsoft.Maui.Storage.Preferences.Get("defaultMap", "");
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    
    #endregion
}
