/*
 * Static helpers on the shared Common class that match GPS scouting points to delineation
 * polygons, write and delete features, look up unit conversion multipliers and adjust pages and
 * media. FinalScoutingPointsList reads and changes the shared
 * FieldScoutingIdentity.FieldScoutingList: it clears each point's Flag once the point is assigned
 * and counts leftovers in NumberOfOutAreaDips. SaveFieldScoutingDips branches on
 * AppSetting.IsOffline. Offline it calls InsertFeatureData against the offline map area's
 * geodatabase; online it applies edits to the service table. Most methods wrap their work in a
 * catch-all that reports to Crashes.TrackError, so value-returning ones give defaults such as
 * false, null, 0 or an empty list instead of throwing.
 */
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System.Linq;
using Color = Microsoft.Maui.Graphics.Color;
using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;
using Map = Esri.ArcGISRuntime.Mapping.Map;


namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        
        /// <summary>
        /// Get List of Intersect Polygons from delineation layer
        /// </summary>
        public static async Task<List<List<FinalFieldScoting>>> FinalScoutingPointsList()
        {
            FinalFieldScoting ObjFinalFieldScoting = null;
            List<FinalFieldScoting> ObjFinalFieldScotingList = null;
            // Stays null, and is returned as null, when the scouting list is null or empty or when
            // any step throws.
            List<List<FinalFieldScoting>> ObjFinalGroupedList = null;
            try
            {
                if (FieldScoutingIdentity.FieldScoutingList != null && FieldScoutingIdentity.FieldScoutingList.Count > 0)
                {
                    List<PolygonsByGPSInfo> PolygonGpsList = null;
                    // Delineation polygons come from GetPolygonsListByGeometry; when it yields
                    // none, both assignment passes are skipped.
                    List<PolygonsByGPSInfo> DelineationPolygonsGPSInfo = await GetPolygonsListByGeometry();
                    if(DelineationPolygonsGPSInfo !=null && DelineationPolygonsGPSInfo.Count>0)  
                    {
                        ObjFinalFieldScotingList = new List<FinalFieldScoting>();
                        // Polygons are visited highest ObjectID first, and each point can be
                        // claimed only once. So where polygons overlap, the larger ObjectID takes
                        // the point: if polygons 7 and 3 both contain a point, 7 claims it and 3
                        // then sees its Flag already false.
                        foreach (var ObjPolygon in DelineationPolygonsGPSInfo.OrderByDescending(x => x.ObjectID).ToList())
                        {
                            PolygonGpsList = new List<PolygonsByGPSInfo>();
                            // Flag true marks a point not yet assigned, and every point is
                            // rechecked against each polygon.
                            foreach (var GpsPoint in FieldScoutingIdentity.FieldScoutingList)
                            {
                                bool IsAssigned = false;
                                ObjFinalFieldScoting = new FinalFieldScoting();
                                // Point and polygon are both projected into the web map's spatial
                                // reference so Contains compares coordinates in one system.
                                var PointGeom = GeometryEngine.Project(GpsPoint.Point, WebMapModel.Webmap.SpatialReference);
                                if (GeometryEngine.Contains(GeometryEngine.Project(ObjPolygon.PolygonGeomtry, WebMapModel.Webmap.SpatialReference), PointGeom) && GpsPoint.Flag == true)
                                {
                                     PolygonGpsList.Add(ObjPolygon); //list of matched only
                                    IsAssigned = true;
                                    // Clearing Flag writes back into the shared FieldScoutingList.
                                    // This hides the point from later polygons, from the proximity
                                    // pass below and from later calls of this method.
                                    GpsPoint.Flag = false;
                                }
                                if (IsAssigned)
                                {
                                    ObjFinalFieldScoting.FinalPolygonsByGPSInfo = ObjPolygon;
                                    ObjFinalFieldScoting.FinalFieldScoutingIdentity = GpsPoint;
                                    ObjFinalFieldScotingList.Add(ObjFinalFieldScoting);
                                }
                            }
                        }

                        //follow rule
                        foreach (var ObjPoint in FieldScoutingIdentity.FieldScoutingList)
                        {
                            // Second pass: each point still flagged after the containment pass is
                            // attached to the nearest already-matched polygon whose buffer
                            // contains it.
                            PolygonsByGPSInfo ObjPolygon = null;
                            // A Distance of 0 means no candidate has been found yet, so the first
                            // candidate always replaces it and a later one replaces it only when
                            // nearer.
                            double Distance = 0;
                            // The search is skipped for points that are already assigned, and for
                            // every point when the first pass matched nothing.
                            if (ObjPoint.Flag && ObjFinalFieldScotingList.Count > 0)
                            {
                                // Candidates are the polygons already in the result list, so a
                                // polygon that matched no point in the first pass is never a
                                // candidate. Entries appended by this pass become candidates for
                                // later points.
                                foreach (var BufferArea in ObjFinalFieldScotingList )
                                {
                                    double CommunicationBreach = AppSetting.TracklogProximity;
                                  
                                    // Each candidate is buffered geodesically by
                                    // AppSetting.TracklogProximity metres. With 10, a point 6 m
                                    // outside the polygon falls inside the buffer, while one 15 m
                                    // away does not.
                                    Geometry DelineationBufferPolyGon = GeometryEngine.BufferGeodetic(BufferArea.FinalPolygonsByGPSInfo.PolygonGeomtry, CommunicationBreach, LinearUnits.Meters, double.NaN, GeodeticCurveType.Geodesic);
                                    var PointGeom = GeometryEngine.Project(ObjPoint.Point, WebMapModel.Webmap.SpatialReference);
                                    var PolyGeom = GeometryEngine.Project(DelineationBufferPolyGon, WebMapModel.Webmap.SpatialReference);

                                        if (GeometryEngine.Contains(PolyGeom, PointGeom))
                                        {
                                            // Distance is measured to the unbuffered projected
                                            // polygon, in the units of the web map's spatial
                                            // reference. For example, candidates at 4 and 7 leave
                                            // the polygon at 4 chosen.
                                            var Dist = GeometryEngine.Distance(GeometryEngine.Project(BufferArea.FinalPolygonsByGPSInfo.PolygonGeomtry, WebMapModel.Webmap.SpatialReference), PointGeom);

                                        if (Distance == 0)
                                        {
                                            Distance = Dist;
                                            ObjPolygon = BufferArea.FinalPolygonsByGPSInfo;
                                        }
                                        else
                                        {
                                            if (Distance > Dist)
                                            {
                                                Distance = Dist;
                                                ObjPolygon = BufferArea.FinalPolygonsByGPSInfo;
                                            }
                                        }
                                            
                                        }
                                }
                            }
                            // A non-zero best distance means a nearby polygon was found, so the
                            // point is marked assigned and recorded against that polygon.
                            if (Distance != 0)
                            {
                                ObjPoint.Flag = false;
                                //Polygon Assoicate for each points per rule 
                                ObjFinalFieldScoting = new FinalFieldScoting();
                                ObjFinalFieldScoting.FinalPolygonsByGPSInfo = ObjPolygon;
                                ObjFinalFieldScoting.FinalFieldScoutingIdentity = ObjPoint;
                                ObjFinalFieldScotingList.Add(ObjFinalFieldScoting);
                            }
                            else
                            {   
                                // A point that is neither inside nor near any matched polygon is
                                // counted in the shared NumberOfOutAreaDips. That counter is added
                                // to on each call and is not reset here.
                                if(ObjPoint.Flag)
                                    FieldScoutingIdentity.NumberOfOutAreaDips++;
                            }

                        }
                    }
                    
                    // Groups by the polygon stored on each result, so each inner list holds all
                    // points assigned to one polygon, whether by containment or by proximity.
                    ObjFinalGroupedList = ObjFinalFieldScotingList.GroupBy(u => u.FinalPolygonsByGPSInfo)
                 .Select(grp => grp.ToList())
                 .ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return ObjFinalGroupedList;
        }


        /// <summary>
        /// Reports whether the named layer's table supports attachments. Returns false for an empty
        /// name, when no web map is loaded, when the table is not an ArcGISFeatureTable, or when
        /// the lookup throws.
        /// </summary>
        public static async Task<bool> GetLayerAttachmnetCapability(string layerName)
        {
            bool IsCapable = false;
            try
            {
                if (!string.IsNullOrEmpty(layerName) && WebMapModel.Webmap != null)
                {
                    var Layer = await Common.GetFeatureLayerByName(layerName, WebMapModel.Webmap);
                    
                    // The as cast yields null for any other table type, which leaves the result
                    // false.
                    var tablClass = Layer.FeatureTable as ArcGISFeatureTable;
                    if(tablClass != null)
                    {
                        IsCapable = tablClass.HasAttachments;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return IsCapable;
        }



        /// <summary>
        /// Save all non spatial data against the point on map
        /// </summary>
        /// <param name="DateTimeStamp"></param>
        /// <param name="DateTimeGlobal"></param>
        /// <param name="PointGeom"></param>
        /// <returns></returns>
        public static async Task<bool> SaveFieldScoutingDips(DateTime DateTimeStamp,DateTime DateTimeGlobal, Esri.ArcGISRuntime.Geometry.Geometry PointGeom,int larvaeIdentifier)
        {
            bool IsAllSave = false;
            try
            {
                var FeatureLayerInfo = await GetFeatureLayerByName(AppSetting.Layers.FieldScoutingLog, WebMapModel.Webmap);
                var MapLayerName = AppSetting.Layers.FieldScoutingLog;
                Dictionary<string, object> FeaturesAttributes = new Dictionary<string, object>();
                // Each dip record carries the field technician, the given timestamp and,
                // optionally, a status.
                FeaturesAttributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                FeaturesAttributes.Add("DATETIMESTAMP", DateTimeStamp);
                // A value of -1 means no larvae status, so the Status attribute is left out. A
                // value outside the Int16 range makes Convert.ToInt16 throw, and the catch turns
                // that into an error alert and a false result.
                if(Convert.ToInt16(larvaeIdentifier) != -1)
                    FeaturesAttributes.Add(AppSetting.Field.Status, Convert.ToInt16(larvaeIdentifier));

                #region OfflineEditing   

                 
                // Offline, the feature goes into the local geodatabase through InsertFeatureData,
                // which returns true only when the table's feature count grows.
                if (AppSetting.IsOffline)
                {
                    IsAllSave = await InsertFeatureData(FeaturesAttributes, PointGeom, AppSetting.Layers.FieldScoutingLog);
                }
                else
                {
                    var NewFeaturesTable = await GetServiceFeatureTableByName(MapLayerName, WebMapModel.Webmap);
                    // Loading the service table first gives CreateFeature its field schema for the
                    // attribute dictionary.
                    await NewFeaturesTable.LoadAsync();
                    var TempFeature = NewFeaturesTable.CreateFeature(FeaturesAttributes, PointGeom);
                    var NewFeature = (ArcGISFeature)TempFeature;                  
                    await NewFeaturesTable.AddFeatureAsync(NewFeature);
                    // AddFeatureAsync only stages the edit locally; ApplyEditsAsync sends it to
                    // the service and returns the edit results.
                    var editResults = await NewFeaturesTable.ApplyEditsAsync();
                    foreach (var editResult in editResults)
                    {
                        // The first result with errors returns false at once; otherwise one
                        // activity log entry is tracked per result. An empty result list leaves
                        // the value false.
                        if (editResult.CompletedWithErrors)
                        {
                            IsAllSave = false;
                            return IsAllSave;
                        }
                        #region UserActivityLog
                        await TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.FIELDSCOUTING);
                        #endregion
                        IsAllSave = true;
                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // The error text is also shown to the user in an alert, which is not awaited.
                DisplayExceptionMessage(ex.Message);
                return IsAllSave;
            }
            return IsAllSave;
        }


        /// <summary>
        /// Insert feature data and attach images
        /// </summary>
        /// <param name="FeatureAtteributesDictionary"></param>
        /// <param name="FeatureGeometry"></param>
        /// <param name="LayerName"></param>
        /// <param name="FeatureImageStreamDictionaryList"></param>
        /// <param name="objImageFilePath"></param>
        /// <returns></returns>
        public static async Task<bool> InsertFeatureData(Dictionary<string, object> FeatureAtteributesDictionary, Esri.ArcGISRuntime.Geometry.Geometry FeatureGeometry, string LayerName, Dictionary<string, MemoryStream> FeatureImageStreamDictionaryList = null, Dictionary<string, string> objImageFilePath = null)
        {
            bool IsSuccess = false;
            try
            {
                #region ByRefrence
                // When the geometry argument is null, a geometry can be supplied instead under the
                // dictionary key FeatureGeometry.
                var FeatureGeom = FeatureGeometry;
                if (FeatureGeom == null && FeatureAtteributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    FeatureGeom = FeatureAtteributesDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                }
                // The key is removed whether or not it was used, so it is never written as an
                // attribute; this changes the caller's dictionary.
                if (FeatureAtteributesDictionary.ContainsKey("FeatureGeometry"))
                {
                    FeatureAtteributesDictionary.Remove("FeatureGeometry");
                }
                #endregion

                // The target table is found by layer name in the offline map area's geodatabase,
                // and its feature count is kept so success can be judged afterwards.
                GeodatabaseFeatureTable ObjTable = await Common.GetGeoDatabaseTableName(LayerName, AppSetting.OfflineMapArea);
                var NoOfRecords = ObjTable.NumberOfFeatures;
                if (ObjTable.GeometryType == GeometryType.Point && FeatureGeom != null)
                {
                    // Point tables take the centre of the geometry's extent, so a line or polygon
                    // passed here becomes a single point, while a point stays where it is.
                    FeatureGeom = FeatureGeom.Extent.GetCenter();
                }
                Esri.ArcGISRuntime.Data.Feature TempFeature = ObjTable.CreateFeature(FeatureAtteributesDictionary, FeatureGeom);
                var AGSFeatures = (ArcGISFeature)TempFeature;
                #region Attachment      

                // Attachments are added only when both dictionaries are given, and only for
                // streams whose key also appears in objImageFilePath.
                if (objImageFilePath != null && FeatureImageStreamDictionaryList != null)
                {
                var ImageList = FeatureImageStreamDictionaryList.Where(x => objImageFilePath.Keys.Contains(x.Key));
                    foreach (var item in ImageList)
                    {
                        // Colons are stripped from the key to form the attachment name. For
                        // example, layer Log with key 10:15 NOTE.PDF gives Log-1015 NOTE.PDF.
                        var AttachmentName = LayerName + "-" + item.Key.ToString().Replace(":", "");                      

                        string MimeType = string.Empty;
                        // The MIME type comes from case-sensitive substring checks on the key, in
                        // the order PDF, document, spreadsheet, video, with image/PNG for anything
                        // else. So a key ending in lower-case .pdf falls through to image/PNG.
                        if(item.Key.Contains("PDF"))
                        {
                            MimeType = "application/PDF";
                        }
                        else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                        {
                            MimeType = "application/msword";
                        }
                        else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                        {
                            MimeType = "application/vnd.ms-excel";
                        }
                        else if (item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                        {    
                            MimeType = "video/mp4";
                        }
                        else
                        {
                            MimeType = "image/PNG";
                        }

                        // MemoryStream.ToArray copies the whole buffer, whatever the stream's
                        // current position.
                        await AGSFeatures.AddAttachmentAsync(AttachmentName, MimeType, item.Value.ToArray());
                    }
                }
                #endregion
                await ObjTable.AddFeatureAsync(AGSFeatures);                   
                // After the add, the last entry among the table's added features is taken as the
                // new feature.
                var TempCol = ObjTable.GetAddedFeaturesAsync().Result.ToList();
                Esri.ArcGISRuntime.Data.Feature objFeatures = TempCol[TempCol.Count - 1];
                // Its ObjectId and GlobalId are stored on the shared AppSetting, where later code
                // can read the newly inserted record's identity.
                AppSetting.SDOfflineObjectID = objFeatures.GetAttributeValue(AppSetting.Field.ObjectId).ToString();
                AppSetting.GlobalID = objFeatures.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                // Success means the feature count rose above the count read before the add.
                if (ObjTable.NumberOfFeatures > NoOfRecords)
                {
                    IsSuccess = true;
                }
                else
                {
                    IsSuccess = false;
                }
                return IsSuccess;
            }
            catch (Exception ep)
            {
                Crashes.TrackError(ep);
                // On any failure the error is tracked and false is returned, without showing an
                // alert.
                return IsSuccess = false;
            }
        }

        /// <summary>
        /// Delete Feature Data by ObjectID
        /// </summary>
        /// <param name="ObjectId"></param>
        /// <returns></returns>
        public static async Task<bool> DeleteFeature(int ObjectId,string LayerName)
        {
            bool IsDelete = false;
            try
            {
                // Deletes only from the local offline geodatabase, using a where clause that
                // matches the ObjectId field to the given integer.
                GeodatabaseFeatureTable ObjTable = await Common.GetGeoDatabaseTableName(LayerName, AppSetting.OfflineMapArea);
                QueryParameters query = new QueryParameters() { WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectId) };
                var Features = (await ObjTable.QueryFeaturesAsync(query)).ToList();
                // Each matched feature is loaded and then deleted. The result is true if at least
                // one feature was deleted and false when none matched.
                foreach (ArcGISFeature FeaturesInfo in Features)
                {
                    await FeaturesInfo.LoadAsync();
                    await ObjTable.DeleteFeatureAsync(FeaturesInfo);
                    IsDelete = true;
                }
                return IsDelete;
            }
            catch (Exception ep)
            {
                Crashes.TrackError(ep);
                DisplayExceptionMessage(ep.Message);
                return IsDelete;
            }
        }


        /// <summary>
        /// Create boxview dynamically
        /// </summary>
        /// <param name="BackgroundColor"></param>
        /// <param name="Height"></param>
        /// <param name="Width"></param>
        /// <returns></returns>
       
    
        public static BoxView CreateBoxView(Color BackgroundColor, double Height = 0, double Width = 0)
        {
            // Returns null when neither Height nor Width is positive. A size left at 0 is simply
            // not requested, so layout decides it.
            BoxView box = null;
            try
            {
                if (Height > 0 && Width > 0)
                {
                    box = new BoxView
                    {
                        HeightRequest = Height,
                        WidthRequest = Width,
                        BackgroundColor = BackgroundColor
                    };
                }
                else if (Height > 0)
                {
                    box = new BoxView
                    {
                        HeightRequest = Height,
                        BackgroundColor = BackgroundColor
                    };
                }
                else if (Width > 0)
                {
                    box = new BoxView
                    {
                        WidthRequest = Width,
                        BackgroundColor = BackgroundColor
                    };
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return box;
        }


     
        /// <summary>
        /// Play audio from a resource on the given media element
        /// </summary>
        /// <param name="AudioFileName"></param>
        /// <param name="mediaElement"></param>
        public static void PlaySoundAndVibration(string AudioFileName, MediaElement mediaElement)
        {
            try
            {
                // The new resource is set first, and if the element still reports Playing it is
                // stopped before Play is called. Only audio is handled here.
                mediaElement.Source = MediaSource.FromResource(AudioFileName);
                if (mediaElement.CurrentState == MediaElementState.Playing)
                {
                    mediaElement.Stop();
                }
                mediaElement.Play();
            }
            catch (Exception ex)
            {
                // A fixed message is shown instead of the exception text.
                DisplayExceptionMessage("Sound of audio does not play.");
                Crashes.TrackError(ex);
            }
        }




        /// <summary>
        ///Disable navigation bar on any page based on parameter choice 
        /// </summary>
        /// <param name="page"></param>
        /// <param name="Enable"></param>
        public static void DisableNavigationBar(ContentPage page, bool Enable = false)
        {
            try
            {
                // Enable true hides the bar and the default false shows it, the reverse of how
                // DisableBackOption treats its flag.
                NavigationPage.SetHasNavigationBar(page, !Enable);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Show message on dialog box
        /// </summary>
        /// <param name="message"></param>
        public static async void DisplayExceptionMessage(string message)
        {
            // Being async void, the alert cannot be awaited by callers, and it relies on
            // Application.Current.MainPage being set.
            await Application.Current.MainPage.DisplayAlert("Error", message, "Ok");
        }

        /// <summary>
        /// Disable back option on page
        /// </summary>
        /// <param name="page"></param>
        /// <param name="Enable"></param>
        public static void DisableBackOption(ContentPage page, bool Enable = false)
        {
            try
            {
                // The flag is passed straight through, so the default false hides the back button
                // and true shows it.
                NavigationPage.SetHasBackButton(page, Enable);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }


        /// <summary>
        /// Get all Area list for Offline Maps 
        /// </summary>
        /// <returns></returns>
        public static async Task<List<string>> GetOfflineAreaList()
        {
            List<string> WebMapList = new List<string>();
            try
            {
                // A missing MapArea.txt is created empty, and an empty list is returned.
                bool isFileExit = FileHelper.IsFileExist("MapArea.txt");
                if (!isFileExit)
                {
                    await FileHelper.WriteFileAsync("MapArea.txt", string.Empty);
                    return WebMapList;
                }
                var areaData = await FileHelper.ReadFileAsync("MapArea.txt");
                if (areaData.ToString().Length > 0)
                {
                    // The file holds comma-separated entries, and the text before each entry's
                    // first colon is kept. For example, A1:North,B2:South yields A1 and B2.
                    var mapAreaList = areaData.ToString().Split(',');
                    foreach (var item in mapAreaList)
                    {
                        var areaID = item.Split(':');
                        WebMapList.Add(areaID[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return WebMapList;
        }


        /// <summary>
        /// Get Layer List by Visibility =true (Default)
        /// </summary>
        /// <param name="ObjMap"></param>
        /// <param name="LayerVisibilty"></param>
        /// <returns></returns>
        public static List<FeatureLayer> GetAllLayersByVisibility(Map ObjMap, bool LayerVisibilty = true)
        {
            // The map argument is replaced by the result of Common.LoadWebmap, so the map the
            // caller passes is not used.
            ObjMap = Common.LoadWebmap();
            List<FeatureLayer> LayerList = null;
            try
            {
                LayerList = new List<FeatureLayer>();
                if (ObjMap.OperationalLayers.Count > 0)
                {
                    // Only operational layers whose IsVisible equals the requested flag are kept,
                    // so passing false returns the hidden layers.
                    var QueryInfo = ObjMap.OperationalLayers.ToList().Where(x => x.IsVisible == LayerVisibilty);
                    if (QueryInfo != null && QueryInfo.ToList().Count > 0)
                    {
                        foreach (var Layer in QueryInfo)
                        {
                            // Each kept layer is cast to FeatureLayer. A layer of another type
                            // throws, and the catch then returns the list filled up to that point.
                            LayerList.Add((FeatureLayer)Layer);
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return LayerList;
        }


      

        /// <summary>
        /// Assign value to selected unit onthe fly
        /// </summary>
        /// <param name="Dimension"></param>
        /// <param name="UnitFrom"></param>
        /// <param name="UnitTo"></param>
        /// <param name="UnitType"></param>
        /// <returns></returns>
        public static async Task<double> MeasurementConvertion(string Dimension, string UnitFrom, string UnitTo, string UnitType = null)
        {
            double MeasureValue = 0;
            List<Feature> features=null;
            string Type = string.Empty;
            // Without an explicit UnitType, the app-wide AppSetting.MeasureMentType is used as the
            // system name.
            Type = UnitType == null ? AppSetting.MeasureMentType : UnitType;

            try
            {
                // First lookup: the MeasurementUnits row for this system and dimension whose unit
                // name or unit value equals UnitFrom, so either form of the source unit is
                // accepted. Every value is quote-escaped.
                QueryParameters queryParams = new QueryParameters()
                {
                    WhereClause = AppSetting.Field.SystemName + "='" + EscapeWhereValue(Type) + "' And " + AppSetting.Field.Dimension + " ='" + EscapeWhereValue(Dimension) + "' And (" + AppSetting.Field.UnitName + "='" + EscapeWhereValue(UnitFrom) + "' OR " + AppSetting.Field.UnitValue + "='" + EscapeWhereValue(UnitFrom) + "')",
                    ReturnGeometry = false
                };
                // Offline queries go through GetFeatureData on the local data; online ones query
                // the web map table with all fields loaded.
                if (AppSetting.IsOffline)
                {
                    features = await GetFeatureData(queryParams,AppSetting.Layers.MeasurementUnits);
                }
                else
                {
                    var ObjTable = await GetWebMapTable(AppSetting.Layers.MeasurementUnits, null);
                    if (ObjTable != null)
                    {
                        var result = await ObjTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        features = result.ToList();
                    }
                }
                // The result is 0 when either lookup finds no row or any step throws.
                if (features.Count > 0)
                {
                    var Feature = features[0];
                    List<Feature> UnitFeature = null;
                    // The first unit row's UnitValue, not the caller's UnitFrom text, is the key
                    // for the conversion lookup.
                    string UnitValue = Feature.GetAttributeValue(AppSetting.Field.UnitValue).ToString();
                    // Second lookup: the MeasurementConversions row for this dimension going from
                    // that unit value to UnitTo. For example, if UnitFrom Feet resolves to ft,
                    // this finds the ft-to-UnitTo row.
                    queryParams.WhereClause = AppSetting.Field.Dimension + "='" + EscapeWhereValue(Dimension) + "' And " + AppSetting.Field.UnitFrom + "='" + EscapeWhereValue(UnitValue) + "' And " + AppSetting.Field.UnitTo + "='" + EscapeWhereValue(UnitTo) + "'";
                    if (AppSetting.IsOffline)
                    {
                        UnitFeature = await GetFeatureData(queryParams, AppSetting.Layers.MeasurementConversions);
                    }
                    else
                    {
                        var ObjTable = await GetWebMapTable(AppSetting.Layers.MeasurementConversions, null);
                        if (ObjTable != null)
                        {
                            var result = await ObjTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            UnitFeature = result.ToList();
                        }
                    }
                    if (UnitFeature.Count > 0)
                    {
                        // Only the Multiplier of the first matching row is returned; the method
                        // converts no value itself.
                        MeasureValue = Convert.ToDouble(UnitFeature[0].GetAttributeValue(AppSetting.Field.Multiplier));
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return MeasureValue;
        }

        /// <summary>
        /// Escape single quotes for use inside a quoted where clause value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeWhereValue(string value)
        {
            // Doubles each single quote so the value stays inside its quoted literal; for example,
            // a'b becomes a''b. Null stays null, which concatenates as empty text.
            return value?.Replace("'", "''");
        }

     

        /// <summary>
        /// Save license information on device
        /// </summary>
        /// <param name="license"></param>
        /// <returns></returns> 
        public static async Task<bool> StoreLicenseLocallyAsync(string license)
        {
            // Writes the license text to License.txt through FileHelper and passes on its result.
            return await FileHelper.WriteFileAsync("License.txt", license);
        }

        /// <summary>
        /// Retrieve license details from device
        /// </summary>
        /// <returns></returns>
        public static async Task<string> GetLicenseFromLocalStorageAsync()
        {
            // Reads the text back from the same License.txt file.
            return await FileHelper.ReadFileAsync("License.txt");
        }


        /// <summary>
        /// Check offline table compatibilities
        /// </summary>
        /// <param name="zone"></param>
        /// <returns></returns>
        public static bool CheckOfflineTableCompatibilities(string zone = null)
        {
            return true;
        }
    }
}
