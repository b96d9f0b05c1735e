/*
 * Part of WebmapViewModel that handles step-by-step undo of custom-drawn geometries, resets the
 * view after a measurement, binds the online or offline map to the map view, and opens a feature
 * form when a tap lands near a searched feature. UndoGeometry works on shared static state: it
 * trims PointArrayList, rebuilds the shape with a fresh builder through GetGeometryByPoint, or
 * falls back to DrawIntialPointForLineAndPolygon, and adds the result to
 * WebMapView.GraphicsOverlays on the main thread. MapInitialize records the chosen map and view in
 * WebMapModel, and UndoGeometry later reads WebMapModel.Webmap for its spatial reference.
 * SearchResultLine matches the tap against AppSetting.FeatureGeometry and takes the entry at the
 * same index in AppSetting.SearchInfo. Errors are logged through Crashes.TrackError and not
 * rethrown.
 */
#region namespace used in this viewmodal
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Maui;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Security;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Plugin.Firebase.CloudMessaging;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Views;
using ICSharpCode.SharpZipLib.Zip;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.ViewModels;
using CommunityToolkit.Maui.Core;
using System.Collections.Generic;
using System.Text.Json;
using System.Net.Http;
using FieldSeeker.Views.AddLocation;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Views;
using Common = FieldSeekerMAUI.Helpers.Common;
#endregion
#region ViewModel class
namespace FieldSeeker.ViewModels
{
    /// <summary>
    /// This viewmodal class used to map initialize,operations.
    /// </summary>
    public partial class WebmapViewModel : BaseViewModel
    {
        #region Public functions
        /// <summary>
        /// Removes the most recent vertex or marker of the drawing in progress and redraws what
        /// remains. When PloygonFieldScouting is empty, the undo is handed to the sketch editor.
        /// Otherwise PointArrayList is the source of truth, and the graphic is rebuilt from its
        /// remaining points rather than edited in place. If PointArrayList is empty, every overlay
        /// is cleared.
        /// </summary>
        internal static void UndoGeometry()
        {
            try
            {
                // Check if undo operation for save sketch geometry
                if (string.IsNullOrEmpty(WebmapViewModel.PloygonFieldScouting))
                {
                    // The CanExecute guard skips the undo when the sketch editor has nothing to
                    // undo, so no exception is raised.
                    if (WebMapView.SketchEditor.UndoCommand.CanExecute(null))
                    {
                        WebMapView.SketchEditor.UndoCommand.Execute(null);
                    }
                }
                // Check if undo operation for custom draw geometry
                else if (PointArrayList.ToArray().Length > 0)
                {
                    // Check if Drawing Polygon Geometry 
                    if (GeometryType == AppConstant.GeomType.Polygon.ToString() || GeometryType == AppConstant.GeomType.PTAPolygon.ToString() || GeometryType == AppConstant.GeomType.ULVPolygon.ToString())
                    {
                        // The count is taken before the removal below, so TotalPoints - 1 is the
                        // index of the last point.
                        int TotalPoints = PointArrayList.ToArray().Length;
                        if (WebMapView.GraphicsOverlays.ToArray().Length > 0)
                        {
                            //Remove only last graphics overlay added for polygon for spray
                            if (!string.IsNullOrEmpty(AppSetting.FieldScoutingType))
                            {
                                // Overlays are removed from the end, one per point currently in
                                // the list, but the Count > 1 check always leaves at least one
                                // overlay. For example, with 3 points and 5 overlays, indices 4, 3
                                // and 2 are removed and 2 overlays remain. With 3 points and 3
                                // overlays, indices 2 and 1 are removed, the third pass is
                                // skipped, and 1 overlay remains.
                                int lastRemoveIndex = WebMapView.GraphicsOverlays.Count - 1;
                                for (int i = PointArrayList.Count; i > 0; i--)
                                {
                                    if (WebMapView.GraphicsOverlays.Count > 1)
                                    {
                                        WebMapView.GraphicsOverlays.RemoveAt(lastRemoveIndex);
                                        lastRemoveIndex--;
                                    }
                                }
                            }
                            else
                            {
                                // Without a field-scouting type, every overlay on the view is
                                // removed, so the polygon is redrawn from scratch below.
                                WebMapView.GraphicsOverlays.Clear();
                            }
                        }
                        // Remove Last Point to by adding polygon
                        PointArrayList.RemoveAt(TotalPoints - 1);
                        // Create a new polygon builder
                        PolygonBuilderObject = new PolygonBuilder(WebMapModel.Webmap.SpatialReference);
                        //// Check if there is more than one point for drawing polygon for multipoint
                        if (PointArrayList.Count > 1)
                        {
                            //// Get polygonbuilder Geometry
                            var objGeometry = GetGeometryByPoint(PointArrayList, "Polygon");
                            //// Create a polygon graphic with the geometry and symbol
                            var polygonGraphic2 = new Graphic(objGeometry, AppConstant.PolygonSymbol);
                            // A new builder was just created above. GetGeometryByPoint therefore
                            // adds the remaining points to an empty builder, and the new overlay
                            // holds only the reduced polygon.
                            Graphicoverlay = new GraphicsOverlay();
                            Graphicoverlay.Graphics.Add(polygonGraphic2);

                            // Adding to the view is marshalled onto the main thread and runs
                            // asynchronously, so the overlay can appear after UndoGeometry has
                            // returned.
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                            });
                        }
                        // Check if total point count is less then one then draw the initial point to polygon symbol
                        else
                        {
                            // With one point left, no polygon can be formed, so only the
                            // starting-point marker is drawn.
                            DrawIntialPointForLineAndPolygon(PointArrayList.ToArray()[0]);
                        }
                    }
                    // Check if Drawing Polyline Geometry
                    else if (GeometryType == AppConstant.GeomType.Line.ToString() || GeometryType == AppConstant.GeomType.BarrierLine.ToString())
                    {
                        // The line branch follows the polygon branch, except that it always clears
                        // every overlay, whatever the field-scouting type.
                        int TotalPoints = PointArrayList.ToArray().Length;
                        //// Remove last Graphics overlay
                        if (WebMapView.GraphicsOverlays.ToArray().Length > 0)
                        {
                            WebMapView.GraphicsOverlays.Clear();
                        }
                        // Remove Last Point to by adding Line
                        PointArrayList.RemoveAt(TotalPoints - 1);
                        // Create a new polyline builder
                        PolylineBuilderObject = new PolylineBuilder(WebMapModel.Webmap.SpatialReference);
                        //// Check if there is more than one point for drawing polygon for multipoint
                        if (PointArrayList.Count > 1)
                        {
                            //// Get polyline builder Geometry
                            var objGeometry = GetGeometryByPoint(PointArrayList, "Polyline");
                            //// Create a polygon graphic with the geometry and symbol
                            var polylineGraphic2 = new Graphic(objGeometry, AppConstant.LineSymbol);
                            Graphicoverlay = new GraphicsOverlay();
                            Graphicoverlay.Graphics.Add(polylineGraphic2);

                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                            });
                        }
                        // Check if total point count is less then one then draw the initial point to line symbol
                        else
                        {
                            // With one point left, no polyline can be formed, so only the
                            // starting-point marker is drawn.
                            DrawIntialPointForLineAndPolygon(PointArrayList.ToArray()[0]);
                        }
                    }
                    // Check if Drawing Marker Geometry
                    else if (GeometryType == AppConstant.GeomType.Point.ToString() || GeometryType == AppConstant.GeomType.StormDrainUpdate.ToString() ||
                         GeometryType == AppConstant.GeomType.ServicePoint.ToString() || GeometryType == AppConstant.GeomType.TrapLocationPoint.ToString() ||
                         GeometryType == AppConstant.GeomType.SampleLocationPoint.ToString() || GeometryType == AppConstant.GeomType.StormDrainPoint.ToString() ||
                         GeometryType == AppConstant.GeomType.LandingCountPoint.ToString())
                    {
                        // For marker-type geometries, only the last remaining point is shown after
                        // an undo, not one marker per point.
                        try
                        {
                            //// Remove last geometry if in point array list
                            if (PointArrayList.Count > 0)
                            {
                                PointArrayList.RemoveAt(PointArrayList.Count - 1);
                                // Removing the only marker clears all overlays and returns early,
                                // so no empty overlay is added.
                                if (PointArrayList.Count == 0)
                                {
                                    ClearAllGraphicsOverlay();
                                    return;
                                }
                                //// Remove Marker geometry from graphics overlay
                                if (PointArrayList.Count > 0)
                                {
                                    // The previous overlay object is emptied rather than removed
                                    // from the view's collection, and a new overlay takes its
                                    // place in the field.
                                    if (Graphicoverlay != null)
                                    {
                                        Graphicoverlay.Graphics.Clear();
                                    }
                                }
                                Graphicoverlay = new GraphicsOverlay();
                                //Draw last geom marker from Point array list
                                Graphicoverlay.Graphics.Add(new Graphic(PointArrayList.ElementAt(PointArrayList.Count - 1)));
                                // Creating Renderer 
                                SimpleRenderer sr = new SimpleRenderer(AppConstant.MarkerSybol);
                                // The renderer supplies MarkerSybol to the graphic, which was
                                // created without its own symbol.
                                Graphicoverlay.Renderer = sr;
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure in the marker branch is logged here and the rest of that
                            // branch is skipped.
                            Crashes.TrackError(ex);
                        }
                    }
                }
                else
                {
                    //// Refresh map
                    ClearAllGraphicsOverlay();
                }
            }
            catch (Exception ex)
            {
                // Any other failure during undo is logged and swallowed, so the caller never sees
                // an exception.
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Ends measurement mode. It clears all overlays, sets GeometryType back to None, empties
        /// the measurement text, restores the default visibility of the panels and the profile
        /// margin, and cancels any sketch that is still active.
        /// </summary>
        private void OnMeasurementDone()
        {
            try
            {
                //// Refresh map
                ClearAllGraphicsOverlay();
                GeometryType = AppConstant.GeomType.None.ToString();
                MeasurementValue = string.Empty;
                ProfileRefreshStackMargin = new Thickness(0, 20, 20, 0);
                MeasurementValueFrameVisibility = false;
                ProfileFrameVisibility = true;
                DynamicFloaterFrameVisibility = false;
                ToolsFrameVisibility = true;
                LayerManagerFrameVisibility = true;
                EditFormFrameVisibility = false;

                // Cancel runs only when the sketch editor reports it can, so calling this with no
                // active sketch is harmless.
                if (WebMapView.SketchEditor.CancelCommand.CanExecute(null))
                {
                    WebMapView.SketchEditor.CancelCommand.Execute(null);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Return the geometry based on the type of map point
        /// </summary>
        /// <param name="PointArrayList"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        private static Geometry GetGeometryByPoint(List<MapPoint> PointArrayList, string Type)
        {
            // AddPoints appends to whatever the shared builder already holds, so the caller must
            // create a new PolylineBuilderObject or PolygonBuilderObject first, as UndoGeometry
            // does. The geometry is then read from GetPolylineGeometry or GetPolygonGeometry. A
            // Type other than "Polyline" or "Polygon" returns null, and so does any exception,
            // after it is logged.
            try
            {
                Geometry result = null;
                if (Type == "Polyline")
                {
                    PolylineBuilderObject.AddPoints(PointArrayList);
                    result = GetPolylineGeometry;
                }
                else if (Type == "Polygon")
                {
                    PolygonBuilderObject.AddPoints(PointArrayList);
                    result = GetPolygonGeometry;
                }
                return result;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }
        /// <summary>
        /// Draws polyline or polygon intital point
        /// </summary>
        /// <param name="objMapPoint"></param>
        private static void DrawIntialPointForLineAndPolygon(MapPoint objMapPoint)
        {
            // The previous overlay's graphics are cleared only when
            // FieldScoutingIdentity.FieldScoutingList is null or empty. While field-scouting items
            // exist, the earlier overlay stays visible beside the new start marker.
            try
            {
                //// Clear graphics overlay
                if (Graphicoverlay != null && (FieldScoutingIdentity.FieldScoutingList == null || FieldScoutingIdentity.FieldScoutingList.Count == 0))
                {
                    Graphicoverlay.Graphics.Clear();
                }
                Graphicoverlay = new GraphicsOverlay();
                // The single-element array means the loop adds exactly one graphic, the given
                // point.
                var pointIntial = new[] { objMapPoint };
                foreach (var point in pointIntial)
                {
                    Graphicoverlay.Graphics.Add(new Graphic(point));
                }
                // Creating Renderer 
                SimpleRenderer sr = new SimpleRenderer(AppConstant.IntialPoint);
                // The renderer gives the point the IntialPoint symbol, which sets the start of a
                // line or polygon apart from ordinary markers.
                Graphicoverlay.Renderer = sr;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    WebMapView.GraphicsOverlays.Add(Graphicoverlay);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Binds the map for the current mode (offline package or online webmap) to WebMapView and
        /// publishes both through WebMapModel. Because the method is async void, callers cannot
        /// await it or see its errors; exceptions are caught and logged at the end.
        /// </summary>
        private async void MapInitialize()
        {
            try
            {
                // Detach the map from the previously used map view
                if (WebMapModel.WebMapView != null )
                {

                    // The map is detached from the previously stored view first, because an ArcGIS
                    // Map can be shown by only one GeoView at a time. This lets the same Map
                    // instance be set on the current view.
                    WebMapModel.WebMapView.Map = null;
                    WebMapModel.WebMapView = null;
                }
                if (AppSetting.IsOffline)
                {
                    WebMapView.Map = WebMapModel.OfflineWebmap;
                }
                else
                {
                    WebMapView.Map = WebMapModel.OnlineWebmap;
                }



                // Whatever was just assigned is cleared again, so the view has no map until the
                // mode-specific code below assigns MainMap.
                if (WebMapView.Map != null)
                {
                    WebMapView.Map = null;
                }

                // If app is in offline mode then inatiate webmapview map from offline mmpk else from arcgis server webmap

                if (AppSetting.IsOffline)
                {
                    //Check if basemap layer is not null
                    if (WebMapModel.OfflineWebmap == null)
                    {
                        // Init mmpk load
                        var objMobilepakage = await FieldSeekerMAUI.Helpers.Common.LoadOffline(AppSetting.SelectedZoneName);

                        //Set offline mmpk as webmap
                        MainMap = objMobilepakage.Maps.First();
                    }
                    else
                    {
                        // An offline map that was already loaded is reused, so the mobile map
                        // package is not opened again.
                        MainMap = WebMapModel.OfflineWebmap;
                    }

                    //// if we have map name save to asetting so we don't have to download layers again.
                    var zone = MainMap.Item.Title;
                    // The map item's title is stored as the offline zone through both helpers
                    // before the map is shown.
                    await FieldSeekerMAUI.Helpers.Common.SetOfflineZone(zone);
                    await FieldSeekerMAUI.Helpers.Common.SetOfflineZone2(zone);

                    WebMapView.Map = MainMap;
                    // Interaction options are created only when none exist, and rotation is then
                    // enabled. This happens only in offline mode.
                    if (WebMapView.InteractionOptions == null)
                    {
                        WebMapView.InteractionOptions = new MapViewInteractionOptions();
                    }
                    WebMapView.InteractionOptions.IsRotateEnabled = true;
                }
                else
                {
                    MainMap = null;
                    MainMap = WebMapModel.OnlineWebmap;
                    // When an area is selected, the map opens on the first selected area's
                    // geometry with a rotation of 0.0, and InitialMapArea records its name.
                    if (AppPreFillData.MapAreaSelectedList.Count > 0 && AppPreFillData.MapAreaSelectedList[0].AreaGeom != null)
                    {
                        MainMap.InitialViewpoint = new Viewpoint(AppPreFillData.MapAreaSelectedList[0].AreaGeom, 0.0);
                        InitialMapArea = AppPreFillData.MapAreaSelectedList[0].AreaName;
                    }
                    // A map that failed to load is not assigned. Otherwise the assignment runs on
                    // the main thread and may complete after this method continues.
                    if (MainMap.LoadStatus != LoadStatus.FailedToLoad)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            WebMapView.Map = MainMap;
                        });
                    }
                }
                if (WebMapView != null)
                {
                    //////Make sure we don't double add a handler to WebMapView.GeoViewTapped
                    WebMapView.GeoViewTapped -= OnMapViewTapped;
                    // Unsubscribing before subscribing keeps a single tap handler, however often
                    // MapInitialize runs.
                    WebMapView.GeoViewTapped += OnMapViewTapped;
                    if (!AppSetting.IsOffline)
                    {
                        // Online mode updates OnlineWebmap, and offline mode updates
                        // OfflineWebmap. Both update Webmap and WebMapView, which UndoGeometry and
                        // the barrier-spray lookup read later.
                        WebMapModel.OnlineWebmap = MainMap;
                        WebMapModel.Webmap = MainMap;
                        WebMapModel.WebMapView = WebMapView;
                    }
                    else
                    {
                        WebMapModel.Webmap = MainMap;
                        WebMapModel.OfflineWebmap = MainMap;
                        WebMapModel.WebMapView = WebMapView;
                    }
                }
                WebMapView.SketchEditor.GeometryChanged += OnSketchEditGeomChanged;


            }
            catch (Exception ex)
            {
                // Any failure while loading or binding the map is logged, and the view is left in
                // whatever state it reached.
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Method will search line based on touched geometry
        /// </summary>
        /// <param name="geom"></param>

        private async void SearchResultLine(MapPoint geom, string layer, string featureGeom)
        {
            // PointLocation stays the location type when SearchLayerName cannot be parsed below.
            NewLocationType newLocationType = NewLocationType.PointLocation;
            try
            {
                // Four layer names are rewritten to their location enum names, for example
                // "StormDrain" becomes "StormDrainLocation". The rewrite is stored back into
                // AppSetting.SearchLayerName, so it lasts beyond this call.
                if (AppSetting.SearchLayerName == "ServiceRequest")
                {
                    AppSetting.SearchLayerName = "ServiceRequestLocation";
                }
                else if (AppSetting.SearchLayerName == "LandingCount")
                {
                    AppSetting.SearchLayerName = "LandingCountLocation";
                }
                else if (AppSetting.SearchLayerName == "StormDrain")
                {
                    AppSetting.SearchLayerName = "StormDrainLocation";
                }
                else if (AppSetting.SearchLayerName == "BarrierSpray")
                {
                    AppSetting.SearchLayerName = "BarrierLocation";
                }
                #region code for camps adding and editing
                // Enum.Parse ignores case but throws for a null, empty or unknown name. The catch
                // below then logs the error and keeps PointLocation. The loop that follows matches
                // names with an exact-case comparison.
                newLocationType = (NewLocationType)Enum.Parse(typeof(NewLocationType), AppSetting.SearchLayerName, true);
                foreach (var item in Enum.GetValues(typeof(NewLocationType)))
                {
                    if ((item.ToString()) == AppSetting.SearchLayerName)
                    {
                        newLocationType = (NewLocationType)item;
                        break;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Each non-null geometry contributes one distance: the distance from the tapped point
            // to the nearest coordinate on that geometry.
            var lstDist = new List<double>();
            foreach (Geometry geometry in AppSetting.FeatureGeometry)
            {
                try
                {
                    if (geometry != null)
                    {
                        var result = GeometryEngine.NearestCoordinate(geometry, geom);
                        lstDist.Add(result.Distance);
                    }
                }
                catch (Exception exc)
                {
                    // A geometry whose distance cannot be computed is written to the console and
                    // skipped.
                    Console.WriteLine(exc.ToString());
                }
            }


            // All three geometry kinds use the same threshold of 5.0. cntPoint then holds the
            // smallest distance seen so far.
            double cntPoint = 1;
            var isSelected = false;
            int cntPnt = 0;
            if (featureGeom == "Point")
            {
                cntPoint = 5.0;
            }
            else if (featureGeom == "Line")
            {
                cntPoint = 5.0;
            }
            else
            {
                cntPoint = 5.0;
            }

            int cntCount = -1;
            // The loop keeps the index of the smallest distance below the threshold. For example,
            // distances [7, 3, 4] select index 1, with cntPoint ending at 3.
            foreach (var element in lstDist)
            {
                if (element < cntPoint)
                {
                    cntPoint = element;
                    cntCount = cntPnt;
                    isSelected = true; //// To avoid previous selection gotcha.
                }
                cntPnt++;
            }

            // When no distance is below the threshold, nothing else happens and no page is opened.
            if (isSelected) //// Useful to not alter existing selection of features.
            {
                Task<IReadOnlyList<Attachment>> attachments;

                // The increment here and the - 1 on the next line cancel out, so searchInfo is
                // SearchInfo[cntCount] for the index found above.
                cntCount = cntCount + 1;

                var searchInfo = AppSetting.SearchInfo[cntCount - 1];
                await Task.Delay(500);
                // The selected feature's table is published through AppSetting.searchFeatureTable,
                // and the branches below choose the page from its TableName.
                AppSetting.searchFeatureTable = null;
                AppSetting.searchFeatureTable = searchInfo.SelectedFeature.FeatureTable;
                if (searchInfo.SelectedFeature.FeatureTable == null)
                {
                    // No serviceFeatureTable located in Popup
                    return;
                }

                var servicefeature = searchInfo.SelectedArcGISFeature;
                attachments = servicefeature.GetAttachmentsAsync();
                var ObjImageStreamDictionaryLis = new Dictionary<string, MemoryStream>(); //// Won't side-effect other ob
                foreach (Attachment attachment in await attachments)
                {
                    // Contents may be a picture (image/jpeg) or a PDF (application/pdf)
                    if (attachment.ContentType.Contains("image/") || attachment.ContentType.Contains("application/octet-stream") || attachment.ContentType.Contains("application/msword") ||
                        attachment.ContentType.Contains("application/pdf") || attachment.ContentType.Contains("application/PDF") || attachment.ContentType.Contains("application/vnd.ms-excel") ||
                        attachment.ContentType.Contains("text/") || attachment.ContentType.Contains("video/mp4") || attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") ||
                        attachment.ContentType.Contains("application/vnd.openxmlformats-officedocument.wordprocessingml.document"))
                    {
                        using (Stream dataStream = await attachment.GetDataAsync())
                        {
                            // Because for multiple it will give same name
                            if (!ObjImageStreamDictionaryLis.ContainsKey(attachment.Name))
                            {
                                ObjImageStreamDictionaryLis.Add(attachment.Name, await Common.CopyToMemoryStream(dataStream));
                            }
                        }
                    }
                }
                // The attributes are copied into a new dictionary, so the extra keys added below
                // do not go into the feature's own attribute collection. The page receives the
                // geometry, layer, attachment streams and Information mode alongside the fields.
                var Attributes = new Dictionary<string, object>(servicefeature.Attributes);

                Attributes.Add("FeatureGeometry", servicefeature.Geometry);
                Attributes.Add("SelectedFeatureLayer", searchInfo.SelectedFeatureLayer);
                Attributes.Add("ImageMemoryStreamList", ObjImageStreamDictionaryLis);
                Attributes.Add("FeaturesMode", AppConstant.FeaturesMode.Information.ToString());
                if (string.IsNullOrEmpty(AppSetting.SearchLayerName))
                {
                    // The layer name from the search result is used only when no search layer name
                    // was set. An empty name has already failed Enum.Parse above.
                    if (Enum.TryParse(searchInfo.FeatureLayerName, true, out NewLocationType parsedLocationType))
                    {
                        newLocationType = parsedLocationType;
                    }

                }
                #region Barrier spray
                // A barrier spray record is shown together with the fields of its linked treatment
                // record, which is found through the TreatId attribute.
                if (AppSetting.searchFeatureTable.TableName == "BarrierSpray")
                {
                    // The PrevioueForm key is added only when it is not already present, so an
                    // existing value is kept.
                    if (!Attributes.ContainsKey("PrevioueForm"))
                    {
                        Attributes.Add("PrevioueForm", "ReviewToDayWork");
                    }

                    SelectedFeatureLayer = await Common.GetFeatureLayerByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                    QueryParameters gqueryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
                    // Guid.ToString() yields lowercase digits without braces, so the braces are
                    // added here and UPPER normalises the case. For example, a TreatId of
                    // 3f2504e0-4f89-11d3-9a0c-0305e82c3301 gives "<GlobalIdUpper field> =
                    // UPPER('{3f2504e0-4f89-11d3-9a0c-0305e82c3301}')". A TreatId that is missing
                    // or not a GUID skips the query.
                    Guid treatGuid = Guid.Empty;
                    bool hasTreatId = Attributes.TryGetValue(AppSetting.Field.TreatId, out object treatIdValue) && Guid.TryParse(treatIdValue?.ToString(), out treatGuid);
                    gqueryParams.WhereClause = $"{AppSetting.Field.GlobalIdUpper} = UPPER('{{" + treatGuid.ToString() + "}')";
                    // Only attributes are merged into the form, so no geometry is requested.
                    gqueryParams.ReturnGeometry = false;
                    FeatureQueryResult res = null;
                    // Offline mode queries the local geodatabase table. Online mode queries the
                    // service table with LoadAll so that every field comes back.
                    if (hasTreatId && AppSetting.IsOffline)
                    {
                        var geodatabaseTable = SelectedFeatureLayer.FeatureTable as GeodatabaseFeatureTable;
                        res = await geodatabaseTable.QueryFeaturesAsync(gqueryParams);
                    }
                    else if (hasTreatId)
                    {
                        res = await (SelectedFeatureLayer.FeatureTable as ServiceFeatureTable).QueryFeaturesAsync(gqueryParams, QueryFeatureFields.LoadAll);
                    }

                    // Treatment fields are added only under names not already in Attributes, so
                    // the spray feature's own values win. A clashing key that contains the
                    // ObjectId name is kept once under TreatObjID instead. When several features
                    // match, the first value for each key is the one kept.
                    if (res != null && res.ToList().Any())
                    {
                        var features = res.ToArray();
                        foreach (var feature in features)
                        {
                            foreach (var item in feature.Attributes)
                            {
                                if (!Attributes.ContainsKey(item.Key))
                                {
                                    Attributes.Add(item.Key, item.Value);
                                }
                                else if (item.Key.Contains(AppSetting.Field.ObjectId))
                                {
                                    if (!Attributes.Keys.Contains(AppSetting.Field.TreatObjID))
                                    {
                                        Attributes.Add(AppSetting.Field.TreatObjID, item.Value);
                                    }
                                }
                            }
                        }
                    }
                    // The busy flag is cleared before the spray page is pushed as a
                    // BarrierLocation.
                    IsBusy = false;
                    await Application.Current.MainPage.Navigation.PushAsync(new AddSprayLocation(Attributes, NewLocationType.BarrierLocation));
                }
                #endregion
                #region Non-FieldSeeker layer
                else if (AppSetting.searchFeatureTable.TableName.ToLower() == "wetlandsline")
                {
                    Attributes.Add("Layer", AppSetting.searchFeatureTable.TableName);
                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewNonFieldseekerLocation(Attributes, false));
                }
                #endregion
                else
                {
                    // Every other table opens the generic location page with the location type
                    // resolved above.
                    await Application.Current.MainPage.Navigation.PushAsync(new AddNewLocation(Attributes, newLocationType));
                }
            }
        }
        #endregion
    }
} 
#endregion
