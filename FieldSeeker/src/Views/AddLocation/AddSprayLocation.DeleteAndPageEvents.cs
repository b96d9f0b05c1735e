/*
 * Deletes a spray or barrier treatment record from this page and handles the page's lifecycle and
 * button events. A delete finds the Treatment features whose global id matches the record's
 * treatment id. For each one it deletes the linked product inventory transactions and calls
 * Common.AddInventoryProduct with that treatment's attributes, then deletes the treatments and
 * finally the selected feature itself. Each step goes through geodatabase tables when
 * AppSetting.IsOffline is set, or through service tables whose edits are applied one table at a
 * time. OnAppearing picks the barrier or ULV layout and layers, uses the FeaturesMode entry of
 * ObjAttributesValueDictionary to fill zones and choose which grids show, then sets the
 * acres/hectares flag, the defaults and the form binding. The Cancel, Apply, Delete and Edit
 * handlers share fields such as Featuresmode, IsUpdate and EdittableFlag.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    #region delete

    /// <summary>
    /// Runs only when the view model is not busy, EdittableFlag is true and the user confirms the
    /// dialog. Every failure path clears IsBusy before returning, so the busy indicator does not
    /// stay on.
    /// </summary>
    public async void DeleteInformation()
    {
        if (!addNewLocationViewModel.IsBusy && EdittableFlag)
        {
            // This message is replaced by whichever outcome below is reached before any alert
            // shows it.
            this.AlertMessage = "Service request deleted successfully.".ToString();
            try
            {
                if (await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel"))
                {
                    //Start the busy indicator
                    addNewLocationViewModel.IsBusy = true;

                    ServiceFeatureTable treatmentServiceTable = null;
                    GeodatabaseFeatureTable treatmentGeoTable = null;
                    GeodatabaseFeatureTable transactionGeoTable = null;
                    ServiceFeatureTable transactionTable = null;

                    QueryParameters treatmentQueryParams = new();
                    // Only one pair of table variables is filled, chosen by AppSetting.IsOffline.
                    // The same flag selects the branch at every later step, so the other pair
                    // stays null and is never used.
                    if (AppSetting.IsOffline)
                    {
                        treatmentGeoTable =
                            await Common.GetGeoDatabaseTableName(AppSetting.Layers.Treatment, AppSetting.OfflineMapArea);
                        transactionGeoTable = await Common.GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                    }
                    else
                    {
                        treatmentServiceTable =
                            await Common.GetServiceFeatureTableByName(AppSetting.Layers.Treatment,
                                WebMapModel.Webmap);
                        transactionTable = await Common.GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);
                    }

                    // The stored treatment id is parsed as a Guid and written back in hyphenated
                    // form inside braces and UPPER(). A value that is not a valid Guid throws
                    // FormatException, and a missing key throws KeyNotFoundException; both land in
                    // the catch block below.
                    treatmentQueryParams.WhereClause = AppSetting.Field.GlobalId + " = UPPER('{" + new System.Guid(ObjAttributesValueDictionary[AppSetting.Field.TreatId].ToString()).ToString() + "}')";
                    FeatureQueryResult featuresTreatment = null;
                    IReadOnlyList<EditResult> editRes = null;
                    if (AppSetting.IsOffline)
                    {
                        featuresTreatment = await treatmentGeoTable.QueryFeaturesAsync(treatmentQueryParams);
                    }
                    else
                    {
                        // Online queries load all fields, so the attribute dictionary copied for
                        // AddInventoryProduct below holds every field of the treatment.
                        featuresTreatment = await treatmentServiceTable.QueryFeaturesAsync(treatmentQueryParams, QueryFeatureFields.LoadAll);
                    }

                    // The results are materialised into a list because the same features are
                    // looped over first and then deleted together as one batch.
                    var featureTreatData = featuresTreatment.ToList();
                    foreach (var treatmentItem in featureTreatData)
                    {
                        QueryParameters transactionQuery = new();
                        // A transaction belongs to a treatment when its TreatId field holds that
                        // treatment's GlobalId, formatted the same way as the treatment query
                        // above.
                        transactionQuery.WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new System.Guid(treatmentItem.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')";
                        FeatureQueryResult transactionFeatures;
                        if (AppSetting.IsOffline)
                        {
                            transactionFeatures = await transactionGeoTable.QueryFeaturesAsync(transactionQuery);
                            // Offline, the deletes go straight to the geodatabase table, with no
                            // apply step and no result check.
                            await transactionGeoTable.DeleteFeaturesAsync(transactionFeatures);
                        }
                        else
                        {
                            transactionFeatures = await transactionTable.QueryFeaturesAsync(transactionQuery, QueryFeatureFields.LoadAll);
                            await transactionTable.DeleteFeaturesAsync(transactionFeatures);
                            // Online, ApplyEditsAsync pushes the pending transaction deletes. The
                            // first result with errors shows the failure alert and stops, leaving
                            // the treatments and the feature in place while transaction deletes
                            // already applied for earlier treatments stay applied.
                            var transactionEdits = await transactionTable.ApplyEditsAsync();
                            foreach (EditResult result in transactionEdits)
                            {
                                if (result.CompletedWithErrors)
                                {
                                    AlertMessage = "Feature not deleted successfully.".ToString();
                                    await DisplayAlert("Info!", AlertMessage, "OK");
                                    addNewLocationViewModel.IsBusy = false;
                                    return;
                                }
                            }
                        }

                        // A copy of the treatment's attributes is passed, with null as the second
                        // argument. A false result aborts the whole delete even though this
                        // treatment's transactions are already deleted.
                        var result1 = await Common.AddInventoryProduct(new Dictionary<string, object>(treatmentItem.Attributes), null);
                        if (!result1)
                        {
                            AlertMessage = "Feature not deleted successfully.".ToString();
                            await DisplayAlert("Info!", AlertMessage, "OK");
                            addNewLocationViewModel.IsBusy = false;
                            return;
                        }
                    }

                    // Treatments are deleted only after the loop finished, that is, after every
                    // treatment's transactions were deleted and every inventory call returned
                    // true.
                    if (AppSetting.IsOffline)
                    {
                        await treatmentGeoTable.DeleteFeaturesAsync(featureTreatData);
                    }
                    else
                    {
                        await treatmentServiceTable.DeleteFeaturesAsync(featureTreatData);
                        editRes = await treatmentServiceTable.ApplyEditsAsync();
                        foreach (EditResult result in editRes)
                        {
                            if (result.CompletedWithErrors)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                                await DisplayAlert("Info!", AlertMessage, "OK");
                                addNewLocationViewModel.IsBusy = false;
                                return;
                            }
                        }
                    }

                    // The selected feature itself is deleted last, by its object id. Offline this
                    // goes through Common.DeleteFeature with the layer's name, and a false result
                    // only changes the message shown.
                    if (AppSetting.IsOffline)
                    {
                        // The layer comes from the "SelectedFeatureLayer" entry using an as-cast,
                        // so an entry of another type gives null here.
                        FeatureLayer? featureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                        var result = await Common.DeleteFeature(Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]), featureLayer.Name);
                        if (!result)
                        {
                            AlertMessage = "Feature not deleted successfully.".ToString();
                        }
                        else
                        {
                            AlertMessage = "Feature deleted successfully.".ToString();
                            Common.IsRecordDeleted = true;
                        }

                        await DisplayAlert("Info!", AlertMessage, "OK");
                    }
                    else
                    {
                        this.SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;
                        // The features are queried from the table found by the layer's name in the
                        // web map, but they are deleted and applied through the layer's own table
                        // cast to ServiceFeatureTable.
                        var ObjServiceFeatureTable = (ServiceFeatureTable)SelectedFeatureLayer.FeatureTable;
                        var queryParams = new QueryParameters();
                        queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
                        var features = await (await Common.GetServiceFeatureTableByName(SelectedFeatureLayer.Name.ToString(), WebMapModel.Webmap)).QueryFeaturesAsync(queryParams, QueryFeatureFields.LoadAll);

                        await ObjServiceFeatureTable.DeleteFeaturesAsync(features);
                        IReadOnlyList<EditResult> results = await ObjServiceFeatureTable.ApplyEditsAsync();
                        // One alert is shown per edit result, so several matching features give
                        // several alerts and no results give none. Common.IsRecordDeleted is set
                        // as soon as any result succeeds.
                        foreach (EditResult result in results)
                        {
                            if (result.CompletedWithErrors)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                            }
                            else
                            {
                                AlertMessage = "Feature deleted successfully.".ToString();
                                Common.IsRecordDeleted = true;
                            }

                            await DisplayAlert("Info!", AlertMessage, "OK");
                        }
                    }

                    //Stop the busy indicator
                    addNewLocationViewModel.IsBusy = false;


                    // The page is popped on both paths once the final step finishes, even when
                    // that step reported errors.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported to App Center crash tracking, clears IsBusy and shows
                // its message, and the page stays open. This covers bad ids, failed queries and
                // failed table lookups.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                //Stop the busy indicator
                addNewLocationViewModel.IsBusy = false;
                Common.DisplayExceptionMessage(ex.Message);
            }
        }
    }

    #endregion delete

    #region Override Events

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        IsUpdate = false;

        // Barrier mode loads the barrier products, shows the quantity unit picker and hides fog
        // hours, spray miles and flow rate. Every other type is treated as ULV, which hides
        // treatment length instead. primaryLayer is TreatmentArea in both cases; only
        // secondaryLayer differs.
        if (_newLocationType == NewLocationType.BarrierLocation)
        {
            this.Title = "Barrier";

            await GetBarrierProductList();
            TxtTotalFogHours.IsVisible = false;
            TxtTotalSprayMiles.IsVisible = false;
            TxtFlowRate.IsVisible = false;
            QuantityUnitPicker.IsVisible = true;
            TxtQtyUnit.IsVisible = false;
            primaryLayer = AppSetting.Layers.TreatmentArea;
            secondaryLayer = AppSetting.Layers.BarrierSpray;
        }
        else
        {
            this.Title = "ULV";
            await GetUlvProductList();

            TxtTreatmentLength.IsVisible = false;
            TreatLengthUnitPicker.IsVisible = false;
            TxtQtyUnit.IsVisible = false;
            primaryLayer = AppSetting.Layers.TreatmentArea;
            secondaryLayer = AppSetting.Layers.TreatmentArea;
        }

        // IsInfoMode becomes true only when FeaturesMode equals Create. A missing or null entry
        // leaves it unchanged.
        if (this.ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
        {
            IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() ? true : false;
        }
        // The mode string selects one of three layouts: Create, ListMode or Information. Any other
        // value leaves the visibility of the grids untouched.
        if (this.ObjAttributesValueDictionary != null && this.ObjAttributesValueDictionary.Count > 0 && ObjAttributesValueDictionary.ContainsKey("FeaturesMode"))
        {
            this.Featuresmode = ObjAttributesValueDictionary["FeaturesMode"].ToString();

            if (this.Featuresmode == AppConstant.FeaturesMode.Create.ToString())
            {
                // In Create mode both zones are found from the new feature's geometry, and
                // ZoneArea is copied to AppSetting for use elsewhere.
                if (this.ObjAttributesValueDictionary["FeatureGeometry"] != null)
                {
                    // Zone 2
                    TxtZone2.Text =
                        Common.GetCurrentZone2Spatial(ObjAttributesValueDictionary["FeatureGeometry"] as Geometry);

                    // Zone 1
                    this.TxtZone.Text = ZoneArea = Common.GetCurrentZoneSpatial(
                        this.ObjAttributesValueDictionary["FeatureGeometry"] as Geometry);
                    AppSetting.ZoneArea = ZoneArea;
                    // Only the displayed text is cut to 25 characters; ZoneArea and
                    // AppSetting.ZoneArea keep the full value. For example, a 30-character zone
                    // shows its first 25 characters.
                    if (TxtZone.Text.Length > 25)
                    {
                        TxtZone.Text = ZoneArea.Substring(0, 25);
                    }

                    if (ZoneArea == string.Empty)
                    {
                        // The alert is not awaited, so the rest of the setup keeps running while
                        // it is on screen.
                        _ = DisplayAlert("Info!", "Location will be created without Zone/Map Area", "OK");
                    }
                }

                IsNavigation = false;
                this.SubmitGrid.IsVisible = true;
                this.ExpanderVisibility.IsVisible = false;
            }
            else if (this.Featuresmode == AppConstant.FeaturesMode.ListMode.ToString())
            {
                // List mode reads both zones from the stored attributes instead of the geometry,
                // and a missing or null value shows as empty text.
                IsNavigation = true;
                this.SubmitGrid.IsVisible = true;
                this.ExpanderVisibility.IsVisible = false;

                if (this.ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone))
                {
                    TxtZone.Text = this.ObjAttributesValueDictionary[AppSetting.Field.Zone]?.ToString() ?? "";
                }

                if (this.ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone2))
                {
                    TxtZone2.Text = this.ObjAttributesValueDictionary[AppSetting.Field.Zone2]?.ToString() ?? "";
                }
            }
            else if (this.Featuresmode == AppConstant.FeaturesMode.Information.ToString())
            {
                IsUpdate = false;
                var theme = Application.Current.RequestedTheme;

                this.SubmitGrid.IsVisible = false;
                NavigationPage.SetHasBackButton(this, true);
                this.ExpanderVisibility.IsVisible = true;
                this.DeleteFrameVisibility.IsVisible = true;

                DateTime startDate = DateTime.Now.Date;
                // The stored end time is treated as a DateTimeOffset and converted to local time
                // before its date is compared with today's.
                DateTime endDate =
                    ((DateTimeOffset?)ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME])?.DateTime
                    .ToLocalTime() ?? DateTime.MinValue;
                // Only the date parts are compared, so a treatment ending at any time today stays
                // editable and one that ended yesterday, or has no end date, does not.
                if (startDate <= endDate.Date)
                {
                    this.EditFormFrameVisibility.IsVisible = true;
                }
                else
                {
                    this.EditFormFrameVisibility.IsVisible = false;
                }
            }
        }

        // The flag is decided from the Treatment table's fields before the defaults are set, so
        // the defaults fill the hectares when the table has both TREATACRES and TREATHECTARES.
        // Defaults (units, length and area) are set before the form is bound.
        AppSetting.TreatAcresHectaresBothPresent = (await Common.GetFieldsByLayerName(AppSetting.Layers.Treatment, WebMapModel.Webmap))?.Count(f => f.Name.ToLower() == AppSetting.Field.TreatAcresInUpperCase.ToLower() || f.Name.ToLower() == AppSetting.Field.TreatHectaresInUpperCase.ToLower()) == 2;

        // The defaults are set before BindForm runs, so the form shows them once it is bound.
        this.setDafaultData();

        this.BindForm();
    }

    #region Cancel Button
    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        PopPage();
    }

    private async void PopPage()
    {
        // Viewing in Information mode with no edits pops the page at once. In any other case the
        // user is asked to confirm only when IsUpdate is true, and choosing Cancel keeps the page
        // open.
        if ((this.Featuresmode == AppConstant.FeaturesMode.Information.ToString() && !IsUpdate))
        {
            await Navigation.PopAsync();
        }
        else
        {
            bool check = true;
            if (IsUpdate)
                check = await DisplayAlert("Info!", "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
            if (check)
                await Navigation.PopAsync();
        }
    }
    #endregion Cancel Button

    #region Apply Button
    private async void ApplyButton_Clicked(object sender, EventArgs e)
    {
        // SaveFeaturesData is started without being awaited, so this handler returns at once.
        SaveFeaturesData();
    }
    #endregion Apply Button

    private async void DeleteButton_Clicked(object sender, EventArgs e)
    {
        if (EdittableFlag)
        {
            // DeleteInformation checks EdittableFlag again itself. It is not awaited, so this
            // handler returns while the delete continues in the background.
            DeleteInformation();
        }
        else
        {
            await DisplayAlert("Info!","You are not allowed to delete this feature","OK");
        }
    }

    private async void EditButton_Clicked(object sender, TappedEventArgs e)
    {
        // Editing enables the whole form and replaces the back button with the submit grid.
        this.isEditMode = true;
        IsFirstTime = false;
        IsAvailableInInfoMode = false;
        this.MainFormStackLayout.IsEnabled = true;
        this.SetAppThemeColor(BackgroundColorProperty, Color.FromArgb("#F9F9FC"), Color.FromArgb("#212121"));
        if (isEditMode)
        {
            NavigationPage.SetHasBackButton(this, false);
            this.SubmitGrid.IsVisible = true;
            this.ExpanderVisibility.IsVisible = false;
        }

        EnableDataFormControls(MainFormStackLayout, true);

        // In Information mode the product stays locked, and the quantity is locked too whenever
        // the product field is visible.
        if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
        {
            TxtProduct.IsEnabled = false;
            if (TxtProduct.IsVisible)
                TxtQty.IsEnabled = false;
        }

        // When no products were loaded, the page closes after the alert, so editing cannot go on
        // without a product list.
        if (GetAllProductList == null || GetAllProductList.Count <= 0)
        {
            await DisplayAlert("Info!", "No ULV products exist in inventory.Please Contact Administrator.", "OK");
            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Only the image source changes with the expander state, with a light and a dark variant each;
    /// both states request a 30 by 30 size.
    /// </summary>
    private void dynamicFloater_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
    {
        if (dynamicFloater.IsExpanded)
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
            this.expanderImage.HeightRequest = 30;
            this.expanderImage.WidthRequest = 30;
        }
        else
        {
            expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
            this.expanderImage.HeightRequest = 30;
            this.expanderImage.WidthRequest = 30;
        }
    }
    #endregion Override Events
}
