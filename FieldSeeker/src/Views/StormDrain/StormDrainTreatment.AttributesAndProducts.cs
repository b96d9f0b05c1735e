/*
 * Collects the storm drain treatment form into an attribute map for saving, and keeps the product,
 * quantity, area and unit fields in step when a product or unit is picked. The attribute builder
 * walks TreatmentStack and turns each custom control into a typed value. Picker values are swapped
 * for their stored codes, then every name in the required-field list is checked. Choosing a
 * product takes either a single-product path or a composite path, which fills two component names,
 * their stock counts, durations, units, quantities scaled by the selected drain count, and the
 * treat area. Both paths end by rebuilding the unit picker around the resolved AreaUnit.
 */
using System;
using System.Threading.Tasks;
using FieldSeeker.ViewModels;
using Microsoft.Maui.Controls;
using static FieldSeeker.Models.AppSetting;
using FieldSeeker.Models;
using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Helpers;
using System.Collections.Generic;
using System.Linq;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Controls;
using Microsoft.AppCenter.Crashes;

namespace FieldSeeker.Views.StormDrain
{
    public partial class StormDrainTreatment : ContentView
    {
        /// <summary>
        /// Builds the attribute map for the treatment record from the controls in TreatmentStack.
        /// Each control's ClassId is read as "name-type-flag": the name is the attribute key, the
        /// type picks the conversion, and a flag of "False" marks the field as required. A null
        /// return means an alert was already shown and the save should stop. An exception is
        /// tracked, an alert is shown, and null is returned.
        /// </summary>
        private async Task<Dictionary<string, object>> GetFeatureAttributeData()
        {
            Dictionary<string, object> objAttributes = new Dictionary<string, object>();

            try
            {
                if (TreatmentStack != null)
                {
                    // Field names must be unique across the stack. Dictionary.Add throws on a
                    // repeated key, and the catch below then returns null.
                    foreach (var element in TreatmentStack.Children)
                    {
                        // Dispatch is on the exact runtime type name, so a control whose class
                        // name matches none of the cases adds nothing and raises no alert.
                        switch (element.GetType().Name)
                        {
                            case "CustomEntryField":
                                var entryElement = (element as CustomEntryField);

                                string txtValue = entryElement.Text;
                                // Given a ClassId such as "DOSAGE-Float64-False", part 0 is
                                // "DOSAGE", part 1 is "Float64" and part 2 is "False"; a hyphen
                                // inside the name would shift these parts.
                                string[] entryMetadata = entryElement.ClassId.Split("-");

                                if (txtValue != null && txtValue.Trim().Length > 0)
                                {
                                    // Entry text for Date fields is parsed as a double, the same
                                    // as Float64, so a typed date string fails the parse and goes
                                    // to the skip branch.
                                    if (entryMetadata[1].ToString() == FieldType.Float64.ToString()
                                        || entryMetadata[1].ToString() == FieldType.Date.ToString())
                                    {
                                        if (double.TryParse(txtValue, out Number))
                                        {
                                            objAttributes.Add(entryMetadata[0], Number);
                                        }
                                        else
                                        {
                                            // Text that does not parse is left out without any
                                            // required-field alert here; only the final
                                            // required-list pass can still catch it.
                                            continue;
                                        }
                                    }
                                    else if (entryMetadata[1].ToString() == FieldType.Int16.ToString())
                                    {
                                        // Convert.ToInt16 throws on non-numeric text or
                                        // out-of-range values, for example "40000" exceeds 32767,
                                        // and the outer catch then returns null with the "check
                                        // the entered details" alert.
                                        objAttributes.Add(entryMetadata[0], Convert.ToInt16(txtValue));
                                    }
                                    else if (entryMetadata[1].ToString() == FieldType.Int32.ToString())
                                    {
                                        objAttributes.Add(entryMetadata[0], Convert.ToInt32(txtValue));
                                    }
                                    else
                                    {
                                        objAttributes.Add(entryMetadata[0], txtValue);
                                    }
                                }
                                else
                                {
                                    // Whitespace-only text reaches this branch but is not null or
                                    // empty, so it passes this check and the field is simply
                                    // omitted.
                                    if (entryMetadata[2].ToString() == "False" && string.IsNullOrEmpty(txtValue))
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                        return null;
                                    }
                                }
                                break;

                            case "CustomEditor":
                                var editorElement = (element as CustomEditor);

                                string editorValue = editorElement.Text;
                                // A null editor text falls back to the last saved comment, and
                                // LastComment then keeps whichever value was used for the next
                                // call.
                                if (editorValue == null)
                                    editorValue = LastComment;

                                LastComment = editorValue;

                                string[] editorMetadata = editorElement.ClassId.Split("-");

                                if (editorValue != null && editorValue.Trim().Length > 0)
                                {
                                    objAttributes.Add(editorMetadata[0], editorValue);
                                }
                                else
                                {
                                    if (editorMetadata[2].ToString() == "False" && string.IsNullOrEmpty(editorValue))
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                        return null;
                                    }
                                }
                                break;

                            case "CustomPicker":
                                var pickerElement = (element as CustomPicker);

                                int iSelectedIndex = pickerElement.SelectedIndex;

                                string[] pickerMetadata = pickerElement.ClassId.Split("-");

                                // SelectedIndex is -1 when nothing is selected, which routes to
                                // the required check below.
                                if (iSelectedIndex >= 0)
                                {
                                    if (pickerElement.ClassId != null)
                                    {
                                        // With no helper entries loaded, a selected picker adds no
                                        // attribute and shows no alert, leaving the required-list
                                        // pass as the only check.
                                        if (ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
                                        {
                                            string PickerSelectedValue = pickerElement.Items[pickerElement.SelectedIndex];
                                            // Helper entries are matched on the whole ClassId
                                            // string, then on the displayed item text, and the
                                            // entry's PickerCode is what gets stored. If the item
                                            // shown is "Larvicide" and its code is "3" on an Int32
                                            // field, the map gets 3.
                                            List<PickerHelper> liPickerValues = ObjPickerHelperList.Where(x => x.PickerType == pickerElement.ClassId.ToString()).ToList<PickerHelper>();

                                            if (pickerMetadata[1].ToString() == FieldType.Float64.ToString()
                                            || pickerMetadata[1].ToString() == FieldType.Date.ToString())
                                            {
                                                liPickerValues = liPickerValues.Where(y => y.PickerValue == PickerSelectedValue).ToList<PickerHelper>();
                                                if (liPickerValues.Count > 0)
                                                {
                                                    // A code that does not parse as a double is skipped,
                                                    // with no alert.
                                                    if (double.TryParse(liPickerValues[0].PickerCode, out Number))
                                                    {
                                                        objAttributes.Add(pickerMetadata[0], Number);
                                                    }
                                                }
                                            }
                                            else if (pickerMetadata[1].ToString() == FieldType.Int16.ToString())
                                            {
                                                liPickerValues = liPickerValues.Where(y => y.PickerValue == PickerSelectedValue).ToList<PickerHelper>();
                                                if (liPickerValues.Count > 0)
                                                {
                                                    objAttributes.Add(pickerMetadata[0], Convert.ToInt16(liPickerValues[0].PickerCode));
                                                }
                                            }
                                            else if (pickerMetadata[1].ToString() == FieldType.Int32.ToString())
                                            {
                                                liPickerValues = liPickerValues.Where(y => y.PickerValue == PickerSelectedValue).ToList<PickerHelper>();
                                                if (liPickerValues.Count > 0)
                                                {
                                                    objAttributes.Add(pickerMetadata[0], Convert.ToInt32(liPickerValues[0].PickerCode));
                                                }
                                            }
                                            else
                                            {
                                                liPickerValues = liPickerValues.Where(y => y.PickerValue == PickerSelectedValue).ToList<PickerHelper>();
                                                if (liPickerValues.Count > 0)
                                                {
                                                    objAttributes.Add(pickerMetadata[0], liPickerValues[0].PickerCode);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Here the flag is compared case-insensitively, so "false"
                                    // also marks a required picker, unlike the entry and editor
                                    // checks.
                                    if ((iSelectedIndex <= 0) && (pickerMetadata[2].ToString().ToLower() == "False".ToLower()))
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                        return null;
                                    }
                                }
                                break;

                            case "CustomDatePick":

                                CustomDatePick objCustomDatePick = element as CustomDatePick;
                                CustomTimePick objCustomTimePick = null;
                                string[] dateMetadata = (element as CustomDatePick).ClassId.Split("-");

                                // The matching time picker is the first CustomTimePick in the
                                // stack whose ClassId is identical to the date picker's.
                                foreach (var item in TreatmentStack.Children)
                                {
                                    if (item.GetType().Name == "CustomTimePick")
                                    {
                                        CustomTimePick customTimePick = item as CustomTimePick;

                                        if (customTimePick.ClassId == objCustomDatePick.ClassId)
                                        {
                                            objCustomTimePick = customTimePick;
                                            break;
                                        }
                                    }
                                }
                                if (objCustomDatePick != null)
                                {
                                    string[] DateMetadata = objCustomDatePick.ClassId.Split("-");
                                    DateTime DDate = objCustomDatePick.DateValue;
                                    // The time of day is dropped first, so with no paired time
                                    // picker the stored value is midnight on the chosen day.
                                    DateTime UDate = new DateTime(DDate.Year, DDate.Month, DDate.Day);
                                    // The value is formatted and parsed again with the current
                                    // culture, which yields an unspecified Kind. ToUniversalTime
                                    // then treats it as local time, so midnight local at UTC+5:30
                                    // becomes 18:30 UTC on the previous day.
                                    DateTime sDate1 = System.Convert.ToDateTime(UDate.ToString());
                                    sDate1 = sDate1.ToUniversalTime();
                                    objCustomDatePick = null;

                                    if (objCustomTimePick != null)
                                    {
                                        UDate = new DateTime(DDate.Year, DDate.Month, DDate.Day);
                                        // The time picker's TimeSpan is added to midnight, so a
                                        // date and a 14:30 time give 14:30 local before the UTC
                                        // conversion.
                                        UDate = UDate.Add(objCustomTimePick.Time);

                                        sDate1 = System.Convert.ToDateTime(UDate.ToString());
                                        sDate1 = sDate1.ToUniversalTime();
                                        objCustomTimePick = null;
                                    }

                                    // A date attribute is added whenever the date control exists,
                                    // since the date picker always supplies a DateValue.
                                    objAttributes.Add(DateMetadata[0], sDate1);
                                }
                                else
                                {
                                    if (dateMetadata[2].ToString() == "False" && objCustomDatePick == null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                        return null;
                                    }
                                }
                                break;
                        }
                    }

                    // This final pass requires a key for each configured field. It catches the
                    // cases the per-control checks let through, such as unparsable entries,
                    // whitespace-only text and picker values with no matching code.
                    foreach (var attributeName in AppSetting.RequiredTreatmentFieldList)
                    {
                        if (!objAttributes.ContainsKey(attributeName))
                        {
                            await Application.Current.MainPage.DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached on a repeated attribute name, a failed numeric conversion or a ClassId
                // with fewer than three parts; the caller gets null just as with a validation
                // alert.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert("Info!", "Please check the entered details.", "OK");
                return null;
            }
            return objAttributes;
        }

        private void OnUnitPickerSelectedIndexChanged(object sender, object e)
        {
            try
            {
                if (UnitPicker.SelectedIndex >= 0)
                {
                    // Item text comes from the sender, but the index comes from UnitPicker, so
                    // this handler expects UnitPicker to be the sender.
                    string[] UnitInLowerCase = (sender as CustomPicker).Items.ToArray();

                    string strUnit = UnitInLowerCase[UnitPicker.SelectedIndex];
                    // The chosen unit becomes both the source unit (AreaFrom) and the current
                    // AreaUnit, and the treat-area placeholder is updated to name it.
                    AreaFrom = strUnit;
                    AreaUnit = strUnit;
                    TxtTreatArea.Placeholder = "Please Enter Treat Area in " + AreaFrom;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        /// <summary>
        /// Handles a product choice. Index 0 counts as no selection, and any exception is tracked
        /// rather than thrown, since an async void handler has no caller to observe it.
        /// </summary>
        public async void OnProductPickerSelectedIndexChanged(object sender, object e)
        {
            try
            {
                // The sender is kept so other code can replay or inspect the last product
                // selection.
                ProductPickerSelectedIndexSender = sender;
                var pickerItem = (sender as CustomPicker).Items;
                if (ProductPicker.SelectedIndex > 0)
                {
                    // ✅ Get selected product
                    string selected_product = pickerItem.ToArray()[ProductPicker.SelectedIndex];
                    // Product names are matched ignoring case, and an unknown name returns early
                    // without reloading units.
                    ProductInventory objSelectedProductDetails = webmapViewModel.GetAllProductList.FirstOrDefault(x =>
                        string.Equals(x.PRODUCT, selected_product, StringComparison.OrdinalIgnoreCase));

                    if (objSelectedProductDetails == null)
                        return;

                    // Outside group treatment, quantities and treat area are scaled by exactly one
                    // drain.
                    if (webmapViewModel.StormDrainType != "TreatmentGroup")
                    {
                        webmapViewModel.TotalSelectedStormDarin = 1;
                    }

                    // A "Composite" product uses two component products with their own quantities;
                    // any other type goes through the single-product path.
                    if (objSelectedProductDetails.TYPE == "Composite")
                    {
                        await HandleCompositeProduct(objSelectedProductDetails);
                    }
                    else
                    {
                        await SingleProductSelectionChanged(objSelectedProductDetails);
                    }

                    // ✅ Load measurement conversion units
                    await LoadMeasurementUnits();
                }
                else
                {
                    // In group mode, any placeholder already set is left in place.
                    TxtQuantity.Placeholder = webmapViewModel.StormDrainType == "TreatmentGroup"
                        ? TxtQuantity.Placeholder
                        : "Please enter Quantity.";
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #region Helper Methods

        /// <summary>
        /// The order matters: both component details must be looked up before SetProductIdentifiers
        /// and the feature lookups read them. A component name missing from the product list leaves
        /// a null detail, and the NullReferenceException is tracked by the calling handler. Because
        /// the second SetAreaAndDuration call runs last, its area unit wins, or resets to "acre" if
        /// it has none.
        /// </summary>
        private async Task HandleCompositeProduct(ProductInventory product)
        {
            webmapViewModel.Compositetype = true;
            ToggleCompositeUI(true);

            FirstProduct.Text = product.FIRSTPRODUCT;
            SecondProduct.Text = product.SECONDPRODUCT;

            FirstProductDetail = GetProductDetail(product.FIRSTPRODUCT);
            SecondProductDetail = GetProductDetail(product.SECONDPRODUCT);

            SetProductIdentifiers();

            var firstAttr = GetFeatureAttribute(FirstProductDetail.PRODUCT);
            var secondAttr = GetFeatureAttribute(SecondProductDetail.PRODUCT);

            SetAreaAndDuration(firstAttr, true);
            SetAreaAndDuration(secondAttr, false);

            await SetQuantities(product, firstAttr, secondAttr);
        }

        /// <summary>
        /// Switches between the two component quantity boxes and the single quantity box; component
        /// names are cleared only when hiding.
        /// </summary>
        private void ToggleCompositeUI(bool visible)
        {
            FirstProduct.IsVisible = visible;
            FirstProductQuantity.IsVisible = visible;
            SecondProduct.IsVisible = visible;
            SecondProductQuantity.IsVisible = visible;
            TxtQuantity.IsVisible = !visible;

            if (!visible)
            {
                FirstProduct.Text = SecondProduct.Text = string.Empty;
            }
        }

        /// <summary>
        /// Returns null when no product matches, ignoring case.
        /// </summary>
        private ProductInventory GetProductDetail(string productName)
        {
            return webmapViewModel.GetAllProductList.FirstOrDefault(x =>
                string.Equals(x.PRODUCT, productName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Unlike the product lookup, this match on the feature's name attribute is case-sensitive.
        /// </summary>
        private Feature GetFeatureAttribute(string productName)
        {
            return webmapViewModel.FeaturesData
                .FirstOrDefault(x => x.GetAttributeValue(AppSetting.Field.Name)?.ToString() == productName);
        }

        /// <summary>
        /// A null feature leaves every value from earlier selections unchanged. Only the first
        /// product's duration and measure unit also set the general ProductDuration and
        /// MeasureUnit.
        /// </summary>
        private void SetAreaAndDuration(Feature feature, bool isFirst)
        {
            if (feature == null) return;

            string durationStr = feature.GetAttributeValue(AppSetting.Field.DURATION)?.ToString();
            string measureUnit = feature.GetAttributeValue(AppSetting.Field.MeasureUnitInUpperCase)?.ToString();
            string areaUnit = feature.GetAttributeValue(AppSetting.Field.AREAUNIT)?.ToString();

            // A missing or non-integer duration keeps the previous duration values.
            if (int.TryParse(durationStr, out int duration))
            {
                if (isFirst)
                {
                    webmapViewModel.ProductDuration = duration;
                    webmapViewModel.FirstProductDuration = duration;
                }
                else
                {
                    webmapViewModel.SecondProductDuration = duration;
                }
            }

            if (!string.IsNullOrWhiteSpace(measureUnit))
            {
                if (isFirst)
                {
                    FirstProductMeasureUnit = measureUnit;
                    MeasureUnit = measureUnit;
                }
                else
                {
                    SecondProductMeasureUnit = measureUnit;
                }
            }

            // Both components write AreaUnit. If the first has "sqft" and the second has none,
            // AreaUnit ends as "acre", while the placeholder still shows "sqft".
            if (!string.IsNullOrWhiteSpace(areaUnit))
            {
                AreaUnit = areaUnit;
                TxtTreatArea.Placeholder = "Please Enter Treat Area in " + areaUnit;
            }
            else
            {
                AreaUnit = "acre";
            }
        }

        /// <summary>
        /// Each component quantity is the drain count times the composite's per-drain amount. With
        /// 3 drains and a per-drain amount of 2, the quantity is 6; if only 5 are in stock, the
        /// alert is shown and the quantity box keeps its old text.
        /// </summary>
        private async Task SetQuantities(ProductInventory product, Feature firstAttr, Feature secondAttr)
        {
            var firstQty = webmapViewModel.TotalSelectedStormDarin * Convert.ToInt32(product.FirstProductQTY1);

            if (firstQty > FirstProductDetail.QTY)
            {
                await ShowQtyAlert();
            }
            else
            {
                FirstProductQuantity.Text = firstQty.ToString();
            }

            var secondQty = webmapViewModel.TotalSelectedStormDarin * Convert.ToInt32(product.SecondProductQTY2);

            if (secondQty > SecondProductDetail.QTY)
            {
                await ShowQtyAlert();
            }
            else
            {
                SecondProductQuantity.Text = secondQty.ToString();
            }

            // The treat area comes from the first component's feature only.
            TxtTreatArea.Text = GetTreatArea(firstAttr);
        }

        /// <summary>
        /// With an area of "150" and 4 drains the result is "600". A missing feature, or a
        /// non-integer area such as "12.5", gives an empty string.
        /// </summary>
        private string GetTreatArea(Feature attr)
        {
            var areaStr = attr?.GetAttributeValue(AppSetting.Field.SDTREATAREA)?.ToString();
            if (!int.TryParse(areaStr, out var area)) return string.Empty;
            return (webmapViewModel.TotalSelectedStormDarin * area).ToString();
        }

        /// <summary>
        /// The list starts with a placeholder and the current AreaUnit, then adds each conversion's
        /// From unit whose To equals AreaUnit, skipping duplicates. With AreaUnit "acre" and
        /// conversions sqft→acre and hectare→acre, the items are "Select unit", "acre", "sqft" and
        /// "hectare".
        /// </summary>
        private async Task LoadMeasurementUnits()
        {
            var conversions = await MeasurementConversions.GetAllConversions();
            var unitList = new ObservableCollection<string> { "Select unit", AreaUnit };

            foreach (var conversion in conversions)
            {
                if (AreaUnit == conversion.To && !unitList.Contains(conversion.From))
                {
                    unitList.Add(conversion.From);
                }
            }

            UnitPicker.Items = unitList;
            // Index 1 is always the current AreaUnit, so the picker opens on the unit the product
            // defined.
            UnitPicker.SelectedIndex = 1;
        }
        /// <summary>
        /// Records each component's object ID, quantity unit and stock count for later use; both
        /// component details must be non-null.
        /// </summary>
        private void SetProductIdentifiers()
        {
            FirstProductObjectID = FirstProductDetail.OBJECTID.ToString();
            FirstProductQtyUnit = FirstProductDetail.QTYUNIT;

            SecondProductObjectID = SecondProductDetail.OBJECTID.ToString();
            SecondProductQtyUnit = SecondProductDetail.QTYUNIT;

            WebmapViewModel.AvailableFirstProductQuantity = FirstProductDetail.QTY;
            WebmapViewModel.AvailableSecondProductQuantity = SecondProductDetail.QTY;
        }

        /// <summary>
        /// Shared by both component quantity checks; the alert does not stop the method that awaits
        /// it.
        /// </summary>
        private async Task ShowQtyAlert()
        {
            await Application.Current.MainPage.DisplayAlert("Info!", "Sufficient Quantity is not available for this Product.", "OK");
        }

        #endregion

    }
}
