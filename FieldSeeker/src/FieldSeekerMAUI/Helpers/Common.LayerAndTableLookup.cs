/*
 * Finds layers and tables in the active web map by a short logical name, loads zone features from
 * local geodatabases into shared lists, lists the signed-in user's portal groups and a group's web
 * maps, and detects which separator character the map's layer and table names use. LoadWebmap
 * picks the offline or online map from AppSetting.IsOffline. The name lookups compare either the
 * whole name or the part after the separator held in AppSetting.LayerNameSplitter or
 * TableNameSplitter, where 'N' means no separator, the same values the detection methods return.
 * The offline zone loaders go through GetGeoDatabaseTableName, which builds an "<area>_Area"
 * folder path and has GetCorrectDatabaseFromLocal scan it for geodatabase files. Most methods log
 * errors with Crashes.TrackError and return null, 'N' or an empty result rather than throwing.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using FieldSeeker.Constants;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeekerMAUI.Helpers;

public partial class Common
{
    /// <summary>
    /// Looks for a match in two passes. The first compares layer display names and returns the
    /// first match without loading it. The second runs only when no display name matched: it loads
    /// each operational layer and compares its feature table name by the same rule. Returns null
    /// when neither pass matches or when an error is logged.
    /// </summary>
    public static async Task<FeatureLayer> GetFeatureLayerByName(string LayerName, Map ObjMap = null)
    {
        try
        {
            ObjMap = LoadWebmap();
            // When offline, LoadWebmap gives the offline map; if that is null, the online map is
            // searched instead.
            if (ObjMap == null)
            {
                ObjMap = WebMapModel.Webmap;
            }
            if (ObjMap != null)
            {
                List<Layer> List = new List<Layer>();
                // 'N' means the names have no separator. Otherwise only the part after the first
                // separator is compared, ignoring case: "FS_Zones" split on '_' gives "Zones", and
                // "A_B_C" gives "B". A layer name without the separator does not match by name.
                List = AppSetting.LayerNameSplitter == 'N' ? ObjMap.OperationalLayers.ToList().Where(x => x.Name.Trim().ToString().ToLower() == LayerName.ToLower()).ToList() : ObjMap.OperationalLayers.ToList().Where(x => x.Name.Contains(AppSetting.LayerNameSplitter) && x.Name.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower()).ToList();
                // With no display-name match, every operational layer becomes a candidate for the
                // table-name pass below.
                if (List == null || List.Count == 0)
                {
                    List = ObjMap.OperationalLayers.ToList();
                }
                else
                {
                    // If the first matching layer is not a FeatureLayer, this cast throws, and the
                    // outer catch logs it and returns null.
                    return (FeatureLayer)List[0];
                }
                foreach (Layer layer in List)
                {
                    // The per-layer try means a layer that fails to load or cast is logged and
                    // skipped, and the loop moves on to the next layer.
                    try
                    {
                        // The layer is loaded first so that its feature table and table name are
                        // available for the comparison.
                        await layer.LoadAsync();
                        if (!AppSetting.IsOffline)
                        {
                            ServiceFeatureTable AreaTable = (ServiceFeatureTable)((FeatureLayer)layer).FeatureTable;
                            // Unlike the display-name pass, this does not check for the separator
                            // before taking Split(...)[1]. A table name without it throws, and
                            // that layer is skipped. With '_', a table "FS_Zones" matches "zones".
                            if (AppSetting.LayerNameSplitter == 'N' ? AreaTable.TableName.ToLower() == LayerName.ToLower() : AreaTable.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower())
                            {
                                return (FeatureLayer)layer;
                            }
                        }
                        else
                        {
                            // Offline layers are backed by a local geodatabase, so the table is
                            // cast to GeodatabaseFeatureTable instead of ServiceFeatureTable.
                            GeodatabaseFeatureTable AreaTable = (GeodatabaseFeatureTable)((FeatureLayer)layer).FeatureTable;
                            if (AppSetting.LayerNameSplitter == 'N' ? AreaTable.TableName.ToLower() == LayerName.ToLower() : AreaTable.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower())
                            {
                                return (FeatureLayer)layer;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return null;
    }

    /// <summary>
    /// Rebuilds the zone list for one offline area. It queries every feature of that area's Zones
    /// table with geometry, turns each feature that has a name into a MapArea and stores the list
    /// sorted by name in both shared fields.
    /// </summary>
    public static async Task SetOfflineZone(string zone)
    {
        // The lists are cleared before the lookup, so they stay empty when the table is not found
        // or the query returns no features.
        MapArea.MapAreaList?.Clear();
        AppPreFillData.MapAreasList?.Clear();
        QueryParameters queryParams = new QueryParameters();
        // "1=1" is true for every row, so the query returns all features.
        queryParams.WhereClause = "1=1";
        queryParams.ReturnGeometry = true;
        FeatureQueryResult queryResult = null;
        GeodatabaseFeatureTable AreaTable = (await GetGeoDatabaseTableName(AppSetting.Layers.Zones, zone));
        if (AreaTable == null)
            return;

        queryResult = await AreaTable.QueryFeaturesAsync(queryParams);

        if (queryResult != null)
        {
            List<Feature> features = queryResult.ToList();
            if (features.Any())
            {
                List<MapArea> SanitationAreaList = new List<MapArea>();
                foreach (Feature feature in features)
                {
                    MapArea mapArea = new MapArea();
                    // Only a null or empty name is skipped here; a name made of spaces is kept,
                    // unlike in SetOfflineZone2.
                    if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                    {
                        mapArea.AreaName = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        // Convert.ToInt32 turns a null attribute into 0 and throws if the value
                        // cannot be converted to an integer.
                        mapArea.ObjectID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        mapArea.AreaGeom = feature.Geometry;
                        SanitationAreaList.Add(mapArea);
                    }
                }
                // Areas are sorted by name with the default string comparer, so "Zone 10" comes
                // before "Zone 2".
                List<MapArea> sortedAreaList = SanitationAreaList.OrderBy(x => x.AreaName).ToList();
                AppPreFillData.MapAreasList = sortedAreaList;
                MapArea.MapAreaList = sortedAreaList;
            }
        }
    }

    /// <summary>
    /// Works like SetOfflineZone but on the Zones2 table, and fills only AppPreFillData.Zone2List.
    /// </summary>
    public static async Task SetOfflineZone2(string zone)
    {
        AppPreFillData.Zone2List?.Clear();
        QueryParameters queryParams = new QueryParameters();
        queryParams.WhereClause = "1=1";
        queryParams.ReturnGeometry = true;
        FeatureQueryResult queryResult = null;

        GeodatabaseFeatureTable AreaTable2 = (await GetGeoDatabaseTableName(AppSetting.Layers.Zones2, zone));
        if (AreaTable2 == null)
            return;

        queryResult = await AreaTable2.QueryFeaturesAsync(queryParams);

        if (queryResult != null)
        {
            List<Feature> features = queryResult.ToList();

            if (features.Any())
            {
                List<MapArea> Sanitation2AreaList = new List<MapArea>();
                foreach (Feature feature in features)
                {
                    MapArea mapArea = new MapArea();
                    // The name is trimmed before the test, so whitespace-only names are skipped,
                    // but the stored AreaName keeps its spaces.
                    if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString().Trim() != "")
                    {
                        mapArea.AreaName = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                        mapArea.ObjectID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                        mapArea.AreaGeom = feature.Geometry;
                        Sanitation2AreaList.Add(mapArea);
                    }
                }
                AppPreFillData.Zone2List = Sanitation2AreaList.OrderBy(x => x.AreaName).ToList();
            }
        }

    }

    /// <summary>
    /// Returns the named table from the offline area's local geodatabase after loading it. Returns
    /// null when no geodatabase holds the table or when an error is logged.
    /// </summary>
    public static async Task<GeodatabaseFeatureTable> GetGeoDatabaseTableName(string layer, string Area)
    {
        GeodatabaseFeatureTable TableName = null;

        string OfflineArea = Area;
        // A null or empty area falls back to the first offline area. This step sits outside the
        // try, so any exception from it reaches the caller.
        if (string.IsNullOrEmpty(OfflineArea))
            OfflineArea = (await GetOfflineAreaList())[0];

        try
        {
            string appDataDirectory = string.Empty;

            // WinUI uses MAUI's app data directory; other platforms use
            // FileHelperConstant.appDataDirectory.
            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                appDataDirectory = FileSystem.AppDataDirectory;
            }
            else
            {
                appDataDirectory = FileHelperConstant.appDataDirectory;
            }

            // The area name is trimmed on both ends and given the "_Area" suffix, so " North "
            // becomes "North_Area" under the chosen directory.
            string folderPath = Path.Combine(appDataDirectory.ToString(), OfflineArea.TrimStart().TrimEnd() + "_Area");

            GeodatabaseFeatureTable TableData = await GetCorrectDatabaseFromLocal(layer, folderPath);
            if (TableData != null)
            {
                // The table is loaded before it is returned, so callers can query it at once; a
                // load failure is logged and null is returned.
                await TableData.LoadAsync();
                TableName = TableData;
            }

        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return TableName;
    }

    /// <summary>
    /// Searches every file under folderPath, including subfolders, for a geodatabase that contains
    /// the layer's table, and returns the first table found. Returns null on iOS, where no search
    /// is made.
    /// </summary>
    private static async Task<GeodatabaseFeatureTable> GetCorrectDatabaseFromLocal(string layer, string folderPath)
    {
        // In field-case mode the name gets the "fieldseekerservice_" prefix and is lowercased, so
        // "Zones" becomes "fieldseekerservice_zones". The Contains check is case-sensitive, so an
        // already-prefixed name in another case gets prefixed again.
        if (AppSetting.IsFieldCase && !layer.Contains("fieldseekerservice_"))
        {
            layer = "fieldseekerservice_" + layer.ToLower();
        }

        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {

            // If the folder does not exist, this throws; the exception is caught in
            // GetGeoDatabaseTableName, which then returns null.
            List<string> allFiles = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories).ToList();

            // Iterate through the list of geodatabase files
            foreach (string file in allFiles)
            {
                // The test is a substring match on the whole path, not an extension check.
                if (file.Contains(".geodatabase"))
                {
                    try
                    {

                        Geodatabase gdb = await Geodatabase.OpenAsync(file);
                        GeodatabaseFeatureTable gdbFeatureTable = gdb.GetGeodatabaseFeatureTable(layer);
                        if (gdbFeatureTable != null)
                        {
                            // The geodatabase holding the match stays open, since the returned
                            // table belongs to it; a geodatabase without the table is closed
                            // before the next file is tried.
                            return gdbFeatureTable;
                        }
                        gdb.Close();
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to open is written to the console and the search
                        // continues with the next file.
                        Console.WriteLine(ex.ToString());
                    }

                }
            }

        }
        return null;
    }

    /// <summary>
    /// Creates a portal for Common.ArcGISOnlineUrl, loads the user's content so that Groups is
    /// filled, and maps each group to Key = group id and Value = title. There is no try block, so
    /// portal and network errors reach the caller.
    /// </summary>
    internal static async Task<List<BindKeyValueData>> BindWebMapGroupId()
    {
        ArcGISPortal arcGISPortal = await ArcGISPortal.CreateAsync(new Uri(Common.ArcGISOnlineUrl));
        await arcGISPortal.User.GetContentAsync();
        IEnumerable<PortalGroup> userGroups = arcGISPortal.User.Groups;

        List<BindKeyValueData> GroupsList = new List<BindKeyValueData>();
        // With no groups, an empty list is returned.
        if (userGroups.ToList().Count > 0)
        {
            foreach (PortalGroup group in userGroups)
            {
                BindKeyValueData ObjGroup = new BindKeyValueData()
                {
                    Key = group.GroupId,
                    Value = group.Title,
                };
                GroupsList.Add(ObjGroup);
            }
        }
        return GroupsList;
    }

    /// <summary>
    /// Finds items shared to the group and keeps only those of type WebMap, as Key = item id and
    /// Value = title.
    /// </summary>
    internal static async Task<List<BindKeyValueData>> BindWebMapIdList(string grouptId)
    {
        List<BindKeyValueData> webMapList = new List<BindKeyValueData>();

        // Create a new portal.
        ArcGISPortal arcGISPortal = await ArcGISPortal.CreateAsync(new Uri(Common.ArcGISOnlineUrl));

        // Only this one page of up to 80 items is read, and no further pages are requested. The
        // web-map filter runs afterwards, so a group with 100 items returns only the web maps
        // among the first 80.
        PortalQueryParameters queryParams = new PortalQueryParameters("group:" + grouptId)
        {
            Limit = 80
        };

        var queryResults = await arcGISPortal.FindItemsAsync(queryParams);
        IEnumerable<PortalItem> publicWebmaps = queryResults.Results;

        List<PortalItem> items = new List<PortalItem>();

        foreach (PortalItem item in publicWebmaps)
        {
            items.Add(item);
        }

        IEnumerable<PortalItem> webMaps = items.Where(item => item.Type == PortalItemType.WebMap);

        foreach (PortalItem webmap in webMaps)
        {
            BindKeyValueData ObjGroup = new BindKeyValueData()
            {
                Key = webmap.ItemId,
                Value = webmap.Title,
            };
            webMapList.Add(ObjGroup);
        }

        return webMapList;
    }

    /// <summary>
    /// Inspects only the first operational layer's name and tests the separators in a fixed order:
    /// _ . - + * /. The first one found wins, so "FS.Zones_2" gives '_'. Returns 'N' when none is
    /// present, when the map has no layers, or when the map is null, since those errors are caught
    /// and logged.
    /// </summary>
    internal static char GetLayerNameSpliterCharacter(Map objMap = null)
    {
        char Character = 'N';
        try
        {
            objMap = LoadWebmap();
            if (objMap == null)
                objMap = WebMapModel.Webmap;

            if (objMap.OperationalLayers[0].Name.Contains("_"))
            {
                Character = '_';
                return Character;

            }
            if (objMap.OperationalLayers[0].Name.Contains("."))
            {
                Character = '.';
                return Character;

            }
            if (objMap.OperationalLayers[0].Name.Contains("-"))
            {
                Character = '-';
                return Character;

            }
            if (objMap.OperationalLayers[0].Name.Contains("+"))
            {
                Character = '+';
                return Character;

            }
            if (objMap.OperationalLayers[0].Name.Contains("*"))
            {
                Character = '*';
                return Character;

            }
            if (objMap.OperationalLayers[0].Name.Contains("/"))
            {
                Character = '/';
                return Character;

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return Character;
    }

    /// <summary>
    /// Loads only the first table of the map to read its name, then applies the same separator
    /// order as the layer version. Returns 'N' when the map has no tables, when the name is empty
    /// or has no separator, or when an error is logged.
    /// </summary>
    public static async Task<char> GetTableNameSpliterCharacter(Map ObjMap = null)
    {
        char TableSpliter = 'N';
        string sampleTableName = string.Empty;
        try
        {
            ObjMap = LoadWebmap();
            if (ObjMap == null)
                ObjMap = WebMapModel.Webmap;

            // The loop breaks after one table, so loading costs at most one table.
            IList<FeatureTable> Tables = ObjMap.Tables;
            foreach (FeatureTable Table in Tables)
            {
                await Table.LoadAsync();
                sampleTableName = Table.TableName;
                break;
            }

            if (!string.IsNullOrEmpty(sampleTableName))
            {
                if (sampleTableName.Contains("_"))
                {
                    TableSpliter = '_';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("."))
                {
                    TableSpliter = '.';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("-"))
                {
                    TableSpliter = '-';
                    return TableSpliter;
                }
                else if (sampleTableName.Contains("+"))
                {
                    TableSpliter = '+';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("*"))
                {
                    TableSpliter = '*';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("/"))
                {
                    TableSpliter = '/';
                    return TableSpliter;

                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return TableSpliter;
    }

    /// <summary>
    /// In field-case mode only the requested name is lowercased, and the comparison with table
    /// names stays case-sensitive. Tables are loaded one by one until a match is found, so later
    /// tables stay unloaded.
    /// </summary>
    public static async Task<GeodatabaseFeatureTable> GetOfflineWebMapTable(string LayerName, Map WebMap = null)
    {
        if (AppSetting.IsFieldCase)
        {
            LayerName = LayerName.ToLower();
        }
        GeodatabaseFeatureTable TableName = null;
        try
        {
            WebMap = LoadWebmap();
            var webmap = WebMap ?? WebMapModel.Webmap;
            if (webmap != null)
            {
                IList<FeatureTable> Tables = webmap.Tables;
                foreach (FeatureTable table in Tables)
                {
                    await table.LoadAsync();
                    // A table matches when its whole name equals LayerName.
                    if ((AppSetting.TableNameSplitter == 'N' && table.TableName == LayerName) || table.TableName == LayerName)
                    {
                        // The "as" cast gives null when the matching table is not a geodatabase
                        // table, and the loop still stops there.
                        TableName = table as GeodatabaseFeatureTable;
                        break;
                    }
                    else
                    {
                        // Otherwise the last segment after splitting on TableNameSplitter is
                        // compared, so with '_' the name "FS_Traps" matches "Traps".
                        string[] arrtableName = table.TableName.Split(AppSetting.TableNameSplitter);
                        if (arrtableName[arrtableName.Length - 1] == LayerName)
                        {
                            TableName = table as GeodatabaseFeatureTable;
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return TableName;
    }

    /// <summary>
    /// Returns the offline map when AppSetting.IsOffline is set, otherwise the online map; either
    /// may be null.
    /// </summary>
    private static Map LoadWebmap()
    {
        if (AppSetting.IsOffline)
        {
            return WebMapModel.OfflineWebmap;
        }
        else
        {
            return WebMapModel.Webmap;
        }
    }

    /// <summary>
    /// Follows the same steps and returns the same results as GetTableNameSpliterCharacter.
    /// </summary>
    internal static async Task<char> GetTableNameSpliterCharacterAsync(Map objMap = null)
    {
        char TableSpliter = 'N';
        string sampleTableName = string.Empty;
        try
        {
            objMap = LoadWebmap();
            if (objMap == null)
                objMap = WebMapModel.Webmap;

            IList<FeatureTable> Tables = objMap.Tables;
            foreach (FeatureTable table in Tables)
            {
                await table.LoadAsync();
                sampleTableName = table.TableName;
                break;
            }

            if (!string.IsNullOrEmpty(sampleTableName))
            {
                if (sampleTableName.Contains("_"))
                {
                    TableSpliter = '_';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("."))
                {
                    TableSpliter = '.';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("-"))
                {
                    TableSpliter = '-';
                    return TableSpliter;
                }
                else if (sampleTableName.Contains("+"))
                {
                    TableSpliter = '+';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("*"))
                {
                    TableSpliter = '*';
                    return TableSpliter;

                }
                else if (sampleTableName.Contains("/"))
                {
                    TableSpliter = '/';
                    return TableSpliter;

                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return TableSpliter;
    }

    /// <summary>
    /// Looks up a table by name in three places. First it checks layer display names and returns
    /// the first match's table. Failing that, it searches LayersInformation.LoadedTableList by
    /// table name. When that list is null or empty, it loads and checks the operational layers in
    /// turn. On no match or a logged error it returns a new ServiceFeatureTable, not null.
    /// </summary>
    public static async Task<ServiceFeatureTable> GetServiceFeatureTableByName(string LayerName, Map ObjMap)
    {
        ServiceFeatureTable AreaTable = null;
        try
        {
            ObjMap = LoadWebmap();
            if (ObjMap != null)
            {
                List<Layer> list = new List<Layer>();
                list = AppSetting.LayerNameSplitter == 'N' ? ObjMap.OperationalLayers.ToList().Where(x => x.Name.Trim().ToString().ToLower() == LayerName.ToLower()).ToList() : ObjMap.OperationalLayers.ToList().Where(x => x.Name.Contains(AppSetting.LayerNameSplitter) && x.Name.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower()).ToList();
                if (list == null || list.Count == 0)
                {
                    if (LayersInformation.LoadedTableList != null && LayersInformation.LoadedTableList.Count > 0)
                    {
                        // Split(...)[1] throws for a table name without the separator; the outer
                        // catch then logs it and returns the new empty table.
                        List<ServiceFeatureTable> tList = AppSetting.LayerNameSplitter == 'N' ? LayersInformation.LoadedTableList.Where(x => x.TableName.Trim().ToString().ToLower() == LayerName.ToLower()).ToList() : LayersInformation.LoadedTableList.Where(x => x.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower()).ToList();
                        // When the loaded-table list has entries but none matches, the layer list
                        // stays empty, so the loop below does nothing and the fallback table is
                        // returned.
                        if (tList != null && tList.Count > 0)
                        {
                            return AreaTable = tList[0];
                        }
                    }
                    else {
                        list = ObjMap.OperationalLayers.ToList();
                    }
                }
                else
                {
                    return AreaTable = (ServiceFeatureTable)((FeatureLayer)list[0]).FeatureTable;
                }

                foreach (Layer layer in list)
                {
                    // There is no per-layer try here, so the first layer that fails to load or is
                    // not a FeatureLayer ends the whole search through the outer catch.
                    await layer.LoadAsync();
                    AreaTable = (ServiceFeatureTable)((FeatureLayer)layer).FeatureTable;
                    if (AppSetting.LayerNameSplitter == 'N' ? AreaTable.TableName.ToLower() == LayerName.ToLower() : AreaTable.TableName.Split(AppSetting.LayerNameSplitter)[1].Trim().ToLower() == LayerName.ToLower())
                    {
                        return AreaTable;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
        return new ServiceFeatureTable();
    }

}
