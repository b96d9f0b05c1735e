/*
 * Validates the spray-location form and builds two attribute dictionaries: one for a treatment
 * record and one for a linked ULV or barrier-spray record. It then routes them by the mode stored
 * under "FeaturesMode". In both branches the treatment-form layout fills the Treatment record, but
 * the variable names swap: it is attributes for ULVLocation and SecondaryAttributes otherwise.
 * Create mode only fills the shared FeaturesSubmitModel, list mode inserts a Treatment feature and
 * then the linked record, and Information mode updates existing rows through SaveData. SaveData
 * writes offline or online and, for Treatment, updates inventory and logs the activity.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.UI.Controls;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping.Labeling;
using Esri.ArcGISRuntime.UI.Editing;
using Esri.ArcGISRuntime.Tasks.NetworkAnalysis;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Helpers;
using FieldSeeker.Enums;
using Microsoft.AppCenter.Crashes;
namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    /// <summary>
    /// An async void handler, so every exception is caught below rather than returned to a caller.
    /// Validation failures and null form results return early and leave the page open. Every other
    /// path clears IsBusy and pops the page, whether the save succeeded or only an alert was shown.
    /// </summary>
    public async void SaveFeaturesData()
    {
        try
        {
            // Set before validation, so it stays true even when the method returns on missing
            // input.
            IsUpdate = true;

            if (_newLocationType == NewLocationType.ULVLocation)
            {
                if (EquipmentPicker.SelectedIndex <= 0 || ProductPicker.SelectedIndex <= 0 || string.IsNullOrEmpty(TxtQty.Text) || string.IsNullOrEmpty(TxtTotalFogHours.Text) || string.IsNullOrEmpty(TxtFlowRate.Text) || string.IsNullOrEmpty(TxtTreatedAcres.Text))
                {
                    await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                    return;
                }
                // The treatment form becomes the Treatment record and the main form the secondary
                // ULV record. On a null result this method shows nothing itself and simply stops.
                var attributes = await GetDataFromLayout(TreatMentFormLayout);
                if (attributes == null)
                    return;

                var SecondaryAttributes = await GetDataFromLayout(MainFormLayout);
                if (SecondaryAttributes == null)
                    return;

                if (attributes != null && SecondaryAttributes != null)
                {
                    addNewLocationViewModel.IsBusy = true;

                    // The validation above ensured these two indexes are above 0, so their Items
                    // lookups are in range.
                    string equipmentType = EquipmentPicker.Items[EquipmentPicker.SelectedIndex];
                    string product = ProductPicker.Items[ProductPicker.SelectedIndex];
                    string qtyUNIT = QuantityUnitPicker.Items[QuantityUnitPicker.SelectedIndex];
                    string Vehicletype = AppSetting.VehicleLabelName;

                    // Dictionary.Add throws ArgumentException if the form dictionary already holds
                    // the key, and that exception ends in the catch block with the page still
                    // open.
                    attributes.Add(AppSetting.Field.StartDateTimeKey, StartDate());

                    if (!string.IsNullOrEmpty(TxtZone.Text))
                    {
                        attributes.Add(AppSetting.Field.Zone, TxtZone.Text);
                    }

                    if (!string.IsNullOrEmpty(TxtZone2.Text))
                    {
                        attributes.Add(AppSetting.Field.Zone2, TxtZone2.Text);
                    }

                    attributes.Add(AppSetting.Field.EquipTypeKeyInUpperCase, equipmentType);
                    attributes.Add(AppSetting.Field.PRODUCT, product);
                    attributes.Add(AppSetting.Field.TreatmentHoursInUpperCase, Convert.ToDouble(TxtTotalFogHours.Text));
                    attributes.Add(AppSetting.Field.TreatmentLengthInUpperCase, Convert.ToDouble(TxtTotalSprayMiles.Text));
                    attributes.Add(AppSetting.Field.FlowRate, Convert.ToDouble(TxtFlowRate.Text));
                    attributes.Add(AppSetting.Field.QTY, Convert.ToDouble(TxtQty.Text));
                    attributes.Add(AppSetting.Field.QTYUNIT, qtyUNIT);
                    attributes.Add(AppSetting.Field.ENDDATETIME, EndDate());
                    // The ULV activity label is a fixed string; the barrier branch writes "Barrier
                    // spray" into the same field.
                    attributes.Add(AppSetting.Field.ActivityKeyInUpperCase, "ULV");
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);

                    // The route name is copied only in list mode. This check reads the
                    // Featuresmode field, while the branch below reads the "FeaturesMode"
                    // dictionary entry.
                    if (Featuresmode == AppConstant.FeaturesMode.ListMode.ToString())
                    {
                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ROUTENAMEKey))
                            attributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.ROUTENAMEKey].ToString());
                    }

                    // Comments entered on the main form are copied as text onto the Treatment
                    // record, so both records carry them.
                    if (SecondaryAttributes.ContainsKey(AppSetting.Field.Comments))
                    {
                        attributes.Add(AppSetting.Field.Comments, SecondaryAttributes[AppSetting.Field.Comments].ToString());
                    }

                    // The value stored depends on AppSetting.MeasureMentType, compared
                    // case-insensitively against "US" and "Metric". With any other setting no
                    // TreatAcres field is added.
                    double treatAcres = Convert.ToDouble(TxtTreatedAcres.Text.ToString());

                    if ((AppSetting.MeasureMentType).ToLower() == ("US").ToLower())
                    {
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, treatAcres);
                    }
                    if ((AppSetting.MeasureMentType).ToLower() == ("Metric").ToLower())
                    {
                        // Metric input is taken as hectares and multiplied by acres per hectare:
                        // 10 entered gives about 24.7105 acres.
                        treatAcres = treatAcres * 2.47105382829999;
                        attributes.Add(AppSetting.Field.TreatAcresInUpperCase, treatAcres);

                        if (AppSetting.TreatAcresHectaresBothPresent)
                        {

                            // When the schema holds both fields, the acres field goes back to the
                            // entered number (24.7105 / 2.47105 gives 10), and the hectares
                            // textbox supplies TreatHectares.
                            treatAcres = treatAcres / 2.47105382829999;
                            attributes[AppSetting.Field.TreatAcresInUpperCase] = treatAcres;
                            var TreatHectares = Convert.ToDouble(TxtTreatedHectares.Text.ToString());
                            attributes.Add(AppSetting.Field.TreatHectaresInUpperCase, TreatHectares);
                        }
                    }

                    // TreatArea always takes the raw entered number, whatever conversion was
                    // applied to TreatAcres above.
                    attributes.Add(AppSetting.Field.TreatAreaInUpperCase, Convert.ToDouble(TxtTreatedAcres.Text));
                    // Indexing throws KeyNotFoundException if the context dictionary lacks
                    // "FeaturesMode"; the catch block handles it.
                    if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                    {
                        // Online, the Treatment service table is loaded and handed over with the
                        // model. Offline, FeatureServiceFeatureTable keeps whatever it held.
                        if (!AppSetting.IsOffline)
                        {
                            var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                            await ObjServiceFeatureTable.LoadAsync();
                            FeaturesSubmitModel.FeatureServiceFeatureTable = ObjServiceFeatureTable;
                        }

                        // Create mode writes nothing to a table in this method. It only fills the
                        // shared FeaturesSubmitModel with the geometry, both dictionaries and both
                        // layer names, and the page is then popped.
                        FeaturesSubmitModel.FeatureGeometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                        FeaturesSubmitModel.FeatureQueryParameters = null;
                        FeaturesSubmitModel.FeatureAtteributesDictionary = attributes;
                        FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary = SecondaryAttributes;
                        FeaturesSubmitModel.FeatureMode = AppConstant.FeaturesMode.Create.ToString();
                        FeaturesSubmitModel.LayerName = AppSetting.Layers.Treatment;
                        FeaturesSubmitModel.SecondaryLayerName = secondaryLayer;
                    }
                    else
                    {
                        if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.ListMode.ToString())
                        {
                            // The selected list item's GlobalId links the new treatment to it. new
                            // Guid throws FormatException if the stored text is not a GUID.
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString() != null)
                            {
                                attributes.Add(AppSetting.Field.UlvRoutedInUpperCase, new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()));
                            }

                            Geometry FeatureGeometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                            Boolean IsInsert = false;
                            string GlobalId = string.Empty;

                            // The offline insert reports the new GlobalId through
                            // AppSetting.GlobalID rather than a return value, so it is read right
                            // after the call.
                            if (AppSetting.IsOffline)
                            {
                                IsInsert = await Common.InsertFeatureData(attributes, FeatureGeometry, AppSetting.Layers.Treatment, null, null);
                                GlobalId = AppSetting.GlobalID;
                            }
                            else
                            {
                                // The feature is created at the center of the geometry's extent,
                                // so a line or area route is stored in Treatment as a single
                                // point.
                                var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);

                                //Place Point feature on map
                                var ObjFeature = (ArcGISFeature)ObjServiceFeatureTable.CreateFeature(attributes, FeatureGeometry.Extent.GetCenter());

                                // AddFeatureAsync only stages the feature; ApplyEditsAsync sends
                                // it to the service and returns one EditResult per edit.
                                await ObjServiceFeatureTable.AddFeatureAsync(ObjFeature);
                                var resultMapPoint = await ObjServiceFeatureTable.ApplyEditsAsync();
                                foreach (EditResult editResult in resultMapPoint)
                                {
                                    // A result counts as success unless it both reports
                                    // CompletedWithErrors and carries an Error. With several
                                    // results, the last successful one sets GlobalId.
                                    if (!editResult.CompletedWithErrors || (editResult.Error == null))
                                    {
                                        IsInsert = true;
                                        GlobalId = editResult.GlobalId;
                                    }
                                }
                            }

                            if (IsInsert)
                            {
                                // TreatId ties the secondary ULV record to the Treatment feature
                                // just inserted. The geometry goes along under FeatureGeomKey for
                                // AddBarrierOrULVData.
                                SecondaryAttributes.Add(AppSetting.Field.TreatId, new Guid(GlobalId));
                                SecondaryAttributes.Add(AppSetting.Field.FeatureGeomKey, ObjAttributesValueDictionary["FeatureGeometry"]);

                                // The ULV activity is logged only when the secondary insert also
                                // succeeds. A failure here leaves the Treatment feature already
                                // inserted.
                                if (await Common.AddBarrierOrULVData(attributes, SecondaryAttributes, secondaryLayer) == true)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.ULV);
                                    await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                }
                                else
                                    await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                            }
                            else
                                await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                        {
                            // One QueryParameters object is reused. Each WhereClause is set just
                            // before its awaited SaveData call, so the calls never overlap.
                            var queryParams = new QueryParameters();
                            queryParams.ReturnGeometry = false;

                            // Main-form edits update the TreatmentArea row named by the context's
                            // ObjectId; an empty dictionary skips that update.
                            if (SecondaryAttributes.Count > 0)
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.ObjectId].ToString();
                                // Round-tripping through Convert.ToInt32 keeps the clause numeric:
                                // the text "42" becomes the ObjectId field name followed by " =
                                // 42". Non-numeric text throws before any query runs.
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectID).ToString();
                                await SaveData(ObjectID, AppSetting.Layers.TreatmentArea, SecondaryAttributes, queryParams);
                            }

                            // The Treatment row is found by object id when the context holds
                            // TreatObjID, otherwise by the GlobalId stored under TreatId.
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.TreatObjID))
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.TreatObjID].ToString();
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectID).ToString();
                                await SaveData(ObjectID, AppSetting.Layers.Treatment, attributes, queryParams);
                            }
                            else
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.TreatId].ToString();
                                // Guid.ToString() gives lowercase hyphenated hex, which is wrapped
                                // in braces inside UPPER in the clause. The same GUID text is
                                // passed to SaveData as objectId.
                                queryParams.WhereClause = AppSetting.Field.GlobalId + " = UPPER('{" + new Guid(ObjectID).ToString() + "}')";
                                await SaveData(ObjectID, AppSetting.Layers.Treatment, attributes, queryParams);
                            }
                        }
                    }
                }
            }
            else
            {
                // Barrier validation also requires a quantity unit and a treatment length, but not
                // fog hours, flow rate or treated acres.
                if (EquipmentPicker.SelectedIndex <= 0 || ProductPicker.SelectedIndex <= 0 || string.IsNullOrEmpty(TxtQty.Text) || QuantityUnitPicker.SelectedIndex <= 0 || string.IsNullOrEmpty(TxtTreatmentLength.Text))
                {
                    await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                    return;
                }
                // Here the treatment form fills SecondaryAttributes, the Treatment record, and the
                // main form fills attributes, the BarrierSpray record.
                var SecondaryAttributes = await GetDataFromLayout(TreatMentFormLayout);
                if (SecondaryAttributes == null)
                    return;

                var attributes = await GetDataFromLayout(MainFormLayout);
                if (attributes == null)
                    return;

                // As in the ULV branch, a null form result returns above before PopAsync, so the
                // page stays open.
                if (SecondaryAttributes != null && attributes != null)
                {
                    addNewLocationViewModel.IsBusy = true;

                    string equipmentType = EquipmentPicker.Items[EquipmentPicker.SelectedIndex];
                    string product = ProductPicker.Items[ProductPicker.SelectedIndex];
                    string treatLengthUNIT = TreatLengthUnitPicker.Items[TreatLengthUnitPicker.SelectedIndex];
                    string qtyUNIT = QuantityUnitPicker.Items[QuantityUnitPicker.SelectedIndex];
                    string Vehicletype = AppSetting.VehicleLabelName;

                    SecondaryAttributes.Add(AppSetting.Field.StartDateTimeKey, StartDate());

                    if (!string.IsNullOrEmpty(TxtZone.Text))
                    {
                        SecondaryAttributes.Add(AppSetting.Field.Zone, TxtZone.Text);
                    }

                    if (!string.IsNullOrEmpty(TxtZone2.Text))
                    {
                        SecondaryAttributes.Add(AppSetting.Field.Zone2, TxtZone2.Text);
                    }

                    SecondaryAttributes.Add(AppSetting.Field.EquipTypeKeyInUpperCase, equipmentType);
                    SecondaryAttributes.Add(AppSetting.Field.PRODUCT, product);
                    SecondaryAttributes.Add(AppSetting.Field.QTY, Convert.ToDouble(TxtQty.Text));
                    SecondaryAttributes.Add(AppSetting.Field.QTYUNIT, qtyUNIT);
                    // Barrier treated acres are stored as entered, with no metric conversion.
                    // Hectares are added only when the schema has both fields.
                    SecondaryAttributes.Add(AppSetting.Field.TreatAcresInUpperCase, Convert.ToDouble(TxtTreatedAcres.Text));

                    if (AppSetting.TreatAcresHectaresBothPresent)
                    {
                        SecondaryAttributes.Add(AppSetting.Field.TreatHectaresInUpperCase, Convert.ToDouble(TxtTreatedHectares.Text));
                    }

                    SecondaryAttributes.Add(AppSetting.Field.TreatmentLengthInUpperCase, Convert.ToDouble(TxtTreatmentLength.Text));
                    SecondaryAttributes.Add(AppSetting.Field.TreatmentLengthUnitsKeyInUpperCase, treatLengthUNIT);
                    SecondaryAttributes.Add(AppSetting.Field.ENDDATETIME, EndDate());
                    SecondaryAttributes.Add(AppSetting.Field.ActivityKeyInUpperCase, "Barrier spray");

                    SecondaryAttributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);

                    if (Featuresmode == AppConstant.FeaturesMode.ListMode.ToString())
                    {
                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ROUTENAMEKey))
                            SecondaryAttributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.ROUTENAMEKey].ToString());
                    }

                    // Comments move from the main-form barrier record onto the Treatment record.
                    if (attributes.ContainsKey(AppSetting.Field.Comments))
                    {
                        SecondaryAttributes.Add(AppSetting.Field.Comments, attributes[AppSetting.Field.Comments].ToString());
                    }

                    // TreatArea takes the entered acres, and AREAUNIT reuses the treatment-length
                    // unit picker's text.
                    SecondaryAttributes.Add(AppSetting.Field.TreatAreaInUpperCase, Convert.ToDouble(TxtTreatedAcres.Text));
                    SecondaryAttributes.Add(AppSetting.Field.AREAUNIT, treatLengthUNIT);

                    // Stages the model as the ULV branch does, with the Treatment dictionary as
                    // primary and BarrierSpray as the secondary layer.
                    if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString())
                    {
                        if (!AppSetting.IsOffline)
                        {
                            var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                            await ObjServiceFeatureTable.LoadAsync();
                            FeaturesSubmitModel.FeatureServiceFeatureTable = ObjServiceFeatureTable;
                        }

                        FeaturesSubmitModel.FeatureGeometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                        FeaturesSubmitModel.FeatureQueryParameters = null;
                        FeaturesSubmitModel.FeatureAtteributesDictionary = SecondaryAttributes;
                        FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary = attributes;
                        FeaturesSubmitModel.FeatureMode = AppConstant.FeaturesMode.Create.ToString();
                        FeaturesSubmitModel.LayerName = AppSetting.Layers.Treatment;
                        FeaturesSubmitModel.SecondaryLayerName = AppSetting.Layers.BarrierSpray;
                    }
                    else
                    {
                        if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.ListMode.ToString())
                        {
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString() != null)
                            {
                                // BarrierRouted links the new Treatment feature to the selected
                                // list item's GlobalId.
                                SecondaryAttributes.Add(AppSetting.Field.BarrierRoutedKeyInUpperCase, new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()));
                            }

                            Geometry FeatureGeometry = ObjAttributesValueDictionary["FeatureGeometry"] as Geometry;
                            Boolean IsInsert = false;
                            string GlobalId = string.Empty;
                            if (AppSetting.IsOffline)
                            {
                                IsInsert = await Common.InsertFeatureData(SecondaryAttributes, FeatureGeometry, AppSetting.Layers.Treatment, null, null);
                                GlobalId = AppSetting.GlobalID;
                            }
                            else
                            {
                                // Same single-point insert at the extent center as the ULV branch,
                                // with the same success test on each edit result.
                                var ObjServiceFeatureTable = await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);

                                //Place Point feature on map
                                var ObjFeature = (ArcGISFeature)ObjServiceFeatureTable.CreateFeature(SecondaryAttributes, FeatureGeometry.Extent.GetCenter());

                                await ObjServiceFeatureTable.AddFeatureAsync(ObjFeature);
                                var resultMapPoint = await ObjServiceFeatureTable.ApplyEditsAsync();
                                foreach (EditResult editResult in resultMapPoint)
                                {
                                    if (!editResult.CompletedWithErrors || (editResult.Error == null))
                                    {
                                        IsInsert = true;
                                        GlobalId = editResult.GlobalId;
                                    }
                                }
                            }

                            if (IsInsert)
                            {
                                // TreatId on the barrier record points at the Treatment feature
                                // just inserted.
                                attributes.Add(AppSetting.Field.TreatId, new Guid(GlobalId));
                                attributes.Add(AppSetting.Field.FeatureGeomKey, ObjAttributesValueDictionary["FeatureGeometry"]);

                                // The Treatment record is passed first and the barrier record
                                // second, the same order as the ULV call.
                                if (await Common.AddBarrierOrULVData(SecondaryAttributes, attributes, AppSetting.Layers.BarrierSpray) == true)
                                {
                                    await Common.TrackActivityLogDataAsync(new ContentView(), ActivityTrackType.BARRIER);
                                    await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                                }
                                else
                                {
                                    await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                                }
                            }
                            else
                                await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                        else if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                        {
                            var queryParams = new QueryParameters();
                            queryParams.ReturnGeometry = false;

                            // Main-form edits update the BarrierSpray row by ObjectId; the
                            // Treatment row is then found as in the ULV branch.
                            if (attributes.Count > 0)
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.ObjectId].ToString();
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectID).ToString();
                                await SaveData(ObjectID, AppSetting.Layers.BarrierSpray, attributes, queryParams);
                            }

                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.TreatObjID))
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.TreatObjID].ToString();
                                queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjectID).ToString();
                                await SaveData(ObjectID, AppSetting.Layers.Treatment, SecondaryAttributes, queryParams);
                            }
                            else
                            {
                                string ObjectID = ObjAttributesValueDictionary[AppSetting.Field.TreatId].ToString();
                                queryParams.WhereClause = AppSetting.Field.GlobalId + " = UPPER('{" + new Guid(ObjectID).ToString() + "}')";
                                await SaveData(ObjectID, AppSetting.Layers.Treatment, SecondaryAttributes, queryParams);
                            }
                        }
                    }
                }
            }

            // Reached after every completed branch, including ones that only showed a failure
            // alert, so the page closes in those cases too.
            addNewLocationViewModel.IsBusy = false;
            await Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            // The error goes to App Center and is shown to the user. IsBusy is cleared and the
            // page stays open with its inputs.
            Crashes.TrackError(ex);
            addNewLocationViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }
    /// <summary>
    /// Updates rows of layerName: offline through Common.EditFeature keyed by the integer object
    /// id, online by querying with queryParams and overwriting every attribute in the dictionary.
    /// Only Treatment saves go on to inventory updates, activity logging and the refresh flag.
    /// Other layers show an alert only on failure.
    /// </summary>
    async Task SaveData(string objectId, string layerName, Dictionary<string, object> attributes, QueryParameters queryParams)
    {
        if (AppSetting.IsOffline)
        {
            Dictionary<string, string> names = new Dictionary<string, string>();
            // An empty names map and null arguments are passed. objectId must parse as an integer,
            // or Convert.ToInt32 throws to the caller's catch.
            var isEdited = await Common.EditFeature(Convert.ToInt32(objectId), false, null, names, attributes, layerName, null);
            if (!isEdited)
            {
                await DisplayAlert("Info!", "Feature not updated successfully.", "OK");
            }
            else
            {
                if (layerName == AppSetting.Layers.Treatment)
                {
                    // Offline, inventory is keyed by whatever AppSetting.GlobalID currently holds,
                    // not by a value returned from EditFeature.
                    if (await UpdateInventoryProduct(attributes, AppSetting.GlobalID))
                    {
                        // BarrierLocation logs a BARRIER activity; every other location type logs
                        // ULV.
                        var Id = _newLocationType == NewLocationType.BarrierLocation ? (int)ActivityTrackType.BARRIER : (int)ActivityTrackType.ULV;
                        await Common.TrackActivityLogDataAsync(new ContentView(), (ActivityTrackType)Id);

                        await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                        // IsToRefreshReviewTodaysWork is raised only after both the edit and the
                        // inventory update succeed.
                        Common.IsToRefreshReviewTodaysWork = true;
                    }
                    else
                    {
                        await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                    }
                }
            }
        }
        else
        {
            // Edits are staged and applied on the feature layer's own table, while the rows are
            // read through a second table looked up from the web map.
            FeatureLayer ObjFeatureLayer = await Common.GetFeatureLayerByName(layerName, null);
            ServiceFeatureTable ObjServiceFeatureTable = (ServiceFeatureTable)ObjFeatureLayer.FeatureTable;
            var ObjTable = await Common.GetServiceFeatureTableByName(layerName, WebMapModel.Webmap);
            // clearCache false and outFields "*" fetch every field of each row matching the where
            // clause.
            var features = await ObjTable.PopulateFromServiceAsync(queryParams, false, new[] { "*" });
            foreach (ArcGISFeature FeaturesInfo in features)
            {
                // Each feature is loaded before its attributes are overwritten with every key and
                // value from the dictionary.
                await FeaturesInfo.LoadAsync();
                foreach (var d in attributes)
                {
                    FeaturesInfo.Attributes[d.Key] = d.Value;
                }
                await ObjServiceFeatureTable.UpdateFeatureAsync(FeaturesInfo);
            }
            // One ApplyEditsAsync sends all staged updates. Each result is handled on its own, so
            // several matching rows can produce several alerts.
            var resultMapPoint = await ObjServiceFeatureTable.ApplyEditsAsync();
            foreach (EditResult result in resultMapPoint)
            {
                // Failure is reported only when a result both flags CompletedWithErrors and
                // carries an Error, the inverse of the success test used for inserts.
                if (result.CompletedWithErrors && (result.Error != null))
                {
                    await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                }
                else
                {
                    if (layerName == AppSetting.Layers.Treatment)
                    {
                        // The indexer throws KeyNotFoundException if PRODUCT is absent; both
                        // callers add it to every dictionary sent to Treatment. When the product
                        // differs from OldProduct, the old product's inventory is updated before
                        // the new one.
                        if (attributes[AppSetting.Field.PRODUCT].ToString() != OldProduct)
                        {
                            await UpdateInventoryOldProduct(attributes, result.GlobalId);
                        }

                        // Online, inventory is keyed by the GlobalId from this edit result.
                        var IsEdited = await UpdateInventoryProduct(attributes, result.GlobalId);
                        if (IsEdited)
                        {
                            var ID = _newLocationType == NewLocationType.BarrierLocation ? (int)ActivityTrackType.BARRIER : (int)ActivityTrackType.ULV;
                            await Common.TrackActivityLogDataAsync(new ContentView(), (ActivityTrackType)ID);
                            await DisplayAlert("Info!", "Feature saved successfully.", "OK");
                            Common.IsToRefreshReviewTodaysWork = true;
                        }
                        else
                        {
                            await DisplayAlert("Info!", "Feature not saved successfully.", "OK");
                        }
                    }
                }
            }
        }
    }
}
