/*
 * Handles the add-location form's input events and fills the form from a feature's attribute
 * dictionary. Tapping a food-source chip adds or removes its ClassId in FoodSourceList, within the
 * FoodSourceItemLength character budget. The start and end date/time handlers keep the finish no
 * earlier than the start: the start-side handlers move the end forward quietly, while the end-side
 * handlers show an alert first, and most of them set IsUpdate. BindInformationDataToForm first
 * marks the multi-option chips and fills the SITECOND, ACTIONTAKEN, RODENTEVIDENCE and FOODSOURCE
 * lists from pipe-separated values. It then matches the other controls to dictionary keys by the
 * part of their ClassId before '-'. GetSiteVisitData stamps a dictionary with the geometry type,
 * field tech, titles and a center point, and most handlers report exceptions through
 * Crashes.TrackError instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Label = Microsoft.Maui.Controls.Label;

namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
    #region MultiOption Selection Event
    /// <summary>
    /// Toggle handler for a food-source chip, where e is the tapped Frame and its ClassId is the
    /// value stored. A D2121F background, the color BindInformationDataToForm gives to chosen
    /// chips, is read as the chip now being selected. Any other background is read as deselected.
    /// </summary>
    private async void FoodSourceConditionMultiOptionSelect(object sender, Object e)
    {
        try
        {
            IsUpdate = true;
            // e must be a Frame whose Content is a HorizontalStackLayout; any other shape throws
            // and lands in the catch below.
            Frame obj = (Frame)e;
            string getClassIdValue = obj.ClassId;
            HorizontalStackLayout horizontalstack = obj.Content as HorizontalStackLayout;
            // objLabel is a shared field. After this loop it holds the last Label in the chip,
            // which the over-limit branch recolors.
            foreach (var item in horizontalstack.Children)
            {
                if (item.GetType().Name == "Label")
                {
                    objLabel = (Label)item;
                }
            }
            if (obj.BackgroundColor.Equals(Color.FromArgb("D2121F")))
            {
                if (FoodSourceList.Count > 0)
                {
                    // The budget counts only the characters of the stored entries, with no
                    // separators. Example: the list holds "Trash" (5) and "Pet food" (8), and
                    // tapping "Compost" (7) gives 20; with FoodSourceItemLength 18 the chip is
                    // reverted and nothing is added.
                    if ((FoodSourceList.Sum(x => x.Length) + getClassIdValue.Length) > FoodSourceItemLength)
                    {
                        // Put the chip back to the unselected look (light background, red text) so
                        // the screen matches the list, which stays unchanged.
                        obj.BackgroundColor = Color.FromArgb("FFE5E7");
                        objLabel.TextColor = Color.FromArgb("D2121F");
                        await DisplayAlert("Information", "Food Source condition Reported field length limit has reached.", "Ok");
                        return;
                    }
                    else if (FoodSourceList.Contains(getClassIdValue))
                    {
                        // A value already in the list is not added a second time.
                        return;
                    }
                }
                // With an empty list neither check above runs, so the first value is added
                // whatever its length.
                FoodSourceList.Add(getClassIdValue);
            }
            else
            {
                // Deselecting removes one occurrence; a value that is not present leaves the list
                // unchanged.
                if (FoodSourceList.Contains(getClassIdValue))
                    FoodSourceList.Remove(getClassIdValue);
            }
        }
        catch (Exception ex)
        {
            // The error is reported to App Center and swallowed, so the tap shows nothing on
            // screen.
            Crashes.TrackError(ex);
        }
    }
    #endregion
    #region PickerEvent And PropertyChanged Event
    /// <summary>
    /// Fires for every property change on the start picker, but only changes to
    /// TimePicker.TimeProperty are acted on.
    /// </summary>
    private void StartTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            var evtArgs = (System.ComponentModel.PropertyChangedEventArgs)e;
            if (evtArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
            {
                IsUpdate = true;
                CustomDateTimePicker StartData = (CustomDateTimePicker)sender;
                // Without an end picker nothing is compared, though IsUpdate has already been set
                // above.
                if (EndDateTimePicker != null)
                {
                    // Only a same-day clash is fixed here; StartDatePicker_DateChanged keeps the
                    // dates themselves in order.
                    if (StartDateTimePicker.DateValue == EndDateTimePicker.DateValue &&
                        StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                    {
                        // Example: the start is moved to 10:30 on a day whose end is 09:00, so the
                        // end becomes 10:30 with no alert.
                        EndDateTimePicker.TimeValue = StartData.TimeValue;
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
    /// Unlike the time handler, nothing here runs, including IsUpdate, until the end picker exists.
    /// </summary>
    private void StartDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            if (EndDateTimePicker != null)
            {
                IsUpdate = true;
                CustomDateTimePicker StartData = (CustomDateTimePicker)sender;
                // MiniStartDate keeps the most recent start date chosen.
                MiniStartDate = StartData.DateValue;
                // Example: moving the start to the 5th while the end is the 3rd sets the end to
                // the 5th. An earlier start leaves the end as it is.
                if (StartData.DateValue > EndDateTimePicker.DateValue)
                {
                    EndDateTimePicker.DateValue = StartData.DateValue;
                }
                // Register the start picker's current state with Common after any change to the
                // end.
                Common.AddOrUpdateControl(StartData);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Nothing happens while IsAvailableInInfoMode is true. Otherwise only changes to the Time
    /// property are checked.
    /// </summary>
    private async void EndTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
            var evtArgs = (System.ComponentModel.PropertyChangedEventArgs)e;
            if (IsAvailableInInfoMode == false)
            {
                if (evtArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
                {
                    IsUpdate = true;
                    EndData = (CustomDateTimePicker)sender;
                    // Drop the start's seconds before comparing so the check works in whole
                    // minutes. A start of 14:05:37 becomes 14:05:00, and an end of 14:05 then
                    // counts as equal rather than earlier.
                    StartDateTimePicker.TimeValue = new TimeSpan(StartDateTimePicker.TimeValue.Hours, StartDateTimePicker.TimeValue.Minutes, 0);
                    // A start date on or after the end date together with a later start time means
                    // the finish comes before the start. Example: same day, start 14:05 and end
                    // 13:50, so the alert shows and the end becomes 14:05.
                    if (StartDateTimePicker.TimeValue > EndData.TimeValue && StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
                    {
                        // The end keeps the rejected time until the alert is dismissed, because
                        // the reset runs after the await.
                        await DisplayAlert("Information", "Finish Time can not be less than Start Time", "Ok");
                        EndDateTimePicker.TimeValue = StartDateTimePicker.TimeValue;
                    }
                    // Record the end picker with Common whether or not its time was corrected.
                    Common.AddOrUpdateControl(EndData);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// The checks run only when IsFirstTime is false and the date picker has focus. Changes made
    /// while the picker lacks focus pass without any alert.
    /// </summary>
    private async void EndDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
            DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;
            if (IsFirstTime == false)
            {
                IsUpdate = true;
                // Same-day case: if the start time is later than the end time, the new end date is
                // rejected and the earlier one is restored from OldDate.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue == EndDateTimePicker.DateValue &&
                    StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                {
                    await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                    EndDateTimePicker.DateValue = dateEvtArgs.OldDate.Value;
                }
                // This check reads the event's NewDate rather than the picker, so it still sees
                // the user's pick even after the first branch restored the old date. Example:
                // start on the 10th and the user picks the 8th, so the alert shows and the end is
                // set to the 10th.
                if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
                {
                    await DisplayAlert("Information", "Finish Date can not be less than Start Date", "Ok");
                    EndDateTimePicker.DateValue = StartDateTimePicker.DateValue;
                }
            }
            // Reported to Common even while IsFirstTime is true and the checks above are skipped.
            Common.AddOrUpdateControl(EndData);
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
    private void Time_PropertyChanged(object sender, object e)
    {
        _ = (System.ComponentModel.PropertyChangedEventArgs)e;
    }

    #endregion
    #region Bind Data FeildInformation To Form
    /// <summary>
    /// Fills the form from an attribute dictionary keyed by field name, then enables or disables
    /// the controls according to IsEnable. Controls are matched by the part of their ClassId before
    /// the first '-', so "SITECOND-1" binds to the key "SITECOND".
    /// </summary>
    public void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = true)
    {
        try
        {
            #region TextBox Handling        
            List<Controls.MultiOption> AdditionalAttrLayout = new List<Controls.MultiOption>();
            // Only direct children of MainFormStackLayout whose runtime type name is exactly
            // MultiOption are collected. Deeper controls and subclasses with other names are not.
            foreach (object ObjFormChildren in MainFormStackLayout.Children)
            {
                if (ObjFormChildren.GetType().Name == "MultiOption")
                {
                    Controls.MultiOption FormFullView = (Controls.MultiOption)ObjFormChildren;
                    AdditionalAttrLayout.Add(FormFullView);
                }
            }

            if (AdditionalAttrLayout != null && AdditionalAttrLayout.Count > 0)
            {
                foreach (var MultiOptionContent in AdditionalAttrLayout)
                {
                    try
                    {
                        // A null ClassId gives an empty type, which matches no case, so that
                        // control is left untouched.
                        string Splittype = MultiOptionContent.ClassId;
                        string type = Splittype == null ? "" : Splittype.Split('-')[0];
                        switch (type)
                        {
                            // All four cases walk the same tree: MultiOption, then
                            // VerticalStackLayout children, then FlexLayout, then Frame chips,
                            // then HorizontalStackLayout, then Label. A different shape at any
                            // step fails a cast and goes to the per-control catch.
                            case "SITECOND":
                                {
                                    object lblvalue = "";
                                    // The indexer throws when the key is absent; the inner catch
                                    // logs it and the loop moves on to the next MultiOption.
                                    lblvalue = ObjAttributesValueDictionary[type];
                                    Controls.MultiOption multioption = MultiOptionContent;
                                    // The control is enabled even when the stored value is null,
                                    // in which case no chip is marked.
                                    multioption.IsEnabled = true;
                                    multioption.IsMultioptionListEnabled = true;
                                    if (lblvalue != null)
                                    {
                                        // The value is pipe-separated and each token is trimmed
                                        // before comparing, so "Standing water | Debris" yields
                                        // "Standing water" and "Debris". The match is exact and
                                        // case-sensitive.
                                        string[] strarray = lblvalue.ToString().Split('|');
                                        foreach (var child in multioption.LogicalChildren)
                                        {
                                            VerticalStackLayout stackLayout = (VerticalStackLayout)child;
                                            foreach (var stackvalues in stackLayout.Children)
                                            {
                                                if (stackvalues.GetType().Name == nameof(FlexLayout))
                                                {
                                                    FlexLayout flexLayout = (FlexLayout)stackvalues;
                                                    foreach (var flexvalues in flexLayout.Children)
                                                    {
                                                        var idvalue = ((Frame)flexvalues).ClassId;
                                                        Frame frame = (Frame)flexvalues;
                                                        HorizontalStackLayout horizontalstack = (HorizontalStackLayout)frame.Content;
                                                        foreach (var hschildren in horizontalstack.Children)
                                                        {
                                                            var hstack = hschildren;
                                                            Label label = hstack as Label;
                                                            if (hstack.GetType().Name == "Label")
                                                            {
                                                                foreach (string val in strarray)
                                                                {
                                                                    // A matching chip gets the selected look and its
                                                                    // text joins SiteConditionList once. Chips not named
                                                                    // in the value keep whatever look they already had.
                                                                    if (label.Text == val.Trim())
                                                                    {
                                                                        label.TextColor = Colors.White;
                                                                        frame.BackgroundColor = Color.FromArgb("#D2121F");
                                                                        if (type == "SITECOND" && !SiteConditionList.Contains(val.Trim()))
                                                                            SiteConditionList.Add(val.Trim());
                                                                    }

                                                                }
                                                                // The flex layout is shown as soon as a chip
                                                                // contains a Label, whether or not that label
                                                                // matched.
                                                                flexLayout.IsVisible = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Same walk as SITECOND, but the matched texts go into
                            // ActiontakenList.
                            case "ACTIONTAKEN":
                                {
                                    object lblvalue = "";
                                    lblvalue = ObjAttributesValueDictionary[type];
                                    Controls.MultiOption multioption = MultiOptionContent;
                                    multioption.IsEnabled = true;
                                    multioption.IsMultioptionListEnabled = true;
                                    if (lblvalue != null)
                                    {
                                        string[] strarray = lblvalue.ToString().Split('|');
                                        foreach (var child in multioption.LogicalChildren)
                                        {
                                            VerticalStackLayout stackLayout = (VerticalStackLayout)child;
                                            foreach (var stackvalues in stackLayout.Children)
                                            {
                                                if (stackvalues.GetType().Name == nameof(FlexLayout))
                                                {
                                                    var flex = (FlexLayout)stackvalues;
                                                    foreach (var flexvalues in flex.Children)
                                                    {
                                                        var idvalue = ((Frame)flexvalues).ClassId;
                                                        Frame frame = (Frame)flexvalues;
                                                        HorizontalStackLayout horizontalstack = (HorizontalStackLayout)frame.Content;
                                                        foreach (var hschildren in horizontalstack.Children)
                                                        {
                                                            var hstack = hschildren;
                                                            Label label = hstack as Label;
                                                            if (hstack.GetType().Name == "Label")
                                                            {
                                                                foreach (string val in strarray)
                                                                {
                                                                    if (label.Text == val.Trim())
                                                                    {
                                                                        label.TextColor = Colors.White;
                                                                        frame.BackgroundColor = Color.FromArgb("#D2121F");
                                                                        if (type == "ACTIONTAKEN" && !ActiontakenList.Contains(val.Trim()))
                                                                            ActiontakenList.Add(val.Trim());
                                                                    }
                                                                }
                                                                flex.IsVisible = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Same walk again, filling RodentEvidenceList.
                            case "RODENTEVIDENCE":
                                {
                                    object lblvalue = "";
                                    lblvalue = ObjAttributesValueDictionary[type];
                                    Controls.MultiOption multioption = MultiOptionContent;
                                    multioption.IsEnabled = true;
                                    multioption.IsMultioptionListEnabled = true;
                                    if (lblvalue != null)
                                    {
                                        string[] strarray = lblvalue.ToString().Split('|');
                                        foreach (var child in multioption.LogicalChildren)
                                        {
                                            VerticalStackLayout stackLayout = (VerticalStackLayout)child;
                                            foreach (var stackvalues in stackLayout.Children)
                                            {
                                                if (stackvalues.GetType().Name == nameof(FlexLayout))
                                                {
                                                    FlexLayout flexLayout = (FlexLayout)stackvalues;
                                                    foreach (var flexvalues in flexLayout.Children)
                                                    {
                                                        var idvalue = ((Frame)flexvalues).ClassId;
                                                        Frame frame = (Frame)flexvalues;
                                                        HorizontalStackLayout horizontalstack = (HorizontalStackLayout)frame.Content;
                                                        foreach (var hschildren in horizontalstack.Children)
                                                        {
                                                            var hstack = hschildren;
                                                            Label label = hstack as Label;
                                                            if (hstack.GetType().Name == "Label")
                                                            {
                                                                foreach (string val in strarray)
                                                                {
                                                                    if (label.Text == val.Trim())
                                                                    {
                                                                        label.TextColor = Colors.White;
                                                                        frame.BackgroundColor = Color.FromArgb("#D2121F");
                                                                        if (type == "RODENTEVIDENCE" && !RodentEvidenceList.Contains(val.Trim()))
                                                                            RodentEvidenceList.Add(val.Trim());
                                                                    }
                                                                }
                                                                flexLayout.IsVisible = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            // Same walk, filling FoodSourceList, which
                            // FoodSourceConditionMultiOptionSelect also edits. Values loaded here
                            // do not pass through its length budget.
                            case "FOODSOURCE":
                                {
                                    object lblvalue = "";
                                    lblvalue = ObjAttributesValueDictionary[type];
                                    Controls.MultiOption multioption = MultiOptionContent;
                                    multioption.IsEnabled = true;
                                    multioption.IsMultioptionListEnabled = true;
                                    if (lblvalue != null)
                                    {
                                        string[] strarray = lblvalue.ToString().Split('|');
                                        foreach (var child in multioption.LogicalChildren)
                                        {
                                            VerticalStackLayout stackLayout = (VerticalStackLayout)child;
                                            foreach (var stackvalues in stackLayout.Children)
                                            {
                                                if (stackvalues.GetType().Name == nameof(FlexLayout))
                                                {
                                                    FlexLayout flexLayout = (FlexLayout)stackvalues;
                                                    foreach (var flexvalues in flexLayout.Children)
                                                    {
                                                        var idvalue = ((Frame)flexvalues).ClassId;
                                                        Frame frame = (Frame)flexvalues;
                                                        HorizontalStackLayout horizontalstack = (HorizontalStackLayout)frame.Content;
                                                        foreach (var hschildren in horizontalstack.Children)
                                                        {
                                                            var hstack = hschildren;
                                                            Label label = hstack as Label;
                                                            if (hstack.GetType().Name == "Label")
                                                            {
                                                                foreach (string val in strarray)
                                                                {
                                                                    if (label.Text == val.Trim())
                                                                    {
                                                                        label.TextColor = Colors.White;
                                                                        frame.BackgroundColor = Color.FromArgb("#D2121F");
                                                                        if (type == "FOODSOURCE" && !FoodSourceList.Contains(val.Trim()))
                                                                            FoodSourceList.Add(val.Trim());
                                                                    }
                                                                }
                                                                flexLayout.IsVisible = true;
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
                    }
                    catch (Exception ex)
                    {
                        // Per-control errors go only to the console, not to Crashes, so one
                        // failing MultiOption does not stop the rest.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }
            #endregion
            #region Bind FeaturesInfo To Form
            // Second phase: for every dictionary entry, every direct child is visited, so the work
            // grows as entries times children. The switch is on the exact runtime type name.
            foreach (KeyValuePair<string, object> item in ObjAttributesValueDictionary)
            {
                foreach (IView ObjFormChildren in MainFormStackLayout.Children)
                {
                    string type = ObjFormChildren.GetType().Name;
                    switch (type)
                    {
                        case "CustomEntryField":
                            FieldSeeker.Controls.CustomEntryField customField = ObjFormChildren as FieldSeeker.Controls.CustomEntryField;
                            if (customField.ClassId.Split('-')[0] == item.Key)
                            {
                                // Acreage and dimension fields are matched case-insensitively and
                                // shown with four decimals, so 2.5 becomes "2.5000" and a null
                                // value formats to an empty string.
                                if (customField.ClassId.Split('-')[0].ToLower() == "acres".ToLower() ||
                                       customField.ClassId.Split('-')[0].ToLower() == "WIDTH_FT".ToLower() ||
                                       customField.ClassId.Split('-')[0].ToLower() == "LENGTH_FT".ToLower())
                                {
                                    // Detach the float handler while writing so the formatted text
                                    // is not handled as user input, then attach it again.
                                    customField.TextChanged -= OnEntry_FloatTypeChanged;
                                    object EntryBoxValue = ObjAttributesValueDictionary[item.Key];
                                    customField.Text = string.Format("{0:0.0000}", EntryBoxValue);
                                    customField.TextChanged += OnEntry_FloatTypeChanged;
                                }
                                else
                                {
                                    // Other entry fields show the value's ToString, or empty text
                                    // for null.
                                    customField.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                }
                            }
                            break;
                        case "CustomEditor":
                            FieldSeeker.Controls.CustomEditor customEditorField = ObjFormChildren as FieldSeeker.Controls.CustomEditor;
                            if (customEditorField.ClassId.Split('-')[0] == item.Key)
                            {
                                customEditorField.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                            }
                            break;
                        case "CustomPicker":
                            FieldSeeker.Controls.CustomPicker ObjPicker = ObjFormChildren as FieldSeeker.Controls.CustomPicker;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Picker options are filtered by the full ClassId, not by the
                                // prefix used for matching above.
                                List<PickerHelper> objbindPickerHelperList = objPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                // A null or empty value leaves the picker's current selection
                                // unchanged.
                                if (objbindPickerHelperList.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                {
                                    // The stored value is a code, while Items holds the display
                                    // PickerValue. Example: code "2" mapped to "Moderate" selects
                                    // the index of "Moderate". If that text is not in Items,
                                    // IndexOf returns -1 and the selection is cleared.
                                    objbindPickerHelperList = objbindPickerHelperList.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();
                                    if (objbindPickerHelperList != null && objbindPickerHelperList.Count > 0)
                                    {
                                        ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(objbindPickerHelperList[0].PickerValue);
                                    }
                                }
                            }
                            break;
                        case "CustomDateTimePicker":
                            FieldSeeker.Controls.CustomDateTimePicker objappsettingTimePicker = ObjFormChildren as FieldSeeker.Controls.CustomDateTimePicker;
                            if (objappsettingTimePicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Only Information mode with a stored value shows a saved time.
                                // The value must be a DateTimeOffset, or the cast throws and the
                                // outer catch ends the whole binding, skipping the enable step.
                                if (featuresmode == FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    // DateTimeOffset.DateTime has Unspecified kind, which
                                    // ToLocalTime treats as UTC, so the clock time is shifted by
                                    // the device's offset.
                                    DateTime dt = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).DateTime.ToLocalTime();
                                    objappsettingTimePicker.DateValue = dt.Date;
                                    // For a saved timestamp, the date/time grid is shown and the
                                    // date label frame is hidden.
                                    objappsettingTimePicker.IsDateLabelFrameVisible = false;
                                    objappsettingTimePicker.IsDateTimeGridVisible = true;
                                    objappsettingTimePicker.TimeValue = dt.TimeOfDay;
                                }
                                else
                                {
                                    // In any other mode, or with a null value, the picker is
                                    // seeded with the current local date and time and shows the
                                    // label frame instead of the grid.
                                    DateTime dt = DateTime.Now;
                                    objappsettingTimePicker.DateValue = dt.Date;
                                    objappsettingTimePicker.IsDateLabelFrameVisible = true;
                                    objappsettingTimePicker.IsDateTimeGridVisible = false;
                                    objappsettingTimePicker.TimeValue = dt.TimeOfDay;
                                }
                            }
                            break;
                    }
                    // Called for every child on every entry, whether or not it matched the key.
                    Common.AddOrUpdateControl(ObjFormChildren);
                }
            }
            #endregion
            // Runs last, after both phases, on mainFormLayout.
            Common.EnableDataFormControls(mainFormLayout, IsEnable);
        }
        catch (Exception ex)
        {
            // An exception at this level aborts the rest of the binding.
            Crashes.TrackError(ex);
        }
    }
    #endregion
    #region Save Btn

    /// <summary>
    /// Stamps the dictionary by adding or overwriting FeaturesType, the field tech, PageTitle,
    /// InfoTitle and FeatureCenterPointGeometry, then returns the same instance. The caller must
    /// pass a non-null dictionary: a null one falls into the first else branch and throws, and
    /// nothing here catches it.
    /// </summary>
    private Dictionary<string, object> GetSiteVisitData(Dictionary<string, object> AttributesValueDictionary)
    {
        //Feature Geometry Type
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("FeaturesType"))
        {
            // Polyline is stored as Line and Polygon as Polygon; every other GeometryType is
            // stored as Point.
            if (GeomType == GeometryType.Polyline)
                AttributesValueDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString());
            else if (GeomType == GeometryType.Polygon)
                AttributesValueDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString());
            else
                AttributesValueDictionary.Add("FeaturesType", FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString());
        }
        else
        {
            if (GeomType == GeometryType.Polyline)
                AttributesValueDictionary["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Line.ToString();
            else if (GeomType == GeometryType.Polygon)
                AttributesValueDictionary["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Polygon.ToString();
            else
                AttributesValueDictionary["FeaturesType"] = FieldSeekerMAUI.Constants.AppConstant.GeomType.Point.ToString();
        }
        //Field Tech
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey(FieldSeeker.Models.AppSetting.Field.FieldTech))
        {
            // The value is read from the static AppSetting.FieldTech at call time, under the key
            // named by AppSetting.Field.FieldTech.
            AttributesValueDictionary.Add(FieldSeeker.Models.AppSetting.Field.FieldTech, FieldSeeker.Models.AppSetting.FieldTech);
        }
        else
        {
            AttributesValueDictionary[FieldSeeker.Models.AppSetting.Field.FieldTech] = FieldSeeker.Models.AppSetting.FieldTech;
        }
        //Page Title
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("PageTitle"))
        {
            // Both titles are fixed strings, and any value already present is overwritten.
            AttributesValueDictionary.Add("PageTitle", "Site Visit");
        }
        else
        {
            AttributesValueDictionary["PageTitle"] = "Site Visit";
        }
        //Info Title
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("InfoTitle"))
        {
            AttributesValueDictionary.Add("InfoTitle", "Inspection");
        }
        else
        {
            AttributesValueDictionary["InfoTitle"] = "Inspection";
        }
        //FeatureGeometry
        if (AttributesValueDictionary != null && !AttributesValueDictionary.ContainsKey("FeatureCenterPointGeometry"))
        {
            // The "FeatureGeometry" key must exist, or the indexer throws KeyNotFoundException.
            // Its value must be a Geometry, because the as cast yields null otherwise and Extent
            // then throws. A null value skips the center point.
            if (AttributesValueDictionary["FeatureGeometry"] != null)
            {
                Esri.ArcGISRuntime.Geometry.Geometry geometry = AttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                // This is the center of the bounding envelope, not a point on the shape. A polygon
                // with extent x 0..10 and y 0..4 yields (5, 2), even for an L-shape whose corner
                // is empty.
                geometry = geometry.Extent.GetCenter();
                AttributesValueDictionary.Add("FeatureCenterPointGeometry", geometry);
            }
        }
        else
        {
            // The center is recomputed on every call, so a changed geometry replaces the earlier
            // center. A null geometry leaves the old center in place.
            if (AttributesValueDictionary["FeatureGeometry"] != null)
            {
                Esri.ArcGISRuntime.Geometry.Geometry geometry = AttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry;
                geometry = geometry.Extent.GetCenter();
                AttributesValueDictionary["FeatureCenterPointGeometry"] = geometry;
            }
        }
        // Returns the same dictionary that was passed in, now modified.
        return AttributesValueDictionary;
    }

    #endregion
}
