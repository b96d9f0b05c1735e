/*
 * Collects a treatment form's input into an attribute dictionary and hands it on for saving.
 * SaveFeaturesData walks the dynamic controls in MainFormLayout. Each control's ClassId is split
 * on '-' into a field name, a field type name and two further parts, which decide whether the
 * control is read, how its value is converted, and whether an empty value stops the save with an
 * alert. Gaps are then filled from the page's header date pickers, app-wide settings and the
 * source record in ObjAttributesValueDictionary. After validationForSave, the code stamps
 * WARNINGOVERRIDE, pops the page and passes the attributes to a handler chosen by create or update
 * mode and the draw flag. DateInitialize gives empty date pickers today's date and registers date
 * and time pickers through Common.AddOrUpdateControl.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Models;

using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;

using Microsoft.AppCenter.Crashes;
using FieldSeeker.Models;
using FieldSeeker.Helpers;
using static System.Net.Mime.MediaTypeNames;
using System.Globalization;
using FieldSeeker;
using FieldSeeker.Controls;
using System.Data;
using FieldSeeker.Helpers;
using CommunityToolkit.Maui.Core.Primitives;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Models;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    /// <summary>
    /// Runs as async void, so callers cannot await it or observe its exceptions; failures inside
    /// are caught below and reported. recordActivityViewModel.IsBusy is set while the form is read
    /// and reset on each exit path, and nothing happens at all when MainFormLayout is null.
    /// </summary>
    public async void SaveFeaturesData()
    {
        try
        {

            // IsUpdate is set before any validation, so it stays true even when the save stops at
            // a mandatory-field alert.
            IsUpdate = true;
            DateTime date = new();

            DateTime enddate = new();

            var date1 = StartDateTimePicker.DateValue;

            var time = StartDateTimePicker.TimeValue;

            // Takes the date part of the start picker and adds its time of day, so a DateValue at
            // any hour with TimeValue 14:30 yields that day at 14:30. These start and end values
            // are used later only when the form supplies no start or end key, and they are added
            // without the UTC conversion applied to form date pickers.
            date = date1.Date + time;

            var date2 = EndDateTimePicker.DateValue;

            var time1 = EndDateTimePicker.TimeValue;

            enddate = date2.Date + time1;


            // Keys are field names from ClassId part 0; Dictionary.Add throws on a repeated key,
            // so two controls naming the same field end in the catch block.
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            if (MainFormLayout != null)
            {
                recordActivityViewModel.IsBusy = true;

                // Controls are matched by their exact runtime type name, so a subclass with
                // another name is ignored. Each handled ClassId is indexed up to part 3, so it
                // needs at least four dash-separated parts.
                foreach (IView item in MainFormLayout.Children)
                {
                    string controltype = item.GetType().Name;
                    if (controltype == "CustomEntryField")
                    {
                        string ismandatoryentry = ((CustomEntryField)item).ClassId?.Split('-')[3];
                        string ismanualentry = ((CustomEntryField)item).ClassId?.Split('-')[2];
                        // The control is skipped unless part 3 equals True or part 2 equals False,
                        // ignoring case. For example, FIELD-Int32-True-False is skipped, while
                        // FIELD-Int32-False-False is read and treated as required.
                        if (ismandatoryentry.ToLower() != "True".ToLower() && ismanualentry.ToLower() != "False".ToLower())
                        {
                            continue;
                        }
                        else
                        {
                            string value = ((CustomEntryField)item).Text;
                            string[] classid = ((CustomEntryField)item)?.ClassId?.Split('-');
                            //text box has value
                            if (value != null && value.Trim().Length > 0)
                            {
                                //number type
                                if (classid[1].ToString() == FieldType.Float32.ToString() || classid[1].ToString() == FieldType.Float64.ToString())
                                {
                                    // Double.TryParse uses the current culture; text that fails to
                                    // parse leaves the field out rather than raising an alert.
                                    // Number is a page field used as the out target.
                                    if (Double.TryParse(value, out Number))
                                    {
                                        attributes.Add(classid[0], Number);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                else if (classid[1].ToString() == FieldType.Int16.ToString())
                                {
                                    // Convert.ToInt16 throws on non-numeric text or values outside
                                    // -32768..32767, so entering 40000 here lands in the catch
                                    // block instead of an alert.
                                    attributes.Add(classid[0], Convert.ToInt16(value));
                                }
                                else if (classid[1].ToString() == FieldType.Int32.ToString())
                                {
                                    attributes.Add(classid[0], Convert.ToInt32(value));
                                }
                                else
                                {
                                    // Any other field type is stored as the raw, untrimmed text.
                                    attributes.Add(classid[0], value);
                                }
                            }
                            else if ((classid[2].ToString() == "False") && string.IsNullOrEmpty(value))
                            {
                                // Only a null or empty entry whose part 2 is exactly False stops
                                // the save. Whitespace-only text fails the first check but passes
                                // IsNullOrEmpty, so it is simply left out.
                                recordActivityViewModel.IsBusy = false;
                                await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                return;
                            }
                        }
                    }
                    else if (controltype == "CustomEditor")
                    {
                        // Multi-line editors follow the same ClassId rules as entries but always
                        // store their text as a string, with no type conversion.
                        string ismandatorycustom = ((CustomEditor)item).ClassId?.Split('-')[3];
                        string ismanualcustom = ((CustomEditor)item).ClassId?.Split('-')[2];
                        if (ismandatorycustom.ToLower() != "True".ToLower() && ismanualcustom.ToLower() != "False".ToLower())
                        {
                            continue;
                        }
                        else
                        {
                            string custom = ((CustomEditor)item).Text;
                            string[] classid = ((CustomEditor)item)?.ClassId?.Split('-');
                            //text box has value
                            if (custom != null && custom.Trim().Length > 0)
                            {
                                attributes.Add(classid[0], custom);
                            }
                            else if ((classid[2].ToString() == "False") && string.IsNullOrEmpty(custom))
                            {
                                recordActivityViewModel.IsBusy = false;
                                await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                return;
                            }
                        }
                    }
                    else if (controltype == "CustomPicker")
                    {
                        // Pickers use the same ClassId skip rule as entries and editors.
                        string ismandatorypicker = ((CustomPicker)item).ClassId?.Split('-')[3];
                        string ismanualpicker = ((CustomPicker)item).ClassId?.Split('-')[2];
                        if (ismandatorypicker.ToLower() != "True".ToLower() && ismanualpicker.ToLower() != "False".ToLower())
                        {
                            continue;
                        }
                        else
                        {
                            CustomPicker objPicker = (CustomPicker)item;
                            // A negative SelectedIndex means nothing is chosen; index 0 counts as
                            // a selection except for the area-unit case below.
                            int index = objPicker.SelectedIndex;
                            string[] classid = ((CustomPicker)item)?.ClassId?.Split('-');
                            if (index >= 0)
                            {
                                if (((CustomPicker)item).ClassId != null && ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
                                {
                                    string PickerSelectedValue = objPicker.Items[objPicker.SelectedIndex];
                                    // Helper rows belong to this picker when PickerType equals its
                                    // whole ClassId string; if none exist, each typed branch below
                                    // skips the field without an alert.
                                    List<PickerHelper> ObjFilterDatatable = ObjPickerHelperList.Where(x => x.PickerType == ((CustomPicker)item)?.ClassId?.ToString()).ToList();
                                    // area unit field null validation
                                    if (classid[0].ToString() == AppSetting.Field.AREAUNIT && index <= 0)
                                    {
                                        // For the area-unit field at index 0, the code of the
                                        // first helper row for this picker is stored instead of
                                        // the row matching the shown item text, and the type
                                        // branches are bypassed.
                                        attributes.Add(classid[0], ObjFilterDatatable[0].PickerCode);
                                        continue;
                                    }

                                    if (classid[1].ToString() == FieldType.Float32.ToString() || classid[1].ToString() == FieldType.Float64.ToString())
                                    {
                                        if (ObjFilterDatatable.Count > 0)
                                        {
                                            // The selected item text is matched against
                                            // PickerValue, and the first match's PickerCode is
                                            // parsed. With no match or a failed parse nothing is
                                            // added and the loop moves on.
                                            ObjFilterDatatable = ObjFilterDatatable.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            if (ObjFilterDatatable.Count > 0 && Double.TryParse(ObjFilterDatatable[0].PickerCode, out Number))
                                            {
                                                attributes.Add(classid[0], Number);
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else if (classid[1].ToString() == FieldType.Int16.ToString())
                                    {
                                        if (ObjFilterDatatable.Count > 0)
                                        {
                                            ObjFilterDatatable = ObjFilterDatatable.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            // Same lookup as the float case, parsing the code into
                                            // the page field objInt16.
                                            if (ObjFilterDatatable.Count > 0 && Int16.TryParse(ObjFilterDatatable[0].PickerCode, out objInt16))
                                            {
                                                attributes.Add(classid[0], objInt16);
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }

                                    }
                                    else if (classid[1].ToString() == FieldType.Int32.ToString())
                                    {
                                        if (ObjFilterDatatable.Count > 0)
                                        {
                                            ObjFilterDatatable = ObjFilterDatatable.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            // Same lookup again, parsing into the page field
                                            // objInt32.
                                            if (ObjFilterDatatable.Count > 0 && Int32.TryParse(ObjFilterDatatable[0].PickerCode, out objInt32))
                                            {
                                                attributes.Add(classid[0], objInt32);
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        if (ObjFilterDatatable.Count > 0)
                                        {
                                            ObjFilterDatatable = ObjFilterDatatable.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                                            {
                                                if (ObjFilterDatatable.Count > 0)
                                                {
                                                    // Codes for text and other field types are stored as
                                                    // strings, exactly as held in the helper row.
                                                    attributes.Add(classid[0], ObjFilterDatatable[0].PickerCode);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                            else if ((index <= 0) && classid[2].ToString().ToLower() == "False".ToLower())
                            {
                                // Reached only when nothing is selected (index below zero) and
                                // part 2 equals False in any case. A picker with a selection but
                                // no ClassId or helper list is omitted without an alert.
                                recordActivityViewModel.IsBusy = false;
                                await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                                return;
                            }
                        }
                    }
                    else if (controltype == "CustomDatePick")
                    {
                        // ObjDatePicker is a page field reused as a scratch variable for each date
                        // picker and cleared again after reading.
                        ObjDatePicker = null;
                        ObjDatePicker = (CustomDatePick)item;
                        // Only visible date pickers are saved. A hidden one adds nothing and
                        // raises no alert, because ObjDatePicker is still set when the else test
                        // runs.
                        if (ObjDatePicker != null && ObjDatePicker.IsVisible)
                        {
                            DateTime objDate;
                            string[] classid = ObjDatePicker?.ClassId?.Split('-');
                            //combining time with date
                            var selectedDate = ObjDatePicker.DateValue;
                            var getdate = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                            // The date-only value is round-tripped through ToString and
                            // Convert.ToDateTime in the current culture. ToUniversalTime then
                            // treats it as local time, so local midnight becomes the matching UTC
                            // instant.
                            objDate = Convert.ToDateTime(getdate.ToString());
                            objDate = objDate.ToUniversalTime();
                            ObjDatePicker = null;
                            // A pending ObjTimePicker adds its time of day to this date before the
                            // same conversion. It is then cleared, so only the first visible date
                            // picker read after it is set receives that time.
                            if (ObjTimePicker != null)
                            {
                                getdate = new DateTime(selectedDate.Year, selectedDate.Month, selectedDate.Day);
                                getdate = getdate.Add(ObjTimePicker.Time);
                                objDate = Convert.ToDateTime(getdate.ToString());
                                objDate = objDate.ToUniversalTime();
                                ObjTimePicker = null;
                            }

                            attributes.Add(classid[0], objDate);
                        }
                        else if (ObjDatePicker == null)
                        {
                            recordActivityViewModel.IsBusy = false;
                            await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                            return;
                        }
                    }
                }

                // validation for not displayed required treatment fields list

                foreach (var field in AppSetting.RequiredTreatmentFieldList)
                {
                    // Every key in AppSetting.RequiredTreatmentFieldList must already have been
                    // filled from the controls. Defaults added below do not count, since this
                    // check runs first.
                    if (!attributes.ContainsKey(field))
                    {
                        await DisplayAlert("Info!", "Please enter mandatory details.", "OK");
                        recordActivityViewModel.IsBusy = false;
                        return;
                    }
                }
                // The following keys are filled only when the form did not supply them, so form
                // values always win over these defaults.
                if (!attributes.ContainsKey(AppSetting.Field.StartDateTimeKey))
                {
                    attributes.Add(AppSetting.Field.StartDateTimeKey, date);
                }
                if (!attributes.ContainsKey(AppSetting.Field.ENDDATETIME))
                {
                    attributes.Add(AppSetting.Field.ENDDATETIME, enddate);
                }

                // INVLOC defaults to AppSetting.VehicleLabelName and FieldTech to
                // AppSetting.FieldTech.
                if (!attributes.ContainsKey(AppSetting.Field.INVLOC))
                {
                    attributes.Add(AppSetting.Field.INVLOC, AppSetting.VehicleLabelName);

                }
                if (!attributes.ContainsKey(AppSetting.Field.FieldTech))
                {
                    attributes.Add(AppSetting.Field.FieldTech, AppSetting.FieldTech);
                }
                if (!attributes.ContainsKey(AppSetting.Field.LOCATIONNAME))
                {
                    // The location name comes from the source record's Name, falling back to
                    // REQADDR1. If both are missing or null, no location name is added.
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                    {
                        attributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.Name]);
                    }
                    else if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.REQADDR1) && ObjAttributesValueDictionary[AppSetting.Field.REQADDR1] != null)
                    {
                        attributes.Add(AppSetting.Field.LOCATIONNAME, ObjAttributesValueDictionary[AppSetting.Field.REQADDR1]);
                    }
                }
                if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Zone))
                {
                    // Zone and Zone2 are copied from the source record only when present and not
                    // null there.
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone) && ObjAttributesValueDictionary[AppSetting.Field.Zone] != null)
                    {
                        attributes.Add(AppSetting.Field.Zone, ObjAttributesValueDictionary[AppSetting.Field.Zone]);
                    }
                }
                if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.Zone2))
                {
                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Zone2) && ObjAttributesValueDictionary[AppSetting.Field.Zone2] != null)
                    {
                        attributes.Add(AppSetting.Field.Zone2, ObjAttributesValueDictionary[AppSetting.Field.Zone2]);
                    }
                }
                // Area conversion runs only when the setting says both the acre and hectare fields
                // exist.
                if (AppSetting.TreatAcresHectaresBothPresent)
                {
                    if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase) && attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase))
                    {
                        // If neither area field is in attributes, neither is added. The missing
                        // one is derived with 1 acre =
                        // 0.404686 ha, so 2.5 acres gives 1.011715 ha. If both are present,
                        // neither is recalculated.
                        double hectar = Convert.ToDouble(attributes[FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase]) * AppConstant.ACRS_TO_HACTARES;
                        // Round-trips the product through its string form before storing it as a
                        // double under the hectare key. This local Number shadows the page field
                        // of the same name.
                        double Number = double.Parse(hectar.ToString(), System.Globalization.NumberStyles.Any);
                        attributes.Add(FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase, Number);
                    }
                    else if (!attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase) && attributes.ContainsKey(FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase))
                    {
                        // Reverse direction: when only hectares were filled, dividing by the same
                        // constant gives acres.
                        double acrea = Convert.ToDouble(attributes[FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase]) / AppConstant.ACRS_TO_HACTARES;
                        double Number = double.Parse(acrea.ToString(), System.Globalization.NumberStyles.Any);
                        attributes.Add(FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase, Number);
                    }
                }

                //We use feature gemotery to fetch layer when records are bulk uplodaded
                if (ObjAttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
                {
                    // Geometry from the source record is passed along under FeatureGeometry
                    // whenever the source holds FeatureCenterPointGeometry.
                    attributes.Add("FeatureGeometry", ObjAttributesValueDictionary["FeatureCenterPointGeometry"]);

                }
                // FeaturesMode must be present in ObjAttributesValueDictionary; a missing key
                // throws KeyNotFoundException and ends in the catch block. Its string form is
                // compared with the Create member name to choose the create or update path.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
                {
                    //getting INSP-ID from base inspection form
                    if (!attributes.ContainsKey(AppSetting.Field.GlobalId))
                    {
                        // When the form has no GlobalId of its own, the source record's GlobalId
                        // is stored as INSP_ID. Depending on LOCTYPE, it is also stored under one
                        // location-id field.
                        if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.GlobalId) && ObjAttributesValueDictionary[AppSetting.Field.GlobalId] != null)
                        {
                            attributes.Add(AppSetting.Field.INSP_ID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                            //to fix POLYGONLOCID,POINTLOCID,LINELOCID,SRID
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LOCTYPE) && ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] != null)
                            {
                                // PL maps to POLYGONLOCID, PT to POINTLOCID, LN to LINELOCID and
                                // SR to SRID; any other LOCTYPE adds none of them.
                                if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "PL")
                                {
                                    attributes.Add(AppSetting.Field.POLYGONLOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                                }
                                else if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "PT")
                                {
                                    attributes.Add(AppSetting.Field.POINTLOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                                }
                                else if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "LN")
                                {
                                    attributes.Add(AppSetting.Field.LINELOCID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                                }
                                else if ((string)ObjAttributesValueDictionary[AppSetting.Field.LOCTYPE] == "SR")
                                {
                                    attributes.Add(AppSetting.Field.SRID, ObjAttributesValueDictionary[AppSetting.Field.GlobalId]);
                                }
                            }
                        }
                    }

                    // productDuration always ends up as the page's current productDuration value,
                    // replacing anything the form supplied.
                    if (!attributes.ContainsKey("productDuration"))
                    {
                        attributes.Add("productDuration",productDuration);
                    }
                    else
                    {
                        attributes["productDuration"] = productDuration;
                    }

                    // validationForSave receives the finished dictionary. When it returns false,
                    // the create path stops with no alert of its own.
                    if (await validationForSave(attributes))
                    {
                        // WARNINGOVERRIDE is set to 1 only when a quantity or area warning was
                        // overridden; otherwise the create path adds no such key.
                        if (IsQtyWarningCheckOverridden || IsGreaterAreaWarning)
                        {
                            var QtyWarning = Convert.ToInt16("1");
                            if (!attributes.ContainsKey("WARNINGOVERRIDE"))
                            {
                                // Concatenating after a new one-entry dictionary rebuilds
                                // attributes with WARNINGOVERRIDE added first and every other
                                // entry after it. ToDictionary meets no duplicate, because the key
                                // was just checked absent.
                                IEnumerable<KeyValuePair<string, object>> merged = new Dictionary<string, object>() { { "WARNINGOVERRIDE", QtyWarning } }.Concat(attributes);
                                attributes = merged.ToDictionary(k => k.Key, v => v.Value);
                            }
                            else
                            {
                                attributes["WARNINGOVERRIDE"] = QtyWarning;
                            }
                        }
                        // The draw flag counts only when its ToString is exactly True.
                        if (ObjAttributesValueDictionary.ContainsKey("IsTreatmentDraw") && ObjAttributesValueDictionary["IsTreatmentDraw"].ToString() == "True")
                        {
                            // A drawn treatment is queued on
                            // AppSetting.InspectionTreatmentDetailList and SubmitTreatmentDraw is
                            // raised, instead of calling a save handler.
                            AppSetting.InspectionTreatmentDetailList.Add(attributes);
                            await DisplayAlert("Info!", "Treatment data submitted", "OK");
                            AppSetting.SubmitTreatmentDraw = true;
                            recordActivityViewModel.IsBusy = false;
                            await Navigation.PopAsync();
                            AppSetting.ContinueTreatment = false;

                        }
                        else
                        {
                            // Otherwise OnTreatmentSave receives this page and the attributes
                            // before the page is popped, and SubmitTreatmentDraw is lowered.
                            OnTreatmentSave(this, attributes);
                            AppSetting.SubmitTreatmentDraw = false;
                            recordActivityViewModel.IsBusy = false;
                            await Navigation.PopAsync();
                            AppSetting.ContinueTreatment = false;
                        }
                    }
                    else
                    {
                        recordActivityViewModel.IsBusy = false;
                        return;
                    }


                }
                else
                {
                    // On the update path, the source record's ObjectId is carried over when
                    // present.
                    if (ObjAttributesValueDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.ObjectId))
                    {
                        attributes.Add(AppSetting.Field.ObjectId, ObjAttributesValueDictionary[AppSetting.Field.ObjectId]);
                    }

                    if (!attributes.ContainsKey("productDuration"))
                    {
                        attributes.Add("productDuration", productDuration);
                    }
                    else
                    {
                        attributes["productDuration"] = productDuration;
                    }


                    // When the source record had both QTY and PRODUCT, its quantity is kept as
                    // OldQTY. Its product is kept as OldProduct only when the form's product text
                    // differs. The form must then hold PRODUCT, or the lookup throws into the
                    // catch block.
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.QTY) && ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT))
                    {
                        // Do Not remove old qty key
                        attributes.Add("OldQTY", ObjAttributesValueDictionary[AppSetting.Field.QTY]);
                        if (attributes[AppSetting.Field.PRODUCT].ToString() != ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString())
                        {
                            attributes.Add("OldProduct", ObjAttributesValueDictionary[AppSetting.Field.PRODUCT]);
                        }
                    }
                    // On failed validation the update path, unlike the create path, shows an alert
                    // before stopping.
                    if (await validationForSave(attributes))
                    {
                        // Every successful update carries WARNINGOVERRIDE: 1 when a warning was
                        // overridden, otherwise 0.
                        var QtyWarning = Convert.ToInt16("1");
                        if (IsQtyWarningCheckOverridden || IsGreaterAreaWarning)
                        {
                            QtyWarning = Convert.ToInt16("1");
                            if (!attributes.ContainsKey("WARNINGOVERRIDE"))
                            {
                                IEnumerable<KeyValuePair<string, object>> merged = new Dictionary<string, object>() { { "WARNINGOVERRIDE", QtyWarning } }.Concat(attributes);
                                attributes = merged.ToDictionary(k => k.Key, v => v.Value);
                            }
                            else
                            {
                                attributes["WARNINGOVERRIDE"] = QtyWarning;
                            }
                        }
                        else
                        {
                            QtyWarning = Convert.ToInt16("0");
                            // IsGreaterAreaWarning is always false in this branch, so the rebuild
                            // happens only when the key is absent; a form-supplied value is
                            // replaced by 0.
                            if (!attributes.ContainsKey("WARNINGOVERRIDE") || IsGreaterAreaWarning)
                            {
                                IEnumerable<KeyValuePair<string, object>> merged = new Dictionary<string, object>() { { "WARNINGOVERRIDE", QtyWarning } }.Concat(attributes);
                                attributes = merged.ToDictionary(k => k.Key, v => v.Value);
                            }
                            else
                            {
                                attributes["WARNINGOVERRIDE"] = QtyWarning;
                            }
                        }

                        // Here the page is popped before the handler is chosen, the reverse of the
                        // create path's order.
                        await Navigation.PopAsync();
                        // Drawn treatments go to OnTreatmentDrawSave, a continued treatment to
                        // OnTreatmentSave, and all others to OnTreatmentUpdateSave.
                        // ContinueTreatment is read here before it is cleared below.
                        if (ObjAttributesValueDictionary.ContainsKey("IsTreatmentDraw") && ObjAttributesValueDictionary["IsTreatmentDraw"].ToString() == "True")
                        {
                            OnTreatmentDrawSave(this, attributes);
                        }
                        else if (AppSetting.ContinueTreatment)
                        {
                            OnTreatmentSave(this, attributes);
                        }
                        else
                        {
                            OnTreatmentUpdateSave(this, attributes);
                        }
                        AppSetting.ContinueTreatment = false;
                    }
                    else
                    {
                        recordActivityViewModel.IsBusy = false;
                        await DisplayAlert("Info!", "Please enter valid form details.", "OK");
                        return;
                    }
                }
                // Reached after either path finishes normally; the early returns above reset
                // IsBusy themselves.
                recordActivityViewModel.IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            // Any exception, such as a conversion failure or a missing key, is sent to crash
            // tracking and shown as a message. IsBusy is reset so the page does not stay busy.
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
            Common.DisplayExceptionMessage(ex.Message);
        }
    }

    /// <summary>
    /// Has an event-handler signature. Marks the page as updated and gives each CustomDatePicker
    /// with empty Text today's date as a current-culture string. Every CustomDatePicker and
    /// CustomTimePicker is passed to Common.AddOrUpdateControl.
    /// </summary>
    private void DateInitialize(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            // If MainFormLayout is null, the resulting exception is caught and only tracked.
            foreach (IView obj1 in MainFormLayout.Children)
            {
                string controltype = obj1.GetType().Name;
                if (controltype == "CustomDatePicker")
                {
                    CustomDatePicker obj = (CustomDatePicker)obj1;
                    if (string.IsNullOrEmpty(obj.Text))
                        obj.Text = DateTime.Now.Date.ToString();
                    Common.AddOrUpdateControl((CustomDatePicker)obj1);
                }
                if (controltype == "CustomTimePicker")
                {
                    CustomTimePicker obj = (CustomTimePicker)obj1;
                    Common.AddOrUpdateControl((CustomTimePicker)obj1);
                }
            }
        }
        catch (Exception ex)
        {
            // Errors here are recorded to crash tracking only; no message is shown to the user.
            Crashes.TrackError(ex);
        }
    }

}
