/*
 * Reads FieldSeeker setup data out of ArcGIS web map layers, service tables and offline
 * geodatabase tables, and stores it in shared static lists and device preferences for the rest of
 * the app. The inventory readers split the coded values of an "Inventory Location" domain into
 * sorted warehouse and vehicle lists. The layer readers load operational layers, record each
 * layer's name and service index, and either announce completion through WeakReferenceMessenger or
 * check that the required ServiceRequest and MosquitoInspection layers exist. The technician
 * reader queries active technicians and caches them in Technician.TechnicianList. Errors are sent
 * to AppCenter Crashes and turned into false or empty results instead of being thrown.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Models.WeakReferences;
using MauiPopup;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Security;
using System.Collections.ObjectModel;
using Microsoft.Maui.ApplicationModel;
using System.Text.Json;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Fills the shared warehouse and vehicle inventory lists from the online ProductInventory
        /// table and returns true once an editable field aliased "Inventory Location" (compared
        /// case-insensitively) with a domain has been read, even if that domain has no coded
        /// values. The domain is cast to CodedValueDomain, so a different domain type throws and
        /// ends in the catch with false.
        /// </summary>
        public static async Task<bool> GetProductInventoryTablesData(Map webMap)
        {
            bool IsVehicleExist = false;
            try
            {
                ObservableCollection<VehicleInventory> VehicleInventoryList = null;
                VehicleInventory vehicleInventory = null;
                ObservableCollection<WarehouseInventory> WareHouseInventoryList = null;
                WarehouseInventory warehouseInventory = null;
                List<String> technicianValueList = new List<String>();

                // A null table means the ProductInventory layer or table could not be found in the
                // web map; the user is told and false is returned.
                ServiceFeatureTable serviceTable = await GetWebMapTable(AppSetting.Layers.ProductInventory, webMap);
                if (serviceTable != null)
                {
                    List<CodedValueDomain> codedValueDomainlist = new List<CodedValueDomain>();
                    foreach (Field field in serviceTable.EditableAttributeFields)
                    {
                        if (field.Domain != null && field.Alias.ToLower() == "Inventory Location".ToLower())
                        {
                            // Matching domains accumulate in this list, but only the first one is
                            // read below, so a second matching field would read the same values
                            // again.
                            codedValueDomainlist.Add((CodedValueDomain)field.Domain);
                            if (codedValueDomainlist.Count > 0)
                            {
                                WareHouseInventoryList = new ObservableCollection<WarehouseInventory>();
                                VehicleInventoryList = new ObservableCollection<FieldSeeker.Helpers.VehicleInventory>();
                                foreach (CodedValue codedValue in codedValueDomainlist[0].CodedValues)
                                {
                                    // Codes are split on a case-sensitive "WH-" prefix: for
                                    // example codes "WH-01" and "TRK-7" put "WH-01" in the
                                    // warehouse list and "TRK-7" in the vehicle list.
                                    if (codedValue.Code.ToString().StartsWith("WH-"))
                                    {
                                        #region for Warehouse value
                                        warehouseInventory = new FieldSeeker.Models.WarehouseInventory();
                                        warehouseInventory.NAME = codedValue.Name;
                                        warehouseInventory.VALUE = codedValue.Code.ToString();
                                        WareHouseInventoryList.Add(warehouseInventory);
                                        #endregion
                                    }
                                    else
                                    {
                                        #region for Vehicle Value 
                                        vehicleInventory = new FieldSeeker.Helpers.VehicleInventory();
                                        vehicleInventory.NAME = codedValue.Name;
                                        vehicleInventory.VALUE = codedValue.Code.ToString();
                                        VehicleInventoryList.Add(vehicleInventory);
                                        #endregion
                                    }
                                }

                                // The shared static lists are replaced only when the new list is
                                // non-empty, so an empty side keeps whatever an earlier call
                                // stored. Both are sorted by display NAME, not by code.
                                if (WareHouseInventoryList.Count > 0)
                                {
                                    FieldSeeker.Models.WarehouseInventory.WareHouseInventoryList = new ObservableCollection<FieldSeeker.Models.WarehouseInventory>(WareHouseInventoryList.OrderBy(x => x.NAME).ToList());
                                }

                                if (VehicleInventoryList.Count > 0)
                                {
                                    VehicleInventory.VehicleInventoryList = new ObservableCollection<FieldSeeker.Helpers.VehicleInventory>(VehicleInventoryList.OrderBy(x => x.NAME).ToList());
                                }
                                IsVehicleExist = true;
                            }
                        }
                    }
                }
                else
                {
                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "ProductInventory Table not found"));
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the domain cast or the popup itself, is logged and
                // reported as false.
                Crashes.TrackError(ex);
                IsVehicleExist = false;
            }
            return IsVehicleExist;
        }

        /// <summary>
        /// Offline counterpart of GetProductInventoryTablesData: it reads the same "Inventory
        /// Location" domain from the geodatabase copy of the ProductInventory table and writes the
        /// same shared warehouse and vehicle lists with the same rules and return value.
        /// </summary>
        public static async Task<bool> GetOfflineProductInventoryTablesData(Map webMap)
        {
            bool IsVehicleExist = false;
            try
            {
                ObservableCollection<VehicleInventory> VehicleInventoryList = null;
                VehicleInventory vehicleInventory = null;
                ObservableCollection<WarehouseInventory> WareHouseInventoryList = null;
                WarehouseInventory warehouseInventory = null;
                List<String> technicianValueList = new List<String>();

                // The table comes from the offline map's geodatabase instead of the feature
                // service, and a null table means it was not part of the taken-offline data.
                GeodatabaseFeatureTable serviceTable = await GetOfflineWebMapTable(AppSetting.Layers.ProductInventory, webMap);
                if (serviceTable != null)
                {
                    List<CodedValueDomain> codedValueDomainlist = new List<CodedValueDomain>();
                    foreach (Field field in serviceTable.EditableAttributeFields)
                    {
                        if (field.Domain != null && field.Alias.ToLower() == "Inventory Location".ToLower())
                        {
                            codedValueDomainlist.Add((CodedValueDomain)field.Domain);
                            if (codedValueDomainlist.Count > 0)
                            {
                                WareHouseInventoryList = new ObservableCollection<WarehouseInventory>();
                                VehicleInventoryList = new ObservableCollection<FieldSeeker.Helpers.VehicleInventory>();
                                foreach (CodedValue codedValue in codedValueDomainlist[0].CodedValues)
                                {
                                    // Same case-sensitive "WH-" split as the online reader, so
                                    // both modes produce the same lists for the same domain.
                                    if (codedValue.Code.ToString().StartsWith("WH-"))
                                    {
                                        #region for Warehouse value
                                        warehouseInventory = new FieldSeeker.Models.WarehouseInventory();
                                        warehouseInventory.NAME = codedValue.Name;
                                        warehouseInventory.VALUE = codedValue.Code.ToString();
                                        WareHouseInventoryList.Add(warehouseInventory);
                                        #endregion
                                    }
                                    else
                                    {
                                        #region for Vehicle Value 
                                        vehicleInventory = new FieldSeeker.Helpers.VehicleInventory();
                                        vehicleInventory.NAME = codedValue.Name;
                                        vehicleInventory.VALUE = codedValue.Code.ToString();
                                        VehicleInventoryList.Add(vehicleInventory);
                                        #endregion
                                    }
                                }

                                // As online, an empty side leaves the previously stored shared
                                // list in place.
                                if (WareHouseInventoryList.Count > 0)
                                {
                                    FieldSeeker.Models.WarehouseInventory.WareHouseInventoryList = new ObservableCollection<FieldSeeker.Models.WarehouseInventory>(WareHouseInventoryList.OrderBy(x => x.NAME).ToList());
                                }

                                if (VehicleInventoryList.Count > 0)
                                {
                                    VehicleInventory.VehicleInventoryList = new ObservableCollection<FieldSeeker.Helpers.VehicleInventory>(VehicleInventoryList.OrderBy(x => x.NAME).ToList());
                                }
                                IsVehicleExist = true;
                            }
                        }
                    }
                }
                else
                {

                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "ProductInventory Table not found"));
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsVehicleExist = false;
            }
            return IsVehicleExist;
        }

        /// <summary>
        /// Loads every operational layer of the web map, builds the shared layer-name to
        /// service-index catalog and the list of loaded service tables, runs
        /// InitializeAppConfigurationDataAsync, and then sets App.AllLayerLoading and sends the
        /// "AllLayerLoaded" message. If the map is null or has no operational layers, nothing is
        /// stored and no message is sent.
        /// </summary>
        private static async Task GetAllFeaturesLayerInfoListAsync(Map WebMap)
        {
            try
            {
                if (WebMap != null)
                {
                    LayersInformation ObjLayersInformation = null;
                    List<LayersInformation> ObjLayersInformationList = null;
                    List<ServiceFeatureTable> TableData = new List<ServiceFeatureTable>();
                    List<Layer> layersList = WebMap.OperationalLayers.ToList();


                    if (layersList != null && layersList.Count > 0)
                    {
                        // The copy is reversed, so layers later in OperationalLayers are processed
                        // first, and the duplicate check below keeps the first one met.
                        layersList.Reverse();
                        ObjLayersInformationList = new List<LayersInformation>();
                        foreach (Layer layer in layersList)
                        {
                            try
                            {
                                // Each layer is loaded on its own, so one failing layer is logged
                                // and skipped without stopping the others.
                                await layer.LoadAsync();
                            }
                            catch (Exception ex)
                            {

                                // A load error whose message contains "domain already exist" gets
                                // a popup asking the user to restart so the changed domains sync;
                                // every load error is logged either way.
                                if (ex.Message.ToLower().Contains("domain already exist"))
                                {
                                    await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Domains have changed, please close the application and open it again to sync the changes. (" + layer.Name + ")"));
                                }
                                Crashes.TrackError(ex);
                                continue;
                            }

                            if (layer is FeatureLayer)
                            {
                                // The feature table is cast directly to ServiceFeatureTable, so a
                                // feature layer backed by another table type throws and ends in
                                // the outer catch.
                                ServiceFeatureTable ServiceFeatureTable = (ServiceFeatureTable)((FeatureLayer)layer).FeatureTable;
                                // Every feature layer's table is kept here, including those whose
                                // name turns out to be a duplicate.
                                TableData.Add((ServiceFeatureTable)((FeatureLayer)layer).FeatureTable);
                                ObjLayersInformation = new LayersInformation();
                                var LayerURL = ServiceFeatureTable.Source.AbsoluteUri.Split('/');
                                // With a splitter of 'N' the trimmed table name is used as is;
                                // otherwise the second piece is taken, for example "FS.Mosquito"
                                // with '.' gives "Mosquito". A name without the splitter has no
                                // second piece and throws.
                                ObjLayersInformation.LayerName = AppSetting.LayerNameSplitter == 'N' ? ServiceFeatureTable.TableName.Trim() : ServiceFeatureTable.TableName.Split(AppSetting.LayerNameSplitter)[1];
                                // The index is the last URL segment, for example
                                // ".../FeatureServer/3" gives 3; a non-numeric segment makes
                                // Convert.ToInt32 throw.
                                ObjLayersInformation.LayerIndex = Convert.ToInt32(LayerURL[LayerURL.Length - 1]);
                                var FilterLayersInformationList = ObjLayersInformationList.Where(x => x.LayerName == ObjLayersInformation.LayerName).ToList();
                                // Names are kept unique; a later layer with an already seen name
                                // does not replace the earlier entry.
                                if (FilterLayersInformationList != null && FilterLayersInformationList.Count == 0)
                                {
                                    ObjLayersInformationList.Add(ObjLayersInformation);
                                }
                            }
                        }
                            // The catalog and table list are published before the configuration
                            // step runs, so that step can read them.
                            LayersInformation.LayesrInformationList = ObjLayersInformationList;
                            LayersInformation.LoadedTableList = TableData;
                            await InitializeAppConfigurationDataAsync();
                            // The flag is set and the message sent only after configuration has
                            // finished, so listeners see complete data.
                            App.AllLayerLoading = true;
                            WeakReferenceMessenger.Default.Send<WRLayerLoaded>(new WRLayerLoaded("AllLayerLoaded"));
                    }
                }
            }
            catch (Exception ex)
            {
                // The flag and message are also sent on failure, so screens waiting for layer
                // loading are not left waiting.
                App.AllLayerLoading = true;
                WeakReferenceMessenger.Default.Send<WRLayerLoaded>(new WRLayerLoaded("AllLayerLoaded"));
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Checks that the web map is a FieldSeeker mosquito map: it loads only the
        /// "ServiceRequest" layer, stores its service URL in preferences, and returns true only
        /// when a "MosquitoInspection" layer also exists. A null map, a map with no layers, a
        /// missing ServiceRequest layer, a load failure or any exception gives false.
        /// </summary>
        private static async Task<bool> GetServiceFeaturesLayerInfoList(Map webMap)
        {
            try
            {
                bool MosquitoLayerExist = false;

                if (webMap == null)
                    return MosquitoLayerExist;

                var operationalLayersList = webMap.OperationalLayers.ToList();
                if (operationalLayersList == null || operationalLayersList.Count == 0)
                    return MosquitoLayerExist;

                // After reversing, FirstOrDefault finds the last layer named "ServiceRequest" in
                // the original order when several share that name.
                operationalLayersList.Reverse();

                var layersInformationList = new List<LayersInformation>();

                var targetLayer = operationalLayersList.FirstOrDefault(x => x.Name == "ServiceRequest");
                if (targetLayer == null)
                    return MosquitoLayerExist;

                try
                {
                    await targetLayer.LoadAsync();
                }
                catch (Exception ex)
                {
                    // Same restart prompt as the full layer loader when the load error reports
                    // that a domain already exists.
                    if (ex.Message.ToLower().Contains("domain already exist"))
                    {
                        await PopupAction.DisplayPopup(new DisplayAlertPopup(Icon.Info, "Domains have changed, please close the application and open it again to sync the changes. (" + targetLayer.Name + ")"));
                    }

                    Crashes.TrackError(ex);
                    return MosquitoLayerExist;
                }

                // If ServiceRequest is not a feature layer backed by a ServiceFeatureTable, the
                // method returns true straight away and the MosquitoInspection check below is not
                // made.
                if (targetLayer is FeatureLayer featureLayer &&
                    featureLayer.FeatureTable is ServiceFeatureTable serviceFeatureTable)
                {

                    // Parse layer index from URL
                    int layerIndex = int.TryParse(serviceFeatureTable.Source.AbsoluteUri.Split('/').LastOrDefault(), out int parsedIndex) ? parsedIndex : -1;

                    // Unlike the full loader, a bad index becomes -1 and a table name without the
                    // splitter gives a null LayerName instead of throwing.
                    var layerInfo = new LayersInformation
                    {
                        LayerName = AppSetting.LayerNameSplitter == 'N'
                            ? serviceFeatureTable.TableName.Trim()
                            : serviceFeatureTable.TableName.Split(AppSetting.LayerNameSplitter).ElementAtOrDefault(1)?.Trim(),
                        LayerIndex = layerIndex
                    };

                    if (!layersInformationList.Any(x => x.LayerName == layerInfo.LayerName))
                    {
                        layersInformationList.Add(layerInfo);
                    }

                    // The full service URL is stored under "ServiceRequestLayerURL" so it can be
                    // read from preferences later.
                    Preferences.Set("ServiceRequestLayerURL", serviceFeatureTable.Source.AbsoluteUri);
                }
                else
                {
                    return true;
                }

                // The layer match is by exact, case-sensitive name; a map without
                // MosquitoInspection gets an alert and false.
                if (operationalLayersList.FirstOrDefault(x => x.Name == "MosquitoInspection") == null)
                {
                    await App.Current.MainPage.DisplayAlert("Info", "you have selected a non-fieldSeeker mosquito web map. Please choose a different web map", "Ok");
                    return MosquitoLayerExist;
                }

                MosquitoLayerExist = true;
                return MosquitoLayerExist;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }
        /// <summary>
        /// Queries a table in the offline map area's geodatabase by layer name and returns the
        /// matching features. If the table is not found, the call on a null table throws, and like
        /// any other query failure this is logged and an empty list is returned.
        /// </summary>
        public static async Task<List<Esri.ArcGISRuntime.Data.Feature>> GetFeatureData(QueryParameters queryParams, string LayerName)
        {
            var features = new System.Collections.Generic.List<Esri.ArcGISRuntime.Data.Feature>();
            try
            {
                GeodatabaseFeatureTable? geodatabase = await GetGeoDatabaseTableName(LayerName, AppSetting.OfflineMapArea);
                features = (await geodatabase.QueryFeaturesAsync(queryParams)).ToList();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return features;
            }
            return features;
        }
        /// <summary>
        /// Returns true when the group list from BindWebMapGroupId has an entry whose Key equals
        /// GroupID exactly; a null or empty list, no match or any error gives false.
        /// </summary>
        public static async Task<bool> GetUserGroupInformation(string GroupID)
        {
            bool isGroupExit = false;
            try
            {
                var WebMapGroupNameAndIdList = await BindWebMapGroupId();

                if (WebMapGroupNameAndIdList != null && WebMapGroupNameAndIdList.Count > 0)
                {
                    List<BindKeyValueData> FilterWebMapGroupId = WebMapGroupNameAndIdList.Where((BindKeyValueData x) => x.Key == GroupID).ToList();
                    if (FilterWebMapGroupId != null && FilterWebMapGroupId.Count > 0)
                    {
                        isGroupExit = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return isGroupExit;
        }

        /// <summary>
        /// Stores the current UTC time, as ticks, under the area key only when the key is not
        /// already present. Once an area has a value the method returns early and never overwrites
        /// it.
        /// </summary>
        public static void RecordLastSyncDateTime(string area)
        {
            DateTime dateTime;
            if (Preferences.ContainsKey(area))
            {
                dateTime = Microsoft.Maui.Storage.Preferences.Get(area, DateTime.MinValue);
                var DTS = DateTime.Parse(dateTime.ToString());
                DateTime dt = DTS.ToLocalTime();
                string dateTimeString = dt.ToString();
                return;
            }
            // The value saved is a long tick count, not a DateTime.
            Preferences.Set(area, DateTime.UtcNow.Ticks);
        }

        /// <summary>
        /// Returns active technicians, all of them when userName is null or only those whose
        /// USERNAME equals userName exactly. Results come from the offline geodatabase or the
        /// online Technician table and are cached in the shared Technician.TechnicianList, sorted
        /// by NAME.
        /// </summary>
        internal static async Task<List<Technician>> GetTechnicianList(string userName = null)
        {
            var features = new System.Collections.Generic.List<Esri.ArcGISRuntime.Data.Feature>();
            Technician technicianKeyValue = null;
            List<Technician> BindKeyValueOfTechnician = null;
            try
            {
                // Online, a non-empty list is a cache and the service is not queried again.
                // Offline, the query always runs and its results replace the shared list.
                if (Technician.TechnicianList.Count != 0 && !AppSetting.IsOffline)
                {
                    if (userName == null)
                        return Technician.TechnicianList;
                    return Technician.TechnicianList.Where(x => x.USERNAME == userName).ToList();
                }
                // Only records with Active equal to 1 are requested, and geometry is skipped
                // because only attributes are read.
                var queryParams = new QueryParameters
                {
                    WhereClause = "Active=" + 1,
                    ReturnGeometry = false
                };

                if (AppSetting.IsOffline)
                {
                    features = await Common.GetFeatureData(queryParams, AppSetting.Layers.Technician);
                }
                else
                {
                    // The web map argument is null here, so the table lookup has to work without a
                    // map passed in.
                    ServiceFeatureTable serviceTable = await GetWebMapTable(AppSetting.Layers.Technician, null);
                    if (serviceTable != null)
                    {
                        FeatureQueryResult FeaturesList = await serviceTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                        features = FeaturesList.ToList();
                    }
                }

                // With no features, the shared list is left as it was, so an offline query that
                // returns nothing keeps the earlier technicians.
                if (features.Any())
                {
                    BindKeyValueOfTechnician = new List<Technician>();
                    foreach (var item in features)
                    {
                        technicianKeyValue = new Technician();

                        // Null or empty-string attributes leave the property unset rather than
                        // storing an empty value.
                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName).ToString() != "")
                        { technicianKeyValue.USERNAME = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.UserName).ToString(); }

                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName).ToString() != "")
                        { technicianKeyValue.NAME = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.TechName).ToString(); }

                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Supervisor) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Supervisor).ToString() != "")
                        { technicianKeyValue.SUPERVISOR = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Supervisor).ToString(); }

                        // A technician without a role value is given the role "Technician".
                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Role) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Role).ToString() != "")
                        { technicianKeyValue.ROLE = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Role).ToString(); }
                        else
                        { technicianKeyValue.ROLE = "Technician"; }

                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone).ToString() != "")
                        { technicianKeyValue.ZONE = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Zone).ToString(); }

                        if (item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Truck) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Truck).ToString() != "")
                        { technicianKeyValue.TRUCK = item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.Truck).ToString(); }

                        // These three flags are optional fields, so their presence is checked
                        // before reading. The value is unboxed as short and compared with 1; a
                        // value stored as another numeric type throws and ends in the catch.
                        if (item.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.AllowDelete) && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.AllowDelete) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.AllowDelete).ToString() != "")
                        { technicianKeyValue.AllowDelete = (short)item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.AllowDelete) == 1 ? true : false; }

                        if (item.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.SDDELETE) && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDDELETE) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDDELETE).ToString() != "")
                        { technicianKeyValue.SdDelete = (short)item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDDELETE) == 1 ? true : false; }

                        // The SDMOVE field sets AllowEdit, not a move-specific property.
                        if (item.Attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.SDMOVE) && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDMOVE) != null && item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDMOVE).ToString() != "")
                        { technicianKeyValue.AllowEdit = (short)item.GetAttributeValue(FieldSeeker.Models.AppSetting.Field.SDMOVE) == 1 ? true : false; }

                        BindKeyValueOfTechnician.Add(technicianKeyValue);
                    }
                    // The shared list is changed only after every feature has been read, so a
                    // failure part way through leaves the previous list in place.
                    Technician.TechnicianList.Clear();
                    Technician.TechnicianList.AddRange(BindKeyValueOfTechnician);
                    Technician.TechnicianList = Technician.TechnicianList.OrderBy(x => x.NAME).ToList();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // On failure the full shared list is returned, ignoring any userName filter.
                return Technician.TechnicianList;
            }
            // A userName with no exact match gives an empty list, not null.
            if (userName == null)
                return Technician.TechnicianList;
            return Technician.TechnicianList.Where(x => x.USERNAME == userName).ToList();
        }
    }
}
