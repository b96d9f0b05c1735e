/*
 * Writes the outcome of a mosquito inspection back to ArcGIS feature tables. It saves the next
 * scheduled action date and symbology of the inspected location, sets the symbology and next
 * inspection date of a preselected point, and updates the on-hand quantity of a product in the
 * current vehicle's inventory. Each method branches on AppSetting.IsOffline: offline it edits a
 * local geodatabase table or goes through Common.EditFeature, and online it edits a service
 * feature table and then calls ApplyEditsAsync. saveNextActionDate reads isSymbologyTreatRequired,
 * so that flag must be set before the call. UpdateInventory fills tempStartingBalance and
 * tempendingbalance before it awaits UpdateTransaction.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    #region Methods
    /// <summary>
    /// Returns true when there is nothing to save: no LOCTYPE value, or a type other than PT, PL or
    /// LN. Otherwise it returns the outcome of the edit. It returns false in other cases, for
    /// example when QAObjectId is not positive or no date picker matches. The location type is read
    /// from the ObjAttributesValueDictionary member, while the selected feature is read from the
    /// objAttributesValueDictionary parameter.
    /// </summary>
    private async Task<bool> saveNextActionDate(Dictionary<string, object> objAttributesValueDictionary)
    {
        bool isSave = false;
        try
        {
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
            {
                string locType = ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE].ToString();
                
                string LayerName = string.Empty;
                if (locType == "PT" || locType == "PL" || locType == "LN")
                {

                    string LocationLayerNameStr = string.Empty;
                    // When the caller passed a selected feature, its table's DisplayName decides
                    // the layer. In each of the three sub-branches the result equals that
                    // DisplayName, because the matching case assigns the constant it was just
                    // compared equal to.
                    if (objAttributesValueDictionary.ContainsKey("SelectedArcGISFeature") && objAttributesValueDictionary["SelectedArcGISFeature"] != null)
                    {
                        var locationFeature = (objAttributesValueDictionary["SelectedArcGISFeature"] as ArcGISFeature);
                        LocationLayerNameStr = locationFeature.FeatureTable.DisplayName.ToString();
                        if (locType == "PT")
                        {
                            if (LocationLayerNameStr == AppSetting.Layers.PointLocation)
                            {

                                LayerName = AppSetting.Layers.PointLocation;
                            }
                            else
                            {

                                LayerName = LocationLayerNameStr;
                            }
                        }
                        else if (locType == "PL")
                        {
                            if (LocationLayerNameStr == AppSetting.Layers.PolygonLocation)
                            {

                                LayerName = AppSetting.Layers.PolygonLocation;
                            }
                            else
                            {

                                LayerName = LocationLayerNameStr;
                            }
                        }
                        else
                        {
                            if (LocationLayerNameStr == AppSetting.Layers.LineLocation)
                            {

                                LayerName = AppSetting.Layers.LineLocation;
                            }
                            else
                            {

                                LayerName = LocationLayerNameStr;
                            }
                        }

                    }
                    else if(locType == "PT")
                    {
                        // Without a selected feature, the layer falls back to the configured
                        // point, polygon or line location layer for PT, PL or LN.
                        LayerName = AppSetting.Layers.PointLocation;
                    }
                    else if (locType == "PL")
                    {
                        LayerName = AppSetting.Layers.PolygonLocation;
                    }
                    else
                    {
                        LayerName = AppSetting.Layers.LineLocation;
                    }

                    // Nothing is queried or saved unless QAObjectId is positive; otherwise isSave
                    // keeps its false start value.
                    if (QAObjectId > 0)
                    {
                        string objId = string.Empty;
                        // A positive LPObjectIdKey value in the member dictionary takes precedence
                        // over QAObjectId as the object ID to edit. Because either source is
                        // positive here, objId is positive on both paths.
                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LPObjectIdKey) && ObjAttributesValueDictionary[AppSetting.Field.LPObjectIdKey] != null && Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.LPObjectIdKey].ToString()) > 0)
                        {
                            objId = ObjAttributesValueDictionary[AppSetting.Field.LPObjectIdKey].ToString();
                        }
                        else
                        {
                            objId = QAObjectId.ToString();
                        }

                        if (Convert.ToInt32(objId) > 0)
                        {
                            var featureLayer = await Common.GetFeatureLayerByName(LayerName, WebMapModel.Webmap);


                            Esri.ArcGISRuntime.Data.ServiceFeatureTable FeatureTable = null;
                            QueryParameters Params = new QueryParameters();
                            // The query selects one record by object ID, so objId 42 gives a where
                            // clause of the ObjectId field name followed by "= 42". Geometry is
                            // skipped because only attributes change.
                            Params.WhereClause = $"{AppSetting.Field.ObjectId} = {Convert.ToInt32(objId)}";
                            Params.ReturnGeometry = false;
                            FeatureQueryResult result = null;
                            if (AppSetting.IsOffline)
                            {
                                // Offline, the feature comes from this layer's table in the
                                // offline map area's geodatabase.
                                var featureTableLocation = await Common.GetGeoDatabaseTableName(LayerName, AppSetting.OfflineMapArea);
                                result = await featureTableLocation.QueryFeaturesAsync(Params);
                            }
                            else
                            {
                                // Online, results are loaded by PopulateFromServiceAsync into the
                                // table found by name, with all out fields and without clearing
                                // its cache. The later UpdateFeatureAsync and ApplyEditsAsync
                                // calls go to FeatureTable, which is taken from the layer's
                                // FeatureTable.
                                FeatureTable = (Esri.ArcGISRuntime.Data.ServiceFeatureTable)featureLayer.FeatureTable;
                                var serviceFeatureTable = await Common.GetServiceFeatureTableByName(LayerName, WebMapModel.Webmap);
                                result = await serviceFeatureTable.PopulateFromServiceAsync(Params, false, new[] { "*" });
                            }

                            var controls = new List<CustomDateTimePicker>();

                            // Only direct children of MainFormLayout are examined, and the type is
                            // matched by its class name. A picker is kept when its ClassId marks
                            // it as the NEXTACTIONDATESCHEDULED date field.
                            foreach (var control in MainFormLayout.Children)
                            {
                                if (control.GetType().Name == "CustomDateTimePicker")
                                {
                                    var pickerControl = ((CustomDateTimePicker)control);
                                    if (pickerControl.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True" || pickerControl.ClassId == "NEXTACTIONDATESCHEDULED-Date-True-True")
                                    {
                                        controls.Add((CustomDateTimePicker)control);
                                    }
                                }
                            }

                            // Without a matching picker nothing is written and isSave stays false.
                            if (controls.Count > 0)
                            {
                                DateTime today = DateTime.Now;
                                // CH2 starts at the current date and time. Since controls is
                                // non-empty here, the loop below replaces it, so the last matching
                                // picker in child order supplies the date.
                                CustomDateTimePicker CH2 = new CustomDateTimePicker(false) { DateValue = today, TimeValue = new TimeSpan(today.Hour, today.Minute, today.Second), FormatValue = "hh:mm tt" };

                                foreach (var OBJ in controls)
                                {
                                    CH2 = OBJ;
                                }

                                DateTime DT = CH2.DateValue;
                                // The picker's date part and its TimeValue are combined; a picker
                                // date with TimeValue 08:30:00 gives that day at 08:30.
                                DateTime NextLocalDateTime = new DateTime(DT.Year, DT.Month, DT.Day);
                                NextLocalDateTime = NextLocalDateTime.Add(CH2.TimeValue);
                                // Formatting and reparsing with the current culture yields a
                                // DateTime whose Kind is Unspecified.
                                string dtStrNext = NextLocalDateTime.ToString();
                                NextLocalDateTime = Convert.ToDateTime(dtStrNext);
                                // ToUniversalTime treats an Unspecified value as local time, so
                                // 08:30 on a device at UTC-5 is stored as 13:30 UTC.
                                DateTime UtcNextDateTime = NextLocalDateTime.ToUniversalTime();
                                // AttributeValue mirrors the attribute changes so the offline path
                                // can pass them to Common.EditFeature.
                                Dictionary<string, object> AttributeValue = new Dictionary<string, object>();
                                foreach (ArcGISFeature FeaturesInfo in result)
                                {
                                    // Loading the feature makes all of its attributes available
                                    // before they are read and changed.
                                    await FeaturesInfo.LoadAsync();

                                    FeaturesInfo.Attributes[AppSetting.Field.NEXTACTIONDATESCHEDULED] = UtcNextDateTime;
                                    AttributeValue.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED, UtcNextDateTime);
                                    // A feature whose Active attribute reads False is marked
                                    // INACTIVE first. The TREAT and NONE branches below overwrite
                                    // that mark, and only the final branch leaves it in place.
                                    if (FeaturesInfo.Attributes[AppSetting.Field.Active].ToString() == "False")
                                    {
                                        FeaturesInfo.Attributes[AppSetting.Field.Symbology] = "INACTIVE";
                                    }
                                    // When treatment is required, the symbology becomes TREAT. The
                                    // next action date written above is then cleared to null in
                                    // the feature, in AttributeValue and in the parameter
                                    // dictionary.
                                    if (isSymbologyTreatRequired)
                                    {
                                        FeaturesInfo.Attributes[AppSetting.Field.Symbology] = "TREAT";
                                        AttributeValue.Add(AppSetting.Field.Symbology, "TREAT");
                                        objAttributesValueDictionary[AppSetting.Field.Symbology] = "TREAT";

                                        FeaturesInfo.Attributes[AppSetting.Field.NEXTACTIONDATESCHEDULED] = null;
                                        AttributeValue[AppSetting.Field.NEXTACTIONDATESCHEDULED] = null;
                                        objAttributesValueDictionary[AppSetting.Field.NEXTACTIONDATESCHEDULED] = null;
                                    }
                                    else if (NextLocalDateTime.Date > today.Date)
                                    {
                                        // The comparison is the chosen local date against today's
                                        // local date, so only a later day counts as future and
                                        // gets NONE.
                                        FeaturesInfo.Attributes[AppSetting.Field.Symbology] = "NONE";
                                        AttributeValue.Add(AppSetting.Field.Symbology, "NONE");
                                        // The NONE result is recorded in the
                                        // ObjAttributesValueDictionary member, whereas TREAT above
                                        // is recorded in the parameter dictionary.
                                        ObjAttributesValueDictionary[AppSetting.Field.Symbology] = "NONE";
                                    }
                                    else
                                    {
                                        // For a date today or earlier, an existing symbology other
                                        // than INACTIVE is replaced with
                                        // AppSetting.Field.ActionInUpperCase. A null symbology is
                                        // left unchanged.
                                        if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED) && FeaturesInfo.Attributes[AppSetting.Field.Symbology] != null && FeaturesInfo.Attributes[AppSetting.Field.Symbology].ToString() != "INACTIVE")
                                        {
                                            FeaturesInfo.Attributes[AppSetting.Field.Symbology] = AppSetting.Field.ActionInUpperCase;
                                        }
                                    }
                                    if (AppSetting.IsOffline)
                                    {
                                        // Offline, the edit goes through Common.EditFeature with
                                        // AttributeValue and the method returns on the first
                                        // matched feature, so ApplyEditsAsync is never reached.
                                        // FeatureTable is only assigned online, so this return
                                        // must stay before UpdateFeatureAsync. The symbology set on
                                        // the feature object is copied into AttributeValue.
                                        if (FeaturesInfo.Attributes.ContainsKey(AppSetting.Field.Symbology))
                                        {
                                            AttributeValue[AppSetting.Field.Symbology] = FeaturesInfo.Attributes[AppSetting.Field.Symbology];
                                        }
                                        // The result of Common.EditFeature becomes this method's
                                        // result. Returning here skips the reset of
                                        // isSymbologyTreatRequired near the end of the method.
                                        return await Common.EditFeature(Convert.ToInt32(objId), true, DeleteImageList, ObjImageFilePath,
                                        AttributeValue, LayerName, null);
                                    }
                                    // Online, each feature edit is staged in FeatureTable and sent
                                    // in one ApplyEditsAsync call after the loop.
                                    await FeatureTable.UpdateFeatureAsync(FeaturesInfo);
                                }
                                IReadOnlyList<EditResult> serviceGeodatabaseChanges = await FeatureTable.ApplyEditsAsync();
                                foreach (EditResult featureEditResult in serviceGeodatabaseChanges)
                                {
                                    // isSave ends as the outcome of the last EditResult, and an
                                    // empty result list leaves it false. An error whose message
                                    // contains the unsupported file size or type text still counts
                                    // as saved.
                                    if (featureEditResult.CompletedWithErrors && !featureEditResult.Error.Message.Contains("Error performing upload operation, File size or type not supported for this service"))
                                    {
                                        isSave = false;
                                    }
                                    else
                                    {
                                        isSave = true;
                                    }
                                }
                            }
                            else
                            {
                                isSave = true;
                            }
                        }


                    }
                }
                else
                {
                    isSave = true;
                }
            }
            else
            {
                isSave = true;
            }


            // Resetting the flag makes TREAT apply to a single save.
            isSymbologyTreatRequired = false;

            return isSave;
        }
        catch (Exception e)
        {
            // The failure is reported to App Center Crashes and the flag is reset. isSave is
            // returned as it stood when the exception occurred.
            Crashes.TrackError(e);
            isSymbologyTreatRequired = false;
            return isSave;

        }
    }
    /// <summary>
    /// Runs as async void, so callers cannot await it, and its errors are only written to the
    /// console. It gives AppSetting.pointSymbFeature the symbology NONE and a next inspection date
    /// based on nextInsDate. Each of these fields is written only when the feature already has it.
    /// </summary>
    private async void changePointSymbology()
    {
        try
        {
            ArcGISFeature selectedfeature = (ArcGISFeature)AppSetting.pointSymbFeature;
            await selectedfeature.LoadAsync();
            Dictionary<string, object> attriDic = new Dictionary<string, object>();

            if (selectedfeature.Attributes.ContainsKey(AppSetting.Field.Symbology))
            {
                attriDic.Add(AppSetting.Field.Symbology, "NONE");
            }
            if (selectedfeature.Attributes.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
            {
                if (selectedfeature.Attributes.ContainsKey(AppSetting.Field.LARVINSPECTINTERVAL) && selectedfeature.Attributes[AppSetting.Field.LARVINSPECTINTERVAL] != null)
                {
                    attriDic.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED, nextInsDate.AddDays(Convert.ToDouble(selectedfeature.Attributes[AppSetting.Field.LARVINSPECTINTERVAL])));
                }
                else
                {
                    attriDic.Add(AppSetting.Field.NEXTACTIONDATESCHEDULED, nextInsDate);
                }
            }

            // The changes go into the in-memory feature for the online path, and attriDic carries
            // them for the offline path.
            foreach (var item in attriDic)
            {
                selectedfeature.Attributes[item.Key] = item.Value;
            }
            // The table comes from AppSetting.pointSymbFeatureLayer and is used only when online.
            ServiceFeatureTable serviceFeatureTable = AppSetting.pointSymbFeatureLayer.FeatureTable as ServiceFeatureTable;
            if (AppSetting.IsOffline)
            {
                // Offline, the edit is written by object ID to the point location layer, with
                // false and no image lists or paths.
                await Common.EditFeature(Convert.ToInt32(selectedfeature.Attributes[AppSetting.Field.ObjectId]), false, null, null, attriDic, AppSetting.Layers.PointLocation, null);
            }
            else
            {
                await serviceFeatureTable.UpdateFeatureAsync(selectedfeature);
                await serviceFeatureTable.ApplyEditsAsync();
            }


        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
    }
    /// <summary>
    /// Adjusts QTY on the inventory row whose PRODUCT matches attributes and whose INVLOC matches
    /// AppSetting.VehicleName, then records a transaction through UpdateTransaction. If OldProduct
    /// is present, OldQTY is returned to the old product's row and QTY is taken from the new one.
    /// Otherwise the same row gets OldQTY back and QTY taken, so only the difference is applied.
    /// The method returns UpdateTransaction's result, or false when that call is not reached.
    /// </summary>
    private async Task<bool> UpdateInventory(Dictionary<string, object> attributes, string TreatedGUID)
    {
        var layer = WebMapModel.Webmap;

        bool success = false;
        try
        {
            // The balances are reset so that a row that is not found or not changed leaves them at
            // their default of 0, not at values from an earlier call.
            tempStartingBalance = default;
            tempendingbalance = default;
            QueryParameters queryParams = new QueryParameters();

            // Single quotes are doubled for the SQL string literals, so a value A'B becomes
            // 'A''B'. A null VehicleName makes the INVLOC literal empty.
            queryParams.WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes[AppSetting.Field.PRODUCT].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + @"'";
            queryParams.ReturnGeometry = false;

            if (AppSetting.IsOffline)
            {
                // Offline edits go to the local geodatabase table and take effect through
                // UpdateFeatureAsync, so this branch has no ApplyEditsAsync.
                var table = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventory, AppSetting.OfflineMapArea);
                if (attributes.ContainsKey("OldProduct"))
                {
                    var oldQueryParams = new QueryParameters();
                    oldQueryParams.WhereClause = AppSetting.Field.PRODUCT + "= '" + attributes["OldProduct"].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + @"'";
                    oldQueryParams.ReturnGeometry = false;

                    var oldqueryResult = (await table.QueryFeaturesAsync(oldQueryParams)).ToList();

                    foreach (var ft in oldqueryResult)
                    {
                        var FeaturesInfo = ((ArcGISFeature)ft);
                        await FeaturesInfo.LoadAsync();
                        // The old product's QTY is increased by OldQTY, so 50 on hand with OldQTY
                        // 5 gives 55. The row is still passed to UpdateFeatureAsync when the
                        // condition fails.
                        if (attributes.ContainsKey("OldQTY") && !string.IsNullOrEmpty(attributes["OldQTY"].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                        {
                            double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]));
                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                        }

                        await table.UpdateFeatureAsync(FeaturesInfo);

                    }

                    var queryResult = (await table.QueryFeaturesAsync(queryParams)).ToList();
                    foreach (var ft in queryResult)
                    {
                        var FeaturesInfo = ((ArcGISFeature)ft);
                        await FeaturesInfo.LoadAsync();
                        if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null && attributes.ContainsKey(AppSetting.Field.QTY))
                        {
                            // For the new product, tempStartingBalance holds QTY before and
                            // tempendingbalance holds it after subtracting the entered amount, so
                            // 100 minus 10 gives 90.
                            tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                            double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                            tempendingbalance = endingBalance;
                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                        }

                        await table.UpdateFeatureAsync(FeaturesInfo);

                    }
                    // UpdateTransaction runs after the loops whatever rows were found, including
                    // when no inventory row matched.
                    success = await UpdateTransaction(attributes, TreatedGUID);
                }
                else
                {
                    var queryResult = (await table.QueryFeaturesAsync(queryParams)).ToList();
                    foreach (var ft in queryResult)
                    {
                        var FeaturesInfo = ((ArcGISFeature)ft);
                        await FeaturesInfo.LoadAsync();
                        // For the same product the row gets stock plus OldQTY minus QTY, so 100 +
                        // 5 - 8 = 97 and only the change of 3 is taken. attributes must hold an
                        // OldQTY entry here.
                        if (!string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null && attributes.ContainsKey(AppSetting.Field.QTY))
                        {
                            //old QTY + qty - newqty
                            tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                            double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                            tempendingbalance = endingBalance;
                            FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                        }

                        await table.UpdateFeatureAsync(FeaturesInfo);

                    }
                    success = await UpdateTransaction(attributes, TreatedGUID);
                }
            }
            else
            {
                // Online, the product inventory table comes from the web map; if it is not found,
                // nothing is edited and false is returned.
                ServiceFeatureTable ProductInventoryFeatureTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventory, null);
                if (ProductInventoryFeatureTable != null)
                {
                    if (attributes.ContainsKey("OldProduct"))
                    {
                        var oldQueryParams = new QueryParameters();
                        oldQueryParams.WhereClause = AppSetting.Field.PRODUCT + " = '" + attributes["OldProduct"].ToString().Replace("'", "''") + "' AND " + AppSetting.Field.INVLOC + " ='" + AppSetting.VehicleName?.Replace("'", "''") + "'";
                        oldQueryParams.ReturnGeometry = false;

                        // LoadAll returns every field, so QTY can be read from the queried
                        // features.
                        var oldqueryResult = (await ProductInventoryFeatureTable.QueryFeaturesAsync(oldQueryParams, QueryFeatureFields.LoadAll)).ToList();


                        foreach (var ft in oldqueryResult)
                        {
                            var FeaturesInfo = ((ArcGISFeature)ft);
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey("OldQTY") && !string.IsNullOrEmpty(attributes["OldQTY"].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                            {
                                double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]));
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                            }

                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);

                        }

                        var queryResult = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll)).ToList();

                        foreach (var ft in queryResult)
                        {
                            var FeaturesInfo = ((ArcGISFeature)ft);
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                            {
                                tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                tempendingbalance = endingBalance;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                            }

                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);

                        }
                        // The edits to both products' rows are sent together in one
                        // ApplyEditsAsync call.
                        var serviceGeodatabaseChanges = await ProductInventoryFeatureTable.ApplyEditsAsync();
                        // UpdateTransaction runs once, when every result completed without errors.
                        // If ApplyEditsAsync returns no results, it never runs and success stays
                        // false.
                        if (serviceGeodatabaseChanges.Count > 0 && !serviceGeodatabaseChanges.Any(featureEditResult => featureEditResult.CompletedWithErrors))
                        {
                            success = await UpdateTransaction(attributes, TreatedGUID);
                        }
                    }
                    else
                    {
                        var queryResult = (await ProductInventoryFeatureTable.QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll)).ToList();

                        foreach (var ft in queryResult)
                        {
                            var FeaturesInfo = ((ArcGISFeature)ft);
                            await FeaturesInfo.LoadAsync();
                            if (attributes.ContainsKey(AppSetting.Field.QTY) && !string.IsNullOrEmpty(attributes[AppSetting.Field.QTY].ToString()) && FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY).ToString() != null)
                            {
                                //old QTY + qty - newqty
                                tempStartingBalance = (double)Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY));
                                double endingBalance = (double)(Convert.ToDecimal(FeaturesInfo.GetAttributeValue(AppSetting.Field.QTY)) + Convert.ToDecimal(attributes["OldQTY"]) - Convert.ToDecimal(attributes[AppSetting.Field.QTY].ToString()));
                                tempendingbalance = endingBalance;
                                FeaturesInfo.Attributes[AppSetting.Field.QTY] = endingBalance;
                            }

                            await ProductInventoryFeatureTable.UpdateFeatureAsync(FeaturesInfo);

                        }
                        // Only the current product's row was edited, so this call sends that
                        // single change.
                        var serviceGeodatabaseChanges = await ProductInventoryFeatureTable.ApplyEditsAsync();
                        // UpdateTransaction is awaited once for each EditResult without errors.
                        // success ends as the outcome of the last result, so a failed edit
                        // followed by a successful one still returns true.
                        foreach (EditResult featureEditResult in serviceGeodatabaseChanges)
                        {
                            if (featureEditResult.CompletedWithErrors)
                            {
                                success = false;
                            }
                            else
                            {
                                success = await UpdateTransaction(attributes, TreatedGUID);
                            }
                        }
                    }
                }
            }


            return success;
        }
        catch (Exception ex)
        {
            // The error is reported to App Center Crashes, and recordActivityViewModel.IsBusy is
            // set to false only on this failure path. success is returned as it stood.
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            return success;
        }
    }
    #endregion
}
