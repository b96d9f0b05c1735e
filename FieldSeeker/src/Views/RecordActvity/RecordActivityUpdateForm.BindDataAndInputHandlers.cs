/*
 * Fills a record-activity form, built at run time, from a dictionary of attribute values, and
 * responds as the user edits its controls. BindInformationDataToForm first finds the MultiOption
 * controls and highlights each chip whose label matches one of the pipe-separated stored values,
 * recording the matches in SiteConditionList, ActiontakenList, RodentEvidenceList or
 * FoodSourceList. It then matches every dictionary entry against every child control by the part
 * of ClassId before the first hyphen, and sets entry, editor, picker and date-time values. The
 * event handlers set IsUpdate, keep the start and end date-time pickers in order, hold numeric
 * entries to 16- or 32-bit ranges, and tie the Symbology picker to the Active picker. Several
 * paths pass the touched control to Common.AddOrUpdateControl, and caught errors are either
 * printed or sent to Crashes.TrackError.
 */
using CommunityToolkit.Maui.Views;
using FieldSeekerMAUI.Constants;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using MauiPopup;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Binds stored attribute values to the form's controls in two passes: multi-option chips
    /// first, then entries, editors, pickers and date-time pickers. A key is linked to a control
    /// through the ClassId prefix before the first '-'. IsEnable is passed to
    /// Common.EnableDataFormControls after each control is visited. An exception in the second pass
    /// goes to the outer catch, so any entries not yet bound stay unbound.
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = false)
    {

        #region code 
        try
        {
            // seting multi-option 
            List<Controls.MultiOption> ObjMultiOption = new List<Controls.MultiOption>();


            // Only the direct children of MainFormStackLayout are scanned. A child is matched by
            // its runtime type name, so a subclass with a different type name is not collected.
            foreach (var Layout in MainFormStackLayout.Children)
            {

                if (Layout.GetType().Name == "MultiOption")
                {
                    
                    Controls.MultiOption multiOption = (Controls.MultiOption)Layout;
                    ObjMultiOption.Add(multiOption);
                }
            }

            // The list is created just above, so only the count matters here. When it is zero, the
            // chip pass is skipped.
            if (ObjMultiOption != null && ObjMultiOption.Count > 0)
            {
                foreach (Controls.MultiOption multioption in ObjMultiOption)
                {
                    try
                    {
                        // A ClassId such as "SITECOND-1" gives the key "SITECOND". A null ClassId
                        // gives an empty key, which matches no case and leaves the control
                        // untouched.
                        string multioptionname = multioption.ClassId;
                        string input = multioptionname == null ? "" : multioptionname.Split('-')[0];
                       
                        switch (input)
                        {
                            case "SITECOND":
                                object SiteCondObj = "";
                                // The dictionary indexer throws KeyNotFoundException when the key
                                // is absent. The inner catch then prints it and moves on to the
                                // next multi-option control.
                                SiteCondObj = ObjAttributesValueDictionary[input];
                                



                                var SiteCondMultiOption = multioption;
                                // The control and its option list are enabled even when the stored
                                // value is null.
                                SiteCondMultiOption.IsEnabled = true;
                                SiteCondMultiOption.IsMultioptionListEnabled = true;
                                if (SiteCondObj != null)
                                {
                                    string sitecondarray = SiteCondObj.ToString();
                                    // A stored value such as "Rubbish | Water" splits into
                                    // "Rubbish " and " Water". Each piece is trimmed before it is
                                    // compared, so labels "Rubbish" and "Water" both match. The
                                    // comparison is exact and case-sensitive.
                                    string[] sitecondarray_main = sitecondarray.Split('|');
                                    // The chip layout is expected to be nested as
                                    // VerticalStackLayout → FlexLayout → Frame →
                                    // HorizontalStackLayout → Label. A logical child that is not a
                                    // VerticalStackLayout becomes null through 'as' and throws on
                                    // .Children. A FlexLayout child that is not a Frame throws
                                    // InvalidCastException. Either way, the rest of this control
                                    // is abandoned through the inner catch.
                                    foreach (Element em in SiteCondMultiOption.LogicalChildren)
                                    {
                                        foreach (var item in (em as VerticalStackLayout).Children)
                                        {
                                            if (item.GetType().Name == "FlexLayout")
                                            {
                                                FlexLayout ob = (FlexLayout)item;
                                                foreach (Frame frm in ob.Children)
                                                {

                                                    foreach (var pp in (frm.Content as HorizontalStackLayout).Children)
                                                    {
                                                        object poi = pp;
                                                        Label lab1 = poi as Label;
                                                        // Only Label children are compared. Other views
                                                        // inside the chip, such as images, are skipped.
                                                        if (poi.GetType().Name == "Label")
                                                        {
                                                            foreach (string word in sitecondarray_main)
                                                            {
                                                                if (lab1.Text == word.Trim())
                                                                {
                                                                    // A match turns the label text white and gives its
                                                                    // frame a fixed highlight colour. Chips that do not
                                                                    // match are left as they are, so the method adds
                                                                    // highlights but never clears them.
                                                                    lab1.TextColor = Colors.White;
                                                                    frm.BackgroundColor = Color.FromArgb("#D2121F");
                                                                    if (input == "SITECOND")
                                                                    {
                                                                        // The Contains check keeps the list free of
                                                                        // duplicates when a word repeats, as in "A|A", or
                                                                        // when the form is bound more than once.
                                                                        if (!SiteConditionList.Contains(word.Trim()))
                                                                        {
                                                                            SiteConditionList.Add(word.Trim());
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            // The FlexLayout is made visible whenever it holds a
                                                            // Label, whether or not any of its chips matched.
                                                            ob.IsVisible = true;
                                                        }
                                                    }



                                                }
                                            }
                                        }

                                    }
                                }
                                break;
                            // Same chip walk as the site-condition case, but matches are recorded
                            // in ActiontakenList.
                            case "ACTIONTAKEN":
                                

                                object ActionTakenObj = "";
                                ActionTakenObj = ObjAttributesValueDictionary[input];
                                var ActiontakenMultiOption = multioption;
                                ActiontakenMultiOption.IsEnabled = true;
                                ActiontakenMultiOption.IsMultioptionListEnabled = true;
                                // When the stored value is null, the control stays enabled with no
                                // chip highlighted.
                                if (ActionTakenObj != null)
                                {
                                    string sitecondarray = ActionTakenObj.ToString();
                                    string[] sitecondarray_main = sitecondarray.Split('|');
                                    foreach (Element em in ActiontakenMultiOption.LogicalChildren)
                                    {
                                        foreach (var item in (em as VerticalStackLayout).Children)
                                        {
                                            if (item.GetType().Name == "FlexLayout")
                                            {
                                                FlexLayout ob = (FlexLayout)item;
                                                foreach (Frame frm in ob.Children)
                                                {

                                                    foreach (var pp in (frm.Content as HorizontalStackLayout).Children)
                                                    {
                                                        object poi = pp;
                                                        Label lab1 = poi as Label;
                                                        if (poi.GetType().Name == "Label")
                                                        {
                                                            foreach (string word in sitecondarray_main)
                                                            {
                                                                if (lab1.Text == word.Trim())
                                                                {
                                                                    lab1.TextColor = Colors.White;
                                                                    frm.BackgroundColor = Color.FromArgb("#D2121F");
                                                                    if (input == "ACTIONTAKEN")
                                                                    {
                                                                        if (!ActiontakenList.Contains(word.Trim()))
                                                                        {
                                                                            ActiontakenList.Add(word.Trim());
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            ob.IsVisible = true;
                                                        }
                                                    }



                                                }
                                            }
                                        }

                                    }
                                }
                                break;
                            // Same chip walk, recording matches in RodentEvidenceList.
                            case "RODENTEVIDENCE":
                                

                                object RodentEvidenceObj = "";
                                RodentEvidenceObj = ObjAttributesValueDictionary[input];
                                var RodentEvidenceMultiOption = multioption;
                                RodentEvidenceMultiOption.IsEnabled = true;
                                RodentEvidenceMultiOption.IsMultioptionListEnabled = true;
                                if (RodentEvidenceObj != null)
                                {
                                    string sitecondarray = RodentEvidenceObj.ToString();
                                    string[] sitecondarray_main = sitecondarray.Split('|');
                                    foreach (Element em in RodentEvidenceMultiOption.LogicalChildren)
                                    {
                                        foreach (var item in (em as VerticalStackLayout).Children)
                                        {
                                            if (item.GetType().Name == "FlexLayout")
                                            {
                                                FlexLayout ob = (FlexLayout)item;
                                                foreach (Frame frm in ob.Children)
                                                {

                                                    foreach (var pp in (frm.Content as HorizontalStackLayout).Children)
                                                    {
                                                        object poi = pp;
                                                        Label lab1 = poi as Label;
                                                        if (poi.GetType().Name == "Label")
                                                        {
                                                            foreach (string word in sitecondarray_main)
                                                            {
                                                                if (lab1.Text == word.Trim())
                                                                {
                                                                    lab1.TextColor = Colors.White;
                                                                    frm.BackgroundColor = Color.FromArgb("#D2121F");
                                                                    if (input == "RODENTEVIDENCE")
                                                                    {
                                                                        if (!RodentEvidenceList.Contains(word.Trim()))
                                                                        {
                                                                            RodentEvidenceList.Add(word.Trim());
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            ob.IsVisible = true;
                                                        }
                                                    }



                                                }
                                            }
                                        }

                                    }
                                }
                                break;
                            // Same chip walk, recording matches in FoodSourceList.
                            case "FOODSOURCE":
                                

                                object FoodSourceObj = "";
                                FoodSourceObj = ObjAttributesValueDictionary[input];
                                var FoodSourceMultiOption = multioption;
                                FoodSourceMultiOption.IsEnabled = true;
                                FoodSourceMultiOption.IsMultioptionListEnabled = true;
                                if (FoodSourceObj != null)
                                {
                                    string sitecondarray = FoodSourceObj.ToString();
                                    string[] sitecondarray_main = sitecondarray.Split('|');
                                    foreach (Element em in FoodSourceMultiOption.LogicalChildren)
                                    {
                                        foreach (var item in (em as VerticalStackLayout).Children)
                                        {
                                            if (item.GetType().Name == "FlexLayout")
                                            {
                                                FlexLayout ob = (FlexLayout)item;
                                                foreach (Frame frm in ob.Children)
                                                {

                                                    foreach (var pp in (frm.Content as HorizontalStackLayout).Children)
                                                    {
                                                        object poi = pp;
                                                        Label lab1 = poi as Label;
                                                        if (poi.GetType().Name == "Label")
                                                        {
                                                            foreach (string word in sitecondarray_main)
                                                            {
                                                                if (lab1.Text == word.Trim())
                                                                {
                                                                    lab1.TextColor = Colors.White;
                                                                    frm.BackgroundColor = Color.FromArgb("#D2121F");
                                                                    if (input == "FOODSOURCE")
                                                                    {
                                                                        if (!FoodSourceList.Contains(word.Trim()))
                                                                        {
                                                                            FoodSourceList.Add(word.Trim());
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                            ob.IsVisible = true;
                                                        }
                                                    }



                                                }
                                            }
                                        }

                                    }
                                }
                                break;
                        }

                    }
                    catch (Exception e1)
                    {
                        // Errors are only printed here. The loop continues with the next
                        // multi-option control, so one malformed control does not stop the others.
                        Console.WriteLine(e1.ToString());
                    }

                }

            }


            // The loops nest dictionary entries outside and form children inside, so the work
            // grows with entries × children. Common.AddOrUpdateControl is called for every control
            // of a handled type on every entry, not only for the control whose key matched.
            foreach (var item in ObjAttributesValueDictionary)
            {

                foreach (var Layout in MainFormStackLayout.Children)
                {

                    // Dispatch is on the runtime type name. MultiOption and any other unlisted
                    // type fall through to default untouched.
                    switch (Layout.GetType().Name)
                    {
                        case "CustomEntryField":
                            Controls.CustomEntryField ObjCustomEntryField = Layout as Controls.CustomEntryField;

                            // A control with a null ClassId throws here. That exception reaches
                            // the outer catch and ends binding for all remaining entries.
                            if (ObjCustomEntryField.ClassId.Split('-')[0] == item.Key)
                            {
                                // A null value clears the text. Any other value shows its ToString
                                // form.
                                ObjCustomEntryField.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();

                            }

                            Common.AddOrUpdateControl(ObjCustomEntryField);
                            break;
                        case "CustomEditor":
                            Controls.CustomEditor ObjCustomEditor = Layout as Controls.CustomEditor;
                            if (ObjCustomEditor.ClassId.Split('-')[0] == item.Key)
                            {

                                ObjCustomEditor.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();

                            }

                            Common.AddOrUpdateControl(ObjCustomEditor);
                            break;
                        case "CustomPicker":
                            Controls.CustomPicker ObjPicker = Layout as Controls.CustomPicker;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Helper rows are filtered by the full ClassId, hyphen suffix
                                // included, while the key comparison above uses only the prefix.
                                List<PickerHelper> ObjfilterPickerHelperList = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                // A null or empty stored value leaves the picker's selection
                                // unchanged.
                                if (ObjfilterPickerHelperList.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                {
                                    // The stored value is a code and is translated to its display
                                    // text. For example, a stored "1" with a helper row whose
                                    // PickerCode is "1" and PickerValue is "Yes" selects the index
                                    // of "Yes" in Items. If "Yes" is not in Items, IndexOf gives
                                    // -1 and the picker is left unselected.
                                    ObjfilterPickerHelperList = ObjfilterPickerHelperList.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                    if (ObjfilterPickerHelperList != null && ObjfilterPickerHelperList.Count > 0)
                                    {
                                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(ObjfilterPickerHelperList[0].PickerValue);
                                    }

                                }
                            }

                            Common.AddOrUpdateControl(ObjPicker);
                            break;
                        case "CustomDateTimePicker":
                            Controls.CustomDateTimePicker ObjCustomDateTimePicker = Layout as Controls.CustomDateTimePicker;
                            if (ObjCustomDateTimePicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // The stored time is shown only in Information mode with a
                                // non-null value. The cast needs a boxed DateTimeOffset; any other
                                // type throws InvalidCastException into the outer catch.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    var f = (DateTimeOffset)ObjAttributesValueDictionary[item.Key];
                                    // LocalDateTime converts the stored instant, offset included,
                                    // to the device's local time. For example, 14:00 at UTC+0, on
                                    // a device at UTC+2, shows as 16:00.
                                    var dd = f.LocalDateTime;
                                    // Date and time are split across the two picker properties.
                                    // The grid shows the stored value and the label frame is
                                    // hidden.
                                    ObjCustomDateTimePicker.DateValue = dd.Date;
                                    ObjCustomDateTimePicker.IsDateLabelFrameVisible = false;
                                    ObjCustomDateTimePicker.IsDateTimeGridVisible = true;
                                    ObjCustomDateTimePicker.TimeValue = dd.TimeOfDay;
                                }
                                else
                                {
                                    // In any other mode, or when the value is null, the picker is
                                    // given the current local date and time, and the label frame
                                    // is shown instead of the grid.
                                    var f = DateTime.Now;
                                    ObjCustomDateTimePicker.DateValue = f.Date;
                                    ObjCustomDateTimePicker.IsDateLabelFrameVisible = true;
                                    ObjCustomDateTimePicker.IsDateTimeGridVisible = false;
                                    ObjCustomDateTimePicker.TimeValue = f.TimeOfDay;

                                }

                            }

                            Common.AddOrUpdateControl(ObjCustomDateTimePicker);
                            break;
                        default:

                            break;

                    }
                    // Runs once per child for each entry, always with the same IsEnable, so the
                    // final enable state is the same as a single call would leave.
                    Common.EnableDataFormControls(MainFormLayout, IsEnable);
                }
            }
        }
        catch (Exception e)
        {
            // Reported to App Center Crashes. Entries not reached before the exception stay
            // unbound.
            Crashes.TrackError(e);
        }

        #endregion
    }


    #region timepicker
    /// <summary>
    /// Marks the form as changed on any property change of the sender, with no check of which
    /// property it was. The sender must be a CustomTimePick or the cast throws.
    /// </summary>
    private void ObjTimePicker_PropertyChanged(object sender, object e)
    {
        this.IsUpdate = true;
        Common.AddOrUpdateControl((Controls.CustomTimePick)sender);
    }

    /// <summary>
    /// Acts only when the Time property changes. Other property changes are ignored.
    /// </summary>
    private void StartTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            // If e is not a PropertyChangedEventArgs, 'as' gives null and the property access
            // throws into the catch below.
            if ((e as PropertyChangedEventArgs).PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                this.IsUpdate = true;
                Controls.CustomDateTimePicker ObjCustomTimePick = (Controls.CustomDateTimePicker)sender;

                if (EndDateTimePicker != null)
                {
                    // When both pickers are on the same date and the start time is later than the
                    // end time, the end time is raised to the sender's time. For example, start
                    // 10:00 and end 09:00 on the same day leave the end at 10:00. This handler
                    // does not call Common.AddOrUpdateControl.
                    if (StartDateTimePicker.DateValue == EndDateTimePicker.DateValue)
                    {
                        if (StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                        {
                            EndDateTimePicker.TimeValue = ObjCustomTimePick.TimeValue;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Returns before setting IsUpdate when there is no end picker, so a start-only form never
    /// marks a date edit here.
    /// </summary>
    private void StartDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            if (EndDateTimePicker == null)
            {
                return;
            }
            this.IsUpdate = true;
            Controls.CustomDateTimePicker ObjCustomDate = (Controls.CustomDateTimePicker)sender;
            // MiniStartDate keeps the latest start date chosen through this picker.
            this.MiniStartDate = ObjCustomDate.DateValue;

            // The end date is never left before the start date. Moving the start to the 5th while
            // the end is on the 3rd moves the end to the 5th. Times are not adjusted here.
            if (ObjCustomDate.DateValue > EndDateTimePicker.DateValue)
            {
                EndDateTimePicker.DateValue = ObjCustomDate.DateValue;
            }

            Common.AddOrUpdateControl(ObjCustomDate);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// An async void handler, so the await below returns control to the UI while the alert is open.
    /// Exceptions thrown after the await are still caught by this try block. Nothing runs when
    /// IsAvailableInInfoMode is true.
    /// </summary>
    private async void EndTimePicker_PropertyChanged(object sender, object e)
    {

        try
        {
            PropertyChangedEventArgs evtArgs = (PropertyChangedEventArgs)e;
            Controls.CustomDateTimePicker ObjCustomEndDate = (Controls.CustomDateTimePicker)sender;
            if (!this.IsAvailableInInfoMode && evtArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                this.IsUpdate = true;
                Controls.CustomDateTimePicker ObjCustomTimePick = (Controls.CustomDateTimePicker)sender;
                // The start time is truncated to whole minutes before the comparison. For example,
                // 10:15:42 becomes 10:15:00, so seconds alone cannot make the start appear later
                // than the end.
                StartDateTimePicker.TimeValue = new TimeSpan(StartDateTimePicker.TimeValue.Hours, StartDateTimePicker.TimeValue.Minutes, 0);
                // The check applies when the start date is on or after the end date. For example,
                // start 14:00 and end 13:30 on the same day show the alert and then set the end
                // time to 14:00.
                if (StartDateTimePicker.TimeValue > ObjCustomTimePick.TimeValue && StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
                {
                    await this.DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");

                    EndDateTimePicker.TimeValue = StartDateTimePicker.TimeValue;
                }

            }


        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// An async void handler: each alert is awaited before the end date is changed. While
    /// IsFirstTime is true, no checks run and the control is only passed to
    /// Common.AddOrUpdateControl.
    /// </summary>
    private async void EndDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            Controls.CustomDateTimePicker EndData = (Controls.CustomDateTimePicker)sender;
            DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;

            if (!IsFirstTime)
            {
                // Only changes made while the end date picker has focus are checked, so dates set
                // by code, such as those made by these handlers, skip the check. On a shared date
                // with a start time later than the end time, the end date reverts to the event's
                // previous date.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue == EndDateTimePicker.DateValue)
                {
                    if (StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                    {
                        await this.DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                        EndDateTimePicker.DateValue = dateEvtArgs.OldDate.Value;
                    }

                }
                // This second check runs after the first and can fire in the same call. An end
                // date chosen before the start date is replaced by the start date. For example,
                // start on the 10th and end chosen on the 8th puts the end back to the 10th.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
                {
                    await this.DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                    EndDateTimePicker.DateValue = StartDateTimePicker.DateValue;
                }
            }
            Common.AddOrUpdateControl(EndData);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion

    #region entryfield changed event

    /// <summary>
    /// Keeps a numeric entry within the Int16 range (−32768 to 32767). The text is parsed as Int32
    /// so that values just outside the range can still be detected. Non-numeric text throws
    /// FormatException into the catch, which skips Common.AddOrUpdateControl for that keystroke.
    /// </summary>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            Controls.CustomEntryField UpdatedEntryField = sender as Controls.CustomEntryField;
            if (UpdatedEntryField.Text.Length > 0)
            {
                // if the character deleted
                string PreviousText = ((Controls.CustomEntryField)sender).Text;

                // Text beyond the Int32 range throws OverflowException into the catch, so the
                // range check below only ever sees Int32 values.
                Int32 CurrentValue = Convert.ToInt32(UpdatedEntryField.Text);
                Int32 MaxValue = Int16.MaxValue;
                Int32 MinValue = Int16.MinValue;

                // validate lenght
                if (CurrentValue < MinValue || CurrentValue > MaxValue)
                {
                    // The alert is not awaited, so the text is trimmed straight away while the
                    // alert is showing.
                    Application.Current.MainPage.DisplayAlert("OK", "You can enter upto " + MaxValue, "OK");

                    // PreviousText holds the current text, so this drops its last character. For
                    // example, "32768" becomes "3276", which is back within range.
                    UpdatedEntryField.Text = PreviousText.Remove(PreviousText.Length - 1);
                }

                Common.AddOrUpdateControl(UpdatedEntryField);
            }
            else
            {
                Common.AddOrUpdateControl(UpdatedEntryField);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }
    /// <summary>
    /// Keeps a numeric entry within the Int32 range by parsing it as Int64. Non-numeric text, or
    /// text beyond the Int64 range, throws into the catch, and the control is then not passed on.
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            Controls.CustomEntryField UpdatedEntryField = sender as Controls.CustomEntryField;

            if (UpdatedEntryField.Text.Length > 0)
            {
                // if the character deleted
                string PreviousText = ((Controls.CustomEntryField)sender).Text;

                Int64 CurrentValue = Convert.ToInt64(UpdatedEntryField.Text);
                Int64 MaxValue = Int32.MaxValue;
                Int64 MinValue = Int32.MinValue;

                // validate lenght
                if (CurrentValue < MinValue || CurrentValue > MaxValue)
                {
                    Application.Current.MainPage.DisplayAlert("OK", "You can enter upto " + MaxValue, "OK");

                    // Drops the last character of the current text. For example, "2147483648"
                    // exceeds 2147483647 and becomes "214748364".
                    UpdatedEntryField.Text = PreviousText.Remove(PreviousText.Length - 1);
                }

                Common.AddOrUpdateControl(UpdatedEntryField);
            }
            else
            {
                Common.AddOrUpdateControl(UpdatedEntryField);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    #endregion
    /// <summary>
    /// Handles a selection change on a CustomPicker. It sets the font colours from the placeholder
    /// text, then, for index 1 and above, applies the Active-to-Symbology rules. The Active rules
    /// are applied twice: once gated by IsFireChangedEvent, and once unconditionally.
    /// </summary>
    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            this.IsUpdate = true;
            Controls.CustomPicker ObjPicker = (Controls.CustomPicker)sender;

            // A placeholder that does not start with "Select" gets a theme-dependent font colour,
            // black in light theme and white in dark. Otherwise both font colours get a fixed hex
            // colour.
            if (!((Controls.CustomPicker)sender).Placeholder.StartsWith("Select"))
            {
                (sender as Controls.CustomPicker).SetAppThemeColor(Controls.CustomPicker.FontColorProperty, Colors.Black, Colors.White);
                ((Controls.CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");
            }
            else
            {
                ((Controls.CustomPicker)sender).FontColor = Color.FromArgb("#AEAEAE");
                ((Controls.CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");
            }
            var selectedIndex = ObjPicker.SelectedIndex;
            var ff = ((Controls.CustomPicker)sender).ClassId.Split('-')[0];
            // Index 0 and -1 (no selection) skip both Symbology blocks, but the picker is still
            // passed to Common.AddOrUpdateControl at the end.
            if (selectedIndex >0 )
            {
                
                if (IsFireChangedEvent)
                {
                    var selected_value = ObjPicker.Items[ObjPicker.SelectedIndex];
                    if (ObjPicker.ClassId != null)
                    {
                        string name = ObjPicker.ClassId.Split('-')[0];
                        // Both the upper-case and lower-case key spellings count as the Active
                        // picker.
                        if (name == "ACTIVE" || name == "active")
                        {
                            List<Controls.CustomPicker> ObjCustomPickerList = new List<Controls.CustomPicker>();
                            // Pickers are gathered from MainFormLayout's direct children, whereas
                            // BindInformationDataToForm reads MainFormStackLayout.
                            foreach (var Layout in MainFormLayout.Children)
                            {
                                if (Layout.GetType().Name == "CustomPicker")
                                {
                                    Controls.CustomPicker ObjCustomPicker = Layout as Controls.CustomPicker;
                                    ObjCustomPickerList.Add(ObjCustomPicker);
                                }
                            }
                            if (ObjCustomPickerList != null && ObjCustomPickerList.Count > 0)
                            {
                                // The Symbology picker is found by its ClassId prefix, and the
                                // first match is used. A picker with a null ClassId throws here
                                // into the catch.
                                var symbologyPickers = ObjCustomPickerList.ToList().Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                if (symbologyPickers != null && symbologyPickers.Count > 0)
                                {
                                    Controls.CustomPicker SymbologyPicker = symbologyPickers[0];

                                    // "false", in any letter case, forces Symbology to "Inactive"
                                    // and disables it. If "Inactive" is not among the items,
                                    // IndexOf gives -1 and the selection is cleared.
                                    if (selected_value.ToString().ToLower() == "false")
                                    {
                                        
                                        SymbologyPicker.SelectedIndex = SymbologyPicker.Items.IndexOf("Inactive");
                                        SymbologyPicker.isEnabled = false;
                                    }
                                    else if (selected_value.ToString().ToLower() == "true")
                                    {
                                        Controls.CustomDatePick ObjNAD = null;
                                        List<Controls.CustomDatePick> ObjCustomDatePickList = new List<Controls.CustomDatePick>();
                                        foreach (var Layout in MainFormLayout.Children)
                                        {
                                            if (Layout.GetType().Name == "CustomDatePick")
                                            {
                                                Controls.CustomDatePick ObjCustomPicker = Layout as Controls.CustomDatePick;
                                                ObjCustomDatePickList.Add(ObjCustomPicker);
                                            }
                                        }

                                        // When several date controls carry the
                                        // NEXTACTIONDATESCHEDULED key, the last one in layout
                                        // order is kept.
                                        foreach (var item in ObjCustomDatePickList)
                                        {
                                            var foundColumn = item;
                                            if (foundColumn != null && foundColumn.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                            {
                                                ObjNAD = item;
                                            }
                                        }

                                        if (ObjNAD != null)
                                        {
                                            var mydate = ObjNAD.DateValue;
                                            // The time of day is dropped from both dates so that
                                            // only calendar days are compared.
                                            mydate = new DateTime(mydate.Year, mydate.Month, mydate.Day);

                                            var today = DateTime.Now;
                                            today = new DateTime(today.Year, today.Month, today.Day);
                                            var Compresult = DateTime.Compare(today, mydate);

                                            // A scheduled date of today or earlier gives "Action
                                            // required". For example, scheduled on the 10th: today
                                            // the 10th gives 0 and today the 11th gives 1, both
                                            // "Action required"; today the 9th gives -1, "No
                                            // action required".
                                            if (Compresult >= 0)
                                            {
                                                SymbologyPicker.SelectedIndex = SymbologyPicker.Items.IndexOf("Action required");

                                            }
                                            else
                                            {
                                                SymbologyPicker.SelectedIndex = SymbologyPicker.Items.IndexOf("No action required");

                                            }

                                            SymbologyPicker.isEnabled = true;

                                        }
                                        else
                                        {
                                            // With no scheduled-date control on the form, an
                                            // active record defaults to "Action required".
                                            SymbologyPicker.SelectedIndex = SymbologyPicker.Items.IndexOf("Action required");
                                            SymbologyPicker.isEnabled = true;
                                        }

                                    }

                                }


                            }
                        }
                    }
                }
                // This block runs whether or not IsFireChangedEvent is set, so it applies even
                // when the first block was skipped. A null SelectedItem would throw on ToString
                // into the catch.
                string selected_valuess = ObjPicker.SelectedItem;
                if (ObjPicker.ClassId != null)
                {
                    string name = ObjPicker.ClassId.Split('-')[0];
                    switch (name)
                    {
                        // Changing the Symbology picker itself triggers no further rules.
                        case "SYMBOLOGY": break;
                        case "ACTIVE":
                        case "active":
                            List<Controls.CustomPicker> ObjCustomPickerList = new List<Controls.CustomPicker>();
                            foreach (var Layout in MainFormLayout.Children)
                            {
                                if (Layout.GetType().Name == "CustomPicker")
                                {
                                    Controls.CustomPicker ObjCustomPicker = Layout as Controls.CustomPicker;
                                    ObjCustomPickerList.Add(ObjCustomPicker);
                                }
                            }
                            if (ObjCustomPickerList != null && ObjCustomPickerList.Count > 0)
                            {
                                var symbologyPickers = ObjCustomPickerList.ToList().Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();
                                if (symbologyPickers != null && symbologyPickers.Count > 0)
                                {

                                    Controls.CustomPicker SymbologyPicker = symbologyPickers[0];

                                    // "false" again forces "Inactive" and disables the picker. Any
                                    // other value only re-enables Symbology and leaves its
                                    // selection unchanged.
                                    if (selected_valuess.ToString().ToLower() == "false")
                                    {
                                        SymbologyPicker.SelectedIndex = SymbologyPicker.Items.IndexOf("Inactive");
                                        SymbologyPicker.isEnabled = false;
                                    }
                                    else
                                    {
                                        SymbologyPicker.isEnabled = true;
                                    }

                                }


                            }
                            break;
                    }
                }
            }
            // Runs for every selection, including index 0 and -1, unless an exception was thrown
            // earlier in this handler.
            Common.AddOrUpdateControl(ObjPicker);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }


}
