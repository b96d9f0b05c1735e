/*
 * Adjusts product stock on a vehicle's inventory rows after a spray record is saved, then rewrites
 * the matching inventory transaction rows. UpdateInventoryProduct handles the product now entered,
 * UpdateInventoryOldProduct gives stock back to the product held before, and both end by calling
 * InsertProductInventoryTransaction with the treatment GUID. Each method uses a local geodatabase
 * table when AppSetting.IsOffline is set and a web map service table otherwise, and only the
 * online paths call ApplyEditsAsync. The online update paths set tempStartingBalance and
 * tempEndingBalance, which the transaction method copies into the transaction row, so the update
 * must run before the transaction write.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;

namespace FieldSeeker.Views.AddLocation
{
    public partial class AddSprayLocation : ContentPage
    {
        /****************************** To Update Invenrory Products ********************************/
        public async Task<bool> UpdateInventoryProduct(Dictionary<string, object> attributes, string TreatedGUID = null)
        {
            var webmap = WebMapModel.Webmap;
            // Returns true when attributes is null or has no product key. Returns false when the
            // online table is not found, when no inventory row matches, or when an exception is
            // caught. Otherwise it returns the result of the last transaction write made in the
            // loops below.
            bool success = false;
            try
            {
                // If the product value is null, ToString throws NullReferenceException, and the
                // catch turns that into a false result.
                if (attributes != null && attributes.ContainsKey(AppSetting.Field.PRODUCT) && attributes[AppSetting.Field.PRODUCT].ToString() != null)
                {
                    // The filter matches the product and the vehicle location, and doubles each
                    // single quote, so a name such as A'B becomes 'A''B' in the SQL text. A null
                    // VehicleName concatenates as an empty string literal.
                    QueryParameters queryParams = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes[AppSetting.Field.PRODUCT].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                        ReturnGeometry = false
                    };
                    List<Esri.ArcGISRuntime.Data.Feature> productIventoryFeature = new List<Esri.ArcGISRuntime.Data.Feature>();
                    Esri.ArcGISRuntime.Data.ArcGISFeature FeaturesInfo;
                    if (AppSetting.IsOffline)
                    {
                        GeodatabaseFeatureTable table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                        productIventoryFeature = (await table.QueryFeaturesAsync(queryParams)).ToList();
                        foreach (Esri.ArcGISRuntime.Data.Feature item in productIventoryFeature)
                        {
                            FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                            await FeaturesInfo.LoadAsync();
                            // If QTY is missing from attributes, the first test throws
                            // KeyNotFoundException before ContainsKey is reached, and the catch
                            // returns false.
                            if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null && attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                // Offline, the amount entered earlier, held in
                                // ObjAttributesValueDictionary, is added back before the new
                                // amount is taken off. Example: stored 100, earlier 10, new 15
                                // gives 100 + 10 - 15 = 95.
                                double updateInvQuantity = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDouble(ObjAttributesValueDictionary[AppSetting.Field.QTY]) - Convert.ToDouble(attributes[AppSetting.Field.QTY].ToString());
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = updateInvQuantity;
                            }
                            // The row is written even when the quantity test failed. A transaction
                            // write follows each row, so with several matching rows the result
                            // reflects the last one.
                            await table.UpdateFeatureAsync(FeaturesInfo);
                            success = await InsertProductInventoryTransaction(TreatedGUID, Convert.ToDouble(attributes[AppSetting.Field.QTY]), (string)ObjAttributesValueDictionary[AppSetting.Field.Comments]);
                        }
                        // Offline edits stay in the local geodatabase, and no ApplyEditsAsync is
                        // called here.
                        return success;
                    }
                    else
                    {
                        ServiceFeatureTable ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                        if (ProductInventoryFeatureTable != null)
                        {
                            // Both balances are reset, so when no row matches the transaction
                            // write receives zero for each.
                            tempStartingBalance = 0;
                            tempEndingBalance = 0;
                            productIventoryFeature = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll)).ToList();
                            foreach (Esri.ArcGISRuntime.Data.Feature item in productIventoryFeature)
                            {
                                FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                                await FeaturesInfo.LoadAsync();
                                if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    // Online, only the new amount is subtracted from the stored
                                    // stock. Example: stored 100 and entered 15 gives 85, with 100
                                    // recorded as the starting balance and 85 as the ending
                                    // balance.
                                    double updateInvQuantity = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDouble(attributes[AppSetting.Field.QTY].ToString());
                                    tempStartingBalance = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                    tempEndingBalance = updateInvQuantity;
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = updateInvQuantity;
                                }
                                await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                            }
                            // ApplyEditsAsync sends the pending row updates to the service and
                            // returns their edit results.
                            IReadOnlyList<Esri.ArcGISRuntime.Data.EditResult> results = await ProductInventoryFeatureTable.ApplyEditsAsync();
                            foreach (Esri.ArcGISRuntime.Data.EditResult item in results)
                            {
                                // success is overwritten for each result, so the return value
                                // follows the last result. A transaction write runs for every
                                // result that completed without errors.
                                if (item.CompletedWithErrors)
                                {
                                    success = false;
                                }
                                else
                                {
                                    success = await InsertProductInventoryTransaction(TreatedGUID, Convert.ToDouble(attributes[AppSetting.Field.QTY]), (string)ObjAttributesValueDictionary[AppSetting.Field.Comments]);
                                }
                            }
                            return success;
                        }
                    }
                }
                else
                {
                    // With no product to adjust, the call counts as a success.
                    success = true;
                }
            }
            catch (Exception ex)
            {
                // The error is reported through App Center Crashes and its message is shown to the
                // user before false is returned.
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
                return success;
            }
            // Reached when the online table lookup gave null, which leaves success false.
            return success;
        }

        /****************************** To Update Old Invenrory Products ********************************/
        public async Task<bool> UpdateInventoryOldProduct(Dictionary<string, object> attributes, string TreatedGUID = null)
        {
            var webmap = WebMapModel.Webmap;
            // Follows the same steps as UpdateInventoryProduct, but it finds the rows of
            // OldProduct and puts stock back on them.
            bool success = false;
            try
            {
                // The guard still tests the product key in attributes, although the filter below
                // uses OldProduct.
                if (attributes != null && attributes.ContainsKey(AppSetting.Field.PRODUCT) && attributes[AppSetting.Field.PRODUCT].ToString() != null)
                {
                    // A null OldProduct concatenates as an empty literal, so the filter then
                    // matches rows whose PRODUCT is ''.
                    QueryParameters queryParams = new QueryParameters
                    {
                        WhereClause = AppSetting.Field.PRODUCT + " = '" + OldProduct?.Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'",
                        ReturnGeometry = false
                    };
                    List<Esri.ArcGISRuntime.Data.Feature> productIventoryFeature = new List<Esri.ArcGISRuntime.Data.Feature>();
                    Esri.ArcGISRuntime.Data.ArcGISFeature FeaturesInfo;
                    if (AppSetting.IsOffline)
                    {
                        GeodatabaseFeatureTable table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                        productIventoryFeature = (await table.QueryFeaturesAsync(queryParams)).ToList();
                        foreach (Esri.ArcGISRuntime.Data.Feature item in productIventoryFeature)
                        {
                            FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                            await FeaturesInfo.LoadAsync();
                            if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null && attributes.ContainsKey(AppSetting.Field.QTY))
                            {
                                // The offline formula is the same as for the new product and is
                                // applied to OldProduct's row. Example: stored 40, earlier 10, new
                                // 15 gives 35.
                                double newAvailableQuantity = Convert.ToDouble(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDouble(ObjAttributesValueDictionary[AppSetting.Field.QTY]) - Convert.ToDouble(attributes[AppSetting.Field.QTY].ToString());
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = newAvailableQuantity;
                            }
                            await table.UpdateFeatureAsync(FeaturesInfo);
                            success = await InsertProductInventoryTransaction(TreatedGUID, Convert.ToDouble(attributes[AppSetting.Field.QTY]), (string)ObjAttributesValueDictionary[AppSetting.Field.Comments]);
                        }
                        return success;
                    }
                    else
                    {
                        ServiceFeatureTable ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory);
                        if (ProductInventoryFeatureTable != null)
                        {
                            tempStartingBalance = 0;
                            tempEndingBalance = 0;
                            productIventoryFeature = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll)).ToList();
                            foreach (Esri.ArcGISRuntime.Data.Feature item in productIventoryFeature)
                            {
                                FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                                await FeaturesInfo.LoadAsync();
                                if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                                {
                                    // Online, the row's stored stock is not read. The new stock is
                                    // OldAvailableQuantity plus OldEnteredQuantity. Example: 40
                                    // available and 10 entered gives 50.
                                    double newAvailableQuantity = OldAvailableQuantity + OldEnteredQuantity;
                                    // The starting balance comes from OldAvailableQuantity, not
                                    // from the row's stored QTY.
                                    tempStartingBalance = OldAvailableQuantity;
                                    tempEndingBalance = newAvailableQuantity;
                                    FeaturesInfo.Attributes[AppSetting.Field.QTY] = newAvailableQuantity;
                                }
                                await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                            }
                            IReadOnlyList<Esri.ArcGISRuntime.Data.EditResult> results = await ProductInventoryFeatureTable.ApplyEditsAsync();
                            foreach (Esri.ArcGISRuntime.Data.EditResult item in results)
                            {
                                if (item.CompletedWithErrors)
                                {
                                    success = false;
                                }
                                else
                                {
                                    // OldAvailableQuantity is passed as the quantity, and
                                    // OldProduct is passed so that the transaction row's PRODUCT
                                    // is set to the old product.
                                    success = await InsertProductInventoryTransaction(TreatedGUID, Convert.ToDouble(OldAvailableQuantity), (string)ObjAttributesValueDictionary[AppSetting.Field.Comments], OldProduct);
                                }
                            }
                            return success;
                        }
                    }
                }
                else
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Common.DisplayExceptionMessage(ex.Message);
                return success;
            }
            return success;
        }

        /****************************** To Save Invenrory Product Transactions ********************************/
        private async Task<bool> InsertProductInventoryTransaction(string treatID, double qty, string comments, string OldProduct = null)
        {
            // Rewrites the existing transaction rows whose TreatId matches treatID instead of
            // adding rows. When no row matches, it writes nothing and returns false.
            bool Success = false;
            try
            {
                QueryParameters queryParams = new QueryParameters();
                // new Guid throws on a null or malformed treatID, and the catch turns that into
                // false. The Guid prints as lower-case hex inside braces, and UPPER in the query
                // upper-cases that literal before it is compared.
                queryParams.WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(treatID) + "}')";

                queryParams.ReturnGeometry = false;
                List<Esri.ArcGISRuntime.Data.Feature> productInventroyTransactionFeature = new List<Esri.ArcGISRuntime.Data.Feature>();
                Esri.ArcGISRuntime.Data.ArcGISFeature FeaturesInfo;
                if (AppSetting.IsOffline)
                {
                    GeodatabaseFeatureTable table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                    productInventroyTransactionFeature = (await table.QueryFeaturesAsync(queryParams)).ToList();
                    foreach (Esri.ArcGISRuntime.Data.Feature item in productInventroyTransactionFeature)
                    {
                        FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                        await FeaturesInfo.LoadAsync();
                        // Each matched row's GlobalId is stored in AppSetting.GlobalID, so after
                        // the loop it holds the value of the last row.
                        AppSetting.GlobalID = FeaturesInfo.GetAttributeValue(AppSetting.Field.GlobalId).ToString();
                        // Offline, QTY and comments are written unconditionally, even a zero
                        // quantity. Product, unit, timestamp and balances are not touched here.
                        FeaturesInfo.Attributes[AppSetting.Field.QTY] = qty;
                        FeaturesInfo.Attributes[AppSetting.Field.Comments] = comments;
                        await table.UpdateFeatureAsync(FeaturesInfo);
                        Success = true;
                    }
                    // This return skips the IsBusy reset further down. Only the online path and
                    // the catch clear addNewLocationViewModel.IsBusy.
                    return Success;
                }
                else
                {
                    // If GetWebMapTable gives null, the query on the next line throws, and the
                    // catch returns false.
                    ServiceFeatureTable ProductInventoryTransactionFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions);

                    Esri.ArcGISRuntime.Data.FeatureQueryResult featInventoryTransaction = await ProductInventoryTransactionFeatureTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                    productInventroyTransactionFeature = featInventoryTransaction.ToList();
                    if (productInventroyTransactionFeature != null && productInventroyTransactionFeature.Count > 0 && productInventroyTransactionFeature.Any())
                    {
                        foreach (Esri.ArcGISRuntime.Data.Feature item in featInventoryTransaction)
                        {
                            FeaturesInfo = (Esri.ArcGISRuntime.Data.ArcGISFeature)item;
                            await FeaturesInfo.LoadAsync();
                            // A quantity of zero or less leaves the stored QTY as it was.
                            if (qty > 0)
                            {
                                double SupervisorQty = qty;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = SupervisorQty;
                            }
                            if (!string.IsNullOrEmpty(SelectedProduct))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = SelectedProduct;
                            }
                            // OldProduct is checked after SelectedProduct, so when both are set
                            // the old product name is the one kept.
                            if (OldProduct != null)
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.PRODUCT] = OldProduct;
                            }
                            if (!string.IsNullOrEmpty(QuantityUnit))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.QTYUNIT] = QuantityUnit;
                            }
                            FeaturesInfo.Attributes[AppSetting.Field.Comments] = comments;
                            // The timestamp uses the device's local time.
                            FeaturesInfo.Attributes["DATETIMESTAMP"] = DateTime.Now;
                            // The balance fields are written only when the layer has them. The
                            // values are whatever the online update methods last placed in
                            // tempStartingBalance and tempEndingBalance.
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.STARTINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.STARTINGBALANCE] = tempStartingBalance;
                            }
                            if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.ENDINGBALANCE))
                            {
                                FeaturesInfo.Attributes[AppSetting.Field.ENDINGBALANCE] = tempEndingBalance;
                            }

                            await ProductInventoryTransactionFeatureTable.UpdateFeatureAsync(FeaturesInfo);
                        }
                        // The pending updates are sent to the service together. Success turns true
                        // if any result completed without errors.
                        IReadOnlyList<Esri.ArcGISRuntime.Data.EditResult> results = await ProductInventoryTransactionFeatureTable.ApplyEditsAsync();
                        foreach (Esri.ArcGISRuntime.Data.EditResult item in results)
                        {
                            if (item.CompletedWithErrors)
                            {
                                // On a failed result the busy flag is cleared and an alert is
                                // shown, but Success stays true if another result succeeded.
                                addNewLocationViewModel.IsBusy = false;
                                await DisplayAlert("Info!", "Feature not saved successfully.", "OK");

                            }
                            else
                            {
                                Success = true;
                            }
                        }
                    }
                }
                // The busy flag is cleared whether or not any row matched.
                addNewLocationViewModel.IsBusy = false;
                return Success;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                // Any exception is reported to App Center, the busy flag is cleared, and Success
                // is returned as it stood when the failure happened.
                addNewLocationViewModel.IsBusy = false;
                return Success;
            }
        }
    }
}
