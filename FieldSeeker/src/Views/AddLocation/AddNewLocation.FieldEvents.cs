/*
 * Event handlers for the add-location form laid out in MainFormLayout. Two entry handlers
 * recompute an area field from the length and width entries in feet or meters: acres, or also
 * hectares when AppSetting.AcresHectaresBothPresent is set. A picker handler keeps the symbology
 * picker in step with the active flag and the next-action date, and hides or shows caller fields
 * for anonymous callers; the rest react to editor text and to the Cancel and Apply buttons.
 * Controls are found by runtime type name and by the ClassId key before the first '-', and the
 * handlers share page state such as IsUpdate, AcresData, HectareData and Lenth_Unit.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation
{
    /// <summary>
    /// Recomputes area when a numeric entry changes, first staging the result in the AcresData and
    /// HectareData fields and then writing it, rounded, into the first acres and hectares entries.
    /// Unlike OnEntry_FloatWidthTypeChanged, a value that is not recomputed keeps whatever
    /// AcresData or HectareData already held, and that earlier value is written back to the acres
    /// entry.
    /// </summary>
    private void OnEntry_FloatTypeChanged(object sender, object e)
    {
        try
        {
            // Set first, so the flag stays set even when parsing below throws and the method
            // leaves through the catch.
            IsUpdate = true;
            // The as cast yields null for a sender that is not a CustomEntryField; the next line
            // then throws and the catch logs it.
            CustomEntryField FL_LenthWidth = sender as CustomEntryField;
            // Key of the edited field, taken as the ClassId part before the first '-' and
            // lowercased, e.g. "LENGTH_FT-3" gives "length_ft".
            string _resultSelectField = FL_LenthWidth.ClassId.Split('-')[0].ToLower();
            // Editing the acres entry itself only passes the control on and skips the
            // recomputation, so a typed acreage is not overwritten from length and width. The test
            // is a substring match on the whole ClassId, ignoring case.
            if (FL_LenthWidth.ClassId.Contains(AppSetting.Field.ACRES) || FL_LenthWidth.ClassId.ToLower().Contains(AppSetting.Field.ACRES.ToLower()))
            {
                Common.AddOrUpdateControl(FL_LenthWidth);
                return;
            }

            if (MainFormLayout != null)
            {
                // The lists are rebuilt on every change, so the controls currently in the layout
                // are the ones used.
                List<CustomEntryField> FL_Acres = new List<CustomEntryField>();
                List<CustomEntryField> FL_Hectares = new List<CustomEntryField>();
                List<CustomEntryField> ACTGFtLn = new List<CustomEntryField>();
                List<CustomEntryField> ACTGFtWth = new List<CustomEntryField>();
                List<CustomEntryField> ACTGMterLn = new List<CustomEntryField>();
                List<CustomEntryField> ACTGMterWth = new List<CustomEntryField>();

                // Sorts every entry in the layout into lists by key. The type test compares the
                // exact runtime type name, so a subclass of CustomEntryField would not be picked
                // up. Only the first control of each list is read or written below.
                foreach (var child in MainFormLayout.Children)
                {
                    if (child.GetType().Name == "CustomEntryField")
                    {
                        var mycontrol = (CustomEntryField)child;
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == AppSetting.Field.ACRES.ToLower())
                        {
                            FL_Acres.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == AppSetting.Field.HECTARES.ToLower())
                        {
                            FL_Hectares.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "LENGTH_FT".ToLower())
                        {
                            ACTGFtLn.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "WIDTH_FT".ToLower())
                        {
                            ACTGFtWth.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "LENGTH_METERS".ToLower())
                        {
                            ACTGMterLn.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "WIDTH_METERS".ToLower())
                        {
                            ACTGMterWth.Add(mycontrol);
                        }
                    }
                }


                // The feet branch runs only when the edited field is itself a feet length or
                // width. Editing any other field, or a feet field when one of the feet pair is
                // missing, falls through to the meters branch if meter entries exist.
                if (ACTGFtLn != null && ACTGFtWth != null && ACTGFtLn.Count > 0 && ACTGFtWth.Count > 0
                    && (_resultSelectField == "WIDTH_FT".ToLower() || _resultSelectField == "LENGTH_FT".ToLower()))
                {
                    // Both entries must have text; otherwise the staged values are cleared below.
                    if (!string.IsNullOrEmpty(ACTGFtWth[0].Text) && !string.IsNullOrEmpty(ACTGFtLn[0].Text))
                    {
                        var widthMath = Convert.ToDouble(ACTGFtWth[0].Text);
                        var lenthMath = Convert.ToDouble(ACTGFtLn[0].Text);
                        // Lenth_Unit selects the conversion; a value other than "Feet", "Miles",
                        // "m" or empty leaves AcresData and HectareData as they were.
                        if (Lenth_Unit == "Feet") { AcresData = ((widthMath * lenthMath) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        else if (Lenth_Unit == "Miles") { AcresData = ((widthMath * lenthMath * 5280d) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        else if (Lenth_Unit == "m")
                        {
                            // With "m" as the unit and both area fields present, the product is
                            // taken as square meters and divided by 10000 per hectare: 50 by 40
                            // gives 2000, so 0.2 hectares. Otherwise each side is converted at
                            // 3.280839895 feet per meter before dividing by ACRES_TO_SQFEETS, e.g.
                            // 10 m becomes 32.80839895 ft.
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = ((widthMath * lenthMath) / 10000d).ToString() ?? ""; }
                            else { AcresData = ((((widthMath * 3.280839895)) * ((lenthMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                        else if (string.IsNullOrEmpty(Lenth_Unit))
                        {
                            // With no unit set, AppSetting.MeasureMentType decides, compared
                            // without case. "US" treats the inputs as feet; any other value falls
                            // to the hectare or meter-to-feet paths described above.
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) { AcresData = ((widthMath * lenthMath) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                            else
                            {
                                if (AppSetting.AcresHectaresBothPresent) { HectareData = ((widthMath * lenthMath) / 10000d).ToString() ?? ""; }
                                else { AcresData = ((((widthMath * 3.280839895)) * ((lenthMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                            }
                        }
                    }
                    else
                    {
                        // With the staged values cleared, the write-back steps below skip, so the
                        // acres and hectares entries keep their current text.
                        AcresData = string.Empty;
                        if (AppSetting.AcresHectaresBothPresent) { HectareData = string.Empty; }
                    }
                }
                else if (ACTGMterLn != null && ACTGMterWth != null && ACTGMterLn.Count > 0 && ACTGMterWth.Count > 0)
                {
                    // Meter entries use the same unit dispatch, with the hectare path being the
                    // plain product over 10000 when both area fields exist.
                    if (!string.IsNullOrEmpty(ACTGMterWth[0].Text) && !string.IsNullOrEmpty(ACTGMterLn[0].Text))
                    {
                        var WidhMath = Convert.ToDouble(ACTGMterWth[0].Text);
                        var LenMath = Convert.ToDouble(ACTGMterLn[0].Text);
                        if (Lenth_Unit == "Feet") { AcresData = ((WidhMath * LenMath) * AppConstant.SQMETERSTOACRES).ToString() ?? ""; }
                        else if (Lenth_Unit == "Miles") { AcresData = ((WidhMath * LenMath * 5280d) / AppConstant.SQMETERSTOACRES).ToString() ?? ""; }
                        else if (Lenth_Unit == "m")
                        {
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = ((WidhMath * LenMath) / 10000d).ToString() ?? ""; }
                            else { AcresData = ((((WidhMath * 3.280839895)) * ((LenMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                        else if (string.IsNullOrEmpty(Lenth_Unit))
                        {
                            // With no unit set, the meter entries are taken as meters whatever
                            // MeasureMentType holds.
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = ((WidhMath * LenMath) / 10000d).ToString() ?? ""; }
                            else { AcresData = ((((WidhMath * 3.280839895)) * ((LenMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                    }
                    else
                    {
                        AcresData = string.Empty;
                        if (AppSetting.AcresHectaresBothPresent) { HectareData = string.Empty; }
                    }
                }

                // Acres
                if (!string.IsNullOrEmpty(AcresData))
                {
                    // Rounds to four decimals for display, e.g. 0.459123 becomes "0.4591", and
                    // acreVal keeps the same text. FL_Acres[0] throws when the form has no acres
                    // entry, which the catch logs.
                    acreVal = string.Format("{0:0.0000}", Convert.ToDouble(AcresData));
                    FL_Acres[0].Text = acreVal;
                }

                // Hectares
                if (AppSetting.AcresHectaresBothPresent)
                {
                    // Hectares are written only in the two-area layout, rounded to two decimals,
                    // e.g. 0.2 becomes "0.20".
                    if (!string.IsNullOrEmpty(HectareData))
                    {
                        hectareVal = string.Format("{0:0.00}", Convert.ToDouble(HectareData));
                        FL_Hectares[0].Text = hectareVal;
                    }
                }
            }

            // Reached on every path that did not throw, including when MainFormLayout is null and
            // nothing was computed.
            Common.AddOrUpdateControl(FL_LenthWidth);
        }
        catch (Exception ex)
        {
            // Exceptions are only reported; the form keeps whatever values were written before the
            // failure.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Same lookup and unit dispatch as OnEntry_FloatTypeChanged, but results go straight into the
    /// acres and hectares entries as unrounded double text, and empty inputs clear those entries
    /// instead of leaving them. AcresData is not touched here, while HectareData is kept equal to
    /// the hectares entry.
    /// </summary>
    private void OnEntry_FloatWidthTypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomEntryField FL_LenthWidth = sender as CustomEntryField;
            string _resultSelectField = FL_LenthWidth.ClassId.Split('-')[0].ToLower();
            if (FL_LenthWidth.ClassId.Contains(AppSetting.Field.ACRES) || FL_LenthWidth.ClassId.ToLower().Contains(AppSetting.Field.ACRES.ToLower()))
            {
                Common.AddOrUpdateControl(FL_LenthWidth);
                return;
            }

            if (MainFormLayout != null)
            {
                List<CustomEntryField> FL_Acres = new List<CustomEntryField>();
                List<CustomEntryField> FL_Hectares = new List<CustomEntryField>();
                List<CustomEntryField> ACTGFtLn = new List<CustomEntryField>();
                List<CustomEntryField> ACTGFtWth = new List<CustomEntryField>();
                List<CustomEntryField> ACTGMterLn = new List<CustomEntryField>();
                List<CustomEntryField> ACTGMterWth = new List<CustomEntryField>();

                foreach (var child in MainFormLayout.Children)
                {
                    if (child.GetType().Name == "CustomEntryField")
                    {
                        var mycontrol = (CustomEntryField)child;
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == AppSetting.Field.ACRES.ToLower())
                        {
                            FL_Acres.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == AppSetting.Field.HECTARES.ToLower())
                        {
                            FL_Hectares.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "LENGTH_FT".ToLower())
                        {
                            ACTGFtLn.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "WIDTH_FT".ToLower())
                        {
                            ACTGFtWth.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "LENGTH_METERS".ToLower())
                        {
                            ACTGMterLn.Add(mycontrol);
                        }
                        if (mycontrol.ClassId.Split('-')[0].ToLower() == "WIDTH_METERS".ToLower())
                        {
                            ACTGMterWth.Add(mycontrol);
                        }
                    }
                }


                if (ACTGFtLn != null && ACTGFtWth != null && ACTGFtLn.Count > 0 && ACTGFtWth.Count > 0
                    && (_resultSelectField == "WIDTH_FT".ToLower() || _resultSelectField == "LENGTH_FT".ToLower()))
                {
                    if (!string.IsNullOrEmpty(ACTGFtWth[0].Text) && !string.IsNullOrEmpty(ACTGFtLn[0].Text))
                    {
                        var widthMath = Convert.ToDouble(ACTGFtWth[0].Text);
                        var lenthMath = Convert.ToDouble(ACTGFtLn[0].Text);
                        // Writes the full ToString result, so 0.459123 appears in full rather than
                        // rounded to four places.
                        if (Lenth_Unit == "Feet") { FL_Acres[0].Text = ((widthMath * lenthMath) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        else if (Lenth_Unit == "Miles") { FL_Acres[0].Text = ((widthMath * lenthMath * 5280d) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        else if (Lenth_Unit == "m")
                        {
                            // The chained assignment puts the same text into the hectares entry
                            // and into HectareData.
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = ((widthMath * lenthMath) / 10000d).ToString() ?? ""; }
                            else { FL_Acres[0].Text = ((((widthMath * 3.280839895)) * ((lenthMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                        else if (string.IsNullOrEmpty(Lenth_Unit))
                        {
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower()) { FL_Acres[0].Text = ((widthMath * lenthMath) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                            else
                            {
                                if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = ((widthMath * lenthMath) / 10000d).ToString() ?? ""; }
                                else { FL_Acres[0].Text = ((((widthMath * 3.280839895)) * ((lenthMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                            }
                        }
                    }
                    else
                    {
                        // Clears the acres entry, and in the two-area layout the hectares entry
                        // and HectareData too. With no acres entry on the form, the index throws
                        // and the catch logs it.
                        FL_Acres[0].Text = string.Empty;
                        if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = string.Empty; }
                    }
                }
                else if (ACTGMterLn != null && ACTGMterWth != null && ACTGMterLn.Count > 0 && ACTGMterWth.Count > 0)
                {
                    // Meter entries follow the same dispatch as in OnEntry_FloatTypeChanged, with
                    // results written directly to the entries.
                    if (!string.IsNullOrEmpty(ACTGMterWth[0].Text) && !string.IsNullOrEmpty(ACTGMterLn[0].Text))
                    {
                        var WidhMath = Convert.ToDouble(ACTGMterWth[0].Text);
                        var LenMath = Convert.ToDouble(ACTGMterLn[0].Text);
                        if (Lenth_Unit == "Feet") { FL_Acres[0].Text = ((WidhMath * LenMath) * AppConstant.SQMETERSTOACRES).ToString() ?? ""; }
                        else if (Lenth_Unit == "Miles") { FL_Acres[0].Text = ((WidhMath * LenMath * 5280d) / AppConstant.SQMETERSTOACRES).ToString() ?? ""; }
                        else if (Lenth_Unit == "m")
                        {
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = ((WidhMath * LenMath) / 10000d).ToString() ?? ""; }
                            else { FL_Acres[0].Text = ((((WidhMath * 3.280839895)) * ((LenMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                        else if (string.IsNullOrEmpty(Lenth_Unit))
                        {
                            if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = ((WidhMath * LenMath) / 10000d).ToString() ?? ""; }
                            else { FL_Acres[0].Text = ((((WidhMath * 3.280839895)) * ((LenMath * 3.280839895))) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? ""; }
                        }
                    }
                    else
                    {
                        FL_Acres[0].Text = string.Empty;
                        if (AppSetting.AcresHectaresBothPresent) { HectareData = FL_Hectares[0].Text = string.Empty; }
                    }
                }
            }

            Common.AddOrUpdateControl(FL_LenthWidth);
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Handles a selection change on any form picker. It restyles the picker's text colour, applies
    /// rules for the active flag and the anonymous-caller flag, marks symbology edits, and then
    /// passes the picker on. It is async void so the anonymous-caller alert can be awaited, and
    /// exceptions after that await are still caught by the same try.
    /// </summary>
    private async void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomPicker selectedPicker = (CustomPicker)sender;
            // Pickers whose placeholder does not start with "Select" get theme-dependent text
            // colour, black in light theme and white in dark; the others get the same #AEAEAE
            // colour as their label.
            if (!((CustomPicker)sender).Placeholder.StartsWith("Select"))
            {
                ((CustomPicker)sender).SetAppThemeColor(CustomPicker.FontColorProperty, Colors.Black, Colors.White);
                ((CustomPicker)sender).LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
            }
            else
            {
                ((CustomPicker)sender).FontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
                ((CustomPicker)sender).LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
            }

            int getpickerindex = selectedPicker.SelectedIndex;
            string[] arr = ((CustomPicker)sender).ClassId.Split('-');

            // Index 0 and the -1 of an empty selection skip all field rules, but the picker is
            // still passed on at the end.
            if (getpickerindex > 0)
            {

                // While IsFireChangedEvent is false, only the simpler rules in the second switch
                // run.
                if (IsFireChangedEvent)
                {
                    var active_value = selectedPicker.Items[selectedPicker.SelectedIndex];
                    // Keys are matched case-sensitively here, so only "ACTIVE" and "active" reach
                    // the case, not mixed-case forms.
                    if (selectedPicker.ClassId != null && selectedPicker.ClassId.Split('-')[0] is string value)
                    {
                        switch (value)
                        {
                            case "ACTIVE":
                            case "active":
                                List<CustomPicker> FL_Picker = new List<CustomPicker>();
                                foreach (var child in MainFormLayout.Children)
                                {
                                    if (child.GetType().Name == "CustomPicker")
                                    {
                                        var mycontrol = (CustomPicker)child;
                                        FL_Picker.Add(mycontrol);
                                    }
                                }

                                if (FL_Picker != null && FL_Picker.Count > 0)
                                {
                                    // The symbology picker is the first picker whose key equals
                                    // AppSetting.Field.Symbology exactly; if there is none,
                                    // nothing changes.
                                    var symbology = FL_Picker.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                    if (symbology != null && symbology.Count > 0)
                                    {
                                        var datepicker = symbology[0];
                                        // Inactive
                                        if (active_value.ToString().ToLower() == "false")
                                        {
                                            // Items.IndexOf gives -1 when the label is missing
                                            // from the list, and that -1 is assigned as the
                                            // selection.
                                            datepicker.SelectedIndex = datepicker.Items.IndexOf("Inactive");
                                            datepicker.isEnabled = false;
                                        } // Active
                                        else if (active_value.ToString().ToLower() == "true")
                                        {
                                            CustomDatePick FL_NextActionDate = null;
                                            List<CustomDatePick> FL_DatePicker = new List<CustomDatePick>();
                                            foreach (var child in MainFormLayout.Children)
                                            {
                                                if (child.GetType().Name == "CustomDatePick")
                                                {
                                                    var mycontrol = (CustomDatePick)child;
                                                    FL_DatePicker.Add(mycontrol);
                                                }
                                            }

                                            // When several date pickers carry the next-action key,
                                            // the last one in layout order wins.
                                            foreach (var Fl_Datepick in FL_DatePicker)
                                            {
                                                if (Fl_Datepick != null && Fl_Datepick.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                                {
                                                    FL_NextActionDate = Fl_Datepick;
                                                }
                                            }
                                            if (FL_NextActionDate != null)
                                            {
                                                DateTime selectdDate = FL_NextActionDate.DateValue;
                                                // Both dates are cut to midnight so only the day
                                                // counts. With today or any earlier day as the next
                                                // action date, the compare is 0 or more and "Action
                                                // required" is chosen; tomorrow or later gives "No
                                                // action required".
                                                selectdDate = new DateTime(selectdDate.Year, selectdDate.Month, selectdDate.Day);
                                                var todate = DateTime.Now;
                                                todate = new DateTime(todate.Year, todate.Month, todate.Day);
                                                if (DateTime.Compare(todate, selectdDate) >= 0)
                                                {
                                                    datepicker.SelectedIndex = datepicker.Items.IndexOf("Action required");
                                                }
                                                else
                                                {
                                                    datepicker.SelectedIndex = datepicker.Items.IndexOf("No action required");
                                                }
                                                datepicker.isEnabled = true;
                                            }
                                            else
                                            {
                                                // Without a next-action date control, the status
                                                // defaults to "Action required".
                                                datepicker.SelectedIndex = datepicker.Items.IndexOf("Action required");
                                                datepicker.isEnabled = true;
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                    }

                }
                // Runs for every picker with an index above 0, whether or not IsFireChangedEvent
                // is set.
                var object_Value = selectedPicker.SelectedItem;
                // Compared without case, unlike the switch keys; sets IsSybologyChanged for the
                // rest of the page.
                if (((CustomPicker)sender).ClassId.Split('-')[0].ToLower() == "symbology")
                {
                    IsSybologyChanged = true;
                }
                if (selectedPicker.ClassId != null && selectedPicker.ClassId.Split('-')[0] is string _pickerkey)
                {
                    switch (_pickerkey)
                    {
                        case "ACTIVE":
                        case "active":
                            List<CustomPicker> FL_Picker = new List<CustomPicker>();
                            foreach (var child in MainFormLayout.Children)
                            {
                                if (child.GetType().Name == "CustomPicker")
                                {
                                    var mycontrol = (CustomPicker)child;
                                    FL_Picker.Add(mycontrol);
                                }
                            }

                            if (FL_Picker != null && FL_Picker.Count > 0)
                            {
                                // This second pass repeats the inactive rule unconditionally. For
                                // any other value it only re-enables the symbology picker and
                                // leaves the status chosen in the first pass in place.
                                var symbology = FL_Picker.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                if (symbology != null && symbology.Count > 0)
                                {
                                    var datepicker = symbology[0];
                                    // Inactive
                                    if (object_Value.ToString().ToLower() == "false")
                                    {
                                        datepicker.SelectedIndex = datepicker.Items.IndexOf("Inactive");
                                        datepicker.isEnabled = false;
                                    } // Active
                                    else
                                    {
                                        datepicker.isEnabled = true;
                                    }
                                }
                            }
                            break;
                        case "CLRANON":
                            // SelectedItem is compared without case to "true"; a null SelectedItem
                            // throws and is logged.
                            if ((sender as CustomPicker).SelectedItem.ToLower() == "True".ToLower())
                            {
                                // The hiding below happens only after the alert is dismissed.
                                await DisplayAlert("Info!", "Caller is anonymous.", "OK");
                                // Hides every entry whose key contains "CLR", and every such
                                // picker except CLRANON itself, so the flag stays editable and can
                                // be switched back.
                                foreach (var child in MainFormLayout.Children)
                                {
                                    switch (child.GetType().Name)
                                    {
                                        case "CustomEntryField":
                                            var Entryfield = (CustomEntryField)child;
                                            arr = Entryfield.ClassId.Split('-');
                                            if (arr[0].Contains("CLR"))
                                                Entryfield.IsVisible = false;
                                            break;
                                        case "CustomPicker":
                                            var Customfield = (CustomPicker)child;
                                            arr = Customfield.ClassId.Split('-');
                                            if (arr[0].Contains("CLR") && arr[0] != "CLRANON")
                                                Customfield.IsVisible = false;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Any other choice shows all "CLR" controls again, CLRANON
                                // included.
                                foreach (var child in MainFormLayout.Children)
                                {
                                    switch (child.GetType().Name)
                                    {
                                        case "CustomEntryField":
                                            var Entryfield = (CustomEntryField)child;
                                            arr = Entryfield.ClassId.Split('-');
                                            if (arr[0].Contains("CLR"))
                                                Entryfield.IsVisible = true;
                                            break;
                                        case "CustomPicker":
                                            var Customfield = (CustomPicker)child;
                                            arr = Customfield.ClassId.Split('-');
                                            if (arr[0].Contains("CLR"))
                                                Customfield.IsVisible = true;
                                            break;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // Passes the picker on even when no rule applied.
            Common.AddOrUpdateControl((CustomPicker)sender);
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }

    private void ObjEditor_TextChanged(object sender, object e)
    {
        // IsUpdate is raised only while dataUpdate is set, but the editor is always passed on.
        if (dataUpdate)
        {
            IsUpdate = true;
        }

        Common.AddOrUpdateControl((CustomEditor)sender);
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Cancel leaves through PopPage without saving.
        PopPage();
    }

    private void ApplyButton_Clicked(object sender, EventArgs e)
    {
        // Apply hands the whole save to SaveFeaturesData.
        SaveFeaturesData();
    }
}
