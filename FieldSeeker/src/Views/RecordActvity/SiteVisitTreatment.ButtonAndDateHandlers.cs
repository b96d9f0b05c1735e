/*
 * Runs the treatment form's buttons and its start and finish date and time pickers on the
 * site-visit page. Button events drive cancel, product calculator, submit and delete. The
 * calculator round trip sends the current product, quantity and area unit to
 * ProductCalculatorPage, which reports back through OnSiteVisitCalculation to fill the form and
 * update the rate limits. validationForSave checks the area and the rate against those limits;
 * each warning, once accepted, is not asked again while its flag stays set. Most handlers set the
 * shared IsUpdate flag, which OnAppearing clears and which Cancel reads to decide whether to warn
 * about losing input.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.ProductCalculator;
using FieldSeeker.Views.ReviewTodayWork;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using System.ComponentModel;
using static FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Cleared before the confirmation prompt, so it stays false even when the user chooses
        // Cancel and remains on the page.
        AppSetting.IsTreatmentDrawSave = false;
        // IsUpdate is true only after some handler saw a user edit since OnAppearing last ran;
        // without edits the page just closes.
        if (IsUpdate)
        {
            if (await DisplayAlert("Warning!", "All your input data will be lost. Do you want to continue?", "Continue", "Cancel"))
            {
                try
                {
                    // Collects every CustomEntryField in the form so the following loops can pick
                    // fields out by the part of ClassId before the first '-', e.g. a ClassId of
                    // "QTY-3" gives "QTY".
                    List<CustomEntryField> Clist = new();
                    foreach (View item in MainFormLayout.Children)
                    {
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            Clist.Add((CustomEntryField)item);
                        }
                    }
                    List<CustomEntryField> TreatAreaList = new();
                    foreach (CustomEntryField Control in Clist)
                    {
                        if (Control.ClassId.ToString().Split('-')[0] == AppSetting.Field.TreatAcresInUpperCase)
                        {
                            TreatAreaList.Add(Control);
                        }
                    }
                    List<CustomEntryField> QtyList = new();
                    foreach (CustomEntryField Control in Clist)
                    {
                        if (Control.ClassId.ToString().Split('-')[0] == AppSetting.Field.QTY)
                        {
                            QtyList.Add(Control);
                        }
                    }
                    List<CustomPicker> AreaUnitList = new();
                    foreach (View item in MainFormLayout.Children)
                    {
                        if (item.GetType().Name == "CustomPicker")
                        {
                            CustomPicker control = (CustomPicker)item;
                            if (control.ClassId.ToString().Split('-')[0] == AppSetting.Field.AREAUNIT)
                            {
                                AreaUnitList.Add(control);
                            }
                        }
                    }
                    // Only the first matching control of each kind is detached. Detaching before
                    // ResetDataForm means text or selection changes made while the form is cleared
                    // do not reach these recalculation handlers.
                    if (TreatAreaList.Count > 0)
                    {
                        TreatAreaList[0].TextChanged -= OnTreatAreaTextChanged;
                    }
                    if (QtyList.Count > 0)
                    {
                        QtyList[0].TextChanged -= OnQtyTextChanged;
                    }
                    if (AreaUnitList.Count > 0)
                    {
                        AreaUnitList[0].SelectionChanged -= AreaUnitPicker_SelectedIndexChanged;
                    }

                    ResetDataForm(MainFormStackLayout);
                    await Navigation.PopAsync();
                }
                catch (Exception ex)
                {
                    // A failure while clearing is only logged, and the page then stays open
                    // because PopAsync is never reached.
                    Crashes.TrackError(ex);
                }
            }
            else
            {
                // The user declined, so the page and its input are kept.
                return;
            }
        }
        else
        {
            await Navigation.PopAsync();
        }


    }
    private void SubmitButton_Clicked(object sender, EventArgs e)
    {
        SaveFeaturesData();

    }
    /// <summary>
    /// Returns true when saving may go on. Both warnings can be overridden by the user, and an
    /// accepted warning is not shown again while its flag stays set. Any exception is logged and
    /// turns the result into false.
    /// </summary>
    private async Task<bool> validationForSave(Dictionary<string, object> attributes)
    {
        bool isValid = true;
        try
        {
            if (attributes.ContainsKey(AppSetting.Field.TreatAreaInUpperCase))
            {
                string treatedAreaInAcres;
                // An AREAUNIT of exactly "acre" keeps TreatedArea as it is. Any other unit, or a
                // missing one, multiplies it by 43560 and rounds to 15 decimals. For example, 0.5
                // becomes 21780.
                if (attributes.ContainsKey(AppSetting.Field.AREAUNIT) && attributes[AppSetting.Field.AREAUNIT].ToString() == "acre")
                {
                    treatedAreaInAcres = TreatedArea.ToString();
                }
                else
                {
                    treatedAreaInAcres = Math.Round(Convert.ToDouble(TreatedArea) * 43560, 15).ToString();
                }
                // Warns only when the converted value is positive and smaller than the TREATAREA
                // attribute. A zero or negative converted value skips the warning.
                if (!IsGreaterAreaWarning && Convert.ToDouble(treatedAreaInAcres) > 0 && Convert.ToDouble(treatedAreaInAcres) < Convert.ToDouble(attributes[AppSetting.Field.TreatAreaInUpperCase]))
                {
                    bool Result = await DisplayAlert("Warning!", "Entered area is more than location area  " + treatedAreaInAcres + attributes[AppSetting.Field.AREAUNIT], "Continue", "Cancel");
                    // Continue sets IsGreaterAreaWarning so this prompt is skipped on later calls.
                    // Cancel makes the method return false.
                    if (Result) { IsGreaterAreaWarning = true; } else { isValid = false; }
                }

                if (isValid)
                {
                    decimal treatedAcres = Convert.ToDecimal(attributes[AppSetting.Field.TreatAreaInUpperCase]);
                    // The rate is the quantity divided by the TREATAREA attribute. With qty 10 and
                    // an area of 4 the rate is 2.5. A zero area throws DivideByZeroException,
                    // which the catch below turns into false.
                    decimal value = Convert.ToDecimal(qty) / treatedAcres;

                    if (!IsQtyWarningCheckOverridden)
                    {
                        // The low bound is compared with the unrounded rate and the high bound
                        // with the rate rounded to 4 places. With Lowrangeval 1 and Highrangeval
                        // 2, a rate of 2.5 raises the prompt, and so does 0.8.
                        if (value < Convert.ToDecimal(Lowrangeval) || Convert.ToDecimal(Highrangeval) < Math.Round(value, 4))
                        {
                            bool Result = await DisplayAlert("Warning!", "Rate is out of range, Do you still want to save treatment ", "Continue", "Cancel");
                            if (Result) { IsQtyWarningCheckOverridden = true; } else { isValid = false; }
                        }
                    }
                }
            }


            return isValid;
        }
        catch (Exception e)
        {
            Crashes.TrackError(e);
        }
        return false;
    }
    private void ProductCalculator_Clicked(object sender, EventArgs e)
    {
        CalculateAreaTreatedDetails();
    }

    /// <summary>
    /// Opens ProductCalculatorPage with the form's current values. Results come back through
    /// OnSiteVisitCalculation, which is subscribed just before the page is pushed.
    /// </summary>
    public async void CalculateAreaTreatedDetails()
    {
        try
        {
            // While the form is being loaded (isLoading), programmatic changes do not mark the
            // form as edited.
            if (!isLoading)
            {
                IsUpdate = true;
            }
            if (ProductPicker != null)
            {
                if (ProductPicker.SelectedItem != null)
                {
                    // Products are matched by case-insensitive text against GetULVProductList. A
                    // ULV product stops here before anything is sent to the calculator.
                    foreach (ProductInventory prd in GetULVProductList)
                    {
                        if (prd.PRODUCT.ToString().ToLower() == ProductPicker.SelectedItem.ToString().ToLower())
                        {
                            await DisplayAlert("Info!", "Product Calculator isn't supported for ULV products", "Ok");
                            return;
                        }
                    }
                    // Picks out every CustomPicker whose ClassId prefix is AREAUNIT. Only the
                    // first one is used below, for AreaTreatedUnit.
                    List<IView> Custom = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomPicker").ToList();
                    List<CustomPicker> picker = new();
                    foreach (var item in Custom)
                    {
                        CustomPicker control = item as CustomPicker;

                        if (control.ClassId.ToString().Split('-')[0] == AppSetting.Field.AREAUNIT)
                        {
                            picker.Add(control);
                        }
                    }
                    var product = ProductPicker.Items[ProductPicker.SelectedIndex].Trim();
                    var Custom1 = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField");
                    var inputdata = new Dictionary<string, object>();
                    foreach (var item in Custom1)
                    {
                        CustomEntryField control = item as CustomEntryField;

                        // Here the prefixes are lowercased before matching, so "QTY-1" and "qty-1"
                        // both go to QuantityUsed. The quantity-unit entry is disabled once its
                        // value has been sent.
                        switch (control.ClassId.ToString().Split('-')[0].ToLower())
                        {
                            case "qty":
                                inputdata.Add("QuantityUsed", control.Text);
                                break;
                            case "qtyunit":
                                inputdata.Add("QuantityUnit", control.Text);
                                control.IsEnabled = false;
                                break;
                            default:
                                break;
                        }
                    }
                    inputdata.Add("Product", product);
                    // AreaTreated is always sent as null. The calculator may return an area, which
                    // OnSiteVisitCalculation writes into the treatarea field.
                    inputdata.Add("AreaTreated", null);
                    if (picker != null)
                    {
                        inputdata.Add("AreaTreatedUnit", picker[0].SelectedItem);
                    }
                    ProductCalculatorPage productCalculator = new ProductCalculatorPage(inputdata);
                    productCalculator.OnSiteVisitCalculation += OnSiteVisitCalculation;
                    await Navigation.PushAsync(productCalculator);
                }
                else
                {
                    // With no product selected, the prompt appears only after products have loaded
                    // and only outside info mode; otherwise the call does nothing.
                    if (isProductLoading)
                    {
                        if (!IsInfoMode)
                        {
                            await DisplayAlert("Info!", "Please select a product", "OK");
                        }

                    }
                }

            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex); return;
        }
    }
    /// <summary>
    /// Receives the calculator's results. Nothing, not even the rate limits, is applied unless a
    /// non-null Product is present and ProductPicker exists.
    /// </summary>
    private void OnSiteVisitCalculation(object sender, Dictionary<string, object> ResponseData)
    {
        try
        {
            if (!isLoading)
            {
                IsUpdate = true;
            }
            if (ResponseData.ContainsKey("Product") && ResponseData["Product"] != null && ProductPicker != null)
            {
                // IndexOf returns -1 for a product name not in the picker's items, which leaves
                // the picker with no selection.
                ProductPicker.SelectedIndex = ProductPicker.Items.IndexOf(ResponseData["Product"].ToString());
                if (ResponseData.ContainsKey("AreaTreatedUnit") && ResponseData["AreaTreatedUnit"] != null && AreaUnitPicker != null)
                {
                    AreaUnitPicker.SelectedIndex = AreaUnitPicker.Items.IndexOf(ResponseData["AreaTreatedUnit"].ToString());
                    // If the unit isn't found and SelectedItem becomes null, the previous
                    // selectedAreaUnit is kept.
                    selectedAreaUnit = AreaUnitPicker.SelectedItem ?? selectedAreaUnit;
                }

                if (MainFormLayout != null && MainFormLayout.Children.Count > 0)
                {
                    var Custom = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField");
                    foreach (var item in Custom)
                    {
                        CustomEntryField control = item as CustomEntryField;

                        // Fields are matched by lowercase ClassId prefix. Only qty and treatarea
                        // are written, and only when the response has a non-null value for them.
                        switch (control.ClassId.ToString().Split('-')[0].ToLower())
                        {
                            case "qty":
                                if (ResponseData.ContainsKey("QuantityUsed") && ResponseData["QuantityUsed"] != null) { control.Text = ResponseData["QuantityUsed"].ToString(); }

                                break;

                            case "treatarea":
                                if (ResponseData.ContainsKey("AreaTreated") && ResponseData["AreaTreated"] != null) { control.Text = ResponseData["AreaTreated"].ToString(); }

                                break;

                            default:
                                break;
                        }

                    }
                    if (ResponseData.ContainsKey("QuantityUnit") && ResponseData["QuantityUnit"] != null)
                    {
                        CustomPicker QtyUnit = new CustomPicker();
                        List<IView> Custom2 = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomPicker").ToList();
                        // When several pickers have the QTYUNIT prefix, the last one in layout
                        // order wins. That picker gets the returned unit and is then disabled so
                        // the unit cannot be changed by hand.
                        foreach (var item in Custom2)
                        {
                            CustomPicker control = item as CustomPicker;

                            if (control.ClassId.ToString().Split('-')[0] == AppSetting.Field.QTYUNIT)
                            {
                                QtyUnit = control;
                            }
                        }
                        if (QtyUnit != null) { QtyUnit.SelectedItem = ResponseData["QuantityUnit"].ToString(); QtyUnit.IsEnabled = false; }
                    }

                }
                // The range limits used by validationForSave are replaced only by non-empty
                // values. Otherwise the earlier limits stay in force.
                if (ResponseData.ContainsKey("Highrangeval") && ResponseData["Highrangeval"] != null && ResponseData["Highrangeval"].ToString() != "") { Highrangeval = Convert.ToDouble(ResponseData["Highrangeval"]); }
                if (ResponseData.ContainsKey("Lowrangeval") && ResponseData["Lowrangeval"] != null && ResponseData["Lowrangeval"].ToString() != "") { Lowrangeval = Convert.ToDouble(ResponseData["Lowrangeval"]); }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
            return;
        }
    }
    /// <summary>
    /// Deletes the treatment found by ObjectId. AddInventoryProduct is run first, then its
    /// inventory transactions (TreatId equal to the treatment's GlobalId) are deleted, then the
    /// treatment itself. Any failure in the first two steps returns before the treatment is
    /// touched, and a failed inventory update before its transactions are. Online,
    /// each table's edits are pushed with ApplyEditsAsync. Offline, they stay in the local
    /// geodatabase.
    /// </summary>
    public async void DeleteInformation()
    {
        // The busy flag blocks a second delete while one is running. EdittableFlag is checked here
        // as well as in DeleteButton_Clicked.
        if (!recordActivityViewModel.IsBusy && EdittableFlag)
        {

            AlertMessage = "";
            try
            {
                if (await DisplayAlert("Info!", "Are you sure you want to delete feature?", "Delete", "Cancel"))
                {
                    recordActivityViewModel.IsBusy = true;
                    Esri.ArcGISRuntime.Data.QueryParameters queryParams = new Esri.ArcGISRuntime.Data.QueryParameters();
                    Esri.ArcGISRuntime.Data.ServiceFeatureTable treatmentTable = null;
                    GeodatabaseFeatureTable treatmentGeoTable = null;
                    GeodatabaseFeatureTable transactionGeoTable = null;
                    Esri.ArcGISRuntime.Data.ServiceFeatureTable myTable = null;
                    // Builds a filter on the stored ObjectId, e.g. "OBJECTID = 42" if the field
                    // name is OBJECTID. Convert.ToInt32 throws on a non-numeric value, and the
                    // outer catch handles it.
                    queryParams.WhereClause = AppSetting.Field.ObjectId + " = " + Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.ObjectId]).ToString();
                    FeatureQueryResult results;
                    if (AppSetting.IsOffline)
                    {
                        treatmentGeoTable = await GetGeoDatabaseTableName(AppSetting.Layers.Treatment, AppSetting.OfflineMapArea);
                        transactionGeoTable = await GetGeoDatabaseTableName(AppSetting.Layers.ProductInventoryTransactions, AppSetting.OfflineMapArea);
                        results = await treatmentGeoTable.QueryFeaturesAsync(queryParams);
                    }
                    else
                    {
                        treatmentTable = await GetServiceFeatureTableByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
                        myTable = await GetWebMapTable(AppSetting.Layers.ProductInventoryTransactions, null);
                        results = await treatmentTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                    }
                    if (results.Any())
                    {
                        foreach (Esri.ArcGISRuntime.Data.Feature feature in results)
                        {
                            // The same query object is reused for the transaction lookup. The
                            // treatment's GlobalId is normalised through Guid, wrapped in braces
                            // and compared with UPPER so that its text form matches TreatId.
                            queryParams.WhereClause = AppSetting.Field.TreatId + " = UPPER('{" + new Guid(feature.Attributes[AppSetting.Field.GlobalId].ToString()).ToString() + "}')";
                            var attrs = new Dictionary<string, object>(feature.Attributes);
                            // A copy of the attributes is passed, so AddInventoryProduct works on
                            // its own dictionary rather than on the feature's attribute
                            // collection.
                            var res = await AddInventoryProduct(attrs, null);
                            if (!res)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                                await DisplayAlert("Info!", AlertMessage, "OK");
                                recordActivityViewModel.IsBusy = false;
                                return;
                            }
                            FeatureQueryResult results1;
                            if (AppSetting.IsOffline)
                            {
                                results1 = await transactionGeoTable.QueryFeaturesAsync(queryParams);
                                await transactionGeoTable.DeleteFeaturesAsync(results1);
                            }
                            else
                            {
                                results1 = await myTable.QueryFeaturesAsync(queryParams, Esri.ArcGISRuntime.Data.QueryFeatureFields.LoadAll);
                                await myTable.DeleteFeaturesAsync(results1);
                                var Editresult1 = await myTable.ApplyEditsAsync();
                                // Every edit result is checked. The first failure shows the
                                // message and returns, leaving the treatment itself in place.
                                foreach (Esri.ArcGISRuntime.Data.EditResult edit in Editresult1)
                                {
                                    if (edit.CompletedWithErrors)
                                    {
                                        AlertMessage = "Feature not deleted successfully.".ToString();
                                        await DisplayAlert("Info!", AlertMessage, "OK");
                                        recordActivityViewModel.IsBusy = false;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // results is deleted even when the query found nothing, in which case there is
                    // nothing to remove.
                    if (AppSetting.IsOffline)
                    {
                        await treatmentGeoTable.DeleteFeaturesAsync(results);
                    }
                    else
                    {
                        await treatmentTable.DeleteFeaturesAsync(results);
                        var Editresult = await treatmentTable.ApplyEditsAsync();
                        foreach (Esri.ArcGISRuntime.Data.EditResult edit in Editresult)
                        {
                            if (edit.CompletedWithErrors)
                            {
                                AlertMessage = "Feature not deleted successfully.".ToString();
                                await DisplayAlert("Info!", AlertMessage, "OK");
                                recordActivityViewModel.IsBusy = false;
                                return;
                            }
                        }
                    }
                    AlertMessage = "Feature deleted successfully.".ToString();
                    // RelatedData is cleared only on success, and IsToRefreshReviewTodaysWork
                    // tells the review page to reload.
                    AppSetting.RelatedData.Clear();

                    await DisplayAlert("Info!", AlertMessage, "OK");
                    recordActivityViewModel.IsBusy = false;
                    Common.IsToRefreshReviewTodaysWork = true;
                    int forAddLocation;
                    // AddNewLocation takes priority over ReviewTodayWorkPage as the page to return
                    // to.
                    if (Navigation.NavigationStack.Any(x => x.GetType() == typeof(AddNewLocation)))
                    {
                        forAddLocation = Navigation.NavigationStack.ToList().FindIndex(x => x is AddNewLocation);
                    }
                    else {
                        forAddLocation = Navigation.NavigationStack.ToList().FindIndex(x => x is ReviewTodayWorkPage);
                    }
                 
                    // Removes the pages between the target and the current page, then pops the
                    // current one. For a stack [Main, Review, A, B, Current] the target index is
                    // 1: B and then A are removed, and PopAsync leaves Review on top.
                    while (forAddLocation < Navigation.NavigationStack.Count() - 2)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count() - 2]);
                    }
                    await Navigation.PopAsync();

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                recordActivityViewModel.IsBusy = false;
                DisplayExceptionMessage(ex.Message);
            }
        }
    }

    public void Done()
    {
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Each time the page appears, including on return from a pushed page such as the
        // calculator, the edited state starts over as false.
        IsUpdate = false;
    }

    /// <summary>
    /// Acts on the checks below only while the date picker has focus, so programmatic date changes
    /// are just recorded through AddOrUpdateControl.
    /// </summary>
    private async void EndDatePicker_DateChanged(object sender, object e)
    {


        try
        {
            if (!isLoading)
            {
                IsUpdate = true;
            }
            CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
            DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;


            // Same start and finish date with a later start time puts the finish date back to the
            // date it had before this change.
            if (EndData.IsDatePickerFocused && (StartDateTimePicker.DateValue == EndDateTimePicker.DateValue && StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue))
            {
                await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                this.EndDateTimePicker.DateValue = dateEvtArgs.OldDate.Value;
            }
            // A new finish date earlier than the start date is moved up to the start date. For
            // example, start 10 June and finish 8 June become 10 June for both.
            if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
            {
                await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                this.EndDateTimePicker.DateValue = this.StartDateTimePicker.DateValue;
            }
            AddOrUpdateControl(EndData);
        }
        catch (Exception ex)
        {

            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Runs only for Time property changes while the time picker has focus. Unlike the date
    /// handler, it marks the form edited without checking isLoading.
    /// </summary>
    private async void EndTimePicker_PropertyChanged(object sender, object e)
    {

        try
        {
            var args = (PropertyChangedEventArgs)e;
            if (((CustomDateTimePicker)sender).IsTimePickerFocused && args.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                IsUpdate = true;
                CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
                // Drops seconds from the start time before comparing, e.g. 09:15:42 becomes
                // 09:15:00, so a finish of 09:15 is not judged earlier.
                StartDateTimePicker.TimeValue = new TimeSpan(StartDateTimePicker.TimeValue.Hours, StartDateTimePicker.TimeValue.Minutes, 0);
                // The check uses >= on dates, so it also fires when the start date is after the
                // finish date. In that case the finish time is set to the start time.
                if (StartDateTimePicker.TimeValue > EndData.TimeValue && this.StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
                {
                    await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                    this.EndDateTimePicker.TimeValue = this.StartDateTimePicker.TimeValue;
                }
                AddOrUpdateControl(EndData);
            }

        }
        catch (Exception ex)
        {

            Crashes.TrackError(ex);
        }
    }
    private void StartDatePicker_DateChanged(object sender, object e)
    {

        try
        {
            // Without a finish picker there is nothing to keep in order, so the change is not
            // recorded either.
            if (EndDateTimePicker == null)
            {
                return;
            }
            IsUpdate = true;
            CustomDateTimePicker control = (CustomDateTimePicker)sender;
            // MiniStartDate keeps the latest start date chosen.
            this.MiniStartDate = control.DateValue;
            // A later start date drags the finish date along. For example, start 12 June and
            // finish 10 June give a finish of 12 June.
            if (control.DateValue > this.EndDateTimePicker.DateValue)
            {
                this.EndDateTimePicker.DateValue = control.DateValue;
            }
            AddOrUpdateControl(control);
        }
        catch (Exception ex)
        {

            Crashes.TrackError(ex);
        }
    }
    private void StartTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            var args = (PropertyChangedEventArgs)e;
            // Not limited to focus, so any change to the start time, programmatic ones included,
            // can move the finish time.
            if (args.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                IsUpdate = true;
                CustomDateTimePicker control = (CustomDateTimePicker)sender;
                // Only on the same date with the start time later than the finish time is the
                // finish time raised to the start time. Earlier start times leave the finish
                // unchanged.
                if (this.EndDateTimePicker != null && (this.StartDateTimePicker.DateValue == this.EndDateTimePicker.DateValue && this.StartDateTimePicker.TimeValue > this.EndDateTimePicker.TimeValue))
                {
                    this.EndDateTimePicker.TimeValue = control.TimeValue;
                }
            }

        }
        catch (Exception ex)
        {

            Crashes.TrackError(ex);
        }
    }
    private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
    {
        // Users without edit rights get a message instead of the delete confirmation.
        if (EdittableFlag)
        {
            DeleteInformation();
        }
        else
        {
            await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
        }
    }
}
