/*
 * A MAUI page that works out pesticide or product application for one chosen inventory product:
 * given a rate per area unit, it turns either a quantity into an area treated or an area into a
 * quantity. Picking a product loads its low, high and default rates, in the product's own area
 * unit, from Common.GetProductDetailsList. Changing the area unit picker then rescales those rates
 * in place. Quantity and Area Treated are kept mutually exclusive by prompts in their TextChanged
 * handlers. Many steps detach a handler around a programmatic change so that change does not start
 * prompts or rescaling. The calculated values can be passed back to a site-visit screen through
 * OnSiteVisitCalculation.
 */
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using System.Data;
using FieldSeekerMAUI.Constants;

namespace FieldSeeker.Views.ProductCalculator;

public partial class ProductCalculatorPage : ContentPage
{
    /// <summary>
    /// Stock on hand (QTY) of the selected product; a typed quantity above it is rejected.
    /// </summary>
    private double Quantity;
    private TapGestureRecognizer objTapGestureRecognizer = new TapGestureRecognizer();
    /// <summary>
    /// Low, high and chosen rates, always in the units QuantityUnit per AreaTreatedUnits; the unit
    /// handler rescales them in place whenever the area unit changes.
    /// </summary>
    private double Lowrangeval;
    private double Highrangeval;
    private double Ratetoapplyval;
    private double AreaTreatedval;
    private double Quantityval;
    /// <summary>
    /// Result of the last step. Calculate stores area (quantity / rate) or quantity (area × rate)
    /// here, and the unit handler stores the converted area; SiteVisit_Clicked reads it.
    /// </summary>
    private double FinalAreaTreated;
    private string QuantityUnit;
    private string AreaTreatedUnits;
    /// <summary>
    /// Label text saved without totals, so Calculate can append totals to a clean base each time
    /// rather than to text that already holds a total.
    /// </summary>
    private string LowRangelabelText;
    private string HighRangeLabelText;
    private string DefaultRateApplyText;
    private Image? ImgSiteVisitCalculation;
    private bool IsSiteVisit;
    /// <summary>
    /// Values a site visit wants prefilled: its area unit and quantity are applied once, on the
    /// first product selection while isFirst is true.
    /// </summary>
    private string SiteVisitProduct = string.Empty;
    private string SiteVistAreaUnit = string.Empty;
    private string SiteVisiteQuantityUnit = string.Empty;
    private double SiteVisiteQuantity;
    /// <summary>
    /// While true, the unit picker handler does nothing, and the product handler applies the
    /// site-visit prefill and then clears it.
    /// </summary>
    private bool isFirst;

    List<string> list = [];
    List<Product> ObjProductLists;
    ProductCalculatorViewModel productCalculatorViewModel { get; set; }

    /// <summary>
    /// Raised by SiteVisit_Clicked with the product, area, quantity, units and rounded range values
    /// just before the page is popped.
    /// </summary>
    public event EventHandler<Dictionary<string, object>> OnSiteVisitCalculation;

    public ProductCalculatorPage(Dictionary<string, object>? Product = null)
    {
        InitializeComponent();
        // The view model gets both pickers and the optional product dictionary, so it can fill and
        // preselect them itself.
        BindingContext = productCalculatorViewModel = new ProductCalculatorViewModel(ProductPicker, AreaTreatedUnitsPicker, Product);
        Common.DisableBackOption(this, true);
        ProductPicker.SelectionChanged += OnProductPickerSelectedIndexChanged;
        AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
        TXTQuantity.TextChanged += OnTXTQuantity_TextChanged;
        TXTAreaTreated.TextChanged += OnTXTAreaTreated_TextChanged;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Inputs stay disabled until a valid product is picked; the product handler sets this to
        // true.
        productCalculatorViewModel.IsEnabled = false;
    }
    private async void OnTXTAreaTreated_TextChanged(object sender, object e)
    {
        try
        {
            // Area and quantity are alternatives, so typing an area while a quantity exists asks
            // which one to keep. This fires on the first character typed.
            if (TXTQuantity != null && TXTQuantity.Text != null && TXTQuantity.Text.Length > 0)
            {

                if (await DisplayAlert("Info!", "Do you want to clear quantity and calculate based on an Area Treated and Application Rate?", "OK", "Cancel"))
                {
                    // The quantity handler is detached while its text is cleared, so the clearing
                    // runs no stock check and raises no prompt of its own.
                    TXTQuantity.TextChanged -= OnTXTQuantity_TextChanged;
                    TXTQuantity.Text = "";
                    lblDafaulteRate.Text = "";
                    lblCalculatedResult.Text = "";
                    TXTQuantity.TextChanged += OnTXTQuantity_TextChanged;
                }
                else
                {
                    // On Cancel, the area just typed is discarded with this handler detached, so
                    // clearing it does not prompt again.
                    TXTAreaTreated.TextChanged -= OnTXTAreaTreated_TextChanged;
                    ((CustomEntryField)sender).Text = "";
                    ((CustomEntryField)sender).Unfocus();
                    TXTAreaTreated.TextChanged += OnTXTAreaTreated_TextChanged;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void OnTXTQuantity_TextChanged(object sender, object e)
    {
        try
        {
            double QuantityText = 0;
            if (!string.IsNullOrEmpty(TXTQuantity.Text))
            {
                QuantityText = Convert.ToDouble(TXTQuantity.Text);
            }
            // Example: with 5 units in stock, typing 6 shows the alert and empties the field; 5 is
            // accepted.
            if ((Quantity) < QuantityText)
            {
                TXTQuantity.TextChanged -= OnTXTQuantity_TextChanged;
                await DisplayAlert("Info!", "Sufficient Quantity is not available for this Product.", "OK");
                TXTQuantity.Text = "";
                TXTQuantity.TextChanged += OnTXTQuantity_TextChanged;
            }

            // Mirrors the area handler: a quantity typed while an area exists asks whether to drop
            // the area.
            if (TXTAreaTreated != null && TXTAreaTreated.Text != null && TXTAreaTreated.Text.Length > 0)
            {

                if (await DisplayAlert("Info!", "Do you want to clear Area Treated and calculate based on a quantity and Application Rate?", "OK", "Cancel"))
                {
                    TXTAreaTreated.TextChanged -= OnTXTAreaTreated_TextChanged;
                    TXTAreaTreated.Text = "";
                    lblDafaulteRate.Text = "";
                    lblCalculatedResult.Text = "";
                    TXTAreaTreated.TextChanged += OnTXTAreaTreated_TextChanged;
                }
                else
                {
                    TXTQuantity.TextChanged -= OnTXTQuantity_TextChanged;
                    ((CustomEntryField)sender).Text = "";
                    ((CustomEntryField)sender).Unfocus();
                    TXTQuantity.TextChanged += OnTXTQuantity_TextChanged;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private void OnAreaTreatedUnitsPicker(object sender, object e)
    {
        try
        {
            // A unit without a product has no rates to scale, so the picker goes back to index 0.
            // The alert is not awaited.
            if (ProductPicker.SelectedIndex < 0)
            {
                DisplayAlert("Info!", "Please select a product", "OK");
                AreaTreatedUnitsPicker.SelectedIndex = 0;
            }
            else if (!isFirst)
            {

                // Null text becomes "" so the Length checks below cannot throw.
                TXTQuantity.Text = TXTQuantity.Text == null ? "" : TXTQuantity.Text;
                TXTAreaTreated.Text = TXTAreaTreated.Text == null ? "" : TXTAreaTreated.Text;
                var AreaPickerText = AreaTreatedUnitsPicker.Items[AreaTreatedUnitsPicker.SelectedIndex];
                // The item reported by the CollectionView passed as e takes precedence over
                // Items[SelectedIndex], and the index is synced to it.
                if ((e as CollectionView)!.SelectedItem != null)
                {
                    AreaTreatedUnitsPicker.SelectedIndex = AreaTreatedUnitsPicker.Items.IndexOf((e as CollectionView)!.SelectedItem.ToString());
                    AreaPickerText = (e as CollectionView)!.SelectedItem.ToString();
                }
                // The scaling assumes the values are currently in the other unit of the pair (acre
                // and sq ft for US, ha and sq m otherwise), so each switch rescales them once.
                if (AppSetting.MeasureMentType.ToLower() == ("US").ToLower())
                {
                    if (AreaPickerText.ToString() == "sq ft")
                    {
                        // Rates per acre become rates per sq ft when divided by ACRES_TO_SQFEETS;
                        // an area already typed in acres is multiplied to sq ft and rounded to
                        // whole feet.
                        Lowrangeval = Lowrangeval / AppConstant.ACRES_TO_SQFEETS;
                        Highrangeval = Highrangeval / AppConstant.ACRES_TO_SQFEETS;
                        Ratetoapplyval = Ratetoapplyval / AppConstant.ACRES_TO_SQFEETS;
                        if (TXTQuantity.Text.Length > 0)
                        {
                            // A quantity is in product units, not area units, so it is only
                            // re-read, not converted.
                            Quantityval = Math.Round(Convert.ToDouble(TXTQuantity.Text), 4);
                        }
                        else if (TXTAreaTreated!=null && TXTAreaTreated.Text!=null && TXTAreaTreated.Text.Length > 0)
                        {
                            AreaTreatedval = Convert.ToDouble(TXTAreaTreated.Text);
                            FinalAreaTreated = (AreaTreatedval * AppConstant.ACRES_TO_SQFEETS);
                            TXTAreaTreated.Text = Math.Round(Convert.ToDouble(FinalAreaTreated), 0).ToString() ?? "";
                        }
                    }
                    else
                    {
                        // The reverse of the sq ft branch: rates are multiplied back to per-acre,
                        // and the area is divided into acres and kept to 6 decimals.
                        Lowrangeval = Lowrangeval * AppConstant.ACRES_TO_SQFEETS;
                        Highrangeval = Highrangeval * AppConstant.ACRES_TO_SQFEETS;
                        Ratetoapplyval = Math.Round(Ratetoapplyval * AppConstant.ACRES_TO_SQFEETS, 4);
                        if (TXTQuantity != null && TXTQuantity.Text != null && TXTQuantity.Text.Length > 0)
                        {
                            Quantityval = Math.Round(Convert.ToDouble(TXTQuantity.Text.ToString()), 4);
                        }
                        else if (TXTAreaTreated != null && TXTAreaTreated.Text != null && TXTAreaTreated.Text.Length > 0)
                        {
                            AreaTreatedval = Convert.ToDouble(TXTAreaTreated.Text.ToString());
                            FinalAreaTreated = AreaTreatedval / AppConstant.ACRES_TO_SQFEETS;
                            TXTAreaTreated.Text = Math.Round(FinalAreaTreated, 6).ToString() ?? "";
                        }
                    }
                }
                else
                {
                    if (AreaPickerText.ToString() == "sq m")
                    {

                        // Metric uses 10000 square metres per hectare. Example: 5 per ha becomes
                        // 0.0005 per sq m, and an area of 2 ha becomes 20000 sq m.
                        Lowrangeval = Lowrangeval / 10000;
                        Highrangeval = Highrangeval / 10000;
                        Ratetoapplyval = Ratetoapplyval / 10000;
                        if (TXTQuantity.Text.Length > 0)
                        {
                            Quantityval = Math.Round(Convert.ToDouble(TXTQuantity.Text), 4);
                        }
                        else if (TXTAreaTreated.Text != null && TXTAreaTreated.Text.Length > 0)
                        {
                            AreaTreatedval = Convert.ToDouble(TXTAreaTreated.Text);
                            FinalAreaTreated = AreaTreatedval * 10000;
                            TXTAreaTreated.Text = Math.Round(Convert.ToDouble(FinalAreaTreated), 4).ToString() ?? "";
                        }

                    }
                    else
                    {
                        // Back to hectares: 0.0005 per sq m becomes 5 per ha, and 20000 sq m
                        // becomes 2 ha.
                        Lowrangeval = Lowrangeval * 10000;
                        Highrangeval = Highrangeval * 10000;
                        Ratetoapplyval = Ratetoapplyval * 10000;
                        if (TXTQuantity != null && TXTQuantity.Text != null && TXTQuantity.Text.Length > 0)
                        {
                            Quantityval = Math.Round(Convert.ToDouble(TXTQuantity.Text.ToString()), 4);
                        }
                        else if (TXTAreaTreated != null && TXTAreaTreated.Text != null && TXTAreaTreated.Text.Length > 0)
                        {
                            AreaTreatedval = Convert.ToDouble(TXTAreaTreated.Text.ToString());
                            FinalAreaTreated = AreaTreatedval / 10000;
                            TXTAreaTreated.Text = Math.Round(FinalAreaTreated, 6).ToString() ?? "";
                        }
                    }
                }
                AreaTreatedUnits = AreaPickerText.ToString();
                // Going through decimal with 12 places drops binary noise, so text like 0.0005
                // shows instead of a long double tail.
                TXTRatetoApply.Text = Math.Round(Convert.ToDecimal(Ratetoapplyval), 12).ToString() ?? "";
                TXTQuantityUnit.Text = QuantityUnit;
                lblLowRate.Text = "Low : " + Math.Round(Convert.ToDecimal(Lowrangeval), 12).ToString() + " " + QuantityUnit + "/" + AreaTreatedUnits;
                lblHighRate.Text = "High : " + Math.Round(Convert.ToDecimal(Highrangeval), 12).ToString() + " " + QuantityUnit + "/" + AreaTreatedUnits;
                if (Ratetoapplyval <= 0)
                {
                    lblDafaulteRate.Text = "Default Application Rate : Not set";
                }
                else
                {
                    lblDafaulteRate.Text = "Default Application Rate : " + Math.Round(Convert.ToDecimal(Ratetoapplyval), 12).ToString() + " " + QuantityUnit + "/" + AreaTreatedUnits;
                }
                // An old result is in the previous unit, so it is cleared, and the new label text
                // becomes the base Calculate appends totals to.
                lblCalculatedResult.Text = "";
                LowRangelabelText = lblLowRate.Text;
                HighRangeLabelText = lblHighRate.Text;
                DefaultRateApplyText = lblDafaulteRate.Text;
            }

        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    private async void OnProductPickerSelectedIndexChanged(object sender, object e)
    {
        try
        {
            // The site-visit button stays off until Calculate runs for the new product.
            if (IsSiteVisit && ImgSiteVisitCalculation != null)
            {
                ImgSiteVisitCalculation.IsEnabled = false;
            }
            if ((e as CollectionView)!.SelectedItem != null && (e as CollectionView)!.SelectedItem != (object)"Select Product")
            {
                // Names are compared case-insensitively; a ULV match resets the picker to index 0
                // and stops before any product data is loaded.
                foreach (var item in productCalculatorViewModel.GetUlvProducts)
                {
                    if (item.PRODUCT.ToString().ToLower() == ProductPicker.SelectedItem.ToString().ToLower())
                    {
                        await DisplayAlert("Info!", "Product Calculator isn't supported for ULV products", "Ok");
                        ProductPicker.SelectedIndex = 0;
                        return;
                    }
                }
                productCalculatorViewModel.IsEnabled = true;
                var selecteditem = (e as CollectionView)!.SelectedItem.ToString();
                ObjProductLists = await Common.GetProductDetailsList(selecteditem.Trim().ToString());
                // Picks the first inventory row whose PRODUCT equals the selected text exactly. If
                // none exists, indexing [0] throws and the catch records it.
                Quantity = productCalculatorViewModel.ProductInventoryData.Where(x => x.PRODUCT == selecteditem).ToList()[0].QTY;
                if (ObjProductLists != null && ObjProductLists.Count > 0)
                {
                    // Only the first detail row is used. Its rates are taken as stored, so they
                    // are expressed per the product's own AREAUNIT.
                    if (ObjProductLists[0].AREAUNIT != null)
                    {
                        if (ObjProductLists[0].AREAUNIT.ToString().Trim() == "sq ft")
                        {
                            Lowrangeval = Convert.ToDouble(ObjProductLists[0].LRANGE);
                            Highrangeval = Convert.ToDouble(ObjProductLists[0].HRANGE);
                            Ratetoapplyval = Convert.ToDouble(ObjProductLists[0].DEFAULTAPPRATE);
                        }
                        else
                        {
                            Lowrangeval = Convert.ToDouble(ObjProductLists[0].LRANGE);
                            Highrangeval = Convert.ToDouble(ObjProductLists[0].HRANGE);
                            Ratetoapplyval = Convert.ToDouble(ObjProductLists[0].DEFAULTAPPRATE);
                        }
                        QuantityUnit = ObjProductLists[0].MEASUREUNIT.ToString();
                        AreaTreatedUnits = ObjProductLists[0].AREAUNIT.ToString();
                        TXTRatetoApply.Text = Math.Round(Convert.ToDecimal(Ratetoapplyval), 6).ToString() ?? "";
                        TXTQuantityUnit.Text = QuantityUnit;
                        // Unlike the unit handler, these labels print the raw doubles without
                        // rounding.
                        lblLowRate.Text = "Low : " + (Lowrangeval) + " " + QuantityUnit + "/" + AreaTreatedUnits;
                        lblHighRate.Text = "High : " + (Highrangeval) + " " + QuantityUnit + "/" + AreaTreatedUnits;
                        if (Ratetoapplyval <= 0)
                        {
                            lblDafaulteRate.Text = "Default Application Rate : Not set";
                        }
                        else
                        {
                            lblDafaulteRate.Text = "Default Application Rate : " + (Ratetoapplyval) + " " + QuantityUnit + "/" + AreaTreatedUnits;
                        }
                        LowRangelabelText = lblLowRate.Text;
                        HighRangeLabelText = lblHighRate.Text;
                        DefaultRateApplyText = lblDafaulteRate.Text;

                        lblCalculatedResult.Text = "";

                        // Inputs from the previous product are cleared, because its stock and
                        // rates no longer apply.
                        TXTQuantity.Text = "";
                        TXTAreaTreated.Text = "";

                        // Site-visit prefill runs once. isFirst is cleared before the picker
                        // changes so the unit handler is active for the conversion below.
                        if (SiteVisitProduct != null && isFirst)
                        {
                            isFirst = false;
                            // If the site visit's unit is the product's own unit, no rescale is
                            // needed and the handler is detached. Otherwise, selecting the unit
                            // fires the handler, which converts the rates into it.
                            if (SiteVistAreaUnit.Trim() == ObjProductLists[0].AREAUNIT.ToString().Trim())
                            {
                                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                                AreaTreatedUnitsPicker.SelectedIndex = AreaTreatedUnitsPicker.Items.IndexOf(SiteVistAreaUnit);
                                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                            }
                            else
                            {
                                AreaTreatedUnitsPicker.SelectedIndex = AreaTreatedUnitsPicker.Items.IndexOf(SiteVistAreaUnit);
                            }
                            if (SiteVisiteQuantity != 0)
                            {
                                // The prefilled quantity is set with the handler detached,
                                // skipping the stock check and the area prompt.
                                TXTQuantity.TextChanged -= OnTXTQuantity_TextChanged;
                                TXTQuantity.Text = SiteVisiteQuantity.ToString();
                                TXTQuantity.TextChanged += OnTXTQuantity_TextChanged;
                            }
                            return;
                        }

                        // The product's own unit is selected with the handler detached, so rates
                        // stay as loaded. The index depends on the setting: under US, sq ft is 2
                        // and anything else is 1; otherwise sq m is 1 and anything else is 2.
                        if (AppSetting.MeasureMentType.ToString().ToLower() == ("US").ToLower())
                        {
                            if ((AreaTreatedUnits).ToString().Trim().ToLower() == ("sq ft"))
                            {
                                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                                AreaTreatedUnitsPicker.SelectedIndex = 2;
                                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                                return;
                            }
                            else
                            {
                                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                                AreaTreatedUnitsPicker.SelectedIndex = 1;
                                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                                return;
                            }
                        }
                        else
                        {
                            if ((AreaTreatedUnits).ToString().Trim().ToLower() == ("sq m"))
                            {
                                // As in the US branch, the handler is detached while the
                                // product's own unit is chosen, so its ranges are not rescaled.
                                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                                AreaTreatedUnitsPicker.SelectedIndex = 1;
                                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                                return;
                            }
                            else
                            {
                                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                                AreaTreatedUnitsPicker.SelectedIndex = 2;
                                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Without an area unit the rates cannot be labelled or scaled, so the
                        // selection is undone.
                        await DisplayAlert("Info!", "Data is not in the correct format, Please contact with admin", "OK");
                        ProductPicker.SelectedIndex = 0;
                    }
                }
            }
            else
            {
                // The placeholder entry resets the form. Any other empty selection is first forced
                // back to the placeholder, then reset.
                if ((e as CollectionView)!.SelectedItem == (object)"Select Product")
                {
                    ResetDataForm(MainFormStackLayout);
                    AreaTreatedUnitsPicker.isEnabled = false;
                }
                else
                {
                    ProductPicker.SelectedItem = "Select Product";
                    AreaTreatedUnitsPicker.isEnabled = false;
                    ResetDataForm(MainFormStackLayout);
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private void TXTRatetoApply_Focused(System.Object sender, Microsoft.Maui.Controls.FocusEventArgs e)
    {
        // Unfocused is only subscribed while the field has focus, so validation runs once when the
        // user leaves it.
        TXTRatetoApply.Unfocused += TXTRatetoApply_Unfocused;
    }

    private void TXTRatetoApply_Completed(object sender, EventArgs e)
    {
        // Completed validates itself and detaches Unfocused, so pressing Enter and then leaving
        // the field does not show the alert twice.
        TXTRatetoApply.Unfocused -= TXTRatetoApply_Unfocused;
        CheckRateToApplyLimit();
    }

    private void TXTRatetoApply_Unfocused(object sender, FocusEventArgs e)
    {
        CheckRateToApplyLimit();
        TXTRatetoApply.Unfocused -= TXTRatetoApply_Unfocused;
    }

    /// <summary>
    /// Shared by Completed and Unfocused. A non-empty rate is parsed into Ratetoapplyval and must
    /// fall within Low and High, inclusive.
    /// </summary>
    public async void CheckRateToApplyLimit()
    {
        if (!string.IsNullOrEmpty(TXTRatetoApply.Text))
        {
            Ratetoapplyval = Convert.ToDouble(TXTRatetoApply.Text.ToString());
            // Example: with low 1 and high 3, both 1 and 3 pass and 3.5 is cleared. With no
            // product loaded, both bounds are 0, so any non-zero rate fails.
            if (Ratetoapplyval < Lowrangeval || Ratetoapplyval > Highrangeval)
            {
                await DisplayAlert("Info!", "Please enter the value between low and high range", "OK");
                TXTRatetoApply.Text = string.Empty;
            }
        }
    }

    public void ResetDataForm(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null)
            {
                // Only direct children of the layout are visited, matched by runtime type name.
                // Controls nested deeper are not reset here.
                foreach (IView item in ObjStackLayout.Children)
                {
                    string Name = item.GetType().Name;
                    if (Name == "CustomEntryField")
                    {
                        ((CustomEntryField)item).Text = string.Empty;
                        ((CustomEntryField)item).Unfocus();
                    }
                    if (Name == "CustomPicker")
                    {
                        // The product picker goes back to its placeholder at index 0. Every other
                        // picker is emptied entirely.
                        if (((CustomPicker)item).AutomationId == "ProductPickerID")
                        {
                            ((CustomPicker)item!).SelectedIndex = 0;
                        }
                        else
                        {
                            ((CustomPicker)item!).SelectedIndex = -1;
                            ((CustomPicker)item!).SelectedItem = null;
                            ((CustomPicker)item!).Text = "";
                            ((CustomPicker)item!).Placeholder = "";
                        }
                    }
                }
                // Detached so index 0 neither shows the "select a product" alert nor rescales the
                // rates being zeroed below.
                AreaTreatedUnitsPicker.SelectionChanged -= OnAreaTreatedUnitsPicker;
                AreaTreatedUnitsPicker.SelectedIndex = 0;
                AreaTreatedUnitsPicker.SelectionChanged += OnAreaTreatedUnitsPicker;
                TXTQuantity.Text = "";
                TXTAreaTreated.Text = "";
                lblHighRate.Text = "";
                lblLowRate.Text = "";
                lblDafaulteRate.Text = "";
                lblCalculatedResult.Text = "";
                productCalculatorViewModel.IsEnabled = false;
                // Rates and inputs are zeroed. Quantity, the unit strings and FinalAreaTreated
                // keep their values until the next product or calculation.
                Lowrangeval = 0;
                Highrangeval = 0;
                Ratetoapplyval = 0;
                AreaTreatedval = 0;
                Quantityval = 0;
            }
            else
            {
                return;
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private void SiteVisit_Clicked(object sender, EventArgs e)
    {
        try
        {
            // A SelectedIndex of -1 makes the Items lookup throw, and the catch records it.
            Dictionary<string, object> SiteVisitProductDetails = new()
            {
                { "product", ProductPicker.Items[ProductPicker.SelectedIndex] },

            };
            // The keys carry different meanings per mode. In area mode, AreaTreated is the typed
            // text and QuantityUsed is the computed quantity. In quantity mode, AreaTreated is the
            // computed area and QuantityUsed is the typed text.
            if (TXTAreaTreated.Text !=null && TXTAreaTreated.Text != "")
            {
                SiteVisitProductDetails.Add("AreaTreated", TXTAreaTreated.Text);
                SiteVisitProductDetails.Add("QuantityUsed", FinalAreaTreated);
            }
            else
            {
                SiteVisitProductDetails.Add("AreaTreated", FinalAreaTreated);
                SiteVisitProductDetails.Add("QuantityUsed", TXTQuantity.Text);
            }

            SiteVisitProductDetails.Add("QuantityUnit", QuantityUnit);
            SiteVisitProductDetails.Add("AreaTreatedUnit", AreaTreatedUnits);
            // Ranges are sent per the currently selected area unit, rounded to 6 decimals.
            SiteVisitProductDetails.Add("Highrangeval", Math.Round(Convert.ToDecimal(Highrangeval), 6));
            SiteVisitProductDetails.Add("Lowrangeval", Math.Round(Convert.ToDecimal(Lowrangeval), 6));


            // Subscribers get the dictionary before the page is popped. PopAsync is not awaited.
            OnSiteVisitCalculation.Invoke(this, SiteVisitProductDetails);
            Navigation.PopAsync();
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private async void CalculateButton_Clicked(object sender, EventArgs e)
    {
        // A calculation has been attempted, so the result can now be sent back to the site visit.
        if (IsSiteVisit && ImgSiteVisitCalculation != null)
        {
            ImgSiteVisitCalculation.IsEnabled = true;
        }
        TXTQuantity.Text = TXTQuantity.Text == null ? "" : TXTQuantity.Text;
        TXTAreaTreated.Text = TXTAreaTreated.Text == null ? "" : TXTAreaTreated.Text;
        TXTRatetoApply.Text = TXTRatetoApply.Text == null ? "" : TXTRatetoApply.Text;
        // A rate is required, together with a quantity or an area. When both are filled, the
        // quantity wins below.
        if ((TXTQuantity.Text.Length == 0 && TXTAreaTreated.Text.Length == 0) || TXTRatetoApply.Text.Length == 0)
        {
            await DisplayAlert("Info!", "Please fill all the details", "OK");
            return;
        }
        try
        {
            Ratetoapplyval = Convert.ToDouble(TXTRatetoApply.Text.ToString());
            // Same inclusive bound as CheckRateToApplyLimit. It is checked again because the rate
            // may be typed without the field losing focus.
            if (Ratetoapplyval < Lowrangeval || Ratetoapplyval > Highrangeval)
            {
                await DisplayAlert("Info!", "Please enter the value between low and high range", "OK");
                return;
            }
            if (TXTQuantity.Text.Length > 0)
            {
                // A rate of 0 can only pass when the low bound is 0. It is reported as area 0 to
                // avoid dividing by zero.
                if (Ratetoapplyval == 0)
                {
                    lblCalculatedResult.Text = "Area : " + (0) + " " + AreaTreatedUnits;
                    FinalAreaTreated = 0;
                }
                else
                {
                    // Example: quantity 10 at rate 2.5 per acre gives an area of 4 acre.
                    FinalAreaTreated = Math.Round(Convert.ToDouble(TXTQuantity.Text.ToString()) / Ratetoapplyval, 4);
                    lblCalculatedResult.Text = "Area : " + (Math.Round(Convert.ToDouble(TXTQuantity.Text.ToString()) / Ratetoapplyval, 4)).ToString() + " " + AreaTreatedUnits;
                }
            }
            else if (TXTAreaTreated.Text.Length > 0)
            {
                // The acre branch uses the typed area unrounded, while the other units round it to
                // 4 places first. Any other unit string computes nothing.
                if (AreaTreatedUnits == "acre")
                {
                    AreaTreatedval = Convert.ToDouble(TXTAreaTreated.Text.ToString());
                    // Totals are appended to the saved base labels. Example: low 1, high 3, rate
                    // 2, area 4 acre gives totals of 4, 12 and 8. The third label multiplies the
                    // entered rate, not the default.
                    lblLowRate.Text = LowRangelabelText + " : " + Math.Round(((Lowrangeval) * AreaTreatedval), 4).ToString();
                    lblHighRate.Text = HighRangeLabelText + " : " + Math.Round(((Highrangeval) * AreaTreatedval), 4).ToString();
                    lblDafaulteRate.Text = DefaultRateApplyText + " : " + Math.Round(((Ratetoapplyval) * AreaTreatedval), 4).ToString();
                    // The quantity needed is stored rounded to 4 places for SiteVisit_Clicked,
                    // while the result text shows the unrounded product.
                    FinalAreaTreated = Math.Round(AreaTreatedval * Ratetoapplyval, 4);
                    lblCalculatedResult.Text = (Ratetoapplyval).ToString() + " " + QuantityUnit + "/" + AreaTreatedUnits + " : " + (AreaTreatedval * Ratetoapplyval).ToString() + " " + QuantityUnit;
                }
                else if (AreaTreatedUnits == "sq ft" || AreaTreatedUnits == "sq m" || AreaTreatedUnits == "ha")
                {
                    AreaTreatedval = Math.Round(Convert.ToDouble(TXTAreaTreated.Text.ToString()), 4);
                    lblLowRate.Text = LowRangelabelText + " : " + Math.Round(((Lowrangeval) * AreaTreatedval), 4).ToString();
                    lblHighRate.Text = HighRangeLabelText + " : " + Math.Round(((Highrangeval) * AreaTreatedval), 4).ToString();
                    lblDafaulteRate.Text = DefaultRateApplyText + " : " + Math.Round(((Ratetoapplyval) * AreaTreatedval), 4).ToString();

                    FinalAreaTreated = Math.Round(AreaTreatedval * Ratetoapplyval, 4);

                    lblCalculatedResult.Text = (Ratetoapplyval).ToString() + " " + QuantityUnit + "/" + AreaTreatedUnits + " : " + (AreaTreatedval * Ratetoapplyval).ToString() + " " + QuantityUnit;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private void ClearButton_Clicked(object sender, EventArgs e)
    {
        // Clear and the placeholder selection share one reset path.
        ResetDataForm(MainFormStackLayout);
    }
}
