/*
 * Handles the quantity, product, unit and treated-area inputs of the add-spray-location page, and
 * turns its dynamic form back into attribute values. Product selection sets the available Quantity
 * that ProductQtyTextChanged checks typed quantities against. The length unit picker keeps
 * TreatmentLength in step with the shown text, and TreatAreaCalculation turns that length into
 * treated acres. ApplyPrefillData and GetDataFromLayout read each control's ClassId as
 * dash-separated parts whose first part is the attribute column: prefill fills and locks known
 * columns, and GetDataFromLayout collects typed values or returns null after an alert. The
 * handlers share the isLoading, bindingPickerValue and isBarrierULVLoading flags so values set
 * during loading are not validated or converted, and they set IsUpdate when the user edits.
 */
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using FieldType = Esri.ArcGISRuntime.Data.FieldType;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    /// <summary>
    /// Validates a typed quantity: with no product chosen, or above the available Quantity, the
    /// text is cleared, and an alert is shown unless a load is under way. Example: Quantity 10 and
    /// typed "12" shows "Max available quantity= 10" and empties the field.
    /// </summary>
    void ProductQtyTextChanged(object sender, object e)
    {
        try
        {
            // isTextChanged suppresses the whole check, so code setting the text can bypass
            // validation.
            if (isTextChanged)
                return;

            IsUpdate = true;

            if (!String.IsNullOrEmpty(TxtQty.Text))
            {
                // Detached so the clearing assignments below do not re-enter this handler; it
                // stays detached until the pair at the end of the block.
                TxtQty.TextChanged -= this.ProductQtyTextChanged;
                // Index 0 is the picker's placeholder entry, so any index up to 0 means no
                // product.
                if (ProductPicker.SelectedIndex <= 0 && !isLoading && !isBarrierULVLoading)
                {
                    // The alert is not awaited, so the field is cleared without waiting for the
                    // user to dismiss it.
                    DisplayAlert("Info!", "Please select a product", "Continue");
                    TxtQty.TextChanged -= this.ProductQtyTextChanged;
                    TxtQty.Text = string.Empty;
                    TxtQty.TextChanged += this.ProductQtyTextChanged;
                }
                else
                {
                    // Non-numeric text throws here and is handled by the catch, which only logs
                    // and reattaches.
                    double currentQuantity = Convert.ToDouble(TxtQty.Text);
                    if (Quantity < currentQuantity && !isLoading && !isBarrierULVLoading)
                    {
                        if (!isLoading)
                        {
                            DisplayAlert("Info!", "Max available quantity= " + Quantity,
                                "Continue");
                        }

                        TxtQty.TextChanged -= this.ProductQtyTextChanged;
                        TxtQty.Text = string.Empty;
                        TxtQty.TextChanged += this.ProductQtyTextChanged;
                    }
                }

                // Removing then adding leaves the handler attached once, whichever branch ran
                // above.
                TxtQty.TextChanged -= this.ProductQtyTextChanged;
                TxtQty.TextChanged += this.ProductQtyTextChanged;
            }
        }
        catch (Exception exc)
        {
            Crashes.TrackError(exc);
            // The handler may have been detached above; attached again so later quantities are checked.
            TxtQty.TextChanged -= this.ProductQtyTextChanged;
            TxtQty.TextChanged += this.ProductQtyTextChanged;
        }
    }

    /// <summary>
    /// Converts the shown treatment length when its unit picker changes, storing the result in
    /// TreatmentLength and writing it back to the text box.
    /// </summary>
    void TreatLengthUnitChanged(object sender, object e)
    {
        IsUpdate = true;
        CustomPicker _ObjPicker = sender as CustomPicker;
        // Picking the unit already shown (the picker raises it again) converts nothing.
        if (_ObjPicker.SelectedIndex == TreatLengthUnitIndex)
            return;
        // Recorded before the empty-text return, so the next change is compared with this unit
        // even when nothing was converted.
        TreatLengthUnitIndex = _ObjPicker.SelectedIndex;
        if (String.IsNullOrEmpty(TxtTreatmentLength.Text))
            return;
        // The factor depends only on the newly picked unit: ft multiplies by 5280 and mi by its
        // reciprocal, m by 1000 and km by 0.001, all rounded to 6 decimals. Example: "2" switched
        // to ft becomes 10560, and switching back to mi gives 2 again.
        switch (_ObjPicker.Items[_ObjPicker.SelectedIndex])
        {
            case "ft":
                TreatmentLength = Math.Round(Convert.ToDouble(TxtTreatmentLength.Text) * 5280, 6);
                break;
            case "mi":
                TreatmentLength = Math.Round(Convert.ToDouble(TxtTreatmentLength.Text) * 0.000189393939394, 6);
                break;
            case "m":
                TreatmentLength = Math.Round(Convert.ToDouble(TxtTreatmentLength.Text) * 1000, 6);
                break;
            case "km":
                TreatmentLength = Math.Round(Convert.ToDouble(TxtTreatmentLength.Text) * 0.001, 6);
                break;
        }

        // For a unit not in the switch, TreatmentLength keeps its earlier value and that value is
        // what gets shown.
        TxtTreatmentLength.Text = TreatmentLength.ToString();
    }

    /// <summary>
    /// Reacts to a product choice by setting Quantity, the available amount typed quantities are
    /// checked against; on a user change it also fills the quantity unit, the area unit and a
    /// suggested quantity.
    /// </summary>
    void ProductIndexChanged(object sender, object e)
    {
        try
        {
            // While loading or binding, only Quantity is restored; no fields are cleared and no
            // units change.
            if (isLoading || bindingPickerValue)
            {
                CustomPicker ObjStatusPicker = (sender as CustomPicker);
                ProductInventory ObjProductInventory = GetAllProductList.FirstOrDefault(x =>
                    x.PRODUCT == ObjStatusPicker.Items[ObjStatusPicker.SelectedIndex]);
                // A product missing from the inventory list falls back to the QTY attribute
                // already stored for the record; double.Parse throws if that value is absent or
                // not numeric, and the catch logs it.
                if (ObjProductInventory == null)
                {
                    Quantity = double.Parse(ObjAttributesValueDictionary[AppSetting.Field.QTY].ToString());
                }
                else
                {
                    Quantity = ObjProductInventory.QTY;
                }
                return;
            }

            IsUpdate = true;
            // Index 0 is the placeholder, so choosing it changes nothing beyond IsUpdate.
            if (ProductPicker.SelectedIndex > 0)
            {
                CustomPicker ObjStatusPicker = (sender as CustomPicker);
                TxtQty.isEnabled = true;
                // Cleared so a quantity typed for the previous product is not kept.
                TxtQty.Text = string.Empty;

                SelectedProduct = ProductPicker.SelectedItem;

                ProductInventory ObjProductInventory1 = GetAllProductList.FirstOrDefault(x =>
                    x.PRODUCT == ObjStatusPicker.Items[ObjStatusPicker.SelectedIndex]);

                Quantity = ObjProductInventory1.QTY;

                // IndexOf returns -1 when the product's unit is not among the picker items, which
                // leaves the unit picker with no selection.
                QuantityUnitPicker.SelectedIndex =
                    QuantityUnitPicker.Items.ToList().IndexOf(ObjProductInventory1.QTYUNIT);
                QuantityUnit = QuantityUnitPicker.SelectedItem;

                // Set Area Unit based on selected product
                if (!String.IsNullOrEmpty(ObjProductInventory1.AREAUNIT) && AreaUnitPicker != null)
                {
                    // Unlike the quantity unit, the area unit changes only when the product's unit
                    // is found in the picker.
                    var areaIndex = AreaUnitPicker.Items.ToList().IndexOf(ObjProductInventory1.AREAUNIT);
                    if (areaIndex >= 0)
                    {
                        AreaUnitPicker.SelectedIndex = areaIndex;
                    }
                }

                if (!String.IsNullOrEmpty(TxtQty.Text) && Quantity < Convert.ToDouble(TxtQty.Text))
                {
                    if (!isLoading && !isBarrierULVLoading)
                    {
                        DisplayAlert("Info!", "Max available quantity= " + Quantity, "Continue");
                        TxtQty.Text = Quantity.ToString();
                    }
                }
                else if (CalculatedQty > 0 && !isLoading && !isBarrierULVLoading)
                {
                    // CalculatedQty is offered as the quantity but capped at the available amount.
                    // Example: CalculatedQty 5 with Quantity 3 fills "3"; with Quantity 8 it fills
                    // "5".
                    if (Quantity < CalculatedQty)
                    {
                        TxtQty.Text = Quantity.ToString();
                    }
                    else
                    {
                        TxtQty.Text = CalculatedQty.ToString();
                    }
                }

                // For barrier locations the unit text shows the product's own quantity unit.
                if (_newLocationType == NewLocationType.BarrierLocation && !isLoading && !isBarrierULVLoading)
                {
                    TxtQtyUnit.Text = ObjProductInventory1.QTYUNIT;
                }
            }
        }
        catch (Exception exc)
        {
            Crashes.TrackError(exc);
        }
    }


    /// <summary>
    /// Turns TreatmentLength into treated acres in TxtTreatedAcres using the unit currently picked,
    /// so it relies on TreatmentLength already being in that unit, as TreatLengthUnitChanged keeps
    /// it.
    /// </summary>
    void TreatAreaCalculation()
    {
        // The measurement type is compared case-insensitively.
        if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
        {
            // In US mode any unit other than ft is taken as miles and scaled by 5280; the length
            // is multiplied by 9 to give square feet, divided by ACRES_TO_SQFEETS and rounded to 8
            // decimals. Example: 2 mi becomes 10560 ft and 95040 square feet before the division.
            if (TreatLengthUnitPicker.Items[TreatLengthUnitPicker.SelectedIndex] == "ft")
            {
                TxtTreatedAcres.Text = Math.Round((TreatmentLength * 9 / AppConstant.ACRES_TO_SQFEETS), 8).ToString();
            }
            else
            {
                TxtTreatedAcres.Text = Math.Round(TreatmentLength * 5280 * 9 / AppConstant.ACRES_TO_SQFEETS, 8).ToString();
            }
        }
        else
        {
            // In metric mode any unit other than m is taken as km; the length in metres is
            // multiplied by 2.7432, which is 9 ft in metres, and by 0.000247 acres per square
            // metre. Example: 1000 m gives 2743.2 square metres, or 0.6775704 acres.
            if (TreatLengthUnitPicker.Items[TreatLengthUnitPicker.SelectedIndex] == "m")
            {
                TxtTreatedAcres.Text = Math.Round(TreatmentLength * 2.7432 * 0.000247, 8).ToString();
            }
            else
            {
                TxtTreatedAcres.Text = Math.Round(TreatmentLength * 1000 * 2.7432 * 0.000247, 8).ToString();
            }
        }
    }

    /// <summary>
    /// Converts the typed quantity to the newly picked unit, but does nothing while loading or
    /// binding picker values.
    /// </summary>
    void QuantityUnitPickerChanged(object sender, object e)
    {
        if (bindingPickerValue || isLoading)
            return;

        IsUpdate = true;
        CustomPicker ObjPicker = sender as CustomPicker;
        var quantityUnit = ObjPicker.Items[ObjPicker.SelectedIndex];
        if (!String.IsNullOrEmpty(TxtQty.Text))
        {
            // When the new unit equals the unit saved on the record, the text is left as it is.
            if (ObjAttributesValueDictionary.ContainsKey("QTYUNIT") &&
                (ObjAttributesValueDictionary["QTYUNIT"].ToString() == quantityUnit))
            {
                return;
            }

            // Common.unitConversion receives the current text and the target unit, and its result
            // replaces the text.
            TxtQty.Text = Common.unitConversion(TxtQty.Text, quantityUnit).ToString();
        }
    }

    /// <summary>
    /// Fills and locks entry fields whose values come from the logged-in user, the record's
    /// attributes or the measurement system; an exception is logged, and fields handled before it
    /// keep their new values.
    /// </summary>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            if (ObjStackLayout != null && ObjStackLayout.Children.Count > 0)
            {
                // The type name must match exactly, so pickers, editors and subclasses of
                // CustomEntryField are left alone.
                foreach (var entryFields in ObjStackLayout.Children
                             .Where(x => x.GetType().Name == "CustomEntryField")
                             .Select(x => x as CustomEntryField))
                {
                    string colName = string.Empty;
                    // A null ClassId leaves colName empty, which matches no case.
                    if (entryFields.ClassId != null)
                        colName = entryFields.ClassId.Split('-')[0];
                    // Matching is on the lower-cased column part, so ClassIds that differ only in
                    // case are treated alike.
                    switch (colName.ToLower())
                    {
                        case "fieldtech":
                            entryFields.Text = LoggedUser.UserName;
                            entryFields.IsEnabled = false;
                            break;
                        // Zone prefers the stored attribute and otherwise uses ZoneArea; either
                        // way the field is locked.
                        case "zone":
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone) &&
                                ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                                entryFields.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone].ToString();
                            else
                                entryFields.Text = ZoneArea;
                            entryFields.IsEnabled = false;
                            break;
                        // Zone2 is filled only when a value is stored, and it stays editable.
                        case "zone2":
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Zone2) &&
                                ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                                entryFields.Text = ObjAttributesValueDictionary[AppSetting.Field.Zone2].ToString();

                            break;
                        // The line length is locked only when it was found; otherwise the field
                        // stays editable and empty.
                        case "length_ft":
                            if (ObjAttributesValueDictionary.ContainsKey("LineLength") &&
                                ObjAttributesValueDictionary["LineLength"] != null)
                            {
                                entryFields.Text = ObjAttributesValueDictionary["LineLength"].ToString();
                                entryFields.IsEnabled = false;
                            }
                            break;
                        // Treated acres, treated area and area unit are all locked and shown
                        // without a placeholder.
                        case "treatacres":
                            entryFields.IsEnabled = false;
                            entryFields.Placeholder = "";
                            break;
                        case "treatarea":
                            entryFields.IsEnabled = false;
                            entryFields.Placeholder = "";
                            break;
                        case "areaunit":
                            entryFields.IsEnabled = false;
                            entryFields.Placeholder = "";
                            break;
                        // Location name comes from the route name and is locked only when that
                        // attribute is set.
                        case "locationname":
                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.ROUTENAMEKey) &&
                                ObjAttributesValueDictionary[AppSetting.Field.ROUTENAMEKey] != null)
                            {
                                entryFields.Text =
                                    ObjAttributesValueDictionary[AppSetting.Field.ROUTENAMEKey].ToString();

                                entryFields.IsEnabled = false;
                            }
                            break;
                        case "treatmentlengthunits":
                            entryFields.Text = "ft";
                            entryFields.IsEnabled = false;
                            break;
                        case "activity":
                            entryFields.Text = "Barrier spray";
                            entryFields.IsEnabled = false;
                            break;
                        // Treatment length gets the same line length as length_ft but stays
                        // editable.
                        case "treatmentlength":
                            if (ObjAttributesValueDictionary.ContainsKey("LineLength") &&
                                ObjAttributesValueDictionary["LineLength"] != null)
                                entryFields.Text = ObjAttributesValueDictionary["LineLength"].ToString();
                            break;
                        // The unit follows the measurement type: "gal" for US and "liter"
                        // otherwise.
                        case "qtyunit":
                            if (AppSetting.MeasureMentType.ToLower() == "US"
                                    .ToLower())
                            {
                                entryFields.Text = "gal";
                            }
                            else
                            {
                                entryFields.Text = "liter";
                            }

                            break;
                    }
                }
            }
        }
        catch (Exception exc)
        {
            Crashes.TrackError(exc);
        }
    }

    /// <summary>
    /// Collects the form's values into a dictionary keyed by column name, converting each to the
    /// field type named in its ClassId. ClassId parts are read as column, field type, and a flag
    /// where "False" makes an empty value an error; entry fields have a fourth flag that must be
    /// "true" for the field to be collected. Returns null, after clearing IsBusy, when a required
    /// value is missing or any conversion throws.
    /// </summary>
    public async Task<Dictionary<string, object>> GetDataFromLayout(StackLayout Layout)
    {
        Dictionary<string, object> Parameter = new Dictionary<string, object>();
        try
        {
            if (Layout != null)
            {
                // Children are read in layout order, so the first missing required value stops the
                // loop and discards values already gathered.
                foreach (var item in Layout.Children)
                {
                    string GetType = item.GetType().Name;
                    switch (GetType)
                    {
                        case "CustomEntryField":
                            // Entry fields whose fourth part is not "true" are skipped entirely,
                            // including the required check.
                            if (((CustomEntryField)item).ClassId.Split('-')[3].ToLower() == "True".ToLower())
                            {
                                string Value = ((CustomEntryField)item).Text;
                                string[] ArrayItem = ((CustomEntryField)item).ClassId.Split('-');
                                if (Value != null && Value.Trim().Length > 0)
                                {
                                    // Float64 and Date columns are both stored as doubles, and
                                    // text that does not parse is skipped without an alert. Number
                                    // is a field of the page reused as the out target.
                                    if (ArrayItem[1].ToString() == FieldType.Float64.ToString() ||
                                        ArrayItem[1].ToString() == FieldType.Date.ToString())
                                    {
                                        if (!double.TryParse(Value, out Number))
                                            continue;

                                        // Dictionary.Add throws on a repeated column name, which
                                        // also ends in the catch and a null result.
                                        Parameter.Add(ArrayItem[0], Number);
                                    }
                                    else if (ArrayItem[1].ToString() == FieldType.Int16.ToString())
                                    {
                                        // Invalid whole-number text throws here, and the catch
                                        // turns the whole result into null.
                                        Parameter.Add(ArrayItem[0], Convert.ToInt16(Value));
                                    }
                                    else if (ArrayItem[1].ToString() == FieldType.Int32.ToString())
                                    {
                                        Parameter.Add(ArrayItem[0], Convert.ToInt32(Value));
                                    }
                                    else
                                    {
                                        Parameter.Add(ArrayItem[0], Value);
                                    }
                                }
                                else
                                {
                                    // Whitespace-only text reaches here too; it is not null or
                                    // empty, so it is neither stored nor reported as missing.
                                    if (ArrayItem[2].ToString() == "False" && string.IsNullOrEmpty(Value))
                                    {
                                        addNewLocationViewModel.IsBusy = false;
                                        await DisplayAlert("Info!", "Please enter mandatory details.",
                                            "OK");
                                        return null;
                                    }
                                }
                            }

                            break;
                        case "CustomEditor":
                            string value = ((CustomEditor)item).Text;
                            string[] ArrayItemEditor = ((CustomEditor)item).ClassId.Split('-');
                            // Editors are always collected as plain text, with no type conversion
                            // and no fourth flag.
                            if (value != null && value.Trim().Length > 0)
                            {
                                Parameter.Add(ArrayItemEditor[0], value);
                            }
                            else
                            {
                                if (ArrayItemEditor[2].ToString() == "False" && string.IsNullOrEmpty(value))
                                {
                                    addNewLocationViewModel.IsBusy = false;
                                    await DisplayAlert("Info!", "Please enter mandatory details.",
                                        "OK");
                                    return null;
                                }
                            }

                            break;
                        case "CustomPicker":

                            CustomPicker ObjStatusPicker1 = ((CustomPicker)item);
                            var selectedIndex = ObjStatusPicker1.SelectedIndex;
                            string[] ArrayItemPicker1 = ((CustomPicker)item).ClassId.Split('-');
                            // Index 0 is the placeholder, so only a real choice is stored.
                            if (selectedIndex > 0)
                            {
                                ObjPickerHelperList = Common.ObjPickerHelperList;
                                if (((CustomPicker)item).ClassId != null)
                                {
                                    string PickerSelectedValue = ObjStatusPicker1.Items[ObjStatusPicker1.SelectedIndex];
                                    // The helper entries for this picker are those whose
                                    // PickerType equals the full ClassId. The stored value is the
                                    // PickerCode of the entry whose PickerValue matches the shown
                                    // text. Example: a picker showing "Yes" whose matching entry
                                    // has code "1" stores 1 on an Int16 column.
                                    List<PickerHelper> ObjListPicker = ObjPickerHelperList
                                        .Where(x => x.PickerType == ((CustomPicker)item).ClassId.ToString()).ToList();
                                    if (ArrayItemPicker1[1].ToString() == FieldType.Float64.ToString() ||
                                        ArrayItemPicker1[1].ToString() == FieldType.Date.ToString())
                                    {
                                        // A picker with no helper entries is skipped; if entries
                                        // exist but none matches the text, indexing [0] throws and
                                        // the result becomes null.
                                        if (ObjListPicker.Count <= 0) continue;
                                        ObjListPicker =
                                            ObjListPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                        if (!double.TryParse(ObjListPicker[0].PickerCode, out Number))
                                            continue;

                                        Parameter.Add(ArrayItemPicker1[0], Number);
                                    }
                                    else if (ArrayItemPicker1[1].ToString() == FieldType.Int16.ToString())
                                    {
                                        if (ObjListPicker.Count <= 0) continue;
                                        ObjListPicker =
                                            ObjListPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                        Parameter.Add(ArrayItemPicker1[0], Convert.ToInt16(ObjListPicker[0].PickerCode));
                                    }
                                    else if (ArrayItemPicker1[1].ToString() == FieldType.Int32.ToString())
                                    {
                                        if (ObjListPicker.Count <= 0) continue;
                                        ObjListPicker =
                                            ObjListPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                        Parameter.Add(ArrayItemPicker1[0], Convert.ToInt32(ObjListPicker[0].PickerCode));
                                    }
                                    else
                                    {
                                        if (ObjListPicker.Count <= 0) continue;
                                        ObjListPicker =
                                            ObjListPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                        Parameter.Add(ArrayItemPicker1[0], ObjListPicker[0].PickerCode);
                                    }
                                }
                            }
                            else
                            {
                                // The required flag is compared case-insensitively for pickers,
                                // but exactly against "False" for entries, editors and date
                                // pickers.
                                if (selectedIndex <= 0 && ArrayItemPicker1[2].ToString().ToLower() == "False".ToLower())
                                {
                                    addNewLocationViewModel.IsBusy = false;
                                    await DisplayAlert("Info!", "Please enter mandatory details.",
                                        "OK");
                                    return null;
                                }
                            }

                            break;
                        case "CustomDateTimePicker":
                            CustomDateTimePicker ObjCustomDateTimePicker = (CustomDateTimePicker)item;
                            string[] ArrayItemDateTime = ((CustomDateTimePicker)item).ClassId.Split('-');
                            // A hidden date-time grid counts as no value.
                            if (ObjCustomDateTimePicker.IsDateTimeGridVisible)
                            {
                                DateTime DateTimeValue;

                                DateTime DateVal = ObjCustomDateTimePicker.DateValue;
                                // The date alone at local midnight is used, unless the time frame
                                // is shown, in which case the picked time of day is added.
                                DateTime Dt = new DateTime(DateVal.Year, DateVal.Month, DateVal.Day);
                                // The round trip through a string uses the current culture for
                                // both formatting and parsing.
                                DateTimeValue = Convert.ToDateTime(Dt.ToString());
                                // ToUniversalTime treats the value as local time. Example: with
                                // the device at UTC+2, midnight local is stored as 22:00 of the
                                // previous day in UTC.
                                DateTimeValue = DateTimeValue.ToUniversalTime();
                                if (ObjCustomDateTimePicker.IsTimeFrameVisible)
                                {
                                    Dt = new DateTime(DateVal.Year, DateVal.Month, DateVal.Day);
                                    Dt = Dt.Add(ObjCustomDateTimePicker.TimeValue);
                                    DateTimeValue = Convert.ToDateTime(Dt.ToString());
                                    DateTimeValue = DateTimeValue.ToUniversalTime();
                                }

                                Parameter.Add(ArrayItemDateTime[0], DateTimeValue);
                            }
                            else
                            {
                                if (ArrayItemDateTime[2].ToString() == "False")
                                {
                                    addNewLocationViewModel.IsBusy = false;
                                    await DisplayAlert("Info!", "Please enter mandatory details.",
                                        "OK");
                                    return null;
                                }
                            }

                            break;
                    }
                }
            }
        }
        catch (Exception exc)
        {
            // Any exception, including one from a conversion, clears IsBusy and yields null, the
            // same result as a missing required value.
            Crashes.TrackError(exc);
            addNewLocationViewModel.IsBusy = false;
            return null;
        }

        return Parameter;
    }

    /// <summary>
    /// Combines the start picker's date with its time of day, to the second; the result is not
    /// converted to UTC, unlike the date values in GetDataFromLayout.
    /// </summary>
    private DateTime StartDate()
    {
        var startDate = StartDateTimePicker.DateValue;
        var startTime = StartDateTimePicker.TimeValue;
        return new DateTime(startDate.Year, startDate.Month, startDate.Day, startTime.Hours, startTime.Minutes,
            startTime.Seconds);
    }

    /// <summary>
    /// Builds the end moment the same way from the end picker.
    /// </summary>
    private DateTime EndDate()
    {
        var endDate = EndDateTimePicker.DateValue;
        var endTime = EndDateTimePicker.TimeValue;
        return new DateTime(endDate.Year, endDate.Month, endDate.Day, endTime.Hours, endTime.Minutes,
            endTime.Seconds);
    }
}
