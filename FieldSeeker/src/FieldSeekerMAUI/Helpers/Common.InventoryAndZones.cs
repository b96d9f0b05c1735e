/*
 * Helpers for the polygon, treatment and inventory layers, and for looking up zones. They query
 * polygon features that intersect the visible map area. They add a barrier or ULV treatment
 * feature, subtract the product used from the vehicle's inventory, and log an inventory
 * transaction, in the chain AddBarrierOrULVData → UpdateInventoryProduct → InsertTransaction. Each
 * data method branches on AppSetting.IsOffline: offline calls go to geodatabase tables and
 * InsertFeatureData, and online calls go to service tables and are pushed with ApplyEditsAsync.
 * Most failures are sent to Crashes.TrackError and swallowed, so callers see null, false or an
 * empty string rather than an exception.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using System.Collections.Concurrent;
using FieldSeeker.Models;
using FieldSeeker.Helpers;
using Esri.ArcGISRuntime.Tasks.Offline;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Maui.Core.Extensions;
using FieldSeekerMAUI.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Runtime.CompilerServices;
using Esri.ArcGISRuntime.Mapping.Popups;
using Microsoft.Maui.Animations;
using Esri.ArcGISRuntime.Maui;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Builds one PolygonsByGPSInfo for each polygon-location feature that intersects the
        /// current view. It returns null, not an empty list, when nothing intersects. If an
        /// exception happens partway through the loop, it returns the items already built.
        /// </summary>
        public static async Task<List<PolygonsByGPSInfo>> GetPolygonsListByGeometry()
        {
            List<PolygonsByGPSInfo> ObjPolygonInfoList = null;
            try
            {

                PolygonsByGPSInfo ObjPolygonInfo = null;
                QueryParameters queryParams = new QueryParameters
                {
                    ReturnGeometry = true,
                    Geometry = GetCurrentEnvelopeGeom(WebMapModel.WebMapView),
                    SpatialRelationship = SpatialRelationship.Intersects,
                };

                List<Feature> Features = new List<Feature>();
                if (AppSetting.IsOffline)
                {
                    // Offline queries go to the local geodatabase table for the downloaded map
                    // area and do not pass a QueryFeatureFields option.
                    Features = (await (await Common.GetGeoDatabaseTableName(AppSetting.Layers.PolygonLocation, AppSetting.OfflineMapArea)).QueryFeaturesAsync(queryParams)).ToList();
                }
                else
                {
                    // Online queries ask for LoadAll so that every attribute, including Name, is
                    // present on the returned features.
                    Features = (await (await GetServiceFeatureTableByName(AppSetting.Layers.PolygonLocation, WebMapModel.Webmap)).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll)).ToList();
                }

                if (Features.Any())
                {
                    ObjPolygonInfoList = new List<PolygonsByGPSInfo>();
                    foreach (var item in Features)
                    {
                        ObjPolygonInfo = new PolygonsByGPSInfo();
                        // The attributes are copied into a new dictionary, so the FeatureGeometry
                        // entry added below does not touch the feature's own attributes.
                        ObjPolygonInfo.PolygonFieldsAttributes = new Dictionary<string, object>(item.Attributes);
                        ObjPolygonInfo.PolygonGeomtry = item.Geometry;
                        ObjPolygonInfo.ObjectID = Convert.ToInt32(item.GetAttributeValue(AppSetting.Field.ObjectId));
                        // GlobalId is parsed from its string form. A missing or malformed value
                        // throws here, which ends the loop and returns the partial list.
                        ObjPolygonInfo.GlobalID = new Guid(item.GetAttributeValue(AppSetting.Field.GlobalId).ToString());
                        // PolygonName is left at its default when the Name field is absent or
                        // null.
                        if (item.Attributes.ContainsKey(AppSetting.Field.Name) && item.GetAttributeValue(AppSetting.Field.Name) != null)
                        {
                            ObjPolygonInfo.PolygonName = item.GetAttributeValue(AppSetting.Field.Name).ToString();
                        }
                        // Stores the center of the feature's extent as a point under
                        // "FeatureGeometry", or null when the feature has no geometry.
                        // Dictionary.Add throws if the copied attributes already hold that key.
                        ObjPolygonInfo.PolygonFieldsAttributes.Add("FeatureGeometry", item.Geometry != null ? item.Geometry.Extent.GetCenter() : null);
                        ObjPolygonInfoList.Add(ObjPolygonInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return ObjPolygonInfoList;
        }

        /// <summary>
        /// Inserts one feature into LayerName and, if that works, deducts inventory through
        /// UpdateInventoryProduct. The caller's attributes dictionary is changed in place: the
        /// geometry entry is removed and the TYPE field may be set. It must hold FeatureGeomKey and
        /// TreatId; a missing key throws inside the try and the method returns false.
        /// </summary>
        public static async Task<bool> AddBarrierOrULVData(Dictionary<string, object> Inventoryattributes, Dictionary<string, object> attributes, string LayerName)
        {
            var IsInsert = false;
            try
            {
                var Geom = attributes[AppSetting.Field.FeatureGeomKey] as Geometry;
                // The geometry travels in the attribute dictionary but is not a field, so it is
                // removed before the dictionary is used as feature attributes.
                attributes.Remove(AppSetting.Field.FeatureGeomKey);

                // Treatment-area features always get TYPE "ULV", overwriting any value the caller
                // supplied.
                if (LayerName == AppSetting.Layers.TreatmentArea)
                {
                    if (attributes.ContainsKey(AppSetting.Field.TYPE))
                    {
                        attributes[AppSetting.Field.TYPE] = "ULV";
                    }
                    else
                    {
                        attributes.Add(AppSetting.Field.TYPE, "ULV");
                    }
                }
                if (AppSetting.IsOffline)
                {
                    IsInsert = await Common.InsertFeatureData(attributes, Geom, LayerName);

                    // Inventory is deducted only after the offline insert reports success.
                    if (IsInsert)
                    {
                        IsInsert = await Common.UpdateInventoryProduct(Inventoryattributes, attributes[AppSetting.Field.TreatId].ToString());
                    }
                }
                else
                {
                    //Adding feature data when online
                    var GetfeatureTable = await Common.GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                    var newFeature = (ArcGISFeature)GetfeatureTable.CreateFeature(attributes, Geom);

                    await GetfeatureTable.AddFeatureAsync(newFeature);
                    // ApplyEditsAsync sends every pending edit on this table, so there can be more
                    // than one result. If there are no results, IsInsert stays false.
                    var editResults = await GetfeatureTable.ApplyEditsAsync();
                    foreach (var editResult in editResults)
                    {
                        // The first result with errors returns at once with the value left by
                        // earlier iterations. Each result without errors triggers its own
                        // UpdateInventoryProduct call.
                        if (editResult.CompletedWithErrors)
                        {
                            return IsInsert;
                        }
                        else
                        {
                            IsInsert = await Common.UpdateInventoryProduct(Inventoryattributes, attributes[AppSetting.Field.TreatId].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                IsInsert = false;
                return IsInsert;
            }
            return IsInsert;
        }

        /// <summary>
        /// Finds ProductInventory rows for the PRODUCT in attributes at the vehicle's INVLOC,
        /// subtracts the applied QTY, saves them, and writes a transaction. It returns true when
        /// there is no PRODUCT to deduct. It adds STARTINGBALANCE and ENDINGBALANCE to the caller's
        /// attributes dictionary, and it reads and writes the class-level tempStartingBalance and
        /// tempEndingBalance.
        /// </summary>
        public static async Task<bool> UpdateInventoryProduct(Dictionary<string, object> attributes, string TreatedGUID = null)
        {
            var Webap = WebMapModel.Webmap;
            bool success = false;
            ServiceFeatureTable? Objservicetable = null;
            ServiceFeatureTable? ProductInventoryFeatureTable = null;

            try
            {

                // A null PRODUCT value makes ToString throw here; the catch then returns false.
                if (attributes != null && attributes.ContainsKey(AppSetting.Field.PRODUCT) && attributes[AppSetting.Field.PRODUCT].ToString() != null)
                {
                    // Single quotes are doubled to escape them inside the SQL literals, so a value
                    // a'b becomes 'a''b'. A null VehicleName adds nothing to the string, which
                    // gives INVLOC =''.
                    QueryParameters queryParams = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes[AppSetting.Field.PRODUCT].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                        ReturnGeometry = false,
                    };

                    var Features = new List<Feature>();
                    ArcGISFeature FeaturesInfo;
                    if (AppSetting.IsOffline)
                    {
                        var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                        var featureQueryResultOffline = await table.QueryFeaturesAsync(queryParams);
                        Features = featureQueryResultOffline.ToList();
                        // Every matching row is deducted and gets its own transaction. With no
                        // matching rows, success stays false.
                        foreach (var item in Features)
                        {
                            FeaturesInfo = (ArcGISFeature)item;
                            // The feature is loaded first so that its QTY attribute is available
                            // before it is read.
                            await FeaturesInfo.LoadAsync();
                            // Without a non-empty QTY from the caller the row is saved unchanged,
                            // and the temp balances keep whatever an earlier row or call left in
                            // them.
                            if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                            {
                                tempStartingBalance = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                // New balance = stock − applied. For example, 10 − 2.5 gives 7.5.
                                // There is no floor, so 1 − 3 gives −2.
                                var BalanceQty = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDouble(attributes[AppSetting.Field.QTY].ToString());
                                tempEndingBalance = BalanceQty;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = BalanceQty;
                            }
                            // Offline updates are written straight to the local geodatabase table;
                            // no ApplyEditsAsync is needed.
                            await table.UpdateFeatureAsync(FeaturesInfo);

                            // The balances are added only if absent. When several rows match,
                            // later transactions reuse the balances of the first row.
                            if (!attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                            {
                                attributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance);
                            }
                            if (!attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                            {
                                attributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance);
                            }
                            // success reflects only the transaction for the last row processed.
                            success = await Common.InsertTransaction(attributes, TreatedGUID);
                        }
                    }
                    else
                    {
                        ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory, null);
                        // The transactions table is fetched here only to check its fields. If it
                        // is null, reading Fields throws and the catch returns false.
                        Objservicetable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);

                        // Non-empty when the transactions table has either balance field. The
                        // balances are then added to the transaction only if the table can store
                        // them.
                        var Fields = Objservicetable.Fields.Where(x => x.Name == "STARTINGBALANCE" || x.Name == "ENDINGBALANCE").ToList();



                        // If the inventory table cannot be found, nothing is deducted and success
                        // stays false.
                        if (ProductInventoryFeatureTable != null)
                        {
                            var featureQueryResult = await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);
                            Features = featureQueryResult.ToList();
                            foreach (var item in Features)
                            {
                                FeaturesInfo = (ArcGISFeature)item;
                                await FeaturesInfo.LoadAsync();
                                if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    tempStartingBalance = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                    var BalanceQty = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDouble(attributes[AppSetting.Field.QTY].ToString());
                                    tempEndingBalance = BalanceQty;
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = BalanceQty;
                                }
                                // This only queues the change locally; ApplyEditsAsync below sends
                                // all queued row updates in one call.
                                await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);

                            }
                            var editResults = await ProductInventoryFeatureTable.ApplyEditsAsync();
                            // One transaction is written for each result without errors. A failed
                            // result sets false, but a later successful one overwrites it, so
                            // success reflects the last result. With no results, success stays
                            // false.
                            foreach (var editResult in editResults)
                            {
                                if (editResult.CompletedWithErrors)
                                {
                                    success = false;
                                }
                                else
                                {
                                    if (Fields.Count != 0)
                                    {
                                        if (!attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                                        {
                                            attributes.Add(AppSetting.Field.STARTINGBALANCE, tempStartingBalance);
                                        }
                                        if (!attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                                        {
                                            attributes.Add(AppSetting.Field.ENDINGBALANCE, tempEndingBalance);
                                        }
                                    }

                                    success = await Common.InsertTransaction(attributes, TreatedGUID);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no product to deduct there is nothing to do, and this counts as
                    // success.
                    success = true;
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return success;
            }
            return success;
        }

        /// <summary>
        /// Builds a TREATMENT transaction record from selected keys of attributes, adds a UTC
        /// timestamp, the vehicle (INVLOC) and the field tech, and inserts it into the transactions
        /// layer. The record is built before the try, so a bad TreatedGUID, a null value or a
        /// non-numeric quantity throws to the caller instead of returning false.
        /// </summary>
        public static async Task<bool> InsertTransaction(Dictionary<string, object> attributes, string TreatedGUID = null)
        {
            var Webap = WebMapModel.Webmap;
            bool success = false;
            ServiceFeatureTable? ProductInventoryTransactionTable = null;
            Dictionary<string, object> FeatureAttribute = new Dictionary<string, object>();

            var CaptureDate = DateTime.UtcNow;

            // new Guid throws FormatException when TreatedGUID is not in a valid GUID format.
            if (TreatedGUID != null)
            {
                FeatureAttribute.Add(AppSetting.Field.TreatId, new Guid(TreatedGUID));
            }
            FeatureAttribute.Add("DATETIMESTAMP", CaptureDate);
            FeatureAttribute.Add(AppSetting.Field.INVLOC, AppSetting.VehicleName);
            FeatureAttribute.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);

            // Optional fields are copied only when their keys exist. A key whose value is null
            // throws NullReferenceException at ToString.
            if (attributes.ContainsKey(AppSetting.Field.PRODUCT) && attributes[AppSetting.Field.PRODUCT].ToString() != null)
            {
                FeatureAttribute.Add(AppSetting.Field.PRODUCT, attributes[AppSetting.Field.PRODUCT].ToString());
            }
            if (attributes.ContainsKey(AppSetting.Field.QTY) && attributes[AppSetting.Field.QTY].ToString() != null)
            {
                // QTY and the balances are stored as doubles, so a string such as "2.5" becomes
                // 2.5, while a non-numeric string throws FormatException.
                FeatureAttribute.Add(AppSetting.Field.QTY, Convert.ToDouble(attributes[AppSetting.Field.QTY]));
            }
            if (attributes.ContainsKey(AppSetting.Field.QTYUNIT) && attributes[AppSetting.Field.QTYUNIT].ToString() != null)
            {
                FeatureAttribute.Add(AppSetting.Field.QTYUNIT, attributes[AppSetting.Field.QTYUNIT].ToString());
            }
            if (attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE) && attributes[AppSetting.Field.STARTINGBALANCE].ToString() != null)
            {
                FeatureAttribute.Add(AppSetting.Field.STARTINGBALANCE, Convert.ToDouble(attributes[AppSetting.Field.STARTINGBALANCE]));
            }
            if (attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE) && attributes[AppSetting.Field.ENDINGBALANCE].ToString() != null)
            {
                FeatureAttribute.Add(AppSetting.Field.ENDINGBALANCE, Convert.ToDouble(attributes[AppSetting.Field.ENDINGBALANCE]));
            }
            FeatureAttribute.Add(AppSetting.Field.TRANSACTIONTYPE, "TREATMENT");

            try
            {

                if (AppSetting.IsOffline)
                {
                    // Transactions are stored with no geometry, so null is passed for it.
                    success = await Common.InsertFeatureData(FeatureAttribute, null, AppSetting.Layers.ProductInventoryTransactions);
                }

                else
                {
                    ProductInventoryTransactionTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);
                    if (ProductInventoryTransactionTable != null)
                    {
                        var newFeature = (ArcGISFeature)ProductInventoryTransactionTable.CreateFeature(FeatureAttribute, null);

                        await ProductInventoryTransactionTable.AddFeatureAsync(newFeature);
                        var editResults = await ProductInventoryTransactionTable.ApplyEditsAsync();
                        foreach (var editResult in editResults)
                        {
                            // success reflects the last edit result. If there are no results, or
                            // the table is not found, it stays false.
                            if (editResult.CompletedWithErrors)
                            {
                                success = false;
                            }
                            else
                            {
                                success = true;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return success;
            }
            return success;
        }

        /// <summary>
        /// Resets the shared static FeaturesSubmitModel members listed below to null, so the next
        /// feature submission does not pick up the previous one's attributes, geometry, images or
        /// layers.
        /// </summary>
        public static void ClearFeaturesSubmitModelData()
        {
            FeaturesSubmitModel.FeatureAtteributesDictionary = null;
            FeaturesSubmitModel.FeatureServiceFeatureTable = null;
            FeaturesSubmitModel.FeatureGeometry = null;
            FeaturesSubmitModel.FeatureImageStreamDictionaryList = null;
            FeaturesSubmitModel.FeatureImageStream = null;
            FeaturesSubmitModel.FFeatureLayer = null;
            FeaturesSubmitModel.FeatureMode = null;
            FeaturesSubmitModel.LayerName = null;
            FeaturesSubmitModel.SecondaryLayerName = null;
            FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary = null;
        }

        /// <summary>
        /// Returns the AreaName of the first map area that contains LocationGeom, or the current
        /// GPS point when none is passed. It returns an empty string when the list is empty,
        /// nothing matches, or an error occurs.
        /// </summary>
        public static string GetCurrentZoneSpatial(Geometry LocationGeom = null)
        {
            string zone = string.Empty;
            try
            {
                if (AppPreFillData.MapAreasList != null && AppPreFillData.MapAreasList.Count > 0)
                {
                    foreach (var item in AppPreFillData.MapAreasList)
                    {
                        // The same coordinates are tagged with each area's spatial reference
                        // without projecting them, so they must already be in that reference for
                        // the test to hold. A supplied LocationGeom is not projected either.
                        MapPoint CurrentPoint = new MapPoint(CurrentXLat, CurrentYLon, item.AreaGeom.SpatialReference);
                        if (GeometryEngine.Contains(item.AreaGeom, LocationGeom == null ? CurrentPoint : LocationGeom))
                        {
                            zone = item.AreaName;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return zone;
        }

        /// <summary>
        /// Same test as GetCurrentZoneSpatial but over Zone2List, and the loop has no break, so the
        /// last containing area in the list wins.
        /// </summary>
        public static string GetCurrentZone2Spatial(Geometry LocationGeom = null)
        {
            string zone = string.Empty;
            try
            {
                if (AppPreFillData.Zone2List != null && AppPreFillData.Zone2List.Count > 0)
                {
                    foreach (var item in AppPreFillData.Zone2List)
                    {
                        MapPoint CurrentPoint = new MapPoint(CurrentXLat, CurrentYLon, item.AreaGeom.SpatialReference);
                        if (GeometryEngine.Contains(item.AreaGeom, LocationGeom == null ? CurrentPoint : LocationGeom))
                        {
                            zone = item.AreaName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return zone;
        }

        /// <summary>
        /// Returns the visible bounding geometry projected into the web map's spatial reference,
        /// which is what GetPolygonsListByGeometry uses as its spatial filter. Any exception is
        /// reported and null is returned.
        /// </summary>
        public static Geometry GetCurrentEnvelopeGeom(MapView WebMapView)
        {
            try
            {
                return GeometryEngine.Project(WebMapView.GetCurrentViewpoint(ViewpointType.BoundingGeometry)?.TargetGeometry, WebMapModel.Webmap.SpatialReference);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return null;
            }
        }
    }
}
