/*
 * Locates local mobile geodatabases under an area folder and checks whether a given table is in
 * one, and whether it has unsynced edits. It also opens the offline map package and creates
 * features, with attachments and normalized attributes, in service or local tables. Other methods
 * query features online or offline, write time-card records at the device's position, and work out
 * which map area holds that position. Static state is shared: the one started location source, the
 * CurrentXLat/CurrentYLon values its handler keeps updating, and OfflineMapPackage.
 * GetCurrentLocation must run before code that reads those coordinates, and they stay unset until
 * the first position arrives.
 */
using System;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Location;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks.Geocoding;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FieldSeeker.Models;
using FieldSeeker.Constants;
using FieldSeeker.Helpers;
using System.Net.Http;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui.Views;
using FieldSeeker;
using FieldSeeker.Enums;
using Newtonsoft.Json;
namespace FieldSeekerMAUI.Helpers;

public partial class Common
{
    /// <summary>
    /// Returns false only when the first geodatabase holding the table has no local edits. It
    /// returns true when that geodatabase has edits, and also on iOS, when no geodatabase holds the
    /// table, or after any error, so callers get true whenever the answer is unknown.
    /// </summary>
    public static async Task<bool> HasLocalCommits(string layer, string area)
    {
        try
        {
            // In field-case mode the table name gets the service prefix and is lowercased, unless
            // the prefix is already there; for example "Trap" becomes "fieldseekerservice_trap".
            if(AppSetting.IsFieldCase)
            {
                if (!layer.Contains("fieldseekerservice_"))
                {
                    layer = "fieldseekerservice_" + layer.ToLower();
                }
            }            
            var backupPath = FileHelperConstant.appDataDirectory;
            if (DeviceInfo.Platform != DevicePlatform.iOS)
            {
                // The area folder is the app data directory plus the trimmed area name and
                // "_Area", so " North " gives "North_Area". Every file below it is searched
                // recursively. A missing folder throws, which lands in the catch and yields true.
                var geodatabases = Directory.GetFiles(System.IO.Path.Combine(backupPath.ToString(), area.TrimStart().TrimEnd() + "_Area"), "*", SearchOption.AllDirectories).ToList();
                foreach (var path in geodatabases)
                {
                    if (path.Contains(".geodatabase"))
                    {
                        var localdatabase = await Esri.ArcGISRuntime.Data.Geodatabase.OpenAsync(path);
                        var arcgislayer = localdatabase.GetGeodatabaseFeatureTable(layer);
                        if (arcgislayer != null)
                        {
                            // The edit flag is read before the geodatabase is closed. Only the
                            // first geodatabase that holds the table is checked; later files are
                            // never opened.
                            var hasEdits = localdatabase.HasLocalEdits() == true;
                            localdatabase.Close();
                            arcgislayer.CancelLoad();
                            return hasEdits;
                        }
                        else localdatabase.Close();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

        // Reached on iOS, when no geodatabase holds the table, or after an exception.
        return true;
    }
    /// <summary>
    /// Returns true if any geodatabase in the area folder holds the prefixed, lowercased table, and
    /// false otherwise or on iOS. Unlike the other lookups, the prefix is added whatever the
    /// field-case setting. Exceptions are not caught here and reach the caller.
    /// </summary>
    public static async Task<bool> GetFieldcaseSensitivityOfGeodatabase(string layer, string Area = null)
    {
        var offlineArea = Area;
        // Same as string.IsNullOrEmpty(offlineArea). A missing area falls back to the first
        // offline area in the list, and an empty list throws.
        if (!string.IsNullOrEmpty(offlineArea) == false)
        {
            offlineArea = (await GetOfflineAreaList())[0];
        }
        if (!layer.Contains("fieldseekerservice_"))
        {
            layer = "fieldseekerservice_" + layer.ToLower();
        }
        var backupPath = System.IO.Path.Combine(FileHelperConstant.appDataDirectory.ToString(), offlineArea.TrimStart().TrimEnd() + "_Area");
        

        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            var geodatabases = Directory.GetFiles(backupPath, "*", SearchOption.AllDirectories).ToList();
            foreach (var path in geodatabases)
            {
                if (path.Contains(".geodatabase"))
                {
                    var localdatabase = await Esri.ArcGISRuntime.Data.Geodatabase.OpenAsync(path);

                    var arcgislayer = localdatabase.GetGeodatabaseFeatureTable(layer);

                    if (arcgislayer != null)
                    {
                        
                        localdatabase.Close();
                        arcgislayer.CancelLoad();
                        return true;
                    }
                    else localdatabase.Close();
                    
                    
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the full path of the first geodatabase under folderPath that holds the table, or
    /// null on iOS or when none holds it. Errors reach the caller. Path.Combine with a single
    /// argument returns that path unchanged.
    /// </summary>
    public static async Task<string> GetCorrectDatabasePathFromLocal(string layer,string folderPath)
    {

        if (AppSetting.IsFieldCase && !layer.Contains("fieldseekerservice_"))
        {
            layer = "fieldseekerservice_" + layer.ToLower();
        }
        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            var geodatabases = Directory.GetFiles(System.IO.Path.Combine(folderPath.ToString()), "*", SearchOption.AllDirectories).ToList();
            foreach (var path in geodatabases)
            {
                if (path.Contains(".geodatabase"))
                {
                    var localdatabase = await Esri.ArcGISRuntime.Data.Geodatabase.OpenAsync(path);

                    var arcgislayer = localdatabase.GetGeodatabaseFeatureTable(layer);
                    if (arcgislayer != null)
                    {
                        localdatabase.Close();
                        arcgislayer.CancelLoad();
                        return path;
                    }
                    else localdatabase.Close();
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Opens the mobile map package in the zone's "_Area" folder and stores it in the shared
    /// OfflineMapPackage before returning it, so other members use the same package. Open failures
    /// reach the caller.
    /// </summary>
    public static async Task<MobileMapPackage> LoadOffline(string Zone)
    {
        var backupPath = FileHelperConstant.appDataDirectory;
        OfflineMapPackage = await MobileMapPackage.OpenAsync(System.IO.Path.Combine(backupPath.ToString(), Zone.TrimStart().TrimEnd() + "_Area"));
        return OfflineMapPackage;
    }

    /// <summary>
    /// Creates one feature from an attribute dictionary, attaches files, normalizes date and flag
    /// fields, adds it to the named service table and applies edits. Returns null when the
    /// dictionary is empty, on any error (after reporting and showing the message), or when
    /// applying edits throws.
    /// </summary>
    public static async Task<IReadOnlyList<EditResult>> SaveFeatureData(Dictionary<string, object> FeaturesAttributesList, string SourceLayerName, Dictionary<string, MemoryStream> FeatureImageStreamDictionaryList = null, Dictionary<string, string> ObjImageFilePath = null)
    {
        IReadOnlyList<EditResult> ResponseResult = null;
        Geometry FeatureGeaometry = null;
        try
        {
            if (FeaturesAttributesList.Count > 0)
            {
                if (FeaturesAttributesList.ContainsKey(AppSetting.Field.LOCATIONNAME))
                {
                    // Location names longer than 25 characters are cut to their first 25; a
                    // 30-character name loses its last 5.
                    if (FeaturesAttributesList[AppSetting.Field.LOCATIONNAME] != null && FeaturesAttributesList[AppSetting.Field.LOCATIONNAME].ToString().Length > 25)
                    {
                            FeaturesAttributesList[AppSetting.Field.LOCATIONNAME] = FeaturesAttributesList[AppSetting.Field.LOCATIONNAME].ToString().Substring(0, 25);
                    }
                }
                // "FeatureGeometry" carries the shape, not a field, so it is taken out before
                // CreateFeature. The removal changes the caller's dictionary. A value that is not
                // a Geometry gives no shape.
                if (FeaturesAttributesList.ContainsKey("FeatureGeometry"))
                {
                    if (FeaturesAttributesList["FeatureGeometry"] != null)
                    {
                        FeatureGeaometry = FeaturesAttributesList["FeatureGeometry"] as Geometry;
                    }
                    FeaturesAttributesList.Remove("FeatureGeometry");
                }
                // The table is loaded before GeometryType is read, because that property is only
                // filled in after loading.
                var ServiceFeatureTable = await GetServiceFeatureTableByName(SourceLayerName, WebMapModel.Webmap);
                await ServiceFeatureTable.LoadAsync();

                // A table whose geometry type is Envelope gets the center point of the shape's
                // extent instead of the shape itself.
                if (FeatureGeaometry != null && ServiceFeatureTable.GeometryType == GeometryType.Envelope)
                {
                    FeatureGeaometry = FeatureGeaometry.Extent.GetCenter();
                }
                var newFeature = ServiceFeatureTable.CreateFeature(FeaturesAttributesList, FeatureGeaometry);
                ArcGISFeature AGSFeatures = (ArcGISFeature)newFeature;

                // Every key in ObjImageFilePath needs a matching key in
                // FeatureImageStreamDictionaryList. Otherwise FirstOrDefault gives a null stream,
                // the exception goes to the outer catch, and no feature is saved.
                if (ObjImageFilePath != null && ObjImageFilePath.Count > 0)
                {
                    foreach (var item in ObjImageFilePath)
                    {
                        // The name is the layer, a dash and the key with colons removed, so layer
                        // "Trap" and key "IMG 10:15" give "Trap-IMG 1015". With enterprise login,
                        // the text after the path's last dot is appended, so "photo.jpg" adds
                        // ".jpg".
                        string AttachmentName = SourceLayerName + "-" + item.Key.ToString().Replace(":", "");

                        var filePath = item.Value;
                        var strImageFilePath = filePath.Split(".");

                        if (AppSetting.EnterPriseLogin)
                        {
                            AttachmentName = AttachmentName + "." + strImageFilePath[(strImageFilePath.Length - 1)];
                        }


                        string fileType = string.Empty;

                        

                        // The MIME type comes from case-sensitive substring tests on the key, in
                        // this order, and the first match wins. A key matching none is sent as
                        // "image/PNG".
                        if (item.Key.Contains("PDF"))
                        {
                            fileType = "application/PDF";
                            filePath = item.Value;
                        }
                        else if (item.Key.Contains("DOC") || item.Key.Contains("DOCX") || item.Key.Contains("RTF") || item.Key.Contains("TXT"))
                        {
                            fileType = "application/msword";
                            filePath = item.Value;
                        }
                        else if (item.Key.Contains("XLS") || item.Key.Contains("XLSX") || item.Key.Contains("CSV"))
                        {
                            fileType = "application/vnd.ms-excel";
                            filePath = item.Value;
                        }
                        else if(item.Key.Contains("MP4") || item.Key.Contains("MOV") || item.Key.Contains("AVI"))
                        {
                            fileType = "video/mp4";
                            filePath = item.Value;
                        }
                        else
                        {
                            fileType = "image/PNG";
                        }

                        var info = new FileInfo(filePath);
                        // The bytes come from the matching memory stream. ToArray copies its whole
                        // contents whatever its current position.
                        byte[] imgData = FeatureImageStreamDictionaryList.Where(x => x.Key == item.Key).FirstOrDefault().Value.ToArray();

                        

                        // Attachments are added to the new feature before it is added to the
                        // table.
                        await AGSFeatures.AddAttachmentAsync(AttachmentName, fileType, imgData);
                    }
                }

                // Start and end times are set to the current local time only when the feature has
                // that attribute and its value is null.
                if (AGSFeatures.Attributes.ContainsKey(AppSetting.Field.StartDateTimeKey))
                {
                    if (AGSFeatures.Attributes[AppSetting.Field.StartDateTimeKey] == null)
                    {
                        AGSFeatures.Attributes[AppSetting.Field.StartDateTimeKey] = DateTime.Now;
                    }
                }
                if (AGSFeatures.Attributes.ContainsKey(AppSetting.Field.ENDDATETIME))
                {
                    if (AGSFeatures.Attributes[AppSetting.Field.ENDDATETIME] == null)
                    {
                        AGSFeatures.Attributes[AppSetting.Field.ENDDATETIME] = DateTime.Now;
                    }
                }

                // A text value of "true" or "false", in any case, becomes a short 1 or 0; a
                // boolean true prints as "True" and becomes 1. Any other value is left unchanged.
                // WARNINGOVERRIDE below follows the same rule.
                if (AGSFeatures.Attributes.ContainsKey("REVIEWED"))
                {
                    if (AGSFeatures.Attributes["REVIEWED"] != null)
                    {
                        string strReviewed = AGSFeatures.Attributes["REVIEWED"]?.ToString();
                        if (strReviewed.ToLower() == "True".ToLower())
                        {
                            AGSFeatures.Attributes["REVIEWED"] = Convert.ToInt16("1");
                        }
                        else if (strReviewed.ToLower() == "False".ToLower())
                        {
                            AGSFeatures.Attributes["REVIEWED"] = Convert.ToInt16("0");
                        }
                    }
                }
                if (AGSFeatures.Attributes.ContainsKey("WARNINGOVERRIDE"))
                {
                    if (AGSFeatures.Attributes["WARNINGOVERRIDE"] != null)
                    {
                        string strReviewed = AGSFeatures.Attributes["WARNINGOVERRIDE"]?.ToString();
                        if (strReviewed.ToLower() == "True".ToLower())
                        {
                            AGSFeatures.Attributes["WARNINGOVERRIDE"] = Convert.ToInt16("1");
                        }
                        else if (strReviewed.ToLower() == "False".ToLower())
                        {
                            AGSFeatures.Attributes["WARNINGOVERRIDE"] = Convert.ToInt16("0");
                        }
                    }
                }
                // Adding only stages the feature in the table; ApplyEditsAsync sends it. If that
                // throws, the staged feature is deleted from the table and the method returns
                // null.
                await ServiceFeatureTable.AddFeatureAsync(AGSFeatures);

                try
                {
                    ResponseResult = await ServiceFeatureTable.ApplyEditsAsync();
                }
                catch
                {
                    await ServiceFeatureTable.DeleteFeatureAsync(AGSFeatures);
                }


            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayExceptionMessage(ex.Message);
        }
        return ResponseResult;
    }

    /// <summary>
    /// Saves each dictionary as its own feature and stamps the QA GUID on each one if given.
    /// Offline it goes through InsertFeatureData and the result stays null. Online each feature is
    /// created, added and applied one at a time, and only the last result is returned. The geometry
    /// variable lives outside the loop, so an item without a "FeatureGeometry" key reuses the
    /// previous item's shape.
    /// </summary>
    public static async Task<IReadOnlyList<EditResult>> SaveFeatureData(List<Dictionary<string, Object>> FeaturesAttributesList, string SourceLayerName, string QaGuid)
    {
        IReadOnlyList<EditResult> ResponseResult = null;
        Geometry FeatureGeaometry = null;
        try
        {
            if (FeaturesAttributesList.Count > 0)
            {
                foreach (var Featureitem in FeaturesAttributesList)
                {
                    if (Featureitem.ContainsKey("FeatureGeometry"))
                    {
                        if (Featureitem["FeatureGeometry"] != null)
                        {
                            FeatureGeaometry = Featureitem["FeatureGeometry"] as Geometry;
                        }
                        Featureitem.Remove("FeatureGeometry");
                    }
                    if (!string.IsNullOrEmpty(QaGuid))
                    {
                        if (Featureitem.ContainsKey(AppSetting.Field.QAInsp_ID))
                        {
                            // new Guid throws a FormatException for text that is not a GUID. The
                            // catch then ends the loop, and items already applied stay saved.
                            Featureitem[AppSetting.Field.QAInsp_ID] = new Guid(QaGuid);
                        }
                        else
                        {
                            Featureitem.Add(AppSetting.Field.QAInsp_ID, new Guid(QaGuid));
                        }
                    }
                    if (AppSetting.IsOffline)
                    {
                        await InsertFeatureData(Featureitem, null, SourceLayerName, null, null);
                    }
                    else
                    {
                        var ServiceFeatureTable = await GetServiceFeatureTableByName(SourceLayerName, WebMapModel.Webmap);
                        await ServiceFeatureTable.LoadAsync();

                        // The extent center is used whatever the table's geometry type; a null
                        // geometry creates the feature without a shape.
                        ArcGISFeature newfeature = (ArcGISFeature)ServiceFeatureTable.CreateFeature(Featureitem, FeatureGeaometry?.Extent.GetCenter());
                        await ServiceFeatureTable.AddFeatureAsync(newfeature);
                        // Applying inside the loop commits each feature on its own, so a failure
                        // part-way keeps the earlier ones.
                        ResponseResult = await ServiceFeatureTable.ApplyEditsAsync();
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            DisplayExceptionMessage(ex.Message);
        }
        return ResponseResult;
    }

    /// <summary>
    /// Returns the matching features from the named layer, with every field loaded. The geometry is
    /// included only when ReturnGeom is set. A null query becomes "1=1", so all rows are returned.
    /// Offline the query goes to GetFeatureData, online to the service table. Errors are logged and
    /// give an empty list, because the list is created before any call that can fail.
    /// </summary>
    public static async Task<List<Feature>> GetFeatureDetailsList(string LayerName, string QueryString = null, bool ReturnGeom = false)
    {
        List<Feature> FeaturesList = null;
        try
        {
            FeatureQueryResult queryresult = null;
            FeaturesList = new List<Feature>();

            

            ServiceFeatureTable sFeatureTable = await GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
            QueryParameters Qparam = new QueryParameters();
            Qparam.WhereClause = QueryString == null ? "1=1" : QueryString;
            Qparam.ReturnGeometry = ReturnGeom;
            if (AppSetting.IsOffline)
            {
                FeaturesList = await GetFeatureData(Qparam, LayerName);
            }
            else
            {
                queryresult = await sFeatureTable.QueryFeaturesAsync(Qparam, QueryFeatureFields.LoadAll);
                if (queryresult != null)
                {
                    FeaturesList = queryresult.ToList();
                }
            }


        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return FeaturesList;
    }


    /// <summary>
    /// Runs only when time-card auto entry is on, and shows contentView while it works. The finally
    /// hides the view on every path, even when auto entry is off. A zero in either stored
    /// coordinate skips the record. That happens when no position has arrived since the location
    /// source started.
    /// </summary>
    public static async Task TrackActivityLogDataAsync(ContentView contentView, ActivityTrackType activityTrackType)
    {
        try
        {
            if (AppSetting.TimeCardAutoEntry)
            {
                contentView.IsVisible = true;
                await GetCurrentLocation();
                if (CurrentXLat != 0 && CurrentYLon != 0)
                {
                    // The coordinates are already projected into the web map's spatial reference
                    // by the location handler, so the point takes that reference.
                    MapPoint objMapPoint = new MapPoint(CurrentXLat, CurrentYLon, WebMapModel.Webmap.SpatialReference);

                    Dictionary<string, object> attributes = new Dictionary<string, object>();
                    var layerName = string.Empty;
                    layerName = AppSetting.Layers.TimeCard;
                    
                    Geometry geom = objMapPoint;
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                    attributes.Add("Activity", activityTrackType.ToString());
                    var startDateTime = DateTime.Now;

                    // Rebuilds now from its date and time of day, then round-trips it through text
                    // in the current culture. The general format drops fractions of a second, so
                    // start and end get the same whole-second value. ToString never gives null, so
                    // the check always passes.
                    var converttolocaldateTime = new DateTime(startDateTime.Year, startDateTime.Month, startDateTime.Day);
                    converttolocaldateTime = converttolocaldateTime.Add(startDateTime.TimeOfDay);
                    var starttime = converttolocaldateTime.ToString();
                    if (starttime != null)
                    {
                        var dateTimeValue = Convert.ToDateTime(starttime);
                        attributes.Add(AppSetting.Field.StartDateTimeKey, dateTimeValue);
                        attributes.Add(AppSetting.Field.ENDDATETIME, dateTimeValue);
                    }

                    


                    // Offline, the record is only added to the local geodatabase table. Online it
                    // is added and applied to the service at once. Both paths use the extent
                    // center for Envelope tables.
                    if (AppSetting.IsOffline)
                    {
                        var table = await GetGeoDatabaseTableName(AppSetting.Layers.TimeCard, AppSetting.OfflineMapArea);

                        if (table.GeometryType == GeometryType.Envelope)
                        {
                            geom = geom.Extent.GetCenter();
                        }
                        var newFeature = table.CreateFeature(attributes, geom);
                        ArcGISFeature feature = (ArcGISFeature)newFeature;
                        await table.AddFeatureAsync(feature);
                    }
                    else
                    {
                        var NewFeaturesTable = await GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
                        await NewFeaturesTable.LoadAsync();

                        if (NewFeaturesTable.GeometryType == GeometryType.Envelope)
                        {
                            geom = geom.Extent.GetCenter();
                        }

                        var newFeature = NewFeaturesTable.CreateFeature(attributes, geom);

                        ArcGISFeature feature = (ArcGISFeature)newFeature;

                        await NewFeaturesTable.AddFeatureAsync(feature);
                        await NewFeaturesTable.ApplyEditsAsync();
                    }
              
                    // The previous point is updated only after the record was saved without an
                    // exception.
                    AppSetting.PreviousMapPoint = objMapPoint;
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        finally
        {
            contentView.IsVisible = false;
        }
    }
    

    /// <summary>
    /// Holds the one started location source, so repeated calls reuse it instead of starting new
    /// ones.
    /// </summary>
    private static SystemLocationDataSource sharedLocationDataSource;

    public static async Task GetCurrentLocation()
    {
        try
        {
            // Unsubscribing before subscribing keeps exactly one handler on the source, however
            // often this runs. If StartAsync throws, the field stays null and the next call builds
            // a new source.
            SystemLocationDataSource arcLocationDataSource = sharedLocationDataSource ?? new SystemLocationDataSource();
            arcLocationDataSource.LocationChanged -= ArcDS_LocationChanged;
            arcLocationDataSource.LocationChanged += ArcDS_LocationChanged;
            if (sharedLocationDataSource == null)
            {
                await arcLocationDataSource.StartAsync();
                sharedLocationDataSource = arcLocationDataSource;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Projects each reported position into the web map's spatial reference and stores it as the
    /// current map point and the shared coordinates. Positions are ignored until a web map exists.
    /// </summary>
    private static void ArcDS_LocationChanged(object sender, Esri.ArcGISRuntime.Location.Location e)
    {
        try
        {
            if (WebMapModel.Webmap == null)
            {
                return;
            }
            MapPoint objMapPoint = (MapPoint)GeometryEngine.Project(e.Position, WebMapModel.Webmap.SpatialReference);

            if (objMapPoint != null)
            {
                AppSetting.CurrentMapPoint = objMapPoint;
                CurrentXLat = objMapPoint.X;
                CurrentYLon = objMapPoint.Y;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Online, returns the name of the first area whose geometry contains LocationGeom, or the
    /// current point if none is given, and an empty string if no area does. Offline, returns the
    /// offline zone. It also sets SelectedZoneName to the last area whose spatial reference equals
    /// the offline web map's, because that loop never breaks. Errors are logged and give whatever
    /// name was set before them.
    /// </summary>
    public static string GetCurrentZoneMapArea(Geometry LocationGeom = null)
    {
        string currAreaName = string.Empty;
        try
        {
            if (AppSetting.IsOffline == false && AppPreFillData.MapAreasList != null && AppPreFillData.MapAreasList.Count > 0)
            {
                foreach (var item in AppPreFillData.MapAreasList)
                {

                    // The shared coordinates are labelled with each area's spatial reference
                    // without any projection.
                    MapPoint objMapPoint = new MapPoint(CurrentXLat, CurrentYLon, item.AreaGeom.SpatialReference);

                    if (GeometryEngine.Contains(item.AreaGeom, LocationGeom == null ? objMapPoint : LocationGeom))
                    {
                        currAreaName = item.AreaName;
                        break;
                    }
                }
            }

            if (AppSetting.IsOffline == true)
            {
                currAreaName = WebMapModel.OfflineZone;
                if (AppPreFillData.MapAreasList != null && AppPreFillData.MapAreasList.Count > 0)
                {
                    foreach (var item in AppPreFillData.MapAreasList)
                    {

                        //workaround to find correct zone when in offline
                        if (WebMapModel.OfflineWebmap != null && item.AreaGeom.SpatialReference == WebMapModel.OfflineWebmap.SpatialReference)
                        {
                            AppSetting.SelectedZoneName = item.AreaName;
                        }

                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

        return currAreaName;
    }
}
