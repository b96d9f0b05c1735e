/*
 * Handles the treatment form's product and area-unit pickers, fills the generated controls from
 * saved attribute values, and checks the range of integer entries. Controls are found by walking
 * MainFormLayout.Children and matching on two things: the runtime type name and the first
 * dash-separated segment of ClassId. Each method therefore re-scans the layout rather than holding
 * references. A product pick loads the product's units, limits and default rate into page fields.
 * An area-unit pick then rescales the entered area and the limits Lowrangeval, Highrangeval and
 * Ratetoapplyval, and records the unit in selectedAreaUnit. The flags isLoading, isProductLoading
 * and IsInfoMode gate the handlers during loading, and each method catches exceptions and logs
 * them with App Center Crashes instead of rethrowing.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System.Globalization;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    #region Common Methods

    /// <summary>
    /// When Area measurement unit has changed
    /// </summary> 
    async void AreaUnitPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            // The form is marked as changed before any check, so a rejected pick (no product yet)
            // or a re-pick of the same unit still counts as an edit.
            IsUpdate = true;
            CustomPicker SelectedPicker = sender as CustomPicker;

            // Conversion only runs once a product is chosen, because the limits being rescaled are
            // the ones the product handler loaded.
            if (ProductPicker.SelectedItem != null)
            {
                if (sender != null && SelectedPicker.SelectedIndex >= 0 && SelectedPicker.Items.Count > 0)
                {
                    // Matching uses the exact runtime type name, so only controls whose type is
                    // exactly CustomEntryField are collected, not subclasses.
                    List<CustomEntryField> objObject = new List<CustomEntryField>();
                    foreach (var item in MainFormLayout.Children)
                    {
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            objObject.Add((CustomEntryField)item);
                        }
                    }
                    List<CustomEntryField> objTreatAreaObjectUpperCase = new List<CustomEntryField>();
                    foreach (CustomEntryField item in objObject)
                    {
                        // The first dash-separated segment of ClassId is the field id; only the
                        // first matching treat-area entry is used later.
                        string ControlId = item.ClassId.Split('-')[0];
                        if (ControlId == AppSetting.Field.TreatAreaInUpperCase)
                        {
                            objTreatAreaObjectUpperCase.Add(item);
                        }

                    }

                    // The acres entry shows the area in a second unit; when the form has none,
                    // only the area entry and the limits change.
                    List<CustomEntryField> objTreatAcresObjectUpperCase = new List<CustomEntryField>();
                    foreach (CustomEntryField item in objObject)
                    {
                        string ControlId = item.ClassId.Split('-')[0];
                        if (ControlId == AppSetting.Field.TreatAcresInUpperCase)
                        {
                            objTreatAcresObjectUpperCase.Add(item);
                        }
                    }

                    // Picker items are plain unit strings, compared below against the literals "sq
                    // ft", "acre", "ha" and "sq m".
                    string SelectedAreaUnit = SelectedPicker.Items[SelectedPicker.SelectedIndex];
                    if (SelectedAreaUnit != null)
                    {
                        // The area and rate limits are still in the unit shown before this pick.
                        string previousAreaUnit = selectedAreaUnit;
                        // selectedAreaUnit is updated even when no conversion follows, so the next
                        // pick compares against this unit. If parsing fails further down, this
                        // update has already happened.
                        selectedAreaUnit = SelectedAreaUnit;

                        if (objTreatAreaObjectUpperCase != null && objTreatAreaObjectUpperCase.Count > 0)
                        {
                            CustomEntryField ObjTreatAreaUpperCase = objTreatAreaObjectUpperCase[0];
                            // Area and rate limits are converted only when the area has text and
                            // the unit changes. With an empty area the new unit is still recorded
                            // above, but the limits stay as they were.
                            if (ObjTreatAreaUpperCase.Text != "" && ObjTreatAreaUpperCase.Text != null && previousAreaUnit != SelectedAreaUnit)
                            {
                                // An area in a unit other than the picked unit's partner is first
                                // brought into that partner unit, with its limits.
                                if (previousAreaUnit != null && AcresPerAreaUnit.ContainsKey(previousAreaUnit) && PartnerAreaUnit.ContainsKey(SelectedAreaUnit) && previousAreaUnit != PartnerAreaUnit[SelectedAreaUnit])
                                {
                                    // The branches below assume the area is in the partner unit of
                                    // the picked unit, and this step makes that true first. With
                                    // assumed table values of 2.5 for the previous unit and 1 for
                                    // the partner, factor is 2.5: an area of 4 becomes 10, and
                                    // limits of 5 and 20 become 2 and 8. These values are not
                                    // rounded here; the branch below rounds them.
                                    double factor = AcresPerAreaUnit[previousAreaUnit] / AcresPerAreaUnit[PartnerAreaUnit[SelectedAreaUnit]];
                                    ObjTreatAreaUpperCase.Text = (Convert.ToDouble(ObjTreatAreaUpperCase.Text) * factor).ToString();
                                    Lowrangeval /= factor;
                                    Highrangeval /= factor;
                                    Ratetoapplyval /= factor;
                                }
                                // Picking sq ft multiplies the area by 43560 and divides the
                                // limits by 43560. An area of 2 becomes 87120 and a limit of 4356
                                // becomes 0.1. Limits keep 8 decimal places here because they get
                                // small; the acres entry is the new area times 0.0000229568…,
                                // which gives 2 again.
                                if (SelectedAreaUnit == "sq ft")
                                {
                                    ObjTreatAreaUpperCase.Text = (Math.Round((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * 43560), 15)).ToString() ?? "";

                                    Lowrangeval = Math.Round((Lowrangeval / (Convert.ToDouble(43560.0000))), 8);
                                    Highrangeval = Math.Round((Highrangeval / (Convert.ToDouble(43560.0000))), 8);
                                    Ratetoapplyval = Math.Round((Ratetoapplyval / (Convert.ToDouble(43560.0000))), 8);

                                    // The double product is printed, then reparsed as decimal with
                                    // NumberStyles.Any, which accepts exponent form. Because
                                    // decimal.ToString writes no exponent, a tiny result such as
                                    // 1E-05 shows as 0.00001.
                                    if(objTreatAcresObjectUpperCase != null && objTreatAcresObjectUpperCase.Count > 0)
                                        objTreatAcresObjectUpperCase[0].Text = decimal.Parse((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * (Convert.ToDouble(0.000022956841138659320))).ToString(), NumberStyles.Any).ToString();
                                }
                                else if (SelectedAreaUnit == "acre")
                                {
                                    // Picking acre reverses sq ft: an area of 87120 becomes 2, and
                                    // a limit of 0.1 becomes 4356, rounded to 4 places. The acres
                                    // entry copies the area text unchanged.
                                    ObjTreatAreaUpperCase.Text = (Math.Round((Convert.ToDouble(ObjTreatAreaUpperCase.Text) / (Convert.ToDouble(43560.0000))), 15)).ToString() ?? "";

                                    Lowrangeval = Math.Round((Lowrangeval * (Convert.ToDouble(43560.0000))), 4);
                                    Highrangeval = Math.Round((Highrangeval * (Convert.ToDouble(43560.0000))), 4);
                                    Ratetoapplyval = Math.Round((Ratetoapplyval * (Convert.ToDouble(43560.0000))), 4);

                                    if(objTreatAcresObjectUpperCase != null && objTreatAcresObjectUpperCase.Count > 0)
                                        objTreatAcresObjectUpperCase[0].Text = ObjTreatAreaUpperCase.Text;
                                }
                                else if (SelectedAreaUnit == "ha")
                                {
                                    // Picking ha divides the area by 10000 and multiplies the
                                    // limits by 10000. An area of 25000 becomes 2.5 and a limit of
                                    // 0.0004 becomes 4; the acres entry is 2.5 × 2.4710538…, about
                                    // 6.1776.
                                    ObjTreatAreaUpperCase.Text = (Math.Round((Convert.ToDouble(ObjTreatAreaUpperCase.Text) / (Convert.ToDouble(10000.0000))), 15)).ToString() ?? "";

                                    Lowrangeval = Math.Round((Lowrangeval * (Convert.ToDouble(10000.0000))), 4);
                                    Highrangeval = Math.Round((Highrangeval * (Convert.ToDouble(10000.0000))), 4);
                                    Ratetoapplyval = Math.Round((Ratetoapplyval * (Convert.ToDouble(10000.0000))), 4);

                                    if (objTreatAcresObjectUpperCase != null && objTreatAcresObjectUpperCase.Count > 0)
                                        objTreatAcresObjectUpperCase[0].Text = decimal.Parse((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * (Convert.ToDouble(2.471053814672))).ToString(), NumberStyles.Any).ToString();
                                }
                                else if (SelectedAreaUnit == "sq m")
                                {
                                    // Picking sq m reverses ha: an area of 2.5 becomes 25000 and a
                                    // limit of 4 becomes 0.0004, with the acres entry again about
                                    // 6.1776. Rounding to 4 places drops anything smaller, so a
                                    // limit of 0.3 becomes 0.00003 and rounds to 0.
                                    ObjTreatAreaUpperCase.Text = (Math.Round((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * (Convert.ToDouble(10000.0000))), 15)).ToString() ?? "";

                                    Lowrangeval = Math.Round((Lowrangeval / (Convert.ToDouble(10000.0000))), 4);
                                    Highrangeval = Math.Round((Highrangeval / (Convert.ToDouble(10000.0000))), 4);
                                    Ratetoapplyval = Math.Round((Ratetoapplyval / (Convert.ToDouble(10000.0000))), 4);

                                    if (objTreatAcresObjectUpperCase != null && objTreatAcresObjectUpperCase.Count > 0)
                                        objTreatAcresObjectUpperCase[0].Text = decimal.Parse((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * (Convert.ToDouble(0.0002471053814672))).ToString(), NumberStyles.Any).ToString();
                                }
                                else
                                {
                                    // Any other picked unit multiplies the area by
                                    // 2.47105382829999, divides the limits by it and copies the
                                    // area into the acres entry. An area of 2 becomes about 4.9421
                                    // and a limit of 10 becomes 4.0469.
                                    ObjTreatAreaUpperCase.Text = (Math.Round((Convert.ToDouble(ObjTreatAreaUpperCase.Text) * (Convert.ToDouble(2.47105382829999))), 15)).ToString() ?? "";

                                    Lowrangeval = Math.Round((Lowrangeval / (Convert.ToDouble(2.47105382829999))), 4);
                                    Highrangeval = Math.Round((Highrangeval / (Convert.ToDouble(2.47105382829999))), 4);
                                    Ratetoapplyval = Math.Round((Ratetoapplyval / (Convert.ToDouble(2.47105382829999))), 4);

                                    if (objTreatAcresObjectUpperCase != null && objTreatAcresObjectUpperCase.Count > 0)
                                        objTreatAcresObjectUpperCase[0].Text = ObjTreatAreaUpperCase.Text;
                                }

                            }
                        }
                    }
                }
            }
            else
            {
                //to avoid while loading product picker has an empty item selected
                if (isProductLoading && !IsInfoMode) 
                {
                    // While a product value is still being bound, an area-unit event with no
                    // product is ignored silently outside info mode. BindInformationDataToForm
                    // clears isProductLoading once it binds the product value.
                    return;
                }
                // After the alert is dismissed, the area-unit choice is flipped between index 0
                // and 1 with this handler detached, so the flip doesn't re-enter the method and
                // alert again. selectedAreaUnit is not changed on this path.
                await DisplayAlert("Info!", "Please select a product", "OK");
                //unsubscribing for avoiding stack overflow
                SelectedPicker.SelectionChanged -= AreaUnitPicker_SelectedIndexChanged;
                //toggling the selected index
                if (SelectedPicker.SelectedIndex == 0)
                    SelectedPicker.SelectedIndex = 1;
                else
                    SelectedPicker.SelectedIndex = 0;

                //subscribing the event change to get the events
                SelectedPicker.SelectionChanged += AreaUnitPicker_SelectedIndexChanged;
                return;
            }
        }
        catch (Exception Ex)
        {
            // The handler ends at the first exception, keeping any field and text changes made
            // before it.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
        }
    }

    /// <summary>
    /// When product value has changed
    /// </summary> 
    async void ProductPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            // IsUpdate is left alone while the form is loading, so a selection made by code during
            // load does not mark the form as changed.
            if(!isLoading)
                IsUpdate = true;
            CustomPicker objview = sender as CustomPicker;
            List<CustomPicker> PickerCtrl = new List<CustomPicker>();
            foreach (var item in MainFormLayout.Children)
            {
                if (item.GetType().Name == "CustomPicker")
                {
                    PickerCtrl.Add((CustomPicker)item);
                }
            }
            List<CustomEntryField> entryCtrl = new List<CustomEntryField>();
            foreach (var item in MainFormLayout.Children)
            {
                if (item.GetType().Name == "CustomEntryField")
                {
                    entryCtrl.Add((CustomEntryField)item);
                }
            }

            // Controls are sorted once by type and by the field id in the first ClassId segment.
            // Only index 0 of each list is used, so the form needs at least one QTY entry, one
            // QTYUNIT picker and one AREAUNIT picker; otherwise the indexer throws and the catch
            // ends the handler.
            List<CustomEntryField> QTYEntryCtrl = new List<CustomEntryField>();
            foreach (CustomEntryField item in entryCtrl)
            {
                string ControlId = item.ClassId.Split('-')[0];

                if (ControlId == AppSetting.Field.QTY)
                {
                    QTYEntryCtrl.Add(item);
                }
            }

            List<CustomPicker> QTYUNITPickerCtrl = new List<CustomPicker>();
            foreach (var item in PickerCtrl)
            {
                string ControlId = item.ClassId.Split('-')[0];

                if (ControlId == AppSetting.Field.QTYUNIT)
                {
                    QTYUNITPickerCtrl.Add(item);
                }
            }

            List<CustomPicker> AREAUNITPickerCtrl = new List<CustomPicker>();
            foreach (var item in PickerCtrl)
            {
                string ControlId = item.ClassId.Split('-')[0];

                if (ControlId == AppSetting.Field.AREAUNIT)
                {
                    AREAUNITPickerCtrl.Add(item);
                }
            }

            // Index 0 is treated as the default placeholder, so only indexes above 0 load a
            // product. Index 0, index -1 and an empty list all go to the reset branch.
            if (objview.SelectedIndex > 0 && objview.Items.Count > 0)
            {
                string selectedproducttext = objview.Items[objview.SelectedIndex].ToString();

                if (entryCtrl != null && entryCtrl.Count > 0)
                {
                    if (QTYUNITPickerCtrl != null)
                    {
                        // The quantity unit comes from the first inventory row with the same
                        // product name. IndexOf gives -1 when that unit isn't among the picker
                        // items, which clears the selection.
                        List<ProductInventory> productinventorylist = ProductInventoryData.Where(x => x.PRODUCT == selectedproducttext).ToList();

                        if (productinventorylist != null && productinventorylist.Count > 0)
                        {
                            QTYUNITPickerCtrl[0].SelectedIndex = QTYUNITPickerCtrl[0].Items.IndexOf(productinventorylist[0].QTYUNIT);
                        }
                    }

                    // QuantityEntry is kept in a field so the reset branch can clear it on a later
                    // call.
                    QuantityEntry = QTYEntryCtrl[0];
                    //detach event
                    QuantityEntry.TextChanged -= OnQtyTextChanged;

                    QuantityEntry.Text = string.Empty;

                    //attach event
                    QuantityEntry.TextChanged += OnQtyTextChanged;
                }

                // The await lets the UI keep running while product details load; the fields below
                // are all taken from the first product returned.
                List<Product> productlist = await Common.GetProductDetailsList(selectedproducttext);

                if (productlist != null)
                {
                    DefaultappRate = Convert.ToDouble(productlist[0].DEFAULTAPPRATE);
                }

                if (productlist != null && productlist.Count > 0)
                {
                    productDuration = productlist[0].DURATION;

                    if (productlist[0].AREAUNIT != null)
                    {
                        // Setting SelectedItem may raise the area-unit handler if it is attached
                        // to this picker. The limits are overwritten from the product just below,
                        // so they start out in the product's own area unit.
                        AREAUNITPickerCtrl[0].SelectedItem = productlist[0].AREAUNIT;

                        selectedAreaUnit = productlist[0].AREAUNIT.ToString().Trim();
                    }

                    // Because these limits are in the product's unit, the AreaUnitPicker selection
                    // made in the loop below can convert them, with the product's unit as the
                    // previous unit. That happens only when the treat-area entry already has text.
                    Lowrangeval = Convert.ToDouble(productlist[0].LRANGE);
                    Highrangeval = Convert.ToDouble(productlist[0].HRANGE);
                    Ratetoapplyval = Convert.ToDouble(productlist[0].DEFAULTAPPRATE);

                    QuantityUnit = productlist[0].MEASUREUNIT.ToString();

                    foreach (var item in MainFormLayout.Children)
                    {
                        string ControlId = null;

                        if (item.GetType().Name == "CustomEntryField")
                        {
                            ObjEntry = (CustomEntryField)item;
                            ControlId = ObjEntry.ClassId.Split('-')[0];

                            // Entry fields with the ids areaunit and qtyunit show the product's
                            // units as text; the quantity-unit entry is also locked.
                            if (ControlId.ToLower() == "areaunit")
                            {
                                ObjEntry.Text = productlist[0].AREAUNIT;
                            }
                            else if (ControlId.ToLower() == "qtyunit")
                            {
                                ObjEntry.Text = productlist[0].MEASUREUNIT;
                                ObjEntry.IsEnabled = false;
                            }
                            else
                            {
                                // Every other entry field loses its behaviors and gets a max
                                // length of 8, whichever type CheckProductUnitType reports for the
                                // quantity unit.
                                ObjEntry.Behaviors.Clear();

                                int chkType = Common.CheckProductUnitType(QuantityUnit);

                                if (chkType == 1)
                                    ObjEntry.Maxlength = 8; //becaused the entry is numerical entry so extra (.) need to be added to the entry field limitation
                                else
                                    ObjEntry.Maxlength = 8; //becaused the entry is numerical entry so extra (.) need to be added to the entry field limitation
                            }
                        }

                        if (item.GetType().Name == "CustomPicker")
                        {
                            ControlId = ((CustomPicker)item).ClassId.Split('-')[0];

                            // The picker is found by ClassId, but the selection is made on the
                            // AreaUnitPicker field. "hectare" is shown as "ha"; otherwise, outside
                            // info mode, a saved AREAUNIT value takes precedence over the
                            // product's unit.
                            if (ControlId.ToLower() == "areaunit" && productlist[0].AREAUNIT != null)
                            {
                                if (productlist[0].AREAUNIT == "hectare")
                                {
                                    AreaUnitPicker.SelectedIndex = AreaUnitPicker.Items.IndexOf("ha");
                                }
                                else if (!IsInfoMode && ObjAttributesValueDictionary.ContainsKey("AREAUNIT"))
                                {
                                    // ObjAttributesValueDictionary here is the page field, not the
                                    // parameter of BindInformationDataToForm that has the same
                                    // name.
                                    AreaUnitPicker.SelectedIndex = AreaUnitPicker.Items.IndexOf(ObjAttributesValueDictionary["AREAUNIT"].ToString());
                                }
                                else
                                    AreaUnitPicker.SelectedIndex = AreaUnitPicker.Items.IndexOf(productlist[0].AREAUNIT);
                                // When no item ends up selected, the earlier unit is kept.
                                selectedAreaUnit = AreaUnitPicker.SelectedItem ?? selectedAreaUnit;
                            }
                        }
                    }
                }
            }
            else //to reset the qty unit picker value when product picker value has been changed to default picker value
            {
                // This branch resets the quantity unit to its first item and clears the quantity
                // without firing OnQtyTextChanged. QuantityEntry must already have been set by an
                // earlier product pick.
                if (QTYUNITPickerCtrl != null)
                    QTYUNITPickerCtrl[0].SelectedIndex = 0;

                //detach event
                QuantityEntry.TextChanged -= OnQtyTextChanged;

                QuantityEntry.Text = string.Empty;

                //attach event
                QuantityEntry.TextChanged += OnQtyTextChanged;
            }
        }
        catch (Exception Ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
        }
    }

    /// <summary>
    /// Fills the form from a map of field id to saved value, checking each key against each control
    /// in MainFormLayout. A control is filled only when the first segment of its ClassId equals the
    /// key and its fourth segment reads true or false, in any case.
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = false)
    {
        try
        {
            string ControlType = null;

            foreach (KeyValuePair<string, object> item in ObjAttributesValueDictionary)
            {
                foreach (var CtrlLayout in MainFormLayout.Children)
                {
                    ControlType = CtrlLayout.GetType().Name;

                    switch (ControlType)
                    {
                        case "CustomEntryField":
                            var ObjEntry = (CustomEntryField)CtrlLayout;
                            // For entry fields the fourth segment is read before the key is
                            // compared, so each entry's ClassId needs at least four dash-separated
                            // parts. A shorter one throws, and the catch ends binding for all
                            // remaining keys.
                            ControlType = ObjEntry.ClassId.Split('-')[3];

                            if ((ControlType.ToLower() == "True".ToLower() || ControlType.ToLower() == "False".ToLower())
                                && ObjEntry.ClassId.Split('-')[0] == item.Key)
                            {

                                // A null value binds as empty text.
                                ObjEntry.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;

                                // Binding the product value ends the loading state in which
                                // AreaUnitPicker_SelectedIndexChanged stays silent.
                                if (item.Key.ToLower() == "product")
                                    isProductLoading = false;
                            }
                            break;

                        case "CustomEditor":
                            var ObjEditor = (CustomEditor)CtrlLayout;

                            if (ObjEditor.ClassId.Split('-')[0] == item.Key)
                            {
                                ControlType = ObjEditor.ClassId.Split('-')[3];

                                if (ControlType.ToLower() == "True".ToLower() || ControlType.ToLower() == "False".ToLower())
                                    ObjEditor.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                            }
                            break;

                        case "CustomPicker":

                            var ObjPicker = (CustomPicker)CtrlLayout;

                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                ControlType = ObjPicker.ClassId.Split('-')[3];

                                if (ControlType.ToLower() == "True".ToLower() || ControlType.ToLower() == "False".ToLower())
                                {
                                    // Picker values are saved as codes. Rows of
                                    // ObjPickerHelperList whose PickerType equals the full ClassId
                                    // map each PickerCode to the PickerValue shown in the list. A
                                    // code with no matching row leaves the picker unchanged, and a
                                    // PickerValue that isn't among the Items gives index -1.
                                    var objPickerList = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();

                                    if (objPickerList.Count > 0)
                                    {
                                        if (item.Value != null && item.Value.ToString() != string.Empty)
                                        {
                                            objPickerList = objPickerList.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();

                                            if (objPickerList != null && objPickerList.Count > 0)
                                            {
                                                ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(objPickerList[0].PickerValue);
                                                // This keeps selectedAreaUnit in step with a saved
                                                // area unit, so the next area-unit pick converts
                                                // from it.
                                                if (item.Key == AppSetting.Field.AREAUNIT)
                                                    selectedAreaUnit = ObjPicker.SelectedItem ?? selectedAreaUnit;
                                            }

                                            // isProductLoading is cleared once a non-empty product
                                            // value is seen, even when its code matched no row.
                                            if (item.Key.ToLower() == "product")
                                                isProductLoading = false;
                                        }
                                    }
                                }
                            }
                            break;

                        case "CustomDatePicker":

                            var ObjDate = (CustomDatePick)CtrlLayout;

                            if (ObjDate.ClassId.Split('-')[0] == item.Key)
                            {
                                ControlType = ObjDate.ClassId.Split('-')[3];

                                if (ControlType.ToLower() == "True".ToLower() || ControlType.ToLower() == "False".ToLower())
                                {
                                    // The saved value must be a DateTimeOffset; a null or any
                                    // other type throws and ends binding. LocalDateTime converts
                                    // the stored instant, offset included, to device time. So
                                    // 14:00 UTC stored shows as 09:00 on a device at UTC−5.
                                    DateTime Date = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).LocalDateTime;
                                    // Only the date part is kept, and the control is made visible
                                    // once it is filled.
                                    ObjDate.DateValue = Date.Date;
                                    ObjDate.IsVisible = true;
                                }
                            }
                            break;

                        case "CustomTimePicker":

                            var ObjTime = (CustomTimePick)CtrlLayout;

                            if (ObjTime.ClassId.Split('-')[0] == item.Key)
                            {
                                ControlType = ObjTime.ClassId.Split('-')[3];

                                if (ControlType.ToLower() == "True".ToLower() || ControlType.ToLower() == "False".ToLower())
                                {
                                    // Same handling as the date: the stored instant is shown in
                                    // local time.
                                    DateTime Time = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).LocalDateTime;
                                    // Only the time of day is kept, and the control is made
                                    // visible once it is filled.
                                    ObjTime.Time = Time.TimeOfDay;
                                    ObjTime.IsVisible = true;
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception Ex)
        {
            Crashes.TrackError(Ex);
        }
    }
    #endregion

    #region Control Events

    /// <summary>
    /// When value has changed with success
    /// </summary> 
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        // The handler is skipped while loading, so bound values are neither range-checked nor
        // counted as edits.
        if (isLoading) return;

        try
        {
            IsUpdate = true;
            CustomEntryField EntryControl = sender as CustomEntryField;

            if (EntryControl.Text.Length > 0)
            {
                string OriginalNumber = ((CustomEntryField)sender).Text;

                // The text is parsed as long so that values just past the int range can still be
                // read and rejected. For example, 2147483648 shows the alert and loses its last
                // digit, becoming 214748364. Text that isn't an integer, or is beyond the long
                // range, throws; the catch logs it and the text stays as typed.
                long result = Convert.ToInt64(EntryControl.Text);
                int higherRange = Int32.MaxValue;
                int lowerRange = Int32.MinValue;

                if (result < lowerRange || result > higherRange)
                {
                    // The alert is not awaited, so the text is trimmed at once. The message names
                    // only the upper bound, even for a value below the lower one.
                    DisplayAlert("Info!", "You can enter upto " + higherRange, "OK");
                    EntryControl.Text = OriginalNumber.Remove(OriginalNumber.Length - 1);
                }
            }
        }
        catch (Exception Ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
        }
    }

    /// <summary>
    /// When value has changed with success
    /// </summary> 
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        if (isLoading) return;

        try
        {
            IsUpdate = true;
            CustomEntryField EntryControl = sender as CustomEntryField;

            List<CustomEntryField> entryCtrl = new List<CustomEntryField>();
            foreach (var item in MainFormLayout.Children)
            {
                if (item.GetType().Name == "CustomEntryField")
                {
                    entryCtrl.Add((CustomEntryField)item);
                }
            }

            // A change to the quantity clears the first treat-area entry. This happens before the
            // range check, even when the new quantity is then rejected.
            if (EntryControl.ClassId.Split('-')[0] == AppSetting.Field.QTY)
            {
                List<CustomEntryField> objTreatAreaObjectUpperCase = new List<CustomEntryField>();
                foreach (CustomEntryField item in entryCtrl)
                {
                    string ControlId = item.ClassId.Split('-')[0];
                    if (ControlId == AppSetting.Field.TreatAreaInUpperCase)
                    {
                        objTreatAreaObjectUpperCase.Add(item);
                    }
                }

                if (objTreatAreaObjectUpperCase != null && objTreatAreaObjectUpperCase.Count > 0)
                {
                    objTreatAreaObjectUpperCase[0].Text = string.Empty;
                }
            }

            if (EntryControl.Text.Length > 0)
            {
                string OriginalNumber = ((CustomEntryField)sender).Text;

                // This uses the same scheme one size smaller: the text is read as int and limited
                // to −32768..32767. 40000 alerts "You can enter upto 32767" and becomes 4000;
                // −40000 shows the same message and becomes −4000.
                int result = Convert.ToInt32(EntryControl.Text);
                int higherRange = Int16.MaxValue;
                int lowerRange = Int16.MinValue;

                if (result < lowerRange || result > higherRange)
                {
                    DisplayAlert("Info!", "You can enter upto " + higherRange, "OK");
                    EntryControl.Text = OriginalNumber.Remove(OriginalNumber.Length - 1);
                }
            }
        }
        catch (Exception Ex)
        {
            // Text that isn't an integer, or is outside the int range, makes Convert throw here;
            // the exception is logged and the text is left as typed.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(Ex);
        }
    }

    #endregion
}
