/*
 * Code-behind for a treatment-entry page that takes its starting state from an attribute
 * dictionary passed by the caller, then loads product inventory asynchronously before filling in
 * the form values. The entry and picker handlers set IsUpdate, so the back button asks before
 * throwing away typed input. The treated-area handler reads the chosen area unit and fills the
 * acre and hectare fields from the typed area. The quantity handler checks the typed amount
 * against product stock plus the record's earlier quantity, then derives the treated area from the
 * default application rate. Both handlers find their fields by scanning the direct children of
 * MainFormLayout and matching the part of ClassId before the first dash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;

using Expander = CommunityToolkit.Maui.Views.Expander;
using FieldSeekerMAUI.Helpers;

namespace FieldSeeker.Views.RecordActvity;
public partial class SiteVisitTreatment : ContentPage
{
    DateTime MiniEndDate = new DateTime(1900, 1, 1);
    DateTime MiniStartDate = new DateTime(1900, 1, 1);
    CustomEntryField ObjEntry;
    /// <summary>
    /// Out target of double.TryParse in OnQtyTextChanged, holding the most recently parsed quantity
    /// text.
    /// </summary>
    double Number;
    double Lowrangeval;
    double Highrangeval;
    double Ratetoapplyval;
    short objInt16;
    int objInt32;
    long objInt64;
    string AlertMessage = string.Empty;
    string QuantityUnit;
    List<string> SwitchCellSelectedValueList = new List<string>();
    StackLayout MainFormLayout;

    public bool IsBack { get; set; }

    private RecordActivityViewModel recordActivityViewModel { get; set; }
    CustomDatePick ObjDatePicker;
    CustomTimePick ObjTimePicker;
    CustomEntryField QuantityEntry;
    List<MultiSelectOption> ObjMultiSelectList = new List<MultiSelectOption>();
    /// <summary>
    /// Set by the change handlers once loading has ended; when true, the back button asks for
    /// confirmation before popping the page.
    /// </summary>
    bool IsUpdate;
    /// <summary>
    /// True only when FeaturesMode equals the Create mode; while true, the "Please select a
    /// product" alerts tied to isProductLoading are suppressed.
    /// </summary>
    bool IsInfoMode = false;
    Dictionary<string, object> ObjAttributesValueDictionary = new Dictionary<string, object>();
    List<PickerHelper> ObjPickerHelperList;
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    /// <summary>
    /// Inventory for the current vehicle, loaded in BindForm; OnQtyTextChanged looks up the picked
    /// product's stock here, so the list is null until loading finishes.
    /// </summary>
    ObservableCollection<ProductInventory> GetAllProductList = null;
    List<ProductInventory> GetULVProductList = null;

    /// <summary>
    /// Quantity per unit of area; when nonzero, OnQtyTextChanged divides the quantity by it to get
    /// the treated area, and zero turns that step off.
    /// </summary>
    double DefaultappRate = 0;
    /// <summary>
    /// Stock of the selected product, held at 0 when the inventory shows zero or a negative amount.
    /// </summary>
    double Quantity = 0;
    /// <summary>
    /// Quantity already stored on the record being edited (the QTY key), added to stock so an edit
    /// can re-enter up to its own earlier amount.
    /// </summary>
    double preValue = 0;
    CustomPicker ProductPicker;
    CustomPicker AreaUnitPicker;
    bool IsQtyWarningCheckOverridden = false;
    bool IsGreaterAreaWarning = false;
    double TreatedArea = 0;
    /// <summary>
    /// Last successfully parsed quantity; empty or non-numeric text leaves it unchanged.
    /// </summary>
    double qty = 0;
    int productDuration = 0;
    public event EventHandler<Dictionary<string, object>> OnTreatmentDrawSave;
    public event EventHandler<Dictionary<string, object>> OnTreatmentSave;
    public event EventHandler<Dictionary<string, object>> OnTreatmentUpdateSave;
    ObservableCollection<ProductInventory> ProductInventoryData;
    Label DateLabel;
    CustomDatePick EndDatePicker;
    CustomTimePick EndTimePicker;
    /// <summary>
    /// Starts true; while it is true and the page is not in create mode, the handlers alert when no
    /// product has been picked.
    /// </summary>
    bool isProductLoading = true;
    bool isEditSiteVisit = false;
    /// <summary>
    /// Stops the editor and picker handlers from counting programmatic changes as user edits.
    /// </summary>
    bool isLoading = false;
    bool EdittableFlag = false;
    string selectedAreaUnit;
    // Acres in one of each area unit, and the unit each picked unit converts from.
    static readonly Dictionary<string, double> AcresPerAreaUnit = new Dictionary<string, double> { { "acre", 1 }, { "sq ft", 0.000022956841138659320 }, { "ha", 2.471053814672 }, { "sq m", 0.0002471053814672 } };
    static readonly Dictionary<string, string> PartnerAreaUnit = new Dictionary<string, string> { { "acre", "sq ft" }, { "sq ft", "acre" }, { "ha", "sq m" }, { "sq m", "ha" } };

    CustomDateTimePicker ObjDateTimePicker;
    CustomDateTimePicker EndDateTimePicker;
    CustomDateTimePicker StartDateTimePicker;
    bool productNotInVehicle = false;

    /// <summary>
    /// Stores the caller's dictionary itself as ObjAttributesValueDictionary; the keys read here
    /// are PageTitle, FeaturesMode, QTY, last_edited_date and last_edited_user, plus the product
    /// key read in BindForm.
    /// </summary>
    public SiteVisitTreatment(Dictionary<string, object> AttributesDictionary, bool _isEditSiteVisit = false)
    {
        try
        {
            InitializeComponent();
            BindingContext = recordActivityViewModel = new RecordActivityViewModel();
            isEditSiteVisit = _isEditSiteVisit;
            this.ToolbarItems.Add(new ToolbarItem("", "calculator.png", CalculateAreaTreatedDetails, ToolbarItemOrder.Primary, 0));

            // For a new entry this shows the floating controls and the delete frame, disables
            // Apply, and clears the calculator toolbar item that was added just above.
            if (isEditSiteVisit == false)
            {
                dynamicFloater.IsVisible = true;
                DeleteFrameVisibility.IsVisible = true;
                ApplyButton.IsEnabled = false;
                ToolbarItems.Clear();
            }

            ObjAttributesValueDictionary = AttributesDictionary;


            MainFormLayout = MainFormStackLayout;

            if (ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null)
            {
                Title = ObjAttributesValueDictionary["PageTitle"].ToString();
            }

            if (ObjAttributesValueDictionary.ContainsKey("FeaturesMode") && ObjAttributesValueDictionary["FeaturesMode"] != null)
            {
                IsInfoMode = ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Create.ToString() ? true : false;
            }
            if (ObjAttributesValueDictionary.ContainsKey("QTY") && ObjAttributesValueDictionary["QTY"] != null)
            {
                // double.Parse throws on text that is not a number; the outer catch then logs the
                // error and BindForm is never reached.
                preValue = double.Parse((ObjAttributesValueDictionary["QTY"]).ToString());
            }


            if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("last_edited_date") && ObjAttributesValueDictionary.ContainsKey("last_edited_user")
                && ObjAttributesValueDictionary["last_edited_date"] != null && ObjAttributesValueDictionary["last_edited_user"] != null)
            {
                DateTime d = DateTime.Now;
                // The cast expects last_edited_date to hold a DateTimeOffset; both dates are then
                // cut to midnight, so only the calendar day is compared (an edit at 14:30
                // yesterday against 09:00 today does not match).
                var date = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                date = date.ToLocalTime();
                d = new DateTime(d.Year, d.Month, d.Day);
                date = new DateTime(date.Year, date.Month, date.Day);

                // EdittableFlag is set only when the last edit fell on today's date and was made
                // by the logged-in user.
                if (DateTime.Compare(d, date) == 0 && ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                {
                    EdittableFlag = true;
                }
            }

            // BindForm is async void, so this catch only sees exceptions thrown before its first
            // await; failures after that are handled inside BindForm.
            try
            {
                BindForm();
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Always returns true, so the system back action is consumed; the page pops itself after the
    /// optional confirmation, which runs on the main thread because the alert and the navigation
    /// are UI calls.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        try
        {
            MainThread.BeginInvokeOnMainThread(async () =>
              {
                  bool FlagValue = true;

                  // A confirmation is asked for only when the user has changed something since
                  // loading ended.
                  if (IsUpdate)
                  {
                      FlagValue = await DisplayAlert("Info!", "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                  }
                  if (FlagValue)
                  {
                      await Navigation.PopAsync();
                  }
              });
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);

        }
        return true;
    }

    /// <summary>
    /// Loads the vehicle's full inventory, the ULV barrier list and the "Edit" inventory, then
    /// calls InitializeValue; IsBusy stays raised for the whole load, which makes OnQtyTextChanged
    /// ignore input and stops OnTreatAreaTextChanged from setting IsUpdate.
    /// </summary>
    public async void BindForm()
    {
        try
        {
            recordActivityViewModel.IsBusy = true;

            //get data of all product
            GetAllProductList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName, null);
            GetULVProductList = await Common.GetUlvBarrierProductList();
           
            var EditProduct = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName, "Edit");
            if (EditProduct != null)
            {
                foreach (var productInventory in EditProduct.Where(x => x.PRODUCT != null || !string.IsNullOrEmpty(x.PRODUCT)).ToList())
                {
                    EditProduct.Add(productInventory);
                }
            }

            // When the record's product matches none of the Edit inventory items, the page drops
            // out of edit mode: product X checked against items A and B gives NotAvail 2, equal to
            // a Count of 2, so isEditSiteVisit becomes false.
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT) && ObjAttributesValueDictionary[AppSetting.Field.PRODUCT] != null && EditProduct != null)
            {
                int NotAvail = 0;
                foreach (var productdata in EditProduct)
                {
                    if (productdata.PRODUCT.ToString() != ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString())
                    {
                        NotAvail++;
                    }
                }

                if (NotAvail == EditProduct.Count())
                {
                    isEditSiteVisit = false;
                }
            }
            // InitializeValue runs only after every list above has been awaited, so the values it
            // sets can rely on the loaded inventory.
            InitializeValue();
            recordActivityViewModel.IsBusy = false;
        }
        catch (System.Exception ex)
        {
            Console.WriteLine(ex.ToString());
            Crashes.TrackError(ex);
            // IsBusy is cleared on failure too, so the quantity handler is not left ignoring
            // input.
            recordActivityViewModel.IsBusy = false;
        }
    }

    private void ObjEditor_TextChanged(object sender, object e)
    {
        if (!isLoading)
        {
            IsUpdate = true;
        }
    }

    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        if (!isLoading)
        {
            IsUpdate = true;
        }
    }

    /// <summary>
    /// Converts the area typed in the treated-area field into the acres field and the hectares
    /// field, using the unit chosen in the AREAUNIT picker.
    /// </summary>
    private async void OnTreatAreaTextChanged(object sender, object e)
    {

        try
        {
            // Unlike the editor and picker handlers, this checks IsBusy rather than isLoading
            // before marking the form changed.
            if (!recordActivityViewModel.IsBusy)
            {
                IsUpdate = true;
            }
            if (ProductPicker != null && ProductPicker.SelectedItem != null)
            {
                var ObjEntry = sender as CustomEntryField;

                // Controls are matched by type name and by the ClassId part before the first dash,
                // so only direct children of MainFormLayout are searched.
                var WidthHeightList = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField").Select(x => (CustomEntryField)x).ToList();
                var TreatAreaData = WidthHeightList.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAcresInUpperCase)?.ToList();
                var TreatHectData = WidthHeightList.Where(x => x.ClassId.Split('-')[0] == "TREATHECTARES")?.ToList();
                var PickerList = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomPicker").Select(x => (CustomPicker)x).ToList();
                // Inside this method the local list hides the AreaUnitPicker field of the same
                // name; the first AREAUNIT picker found is the one used.
                var AreaUnitPicker = PickerList.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.AREAUNIT).ToList();

                if (AreaUnitPicker[0] != null)
                {
                    if (TreatAreaData != null && TreatAreaData.Count > 0)
                    #region mini Tree
                    {
                        var ObjTreatAreaEntry = TreatAreaData[0];
                        // Each factor equals the acres-per-unit value in AcresPerAreaUnit; for
                        // example 10000 sq ft × 0.0000229568 = 0.2296, shown as "0.23".
                        if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "sq ft")
                        {
                            var value = Convert.ToDouble(ObjEntry.Text) * 0.00002295684113865932;
                            // The product goes through decimal by way of its string form, with
                            // NumberStyles.Any so exponent text such as 1E-05 still parses, and is
                            // then formatted to two decimals.
                            decimal TwoDecimalNum = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatAreaEntry.Text = string.Format("{0:0.00}", Convert.ToDouble(TwoDecimalNum));
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "acre")
                        {
                            ObjTreatAreaEntry.Text = ObjEntry.Text;
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "ha")
                        {
                            // For example 2 ha × 2.471053814672 = 4.942, shown as "4.94".
                            var value = Convert.ToDouble(ObjEntry.Text) * 2.471053814672;
                            decimal TwoDecimalNum = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatAreaEntry.Text = string.Format("{0:0.00}", Convert.ToDouble(TwoDecimalNum));
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "sq m")
                        {
                            // For example 5000 sq m × 0.0002471 = 1.2355, shown as "1.24".
                            var value = Convert.ToDouble(ObjEntry.Text) * 0.0002471053814672;
                            decimal TwoDecimalNum = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatAreaEntry.Text = string.Format("{0:0.00}", Convert.ToDouble(TwoDecimalNum));
                        }
                    }
                    #endregion

                    // The hectare field is not rounded the way the acre field is; the decimal's
                    // full text is written, so 215278 sq ft / 107639 gives "2" and 25000 sq m /
                    // 10000 gives "2.5".
                    if (TreatHectData != null && TreatHectData.Count > 0)
                    {
                        var ObjTreatHectEntry = TreatHectData[0];
                        if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "sq ft")
                        {
                            var value = Convert.ToDouble(ObjEntry.Text) / 107639;
                            decimal value1 = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatHectEntry.Text = value1.ToString();
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "acre")
                        {
                            var value = Convert.ToDouble(ObjEntry.Text) * AppConstant.ACRS_TO_HACTARES;
                            decimal value1 = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatHectEntry.Text = value1.ToString();
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "ha")
                        {
                            ObjTreatHectEntry.Text = ObjEntry.Text;
                        }
                        else if (AreaUnitPicker[0] != null && AreaUnitPicker[0].SelectedItem.ToString() == "sq m")
                        {
                            var value = Convert.ToDouble(ObjEntry.Text) / 10000;
                            decimal value1 = decimal.Parse(value.ToString(), System.Globalization.NumberStyles.Any);
                            ObjTreatHectEntry.Text = value1.ToString();
                        }
                    }
                }
            }
            else
            {
                // With no product picked, an alert appears only while products are still loading
                // and the page is not in create mode; the handler is then removed and re-added on
                // the treated-area field, so it is attached exactly once.
                if (isProductLoading && IsInfoMode == false)
                {
                    await DisplayAlert("Info!", "Please select a product", "OK");
                }

                var SelectedProductFormField = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField").Select(x => (CustomEntryField)x).ToList();
                var ProductFormField = SelectedProductFormField.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAreaInUpperCase)?.ToList();

                if (ProductFormField != null && ProductFormField.Count > 0)
                {
                    var ObjEntry1 = ProductFormField[0];
                    ObjEntry1.TextChanged -= OnTreatAreaTextChanged;
                    ObjEntry1.TextChanged += OnTreatAreaTextChanged;
                }
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Checks the typed quantity against the available stock and, if it fits, derives the treated
    /// area from DefaultappRate.
    /// </summary>
    private async void OnQtyTextChanged(object sender, object e)
    {
        // Text set during loading is ignored completely, so values filled in programmatically are
        // not checked or counted as edits.
        if (recordActivityViewModel.IsBusy)
        {
            return;
        }
        try
        {
            IsUpdate = true;
            var ObjEntry = sender as CustomEntryField;
            if (ProductPicker != null && ProductPicker.SelectedItem != null)
            {
                var SelectedProduct = ProductPicker.SelectedItem.ToString();

                if (GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList().Count > 0)
                {
                    // When several inventory rows share the product name, the first one supplies
                    // the stock.
                    var ProductRate = GetAllProductList.Where(x => x.PRODUCT.ToString() == SelectedProduct).ToList()[0];

                    // When the product's stock is zero or less, Quantity is 0.
                    if (ProductRate.QTY > 0)
                    {
                        Quantity = ProductRate.QTY;
                    }
                    else
                    {
                        Quantity = 0;
                    }
                    var WidthHeightList = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField").Select(x => (CustomEntryField)x).ToList();

                    if (ObjEntry.ClassId.Split('-')[0] == AppSetting.Field.QTY)
                    {
                        if (double.TryParse(ObjEntry.Text, out Number))
                        {
                            qty = Number;
                        }
                        // The limit is current stock plus the record's earlier quantity: with
                        // stock 8 and an earlier quantity of 2, typing 11 shows "Max. available
                        // qty. is 8" and clears the field, while typing 10 passes.
                        if (Quantity + preValue < qty)
                        {
                            await DisplayAlert("Info!", "Max. available qty. is " + Quantity.ToString(), "OK");
                            // The handler is detached while the text is cleared, so setting Text
                            // does not re-enter this method and repeat the alert.
                            ObjEntry.TextChanged -= OnQtyTextChanged;
                            ObjEntry.Text = string.Empty;
                            ObjEntry.TextChanged += OnQtyTextChanged;
                        }
                        else
                        {
                            var ProductFormField = WidthHeightList.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.TreatAreaInUpperCase)?.ToList();
                            if (ProductFormField != null && ProductFormField.Count > 0)
                            {
                                var ObjEntry1 = ProductFormField[0];
                                if (DefaultappRate != 0)
                                {
                                    // Area is quantity divided by rate: qty 3 at rate 2 gives 1.5,
                                    // shown as "1.50", while qty 4 gives 2, shown as "2" without
                                    // decimals.
                                    double result = qty / DefaultappRate;
                                    if (double.TryParse(result.ToString(), out double area))
                                    {
                                        if (area % 1 == 0)
                                        {
                                            ObjEntry1.Text = string.Format("{0:0}",(int)area).ToString();
                                        }
                                        else
                                        {
                                            ObjEntry1.Text = string.Format("{0:0.00}",Convert.ToDouble(area)).ToString();
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // A picked product with no inventory row is treated as having no stock, so any
                    // typed quantity is rejected.
                    await DisplayAlert("Info!", "Max. available qty. is 0", "OK");
                    ObjEntry.TextChanged -= OnQtyTextChanged;
                    ObjEntry.Text = string.Empty;
                    ObjEntry.TextChanged += OnQtyTextChanged;
                }
            }
            else
            {
                // With no product picked, any typed quantity is cleared after an alert; when
                // isProductLoading is true and the page is not in create mode, the earlier alert
                // can come first, so the user sees two alerts.
                if (isProductLoading && IsInfoMode == false)
                {
                    await DisplayAlert("Info!", "Please select a product", "OK");
                }

                var SelectedProductFormField = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField").Select(x => (CustomEntryField)x).ToList();
                var ProductFormField = SelectedProductFormField.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.QTY)?.ToList();
                if (ProductFormField != null && ProductFormField.Count > 0)
                {
                    var QtyEntry = ProductFormField[0];

                    if (!string.IsNullOrEmpty(QtyEntry.Text))
                    {
                        await DisplayAlert("Info!", "Please select a product", "OK");
                        QtyEntry.TextChanged -= OnQtyTextChanged;
                        QtyEntry.Text = "";
                        QtyEntry.TextChanged += OnQtyTextChanged;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
}
