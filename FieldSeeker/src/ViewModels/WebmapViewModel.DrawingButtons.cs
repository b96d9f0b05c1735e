/*
 * Drives in-app drawing on the map: DrawButtonClick clears existing overlays, starts the map's
 * sketch editor in the chosen mode, wraps the finished geometry in a red graphic from
 * CreateGraphics and shows it in a new overlay kept in _sketchOverlay. CancelClicked and
 * FieldScoutingCancel undo a drawing session by resetting the drawing flags, clearing overlays,
 * reopening the site-visit inspection page when flagged, dropping _sketchOverlay and cancelling
 * any active sketch. ApplyClicked saves the drawing first and then restores the bottom menu and
 * frames. CancelClicked also restores the menu and frames. CreateGraphic separately builds an
 * outline-only red graphic for a buffer geometry.
 */
using AppCenterCrashes = Microsoft.AppCenter.Crashes.Crashes;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.RecordActvity;
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Esri.ArcGISRuntime.Symbology;

/// <summary>
/// Declares the namespace FieldSeeker.ViewModels and class WebmapViewModel.
/// </summary>
namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// WebmapViewModel: BaseViewModel .
    /// </summary>
    public partial class WebmapViewModel : FieldSeekerMAUI.ViewModels.BaseViewModel
    {
        #region[Drawing functionality for in App]

        /// <summary>
        /// Static async void handler, so every failure is caught here. The integer is cast straight
        /// to SketchCreationMode with no range check, and the sketch editor call only returns once
        /// the user finishes or cancels the sketch.
        /// </summary>
        async public static void DrawButtonClick(int LocationType)
        {
            // A sketch cancelled through the editor's CancelCommand, as the cancel methods below
            // do, ends the awaited call with TaskCanceledException, which is swallowed without
            // being reported.
            try
            {
                // Clear All Grapics in Overlay after confirm click
                ClearAllGraphicsOverlay();

                // Get User Selection from LocationType
                var result = (SketchCreationMode)LocationType;

                // Start Sketch Editor for Mapview
                Esri.ArcGISRuntime.Geometry.Geometry geometry = await WebMapView.SketchEditor.StartAsync(result, true);
                // A null geometry means nothing was drawn, so no overlay is created.
                if (geometry is null)
                    return;

                // Create Grapics on Drawing type Point, Polyline, Polygon
                Esri.ArcGISRuntime.UI.Graphic sketchGraphics = CreateGraphics(geometry);

                // Create graphic Overlay for Drawing
                _sketchOverlay = new GraphicsOverlay();
                // Each completed sketch gets a fresh overlay, and _sketchOverlay only references
                // the latest one, which is what the cancel methods clear. The overlay is added to
                // the map view on the main thread because the view's collection belongs to the UI.
                _sketchOverlay.Graphics.Add(sketchGraphics);
                // Display Web map View and its Overlay
                MainThread.BeginInvokeOnMainThread(() => { WebMapView.GraphicsOverlays.Add(_sketchOverlay); });
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported to App Center and not rethrown.
                AppCenterCrashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Polygon Buffer Graphics
        /// </summary>
        /// <param name="BufferGeom"></param>
        /// <returns></returns>
        private Graphic CreateGraphic(Geometry BufferGeom)
        {
            try
            {
                // The transparent fill with a 4-wide red outline shows the buffer area as a border
                // only. The nested Outline initializer sets properties on the outline object the
                // symbol already holds rather than assigning a new one.
                var symbol = new SimpleFillSymbol
                {
                    Color = System.Drawing.Color.Transparent,
                    Style = SimpleFillSymbolStyle.Solid,
                    Outline =
                    {
                        Color = System.Drawing.Color.Red,
                        Width = 4.0
                    }
                };

                // Create the buffer graphic.
                 return new Esri.ArcGISRuntime.UI.Graphic(BufferGeom, symbol);
            }
            catch (Exception ex)
            {
                AppCenterCrashes.TrackError(ex);
                // On failure this returns an empty Graphic, whereas CreateGraphics returns null.
                return new Esri.ArcGISRuntime.UI.Graphic();
            }
        }
        /// <summary>
        /// Create Graphics on based of Drawing type Point/Polyline/Polygon
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        private static Esri.ArcGISRuntime.UI.Graphic CreateGraphics(Esri.ArcGISRuntime.Geometry.Geometry geometry)
        {
            try
            {
                // Stays null for any geometry type not listed below, and the graphic is then
                // created without a symbol.
                Symbol symbol = null;

                switch (geometry.GeometryType)
                {
                    // An envelope is drawn like a polygon, with a solid red fill that covers the
                    // map beneath it.
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Envelope:
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Polygon:
                        symbol = new SimpleFillSymbol(){Color = System.Drawing.Color.Red, Style = SimpleFillSymbolStyle.Solid};
                        break;
                    // Lines are drawn solid red and 5 units wide.
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Polyline:
                        symbol = new SimpleLineSymbol(){
                            Color = System.Drawing.Color.Red, Style = SimpleLineSymbolStyle.Solid, Width = 5};
                        break;
                    // Single points and multipoints both use a red circle of size 15.
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Point:
                    case Esri.ArcGISRuntime.Geometry.GeometryType.Multipoint:
                        symbol = new SimpleMarkerSymbol(){Color = System.Drawing.Color.Red, Style = SimpleMarkerSymbolStyle.Circle, Size = 15 };
                        break;
                }
                return new Esri.ArcGISRuntime.UI.Graphic(geometry, symbol);
            }
            catch (Exception ex)
            {
                AppCenterCrashes.TrackError(ex);
                // Reports the error and returns null instead of a graphic.
                return null;
            }
        }

        /// <summary>
        /// Method to cancel sketch editor on cancel click 
        /// </summary>
        public async void CancelClicked()
        {
            // Resets the save flag and the field-scouting polygon text before anything else, so a
            // cancelled drawing leaves nothing pending to save.
            try
            {
                AppSetting.IsTreatmentDrawSave = false;
                PloygonFieldScouting = string.Empty;

                ClearAllGraphicsOverlay();
                GeometryType = FieldSeekerMAUI.Constants.AppConstant.GeomType.None.ToString();
                // Bottom menu priority: a storm-drain type wins, then a field-scouting type, else
                // the main menu. For example, with StormDrainType and FieldScoutingType both set,
                // the storm-drain menu is chosen.
                if (!string.IsNullOrEmpty(StormDrainType))
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString();
                }
                else if (!string.IsNullOrEmpty(AppSetting.FieldScoutingType))
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.FieldScouting.ToString();
                }
                else
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.MainMenu.ToString();
                }

                //Location Add boundary G2G
                if (IsPTA)
                {
                    // When the drawing was started for a site visit, the inspection page is pushed
                    // again with the saved prefill dictionary, and the flags are cleared only
                    // after navigation completes.
                    await Application.Current.MainPage.Navigation.PushAsync(new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true));
                    IsPTA = false;
                    AppPreFillData.IsSitevisit = false;
                }
                // Checked independently of IsPTA, so with both flags true the inspection page is
                // pushed twice.
                if (IsTreatment)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true));
                    IsTreatment = false;
                    AppPreFillData.IsSVTreatment = false;
                }


                // Empties and forgets the overlay made by DrawButtonClick.
                if (_sketchOverlay != null)
                {
                    _sketchOverlay.Graphics.Clear();
                    _sketchOverlay = null;
                }
                // Cancels only when the editor reports it can, i.e. while a sketch is in progress.
                // This ends the pending sketch in DrawButtonClick.
                if (WebMapView.SketchEditor.CancelCommand.CanExecute(null))
                {
                    WebMapView.SketchEditor.CancelCommand.Execute(null);
                }

                // Hides the Apply frame by scanning the grid's children. The match uses the exact
                // runtime type name, so only plain Frame instances are checked.
                foreach (var item in MainScreenGrid.Children)
                {
                    if (item.GetType().Name == "Frame")
                    {
                        Frame framItem = (Frame)item;
                        if (framItem.ClassId.Equals("ApplyFrame"))
                        {
                            framItem.IsVisible = false;
                        }
                    }
                }

                // Storm-drain layout: hides profile, tools, layer, GPS and compass frames, shows
                // the storm-drain floater, moves the profile stack down to an 80 top margin and
                // re-adds the storm-drain treatment bottom menu.
                if (BottomMenuType == FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString())
                {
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
                    FieldSeekerMAUI.Helpers.Common.AddStormDrainTreatmentBottomMenu(MainScreenGrid, 1, this);

                }
                else
                {
                    // Normal map layout with the standard frames visible. IsTreatmentDraw is reset
                    // only on this path.
                    ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                    MeasurementValueFrameVisibility = false;
                    ProfileFrameVisibility = true;
                    StormDrainFloaterFrameVisibility = false;
                    DynamicFloaterFrameVisibility = false;
                    ToolsFrameVisibility = true;
                    LayerManagerFrameVisibility = true;
                    GPSFrameVisibility = true;
                    CompassFrameVisibility = true;
                    AppSetting.IsTreatmentDraw = false;
                    
                }
            }
            catch (Exception ex)
            {
                // Errors here are only written to the console, not sent to App Center.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Method to cancel sketch editor on cancel click .
        /// </summary>
        public async void FieldScoutingCancel()
        {
            try
            {
                // Repeats CancelClicked's reset, navigation and sketch-cancel steps, but leaves
                // BottomMenuType and all frame visibility unchanged.
                AppSetting.IsTreatmentDrawSave = false;
                PloygonFieldScouting = string.Empty;

                ClearAllGraphicsOverlay();
                GeometryType = FieldSeekerMAUI.Constants.AppConstant.GeomType.None.ToString();

                //Location Add boundary G2G
                if (IsPTA)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true));
                    IsPTA = false;
                    AppPreFillData.IsSitevisit = false;
                }
                if (IsTreatment)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true));
                    IsTreatment = false;
                    AppPreFillData.IsSVTreatment = false;
                }


                if (_sketchOverlay != null)
                {
                    _sketchOverlay.Graphics.Clear();
                    _sketchOverlay = null;
                }
                if (WebMapView.SketchEditor.CancelCommand.CanExecute(null))
                {
                    WebMapView.SketchEditor.CancelCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console.
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Method to save the drawing on Apply button click and restore the matching bottom menu and frames.
        /// </summary>
        /// <returns></returns>
        public async Task ApplyClicked()
        {
            try
            {
                // Saving is awaited before overlays are cleared or menus changed, so the save
                // still sees the drawing state.
                await SaveDataOnConfirm();
                // Storm drain takes precedence over field scouting. For example, with
                // FieldScoutingType set and PloygonFieldScouting non-empty, neither branch runs,
                // and the menu, overlays and geometry type stay as they were.
                if (!string.IsNullOrEmpty(StormDrainType))
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString();
                    ClearAllGraphicsOverlay();
                    GeometryType = FieldSeekerMAUI.Constants.AppConstant.GeomType.None.ToString();
                }
                else if (!string.IsNullOrEmpty(AppSetting.FieldScoutingType) && string.IsNullOrEmpty(PloygonFieldScouting))
                {
                    BottomMenuType = FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.FieldScouting.ToString();
                    ClearAllGraphicsOverlay();
                    GeometryType = FieldSeekerMAUI.Constants.AppConstant.GeomType.None.ToString();
                }
                // Applies the storm-drain layout whenever that menu is current, including when it
                // was already current before the save.
                if (BottomMenuType == FieldSeekerMAUI.Constants.AppConstant.BottomMenuType.RecordActivityStromDrain.ToString())
                {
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
                    // The treatment bottom menu is added only when the storm-drain treatment was
                    // not started from a map selection.
                    if (!IsStromDrainTreatFromMapSelected)
                    {
                        FieldSeekerMAUI.Helpers.Common.AddStormDrainTreatmentBottomMenu(MainScreenGrid, 1, this);

                    }

                }
            }
            catch (Exception ex)
            {
                // Save or layout errors are written to the console and not rethrown to the
                // awaiting caller.
                Console.WriteLine(ex);
            }


        }
        #endregion
    }
}
