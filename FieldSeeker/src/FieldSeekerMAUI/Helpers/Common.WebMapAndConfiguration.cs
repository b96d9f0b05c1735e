/*
 * Loads the app's web map and its settings from ArcGIS. OpenFeaturesFromArcGISOnlinePortalAsync
 * signs in to ArcGIS Online and loads a web map portal item into WebMapModel. It then sets the
 * layer and table name splitters and runs a chain of loaders (technicians, map areas, product
 * inventory, service layer info), where each step must succeed before the next one runs.
 * GetWebMapTable finds a table in the loaded map by its name, so it depends on WebMapModel and
 * AppSetting.TableNameSplitter being set first. InitializeAppConfigurationDataAsync reads
 * name/value rows from the config table, offline or through GetWebMapTable, and writes the
 * settings it knows into static AppSetting and LayersInformation members. Errors go to
 * Crashes.TrackError and become null, false or unchanged settings instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using Esri.ArcGISRuntime.Security;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using MauiPopup;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        #region get webmap table

        /// <summary>
        /// Returns the first table of the web map that matches LayerName, or null when nothing
        /// matches, no map is available, or an exception is caught. A table that fails to load is
        /// logged and skipped, so one broken table does not stop the search.
        /// </summary>
        public static async Task<ServiceFeatureTable> GetWebMapTable(string LayerName, Map WebMap = null)
        {
            // Only the requested name is lowercased; table names are compared as they are, so the
            // match is still case-sensitive on the table side.
            if (AppSetting.IsFieldCase)
                LayerName = LayerName.ToLower();
            ServiceFeatureTable TableName = null;

            try
            {
                // The map that is searched is whatever LoadWebmap() returns, replacing the WebMap
                // argument; when that result is null, the tables of WebMapModel.Webmap are used
                // instead.
                WebMap = LoadWebmap();
                if (WebMap != null || WebMapModel.Webmap != null)
                {
                    var Tables = (WebMap != null) ? WebMap.Tables : WebMapModel.Webmap.Tables;
                    foreach (var table in Tables)
                    {
                        try
                        {
                            // TableName is only reliable once the table is loaded, so each table
                            // is loaded before it is compared.
                            await table.LoadAsync();
                        }
                        catch (Exception e)
                        {
                            Crashes.TrackError(e);
                            continue;
                        }

                        // An exact name match wins at once and ends the loop.
                        if ((AppSetting.TableNameSplitter == 'N' && table.TableName == LayerName) || table.TableName == LayerName)
                        {
                            TableName = table as ServiceFeatureTable;
                            break;
                        }
                        else
                        {
                            // Otherwise the table name is split on the splitter and only its last
                            // segment is compared. For example, with splitter '.', a table named
                            // "db.owner.Zones" matches "Zones". A name without the splitter gives
                            // a one-element array, which is the whole name again.
                            var CheckTblNameSplit = table.TableName.Split(AppSetting.TableNameSplitter);
                            if (CheckTblNameSplit[CheckTblNameSplit.Length - 1] == LayerName)
                            {
                                TableName = table as ServiceFeatureTable;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            return TableName;
        }
        #endregion

        #region initialize app configraution data
        /// <summary>
        /// Applies the config table rows to the static settings. Each row holds a key in the Name
        /// field and its setting in the Value field. Rows are handled in query order, so if a key
        /// appears twice, the later row overwrites the earlier one.
        /// </summary>
        internal async static Task InitializeAppConfigurationDataAsync()
        {
            try
            {
                List<Feature> features = new List<Feature>();

                _ = WebMapModel.Webmap;

                // "1=1" selects every row, and geometry is skipped because only attributes are
                // read.
                QueryParameters queryParams = new QueryParameters() { WhereClause = "1=1", ReturnGeometry = false };

                // Offline mode reads the local copy through GetFeatureData. Online mode goes
                // through GetWebMapTable, which needs the web map and table splitter to be set
                // already. If no table is found, the list stays empty and no setting changes.
                if (AppSetting.IsOffline)
                {
                    features = await GetFeatureData(queryParams, AppSetting.Layers.FieldSeekerConfig);
                }
                else
                {
                    var configTable = await GetWebMapTable(AppSetting.Layers.FieldSeekerConfig);
                    if (configTable != null)
                    {
                        var resultConfigFeatures = await configTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        features = resultConfigFeatures.ToList();
                    }
                }

                if (features.Any())
                {
                    foreach (var feature in features)
                    {
                        if (feature.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            // AppSetting.Name is shared static state: it is overwritten for every
                            // row and keeps the last row's key after the loop ends.
                            AppSetting.Name = feature.GetAttributeValue(AppSetting.Field.Name).ToString();

                            // Each row is tested against every key below, and only the branch
                            // whose key equals the row's name runs. Keys are compared
                            // case-sensitively. A value that Convert cannot parse throws, and the
                            // outer catch then stops the loop, keeping the settings applied before
                            // that row.
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "download_scale")
                            {
                                // Values that are not positive fall back to 5000. For example, "0"
                                // or "-20" gives 5000, and "2500" gives 2500.
                                AppSetting.DownloadScale = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.Value)) > 0 ? Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.Value)) : 5000;
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "tracklog_interval")
                            {
                                // Values that are not positive are clamped to 0. For example, "-5"
                                // gives 0.
                                AppSetting.TimeInterval = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value)) > 0 ? Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value)) : 0;
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "addactivitylayer")
                            {
                                // Pipe-separated names become the list; "a|b|c" gives three
                                // entries. An empty string gives a list holding one empty entry,
                                // because Split returns the whole input.
                                LayersInformation.NonFieldseekerActivityList = feature.Attributes[AppSetting.Field.Value].ToString().Split("|").ToList();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "addlocationlayer")
                            {
                                LayersInformation.NonFieldseekerLocationList = feature.Attributes[AppSetting.Field.Value].ToString().Split("|").ToList();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "RQTreatment")
                            {
                                var value = feature.Attributes[AppSetting.Field.Value].ToString();
                                // An empty value keeps the previous required-field list rather
                                // than clearing it.
                                if (!string.IsNullOrEmpty(value))
                                {
                                    AppSetting.RequiredTreatmentFieldList = value.Split("|").ToList();
                                }
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "RQInspection")
                            {
                                var value = feature.Attributes[AppSetting.Field.Value].ToString();
                                if (!string.IsNullOrEmpty(value))
                                {
                                    AppSetting.RequiredInspectionFieldList = value.Split("|").ToList();
                                }
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "RQInspectionSample")
                            {
                                var value = feature.Attributes[AppSetting.Field.Value].ToString();
                                if (!string.IsNullOrEmpty(value))
                                {
                                    AppSetting.RequiredSampleFieldList = value.Split("|").ToList();
                                }
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "lcdefaultspecies")
                            {
                                AppSetting.LCDefaultSpecies = feature.Attributes[AppSetting.Field.Value].ToString();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "svaddtreatlimit")
                            {
                                // Values that are not positive are clamped to 0.
                                AppSetting.SiteVisitAddTreatLimit = Convert.ToInt32(feature.Attributes[AppSetting.Field.Value].ToString()) > 0 ? Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.Value)) : 0;
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sdmovetolimit")
                            {
                                AppSetting.StormDrainMoveToLimit = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "srmovetolimit")
                            {
                                AppSetting.ServiceRequestMoveToLimit = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "timecardautoentry")
                            {
                                // Convert.ToBoolean accepts "True"/"False" text in any case, and
                                // for numbers it returns true when the value is not zero.
                                AppSetting.TimeCardAutoEntry = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "tracklog_proximity")
                            {
                                AppSetting.TracklogProximity = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "history_days_limit")
                            {
                                AppSetting.HistoryDaysLimit = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "no_spray_distance")
                            {
                                AppSetting.RestrictedAreaDistance = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "larv_inspect_intrval")
                            {
                                // Int16 conversion throws for values outside -32768..32767, and
                                // the outer catch then ends processing of the remaining rows.
                                AppSetting.LarvInspectIntrval = Convert.ToInt16(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "landing_count_dur")
                            {
                                AppSetting.LandingCountDuration = Convert.ToInt16(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "scouting_interval")
                            {
                                AppSetting.ScoutingInterval = Convert.ToInt16(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "measurement_system")
                            {
                                AppSetting.MeasureMentType = feature.GetAttributeValue(AppSetting.Field.Value).ToString();
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "offline_map_areas")
                            {
                                AppSetting.IsOfflineMapAreas = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "domainsortalpha")
                            {
                                AppSetting.SortDomainValue = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "searchoriginalsymbol")
                            {
                                AppSetting.SearchOriginalSymbol = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "treatmentareaprompt")
                            {
                                AppSetting.TreatmentAreaPrompt = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "show_ulvspray_tools")
                            {
                                AppSetting.ShowUlvSprayTools = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "svcopycomments")
                            {
                                AppSetting.SiteVisitCopyComments = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "Record_Status")
                            {
                                AppSetting.IsRecordStatus = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sr_edit")
                            {
                                AppSetting.IsSrEdit = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sr_create")
                            {
                                AppSetting.IsSrCreate = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sr_auto_assign")
                            {
                                AppSetting.IsSrAutoAssign = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "restrictedinterval")
                            {
                                // Values that are not positive fall back to 30.
                                AppSetting.RestrictedInterval = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value)) > 0 ? Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value)) : 30;
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sdtreatinterval")
                            {
                                AppSetting.SDTreatInterval = Convert.ToDouble(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "enablerodentcontrol")
                            {
                                AppSetting.EnableRodentRelatedRecord = Convert.ToBoolean(feature.GetAttributeValue(AppSetting.Field.Value));
                            }
                            if (feature.GetAttributeValue(AppSetting.Field.Value) != null && AppSetting.Name == "sdcustomretreat")
                            {
                                // Parses "key:value" pairs separated by "|" into a dictionary, for
                                // example "a:1|b:2" gives {a:"1", b:"2"}.
                                var customRetreats = feature.Attributes[AppSetting.Field.Value].ToString();

                                if (!string.IsNullOrEmpty(customRetreats))
                                {
                                    var listCustomRetreats = customRetreats.Split("|").ToList();
                                    var dicCustomRetreats = new Dictionary<string, string>();

                                    foreach (var customRetreat in listCustomRetreats)
                                    {
                                        // Splits at the first colon only, so "a:1:2" gives key "a"
                                        // and value "1:2". An entry without a colon makes IndexOf
                                        // return -1, and Substring then throws.
                                        string key = customRetreat.Substring(0, customRetreat.IndexOf(':'));
                                        string value = customRetreat.Substring(customRetreat.IndexOf(':') + 1);
                                        // Dictionary.Add throws on a repeated key, so "a:1|a:2"
                                        // ends processing through the outer catch.
                                        dicCustomRetreats.Add(key, value);
                                    }
                                    // The dictionary is assigned only after every entry has
                                    // parsed, so a partly built map is never stored.
                                    AppSetting.SDCustomretreat = dicCustomRetreats;
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        #endregion

        #region load webmap from arcgis online (portal)

        /// <summary>
        /// Signs in, loads the web map and fills shared app data. Returns true only when the map
        /// areas, product inventory and service layer info all load. A non-null webMapId replaces
        /// the stored AppPreFillData.BaseMapId before the item is fetched.
        /// </summary>
        public static async Task<bool> OpenFeaturesFromArcGISOnlinePortalAsync(string webMapId = null)
        {
            var isExist = false;
            ArcGISPortal arcGISPortal = null;
            try
            {
                // OAuth implicit token credentials are requested for the ArcGIS Online URL. The
                // portal is created only after the credential request, so the portal calls run
                // signed in.
                var info = new CredentialRequestInfo
                {
                    GenerateTokenOptions = new GenerateTokenOptions
                    {
                        TokenAuthenticationType = TokenAuthenticationType.OAuthImplicit
                    },
                    ServiceUri = new Uri(ArcGISOnlineUrl)
                };

                if (info != null)
                {
                    // Get the credential.
                    await AuthenticationManager.Current.GetCredentialAsync(info, false);

                    // Attempt to create a new Arcgis Enterprise portal.
                    arcGISPortal = await ArcGISPortal.CreateAsync(info.ServiceUri);
                }

                if (webMapId != null)
                {
                    AppPreFillData.BaseMapId = webMapId;
                }

                // The portal item is fetched when there is a stored map ID or a created portal.
                // When neither exists, the error popup at the end of this block is shown.
                if (!string.IsNullOrEmpty(AppPreFillData.BaseMapId) || arcGISPortal != null)
                {
                    // Create the portal item from the ID of a webmap item in the portal.
                    PortalItem mapItem = await PortalItem.CreateAsync(arcGISPortal, AppPreFillData.BaseMapId);

                    // Verify that the portal item is a map.
                    if (mapItem.Type == PortalItemType.WebMap)
                    {
                        // An item that is not a web map falls through without a popup and returns
                        // false.
                        var webMap = new Map(mapItem);
                        await webMap.LoadAsync();

                        // After a failed load, one retry is made, but that map is not stored in
                        // WebMapModel, and the layer and tag checks below still run on it.
                        if (webMap.LoadStatus == LoadStatus.FailedToLoad)
                        {
                            await webMap.RetryLoadAsync();
                        }
                        else
                        {
                            if (WebMapModel.Webmap != null)
                            {
                                WebMapModel.Webmap = null;
                            }
                            // The same loaded map becomes both the current and the online web map.
                            WebMapModel.Webmap = webMap;
                            WebMapModel.OnlineWebmap = webMap;
                            // The splitters are computed here, before any table or layer lookups
                            // by name that depend on them.
                            AppSetting.LayerNameSplitter = GetLayerNameSpliterCharacter();   // for service layer
                            AppSetting.TableNameSplitter = await GetTableNameSpliterCharacterAsync();    // for table
                        }
                        // The loader chain runs only when the map has at least one layer and its
                        // portal item has at least one tag. Otherwise the method returns false
                        // without a popup.
                        if (webMap.AllLayers.ToArray().Length > 0)
                        {
                            if (webMap.Item.Tags.Count > 0)
                            {
                                // The result of the technician list is not checked. Each later
                                // step runs only if the previous one returned true, and the popup
                                // shown names the step that failed.
                                await GetTechnicianList();
                                isExist = await GetMapAreaList(webMap);
                                if (isExist)
                                {
                                    isExist = await GetProductInventoryTablesData(webMap);
                                    if (isExist)
                                    {
                                        isExist = await GetServiceFeaturesLayerInfoList(webMap);
                                        if (!isExist)
                                        {
                                            return false;
                                        }

                                        // This call is not awaited, so the returned true reflects
                                        // only the steps before it.
                                        GetAllFeaturesLayerInfoListAsync(webMap);
                                    }
                                    else
                                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, " Vehicle inventory not available "));

                                }
                                else
                                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, " Map area not found "));
                            }
                        }

                    }
                }
                else
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, "Portal item with ID  is not a feature collection"));
            }
            catch (Exception e)
            {
                // Any exception along the way is reported, becomes false, and shows a generic
                // not-found popup.
                Crashes.TrackError(e);
                isExist = false;
                await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Error, " WebMap is Not Found "));
            }
            return isExist;
        }
        #endregion

        #region get map area list

        /// <summary>
        /// Reads every feature of the zones table and publishes the named areas, sorted by
        /// AreaName, to the shared map-area lists. Returns true when the query returned at least
        /// one feature, even if every row lacked a name and the lists end up empty.
        /// </summary>
        private async static Task<bool> GetMapAreaList(Map objMap)
        {
            bool IsMapAreaExist = false;
            MapArea objMapZone = null;
            List<MapArea> MapAreasList = null;

            try
            {
                //read feature from map area (featuretable Map feature)
                var ServiceFeatureTable = await GetServiceFeatureTableByName(AppSetting.Layers.Zones, objMap);

                // Load errors are ignored here. If the table is still not usable, the query below
                // throws, and the outer catch returns false.
                if (ServiceFeatureTable.LoadStatus != LoadStatus.Loaded)
                {
                    try {
                        await ServiceFeatureTable.LoadAsync();
                    }
                    catch(Exception) {
                    }
                }

                // Geometry is returned because each area keeps its shape in AreaGeom.
                var queryParams = new QueryParameters { WhereClause = "1=1", ReturnGeometry = true };
                if (ServiceFeatureTable != null)
                {
                    var resultFeatures = await ServiceFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                    if (resultFeatures != null)
                    {
                        var features = resultFeatures.ToList();
                        if (features.Any())
                        {
                            MapAreasList = new List<MapArea>();
                            foreach (var feature in features)
                            {
                                objMapZone = new MapArea();
                                // Rows with a null or empty name are skipped.
                                if (feature.GetAttributeValue(AppSetting.Field.Name) != null && feature.GetAttributeValue(AppSetting.Field.Name).ToString() != "")
                                {
                                    objMapZone.AreaName = feature.GetAttributeValue(AppSetting.Field.Name).ToString();
                                    // Convert.ToInt32 throws for a missing or non-numeric object
                                    // ID, and the outer catch then discards the whole list.
                                    objMapZone.ObjectID = Convert.ToInt32(feature.GetAttributeValue(AppSetting.Field.ObjectId));
                                    objMapZone.AreaGeom = feature.Geometry;
                                    MapAreasList.Add(objMapZone);
                                }
                            }

                            // AppPreFillData.MapAreasList and MapArea.MapAreaList get the same
                            // list instance, so a change made through one is visible through the
                            // other.
                            var MapAreaList = MapAreasList.OrderBy(x => x.AreaName).ToList();
                            AppPreFillData.MapAreasList = MapAreaList;
                            MapArea.MapAreaList = MapAreaList;

                            // OnlineMapAreasList gets its own sorted copy, separate from the two
                            // lists above.
                            AppSetting.OnlineMapAreasList = MapAreasList.OrderBy(x => x.AreaName).ToList();

                            IsMapAreaExist = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                IsMapAreaExist = false;
            }
            return IsMapAreaExist;
        }
        #endregion
    }
}
