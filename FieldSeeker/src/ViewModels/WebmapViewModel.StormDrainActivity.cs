/*
 * Runs the storm drain treatment workflow on the map view model. A selection popup offers
 * single-drain treatment, group treatment over a drawn polygon, or treatment of a drain picked
 * from the map, and each choice resets the shared frame flags and the bottom menu. Group treatment
 * queries the storm drain layer, from the offline store or the service table, for 'Needs
 * Treatment' features inside the sketched polygon, collects their object IDs and then binds
 * product inventory. The handlers share state through StormDrainType, isSingleStormDrain,
 * isTreatmentClicked, isStormDrainTreatmentInProgress and IsStromDrainTreatFromMapSelected, and
 * StopClicked resets these flags and restores the main menu layout.
 */
using CommunityToolkit.Mvvm.Input;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Plugin.Firebase.CloudMessaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using Microsoft.Maui;


namespace FieldSeeker.ViewModels
{
    public partial class WebmapViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        /// <summary>
        /// Shows the activity choices and sets up the screen for the chosen one. A "Cancel" result
        /// returns with nothing changed. The popup answer is mapped back to its position in
        /// AppConstant.RecordActivityStromDrain, so the order of that list decides which case runs.
        /// </summary>
        public async Task ActivityStromDrain()
        {
            try
            {
                // The storm drain flag is cleared, and there is a one second pause before the
                // popup opens.
                AppSetting.IsStormDrainVisible = false;
                await Task.Delay(1000);
                var Result = await PopupAction.DisplayPopup(new DisplaySelectionSheetPopup("Storm Drain Activity",
                    AppConstant.RecordActivityStromDrain.ToList()));

                if (Result != "Cancel")
                {
                    // An answer that is not in the list gives -1, which matches no case, but the
                    // start event below is still logged.
                    int ChoiceIndex = AppConstant.RecordActivityStromDrain.ToList().IndexOf(Result);
                    var objFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.StormDrain, this.MainMap);
                    // These flags are set before the switch so StopClicked can tell a treatment is
                    // active and log the stop event.
                    isStormDrainTreatmentInProgress = true;
                    IsStromDrainTreatFromMapSelected = false;
                    // The storm drain layer is made visible whichever choice was taken.
                    if (objFeatureLayer.IsVisible == false)
                    {
                        objFeatureLayer.IsVisible = true;
                    }

                    switch (ChoiceIndex)
                    {
                        // Single treatment: the storm drain floater is shown and the treatment
                        // bottom menu is added to row 1 of the main grid.
                        case 0:
                            {
                                ClearAllGraphicsOverlay();
                                BottomMenuType = AppConstant.BottomMenuType.RecordActivityStromDrain.ToString();
                                EditFormFrameVisibility = false;

                                MeasurementValueFrameVisibility = false;
                                ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                                ProfileFrameVisibility = false;
                                DynamicFloaterFrameVisibility = false;
                                StormDrainFloaterFrameVisibility = true;
                                ToolsFrameVisibility = false;
                                LayerManagerFrameVisibility = false;
                                GPSFrameVisibility = false;
                                CompassFrameVisibility = false;
                                Common.AddStormDrainTreatmentBottomMenu(WebmapViewModel.MainScreenGrid, 1, this);
                                break;
                            }
                        // Group treatment: GeometryType is set to the polygon type before
                        // DrawButtonClick(2) runs, and the group bottom menu is added instead of
                        // the floater.
                        case 1:
                            {
                                GeometryType = AppConstant.GeomType.RecordActivityStromDrainPolygon.ToString();
                                ClearAllGraphicsOverlay();
                                BottomMenuType = AppConstant.BottomMenuType.RecordActivityStromDrainGroup.ToString();
                                DrawButtonClick(2);
                                EditFormFrameVisibility = false;

                                MeasurementValueFrameVisibility = false;
                                ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                                ProfileFrameVisibility = false;
                                DynamicFloaterFrameVisibility = false;
                                StormDrainFloaterFrameVisibility = false;
                                ToolsFrameVisibility = false;
                                LayerManagerFrameVisibility = false;
                                GPSFrameVisibility = false;
                                CompassFrameVisibility = false;
                                Common.AddStormDrainTreatmentGroupBottomMenu(WebmapViewModel.MainScreenGrid, 1, this);
                                break;
                            }

                        // Treat from map: same layout as case 0, but it raises the map-selection
                        // flag, also hides the Dry control and adds no bottom menu.
                        case 2:
                            {
                                IsStromDrainTreatFromMapSelected = true;
                                ClearAllGraphicsOverlay();
                                BottomMenuType = AppConstant.BottomMenuType.RecordActivityStromDrain.ToString();
                                EditFormFrameVisibility = false;

                                MeasurementValueFrameVisibility = false;
                                ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                                ProfileFrameVisibility = false;
                                DynamicFloaterFrameVisibility = false;
                                StormDrainFloaterFrameVisibility = true;
                                DryVisibility = false;
                                ToolsFrameVisibility = false;
                                LayerManagerFrameVisibility = false;
                                GPSFrameVisibility = false;
                                CompassFrameVisibility = false;
                                break;
                            }
                    }


                    // The start event is logged for every non-cancel answer, including one that
                    // matched no case.
                    Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SDTREATSTART);
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center and not rethrown.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Bound to a button by its ClassId. Because the method is async void the caller cannot
        /// await it, so failures are caught and tracked here.
        /// </summary>
        public async void TreatmentStromDrain(string ClassId)
        {
            try
            {
                isSingleStormDrain = true;
                StormDrainType = ClassId;
                await BindProductInventry();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Sets the treatment flag and the drain type from the button, then runs the polygon query.
        /// </summary>
        public async void GroupTreatmentStromDrain(string ClassId)
        {
            try
            {
                isTreatmentClicked = true;
                StormDrainType = ClassId;
                await GetExstingStromDrainByDrawingPolygon();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task GetExstingStromDrainByDrawingPolygon()
        {
            try
            {
                // If the sketch editor's complete command cannot run, this is taken to mean no
                // polygon has been drawn, so the user is told and nothing is queried.
                if (!WebMapView.SketchEditor.CompleteCommand.CanExecute(null))
                {
                    await Application.Current.MainPage.DisplayAlert("Info!", "Please draw a Polygon", "OK");
                    return;
                }
                // "TreatmentGroup" ends up as StromDrainType on the group information object.
                await GetStormDrainGroupFromGeomerty("TreatmentGroup");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Collects the drains inside the sketched polygon into objStormDrainGroupInformation and
        /// sets TotalSelectedStormDarin before inventory is bound.
        /// </summary>
        private async Task GetStormDrainGroupFromGeomerty(string StromDrains)
        {
            try
            {
                IsBusy = true;
                // Reset so that IDs from an earlier query are not appended to.
                ObjectIDList = string.Empty;
                var _featureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.StormDrain, MainMap);

                // Contains means the sketched polygon must contain the drain. The where clause
                // keeps only features whose symbology field is 'Needs Treatment'.
                var queryParams = new QueryParameters
                {
                    ReturnGeometry = true,
                    Geometry = WebMapView.SketchEditor.Geometry,
                    WhereClause = AppSetting.Field.Symbology + @" = 'Needs Treatment'",
                    SpatialRelationship = SpatialRelationship.Contains
                };
                List<Feature> features = new List<Feature>();
                // When offline, the query goes through Common.GetFeatureData. When online, it goes
                // to the layer's service table, and LoadAll loads every attribute.
                if (AppSetting.IsOffline == true)
                {
                    features =await Common.GetFeatureData(queryParams, AppSetting.Layers.StormDrain);
                }
                else
                {
                    var serviceFeatureTable =  await Common.GetServiceFeatureTableByName(AppSetting.Layers.StormDrain, MainMap);
                    var serviceFeatures = await serviceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    features = serviceFeatures.ToList();
                }
                
                if (features.Any())
                {
                    objStormDrainGroupInformation = new ActivityStromDrainInformation();
                    int count = 0;
                    // IDs are joined with a comma after each one, so features 12 and 15 give
                    // "12,15,". Trim removes only whitespace, so the final comma stays.
                    foreach (var feature in features)
                    {
                        ObjectIDList += feature.GetAttributeValue(AppSetting.Field.ObjectId) + ",";
                        count++;
                    }
                    objStormDrainGroupInformation.SelectedFeatureLayer = _featureLayer;
                    objStormDrainGroupInformation.CommaSeperatedObjectId = ObjectIDList.Trim();
                    objStormDrainGroupInformation.Symbology = "Treatment";
                    objStormDrainGroupInformation.StromDrainType = StromDrains;
                    objStormDrainGroupInformation.FeatureGeometry = WebMapView.SketchEditor.Geometry;
                    // count equals the number of features found.
                    TotalSelectedStormDarin = count;
                    await Application.Current.MainPage.DisplayAlert("Info!", count + " Storm Drains Found.", "OK");
                    await BindProductInventry();
                    // The stop event is logged after inventory binding returns.
                    Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SDTREATSTOP);
                }
                else
                {
                    // When nothing is found, the user is told, the graphics are cleared and
                    // polygon drawing is started again with DrawButtonClick(2).
                    await Application.Current.MainPage.DisplayAlert("Info!", "No nearby Storm Drain found.", "OK");
                    ClearAllGraphicsOverlay();
                    IsBusy = false;
                    DrawButtonClick(2);
                }
                // IsBusy is cleared on the found path, the empty path and in the catch.
                IsBusy = false;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsBusy = false;
            }
        }
        /// <summary>
        /// Ends any storm drain activity, resets its flags and static list, and restores the main
        /// map layout with its tools, layer manager, GPS and compass frames.
        /// </summary>
        public void StopClicked()
        {
            try
            {
                // The stop event is logged only when a drain type is set or one of the treatment
                // flags is on.
                if (!string.IsNullOrEmpty(StormDrainType) || isStormDrainTreatmentInProgress || IsStromDrainTreatFromMapSelected)
                {
                    Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.SDTREATSTOP);
                }
                IsStromDrainTreatFromMapSelected = false;
                isStormDrainTreatmentInProgress = false;
                isTreatmentClicked = true;
                isSingleStormDrain = false;
                StormDrainType = string.Empty;
                ActivityStromDrainInformation.ActivityStromDrainInformationList = null;
                BottomMenuType = AppConstant.BottomMenuType.MainMenu.ToString();
                ClearAllGraphicsOverlay();
                GeometryType = AppConstant.GeomType.None.ToString();
                ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                MeasurementValueFrameVisibility = false;
                ProfileFrameVisibility = true;
                DynamicFloaterFrameVisibility = false;
                ToolsFrameVisibility = true;
                StormDrainFloaterFrameVisibility = false;
                LayerManagerFrameVisibility = true;
                GPSFrameVisibility = true;
                CompassFrameVisibility = true;
                // Only children whose runtime type name is exactly "Frame" are checked, and of
                // those only frames with ClassId "TreatmentFrame" are hidden.
                foreach (var element in WebmapViewModel.MainScreenGrid.Children)
                {
                    if (element.GetType().Name == "Frame")
                    {
                        Frame frame = (Frame)element;
                        if (frame.ClassId.Equals("TreatmentFrame"))
                        {
                            frame.IsVisible = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, errors here go to the console instead of App Center.
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Marks a single-drain action of the button's type, draws the GPS buffer and then queries
        /// by geometry. The buffer is drawn first because it only draws when isSingleStormDrain is
        /// true, which is set just above.
        /// </summary>
        public async void DryClicked(string ClassId)
        {
            try
            {
                LoaderLabelText = "Loading...";
                isSingleStormDrain = true;
                StormDrainType = ClassId;
                DrawStormDrainAreaNearByGps();
                await GetStormDrainFromGeomerty(StormDrainType, 0);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Switches to point placement for a new drain: Location menu, point geometry type,
        /// DrawButtonClick(0), edit form and dynamic floater visible, map tools hidden, and a
        /// submit menu added to grid row 1.
        /// </summary>
        public void AddNewClicked(string ClassId)
        {
            try
            {
                LoaderLabelText = "Loading...";
                StormDrainType = ClassId;
                BottomMenuType = AppConstant.BottomMenuType.Location.ToString();
                GeometryType = AppConstant.GeomType.StormDrainPoint.ToString();
                DrawButtonClick(0);
                EditFormFrameVisibility = true;
                MeasurementValueFrameVisibility = false;
                ProfileRefreshStackMargin = new Thickness(0, 80, 20, 0);
                ProfileFrameVisibility = false;
                DynamicFloaterFrameVisibility = true;
                StormDrainFloaterFrameVisibility = false;
                ToolsFrameVisibility = false;
                LayerManagerFrameVisibility = false;
                GPSFrameVisibility = false;
                CompassFrameVisibility = false;
                Common.AddSubmitBottomMenu(WebmapViewModel.MainScreenGrid, 1, this);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Draws a buffer around the current GPS position, and only when isSingleStormDrain is set;
        /// otherwise it does nothing.
        /// </summary>
        public void DrawStormDrainAreaNearByGps()
        {
            if (isSingleStormDrain)
            {
                try
                {
                    ClearAllGraphicsOverlay();
                    // A zero setting falls back to 50. The value is multiplied by
                    // AppConstant.FEET_TO_MILES and buffered in miles.
                    double stromDrainArea = AppSetting.StromDarainArea;
                    if (stromDrainArea == 0)
                    {
                        stromDrainArea = 50;
                    }

                    // The point comes from Common.CurrentXLat and CurrentYLon, in the webmap's
                    // spatial reference.
                    var mapPoint = new MapPoint(Common.CurrentXLat, Common.CurrentYLon, WebMapModel.Webmap.SpatialReference);
                    // The old overlay's graphics are cleared before the field is replaced with a
                    // new overlay.
                    if (Graphicoverlay != null)
                    {
                        Graphicoverlay.Graphics.Clear();
                    }
                    Graphicoverlay = new GraphicsOverlay();
                    // A geodetic buffer gives a polygon around the point. It is kept in Buffers as
                    // well as being drawn.
                    Buffers = GeometryEngine.BufferGeodetic(mapPoint, stromDrainArea * AppConstant.FEET_TO_MILES, LinearUnits.Miles);
                    var graphic = CreateGraphic(Buffers);
                    Graphicoverlay.Graphics.Add(graphic);

                    // The map view's overlay collection is changed on the main thread. Whatever
                    // overlay sits at index 0 is removed and the new one is added.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {

                        if (WebMapView.GraphicsOverlays.Count > 0)
                        {
                            WebMapView.GraphicsOverlays.RemoveAt(0);
                        }
                        WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                    });
                }
                catch (Exception ex)
                {
                    // The error message is shown to the user and also tracked.
                    Common.DisplayExceptionMessage(ex.Message);
                    Crashes.TrackError(ex);
                }
            }
        }
    }
}
