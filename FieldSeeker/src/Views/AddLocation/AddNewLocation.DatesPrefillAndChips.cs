/*
 * Keeps a form's last-treatment and next-treatment date and time pickers in order, fills the
 * generated entry fields from the logged-in user, app settings and the feature's measured
 * attributes, and draws removable chips for multi-value attributes. The date and time handlers
 * compare the two pickers. When the dates match, the next time may not be earlier than the last
 * time, and the next date may never be earlier than the last date. On a breach they show an alert
 * and put a value back. ApplyPrefillData fills each entry field by key, registers it with
 * Common.AddOrUpdateControl, then removes the unit fields of the measurement system not in use.
 */
using FieldSeeker.Models;
using Exception = System.Exception;
using Microsoft.Maui.Controls;
using FieldSeeker.Helpers;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Controls;
using System.Collections.ObjectModel;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Constants;
namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    //-----------------------------------Start Time Validation
    private async void NextTime_PropertyChanged(object sender, object e)
    {
        try
        {
            // The casts assume a CustomDateTimePicker sender and property-change args; any other
            // type throws here and is only reported to Crashes.
            var eventArgs = (System.ComponentModel.PropertyChangedEventArgs)e;
            var control = (FieldSeeker.Controls.CustomDateTimePicker)sender;
            // Only changes made while the time part has focus are checked and registered, so times
            // assigned from code while the picker is unfocused pass through untouched.
            if (control.IsTimePickerFocused)
            {
                if (eventArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    var time = control.TimeValue;
                    // The time rule applies only when both pickers exist and show the same date;
                    // on different dates any pair of times is accepted here. Example: same day,
                    // last at 14:00, next set to 13:30, so the alert shows and next becomes 14:00.
                    if (nextDateTimePicker != null && lastDateTimePicker != null && lastDateTimePicker.DateValue == nextDateTimePicker.DateValue)
                    {
                        if (time < lastDateTimePicker.TimeValue)
                        {
                            await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                            // Clamping to the last time gives an equal time, which passes because
                            // only a strictly earlier time is refused.
                            nextDateTimePicker.TimeValue = lastDateTimePicker.TimeValue;
                        }
                    }
                    // The control is registered after any correction above, so the registered
                    // picker already holds the clamped time.
                    Common.AddOrUpdateControl(control);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Counterpart for the last-treatment time: on the same date, a last time later than the next
    /// time is refused and the last time is pulled back to the next time. Example: next at 09:00,
    /// last set to 10:15, so the alert shows and last becomes 09:00.
    /// </summary>
    private async void LastTime_PropertyChanged(object sender, object e)
    {
        try
        {
            var eventArgs = (System.ComponentModel.PropertyChangedEventArgs)e;
            var control = (FieldSeeker.Controls.CustomDateTimePicker)sender;
            if (control.IsTimePickerFocused)
            {
                if (eventArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    var time = control.TimeValue;
                    if (nextDateTimePicker != null && lastDateTimePicker != null && lastDateTimePicker.DateValue == nextDateTimePicker.DateValue)
                    {
                        if (nextDateTimePicker.TimeValue < time)
                        {
                            await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                            lastDateTimePicker.TimeValue = nextDateTimePicker.TimeValue;
                        }
                    }
                    Common.AddOrUpdateControl(control);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    //-----------------------------------End Time Validation

    //-----------------------------------Start Date Validation
    private async void NextDatePicker_DateSelected(object sender, object e)
    {
        // Nothing is checked while isLoadng is set, so dates filled in during loading raise no
        // alert.
        if (isLoadng)
        {
            return;
        }
        try
        {
            // DateChangedEventArgs carries the previous date, which both checks below restore when
            // the new date is refused.
            var DateErgs = (DateChangedEventArgs)e;

            // With equal dates the times decide: if the next time is before the last time, the new
            // date is refused and the picker goes back to its old date.
            if (nextDateTimePicker != null && lastDateTimePicker != null && lastDateTimePicker.DateValue == nextDateTimePicker.DateValue)
            {
                if (nextDateTimePicker.TimeValue < lastDateTimePicker.TimeValue)
                {
                    await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                    nextDateTimePicker.DateValue = DateErgs.OldDate.Value;
                }
            }
            // Separately from time, a next date earlier than the last date is refused. Example:
            // last date D, next picked as D minus two days, so the alert shows and next returns to
            // OldDate.
            if (lastDateTimePicker.DateValue > nextDateTimePicker.DateValue)
            {
                await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                nextDateTimePicker.DateValue = DateErgs.OldDate.Value;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }

    /// <summary>
    /// Same two checks for the last-date picker, but the last date is restored instead, and both
    /// pickers are null-checked before each comparison.
    /// </summary>
    private async void LastDatePicker_DateSelected(object sender, object e)
    {
        if (isLoadng)
        {
            return;
        }
        try
        {
            var DateErgs = (DateChangedEventArgs)e;


            if (nextDateTimePicker != null && lastDateTimePicker != null && lastDateTimePicker.DateValue == nextDateTimePicker.DateValue)
            {
                if (nextDateTimePicker.TimeValue < lastDateTimePicker.TimeValue)
                {
                    await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                    lastDateTimePicker.DateValue = DateErgs.OldDate.Value;
                }
            }
            if (nextDateTimePicker != null && lastDateTimePicker != null && lastDateTimePicker.DateValue > nextDateTimePicker.DateValue)
            {
                await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                lastDateTimePicker.DateValue = DateErgs.OldDate.Value;
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    //-----------------------------------End Date Validation
    private async void NextTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Returns early until LastTimePicker exists and while isLoadng is set, so the pair is
        // never compared half-built or during loading.
        if (LastTimePicker == null || isLoadng)
        {
            return;
        }
        if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
        {
            try
            {
                // Both times are cut to hours and minutes before comparing, so seconds never
                // decide the order. Example: last 08:30:45 and next 08:30:10 both become 08:30 and
                // pass.
                NextTimePicker.Time = new TimeSpan(NextTimePicker.Time.Hours, NextTimePicker.Time.Minutes, 0);
                LastTimePicker.Time = new TimeSpan(LastTimePicker.Time.Hours, LastTimePicker.Time.Minutes, 0);
                // Dates come from LastDatePicker and NextDatePicker; only a strictly earlier next
                // time on the same date is refused.
                if (LastDatePicker.DateValue == NextDatePicker.DateValue && NextTimePicker.Time < LastTimePicker.Time)
                {
                    await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                    // The next time is moved up to the last time, the earliest value the rule
                    // allows.
                    NextTimePicker.Time = LastTimePicker.Time;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
    /// <summary>
    /// Counterpart for the last time picker: same truncation and comparison, but the last time is
    /// moved down to the next time.
    /// </summary>
    private async void LastTimePicker_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (NextTimePicker == null || isLoadng)
        {
            return;
        }
        if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
        {
            try
            {
                NextTimePicker.Time = new TimeSpan(NextTimePicker.Time.Hours, NextTimePicker.Time.Minutes, 0);
                LastTimePicker.Time = new TimeSpan(LastTimePicker.Time.Hours, LastTimePicker.Time.Minutes, 0);
                if (LastDatePicker.DateValue == NextDatePicker.DateValue && NextTimePicker.Time < LastTimePicker.Time)
                {
                    await DisplayAlert("Information", "Next Teatment Date/Time can not be less than Last Teatment Date/Time", "Ok");
                    LastTimePicker.Time = NextTimePicker.Time;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }



    /// <summary>
    /// Shows on CountBtn how many entries ObjImageStreamDictionaryLis holds; if the collection is
    /// null the button text is left unchanged.
    /// </summary>
    public void SetImageCount()
    {
        try
        {
            if (ObjImageStreamDictionaryLis != null)
            {
                // The text is cleared before it is set; zero and every other count both come out
                // as the count's digits.
                CountBtn.Text = string.Empty;
                CountBtn.Text = ObjImageStreamDictionaryLis.Count == 0 ? "0" : ObjImageStreamDictionaryLis.Count.ToString();
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);

        }

    }


    /// <summary>
    /// Fills entry fields in ObjStackLayout by the key in each ClassId and locks the ones whose
    /// values are derived. It registers every entry field through Common.AddOrUpdateControl, then
    /// removes the area, length and width fields of the measurement system not in use. dataUpdate
    /// is false while this runs and becomes true only if no exception is thrown.
    /// </summary>
    public void ApplyPrefillData(StackLayout ObjStackLayout)
    {
        try
        {
            dataUpdate = false;
            if (ObjStackLayout != null & ObjStackLayout.Children.Count > 0)
            {


                // Children are chosen by runtime type name, so only CustomEntryField instances are
                // filled; a subclass with another type name is skipped.
                var PickerFieldIViewsList = ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField");
                foreach (var item in PickerFieldIViewsList)
                {
                    var EntryField = item as CustomEntryField;
                    // The key is the lowercased text before the first hyphen of ClassId, so a
                    // ClassId starting with "ACRES-" selects the "acres" case. A null ClassId
                    // throws and ends the whole prefill.
                    String field = EntryField.ClassId.Split("-")[0].ToLower();
                    switch (field)
                    {
                        case "fieldtech":
                            EntryField.Text = LoggedUser.UserName;
                            EntryField.isEnabled = false;
                            break;
                        case "entrytech":
                            EntryField.Text = LoggedUser.UserName;
                            EntryField.isEnabled = false;
                            break;
                        case "assignedtech":
                            // With automatic assignment off, the field is blanked; otherwise it
                            // takes AppSetting.FieldTech. Either way the user can't edit it.
                            if (!AppSetting.IsSrAutoAssign)
                            {
                                EntryField.Text = string.Empty;
                            }
                            else
                            {
                                EntryField.Text = AppSetting.FieldTech;
                            }
                            EntryField.isEnabled = false;
                            break;

                        case "length_ft":
                            if (ObjAttributesValueDictionary.ContainsKey("LineLength") && ObjAttributesValueDictionary["LineLength"] != null)
                            {
                                // When Lenth_Unit is "Miles", the length is multiplied by 5280, so
                                // 0.5 becomes 2640; any other unit is shown as stored.
                                var lineFeatLength = Convert.ToDouble(ObjAttributesValueDictionary["LineLength"]);

                                if (Lenth_Unit == "Miles")
                                {
                                    EntryField.Text = (lineFeatLength * 5280).ToString();
                                }
                                else
                                {
                                    EntryField.Text = lineFeatLength.ToString();
                                }
                                EntryField.isEnabled = false;
                            }
                            break;
                        case "length_meters":
                            if (ObjAttributesValueDictionary.ContainsKey("LineLength") && ObjAttributesValueDictionary["LineLength"] != null)
                            {
                                // If the feature's unit attribute is "m" the length is shown as
                                // is; otherwise it is multiplied by AppConstant.Feet_To_Meter.
                                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Unit) && ObjAttributesValueDictionary[AppSetting.Field.Unit].ToString() == "m")
                                {
                                    EntryField.Text = Convert.ToDouble(ObjAttributesValueDictionary["LineLength"]).ToString();
                                }
                                else
                                {
                                    var lineFeatLength = Convert.ToDouble(ObjAttributesValueDictionary["LineLength"]);
                                    lineFeatLength = lineFeatLength * AppConstant.Feet_To_Meter;
                                    EntryField.Text = (lineFeatLength).ToString();
                                }
                                EntryField.isEnabled = false;
                            }
                            EntryField.isEnabled = false;
                            break;
                        case "larvinspectinterval":
                            // The interval comes first from the feature's own attribute, then from
                            // FeaturesSubmitModel's attribute dictionary, then from the app-wide
                            // AppSetting.LarvInspectIntrval.
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LARVINSPECTINTERVAL) && ObjAttributesValueDictionary[AppSetting.Field.LARVINSPECTINTERVAL] != null)
                            {
                                EntryField.Text = ObjAttributesValueDictionary[AppSetting.Field.LARVINSPECTINTERVAL].ToString();
                            }
                            else
                            {
                                if (FeaturesSubmitModel.FeatureAtteributesDictionary != null && FeaturesSubmitModel.FeatureAtteributesDictionary.ContainsKey(AppSetting.Field.LARVINSPECTINTERVAL))
                                {
                                    EntryField.Text = FeaturesSubmitModel.FeatureAtteributesDictionary[AppSetting.Field.LARVINSPECTINTERVAL].ToString();
                                }
                                else
                                {
                                    EntryField.Text = AppSetting.LarvInspectIntrval.ToString();
                                }
                            }
                            break;
                        case "acres":
                            if (ObjAttributesValueDictionary.Keys.Contains("PolygonArea") && ObjAttributesValueDictionary["PolygonArea"] != null)
                            {
                                // Under Metric (compared without case), PolygonArea is divided by
                                // AppConstant.ACRS_TO_HACTARES and shown with six decimals.
                                // Otherwise it is shown unchanged with five.
                                if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                                {
                                    double Hectares = Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"].ToString());
                                    Hectares /= AppConstant.ACRS_TO_HACTARES;
                                    EntryField.Text = Hectares.ToString("0.000000");
                                }
                                else
                                {
                                    EntryField.Text = Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"]).ToString("0.00000");
                                }
                            }
                            else
                            {
                                // Without a PolygonArea value, an existing ACRES attribute is
                                // shown instead; with neither, the text stays as it was, but the
                                // field is still locked.
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ACRES) && ObjAttributesValueDictionary[AppSetting.Field.ACRES] != null)
                                {
                                    EntryField.Text = Convert.ToDouble(ObjAttributesValueDictionary[AppSetting.Field.ACRES]).ToString("0.00000");
                                }
                            }
                            EntryField.isEnabled = false;
                            break;
                        case "hectares":
                            if (ObjAttributesValueDictionary.Keys.Contains("PolygonArea") && ObjAttributesValueDictionary["PolygonArea"] != null)
                            {
                                // The reverse of the acres case: under US, PolygonArea is
                                // multiplied by ACRS_TO_HACTARES; otherwise it is shown unchanged.
                                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                                {
                                    double Hectares = Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"].ToString());
                                    Hectares *= AppConstant.ACRS_TO_HACTARES;
                                    EntryField.Text = Hectares.ToString("0.000000");

                                }
                                else
                                    EntryField.Text = Convert.ToDouble(ObjAttributesValueDictionary["PolygonArea"]).ToString("0.00000");
                            }
                            else
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.HECTARES) && ObjAttributesValueDictionary[AppSetting.Field.HECTARES] != null)
                                {
                                    EntryField.Text = Convert.ToDouble(ObjAttributesValueDictionary[AppSetting.Field.HECTARES]).ToString("0.00000");
                                }
                            }
                            EntryField.isEnabled = false;
                            break;
                        case "symbology":

                            // Every prefilled form starts with this symbology text, and the field
                            // stays editable.
                            EntryField.Text = "Needs Treatment";
                            break;
                        case "zone":
                            // Both zone fields take the page's ZoneArea and Zone2Area values and
                            // are locked.
                            EntryField.Text = ZoneArea;
                            EntryField.isEnabled = false;
                            break;
                        case "zone2":
                            EntryField.Text = Zone2Area;
                            EntryField.isEnabled = false;
                            break;

                        case "name":
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                            {
                                EntryField.Text = ObjAttributesValueDictionary[AppSetting.Field.Name].ToString();
                            }
                            break;

                        default:
                            break;
                    }
                    // Every entry field is registered, including ones that reached the default
                    // case and were left unchanged.
                    Common.AddOrUpdateControl(EntryField);
                }
                // When both area fields exist, the one for the unused system is removed: ACRES
                // under Metric, HECTARE under US. ClassId is matched case-sensitively, and if
                // several match, only the last match is removed.
                if (AppSetting.AcresHectaresBothPresent)
                {
                    int index = -1;
                    if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                    {
                        // The loop only records an index; removing inside it would change the
                        // children while the query is still enumerating them.
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("ACRES"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                    }
                    else if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("HECTARE"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                    }

                    if (index >= 0)
                    {
                        // Each field is one child of the layout, so only the matched field goes.
                        ObjStackLayout.Children.RemoveAt(index);
                    }
                }
                // For lines, both the length and the width field of the unused system go: the _FT
                // pair under Metric and the _METERS pair under US. Each gets its own search, since
                // the first removal shifts the indices of later children.
                if (AppSetting.LineMeterFeetBothPresent)
                {
                    int index = -1;
                    if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                    {
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("LENGTH_FT"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                        if (index >= 0)
                        {
                            ObjStackLayout.Children.RemoveAt(index);
                        }
                        // Reset so that a missing width field can't reuse the length index and
                        // remove an unrelated child.
                        index = -1;
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("WIDTH_FT"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                        if (index >= 0)
                        {
                            ObjStackLayout.Children.RemoveAt(index);
                        }

                    }
                    else if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                    {
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("LENGTH_METERS"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                        if (index >= 0)
                        {
                            ObjStackLayout.Children.RemoveAt(index);
                        }

                        index = -1;
                        foreach (var item in ObjStackLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                        {
                            var EntryField = item as CustomEntryField;
                            String field = EntryField.ClassId;
                            if (field.Contains("WIDTH_METERS"))
                            {
                                index = ObjStackLayout.Children.IndexOf(item);
                            }
                        }
                        if (index >= 0)
                        {
                            ObjStackLayout.Children.RemoveAt(index);
                        }
                    }
                }
            }
            // Reached only when nothing threw, so an exception leaves dataUpdate false.
            dataUpdate = true;
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }


    /// <summary>
    /// Rebuilds chipsLayout with one chip per string in AttributeList. Each chip's cancel label
    /// removes that string and redraws the whole layout. When ObjPicker is passed, removing the
    /// last item can reset that picker.
    /// </summary>
    private void CreateDynamicChips(FlexLayout chipsLayout, ObservableCollection<string> AttributeList, CustomPicker ObjPicker = null)
    {
        try
        {
            // Drawing chips sets IsUpdate only while IsBusy is false.
            if (IsBusy == false)
            {
                IsUpdate = true;
            }
            // All old chips are cleared first, so repeated calls never stack duplicate chips.
            chipsLayout.Children.Clear();
            foreach (var item in AttributeList)
            {
                // IsCreateDynamicChipsEnabled is read now for the chip's look and again at tap
                // time, so a chip drawn enabled ignores taps if the flag is cleared later.
                FieldSeeker.Controls.DynamicChipView ObjView = new FieldSeeker.Controls.DynamicChipView()
                {
                    ChipText = item,
                    IsChipEnabled = IsCreateDynamicChipsEnabled,
                };

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    if (IsCreateDynamicChipsEnabled)
                    {
                        // Remove takes the first equal string, so with duplicate values each tap
                        // removes one copy.
                        AttributeList.Remove(item);
                        if (ObjPicker != null)
                        {
                            // When the list becomes empty and the picker has a label, the picker
                            // returns to index 0 and its placeholder is blanked.
                            if (ObjPicker.LabelText != null && AttributeList.Count == 0)
                            {
                                ObjPicker.SelectedIndex = 0;
                                ObjPicker.Placeholder = "";
                            }
                            // The recursive call redraws from the updated list, replacing this
                            // chip and its handler along with the rest.
                            CreateDynamicChips(chipsLayout, AttributeList, ObjPicker);
                        }
                        else
                        {
                            CreateDynamicChips(chipsLayout, AttributeList);
                        }
                    }
                };
                ObjView.CancelLabel.GestureRecognizers.Add(tapGestureRecognizer);



                chipsLayout.Children.Add(ObjView);
            }
        }
        catch (Exception)
        {
        }
    }

}
