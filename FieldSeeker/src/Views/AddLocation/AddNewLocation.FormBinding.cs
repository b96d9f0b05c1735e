/*
 * Loads a feature's attribute values into the add/edit location form and then tracks the user's
 * edits to it. BindInformationDataToForm works in three passes. First it highlights the stored
 * choices in the issues-reported and site-condition multi-option controls. Next it matches each
 * attribute to a form control by the first dash-separated part of the control's ClassId and sets
 * its value, enabled state and visibility. Last it removes the unit fields that don't fit the
 * configured measurement type. The shared dataUpdate flag is false while binding runs, so the
 * picker and entry handlers below mark IsUpdate only for changes made after binding; each handler
 * also passes its control to Common.AddOrUpdateControl.
 */
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using Colors = Microsoft.Maui.Graphics.Colors;
using System;
using Esri.ArcGISRuntime.ArcGISServices;
using System.Linq;
using Grid = Microsoft.Maui.Controls.Grid;

using Color = Microsoft.Maui.Graphics.Color;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    /// <summary>
    /// Fills the form from an attribute dictionary keyed by field name; with IsEnable false,
    /// matched entries, editors, pickers and date pickers are made read-only. Being async void, it
    /// returns at the first await, and all exceptions are handled inside rather than reaching the
    /// caller.
    /// </summary>
    public async void BindInformationDataToForm(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable = true)
    {
        try
        {
            // Gathers the multi-option controls by exact runtime type name, so a subclass of
            // MultiOption would not be picked up here.
            var ObjMultioption = new List<MultiOption>();
            foreach (Microsoft.Maui.IView item in MainFormLayout.Children)
            {
                if (item.GetType().Name == "MultiOption")
                {
                    MultiOption obj = (MultiOption)item;
                    ObjMultioption.Add(obj);
                }
            }

            if (ObjMultioption != null && ObjMultioption.Count > 0)
            {
                foreach (MultiOption item in ObjMultioption)
                {
                    try
                    {

                        // A ClassId has the form "KEY-..." and only the part before the first dash
                        // names the attribute; a null ClassId gives "", which matches neither
                        // branch below.
                        var ClassArray = item.ClassId;
                        var KeyPair = ClassArray == null ? "" : ClassArray.Split('-')[0];

                        if (KeyPair == "ISSUESREPORTED")
                        {
                            object ObjValue = "";
                            // The indexer throws if the dictionary lacks this key; the per-control
                            // catch below then skips just this control.
                            ObjValue = ObjAttributesValueDictionary[KeyPair];
                            MultiOption ObjmultioptionIssueReport = item;
                            // The control is enabled here whatever IsEnable is.
                            ObjmultioptionIssueReport.IsEnabled = true;
                            ObjmultioptionIssueReport.IsMultioptionListEnabled = true;

                            if (ObjValue != null)
                            {
                                // Stored selections are pipe-separated, e.g. "Standing water |
                                // Debris" splits into "Standing water " and " Debris", and each
                                // piece is trimmed before it is compared with an option label.
                                string[] MultiValues = ObjValue.ToString().Split('|');

                                // Walks the expected layout: each logical child is a
                                // VerticalStackLayout whose FlexLayout holds one Frame per option,
                                // and each Frame wraps a HorizontalStackLayout with the option's
                                // Label; any other shape makes a cast throw, and the catch below
                                // skips this control.
                                foreach (var items in ObjmultioptionIssueReport.LogicalChildren)
                                {

                                    foreach (var itemFlexLayout in ((Microsoft.Maui.Controls.VerticalStackLayout)items).Children)
                                    {
                                        if (itemFlexLayout.GetType().Name == "FlexLayout")
                                        {
                                            FlexLayout ObjFlexlayout = (Microsoft.Maui.Controls.FlexLayout)itemFlexLayout;


                                            foreach (Frame itemFlexeditLayout in ObjFlexlayout.Children)
                                            {
                                                foreach (var itemHorizontalStackLayout in ((Microsoft.Maui.Controls.HorizontalStackLayout)(itemFlexeditLayout.Content)).Children)
                                                {
                                                    var ObjLeftlabel = itemHorizontalStackLayout as Microsoft.Maui.Controls.Label;
                                                    if (ObjLeftlabel.GetType().Name == "Label")
                                                    {
                                                        foreach (string itemvalue in MultiValues)
                                                        {
                                                            // The comparison is exact and case-sensitive, so a
                                                            // stored value must match the label text apart from
                                                            // surrounding spaces.
                                                            if (ObjLeftlabel.Text == itemvalue.Trim())
                                                            {
                                                                // Marks a selected option with white text on a red
                                                                // frame and records its value once in
                                                                // IssueReportedList; the Contains check keeps
                                                                // repeated values from being added twice.
                                                                ObjLeftlabel.TextColor = Colors.White;
                                                                itemFlexeditLayout.BackgroundColor = Color.FromArgb("#D2121F");
                                                                if (KeyPair == "ISSUESREPORTED" && !IssueReportedList.Contains(itemvalue.Trim()))
                                                                {
                                                                    IssueReportedList.Add(itemvalue.Trim());
                                                                }
                                                            }
                                                        }
                                                        // Shows the option panel as soon as any label has
                                                        // been checked, whether or not it matched.
                                                        ObjFlexlayout.IsVisible = true;

                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                           
                        }

                        // Same traversal as above for site conditions; matched values go into
                        // SiteConditionList.
                        if (KeyPair == "SITECOND")
                        {
                            object ObjValue_1 = "";
                            ObjValue_1 = ObjAttributesValueDictionary[KeyPair];
                            MultiOption ObjmultioptionIssueReport_1 = item;
                            ObjmultioptionIssueReport_1.IsEnabled = true;
                            ObjmultioptionIssueReport_1.IsMultioptionListEnabled = true;

                            if (ObjValue_1 != null)
                            {
                                string[] MultiValues_1 = ObjValue_1.ToString().Split('|');

                                foreach (var items in ObjmultioptionIssueReport_1.LogicalChildren)
                                {

                                    foreach (var itemFlexLayout in ((Microsoft.Maui.Controls.VerticalStackLayout)items).Children)
                                    {
                                        if (itemFlexLayout.GetType().Name == "FlexLayout")
                                        {
                                            FlexLayout ObjFlexlayout = (Microsoft.Maui.Controls.FlexLayout)itemFlexLayout;


                                            foreach (Frame itemFlexeditLayout in ObjFlexlayout.Children)
                                            {
                                                foreach (var itemHorizontalStackLayout in ((Microsoft.Maui.Controls.HorizontalStackLayout)(itemFlexeditLayout.Content)).Children)
                                                {
                                                    var ObjLeftlabel = itemHorizontalStackLayout as Microsoft.Maui.Controls.Label;
                                                    if (ObjLeftlabel.GetType().Name == "Label")
                                                    {
                                                        foreach (string itemvalue in MultiValues_1)
                                                        {
                                                            if (ObjLeftlabel.Text == itemvalue.Trim())
                                                            {
                                                                ObjLeftlabel.TextColor = Colors.White;
                                                                itemFlexeditLayout.BackgroundColor = Color.FromArgb("#D2121F");
                                                                if (KeyPair == "SITECOND" && !SiteConditionList.Contains(itemvalue.Trim()))
                                                                {
                                                                    SiteConditionList.Add(itemvalue.Trim());
                                                                }

                                                            }

                                                        }
                                                        ObjFlexlayout.IsVisible = true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                           
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged per control, so one malformed multi-option does not
                        // stop the rest of the binding.
                        Console.WriteLine(ex.ToString());
                    }
                }
            }



            // Values set from here on are programmatic, and while this is false the picker and
            // entry change handlers won't flag them as user edits.
            dataUpdate = false;
            // Defaults to 0 when the dictionary has no Active field; the symbology rule below also
            // checks that the key exists, so a missing key never forces the inactive state.
            var active = 0;
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Active))
            {
                active = Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.Active]);
            }

            // Convert.ToBoolean turns a null value into false; when the caller is anonymous,
            // binding waits here until the alert is dismissed.
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.CLRANON.ToString()))
            {
                AnonCaller = Convert.ToBoolean(ObjAttributesValueDictionary[AppSetting.Field.CLRANON]);
                if (AnonCaller)
                {
                    await DisplayAlert("Info!", "Caller is anonymous.", "OK");
                }
            }

            // Every attribute is compared against every child of MainFormStackLayout, so the work
            // grows with attributes times children.
            foreach (KeyValuePair<string, object> item in ObjAttributesValueDictionary)
            {
                foreach (var child in MainFormStackLayout.Children)
                {
                    switch (child.GetType().Name)
                    {
                        case "CustomEntryField":
                            CustomEntryField objCustomEntryField = child as CustomEntryField;
                            if (objCustomEntryField.ClassId.Split('-')[0] == item.Key)
                            {
                                // The text is set in both branches; the entry is only ever
                                // disabled here, never re-enabled, when IsEnable is true.
                                if (IsEnable)
                                {
                                    objCustomEntryField.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                }
                                else
                                {
                                    objCustomEntryField.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                    objCustomEntryField.isEnabled = false;
                                }
                                // For anonymous callers, entries whose key contains "CLR" are
                                // hidden.
                                if (AnonCaller)
                                {
                                    if (objCustomEntryField.ClassId.Split('-')[0].Contains("CLR"))
                                    {
                                        objCustomEntryField.IsVisible = false;
                                    }
                                }
                                
                                // Rebuilds program-action text around its first "on" and first
                                // "by" (ordinal, case-sensitive). For "Sprayed on Monday by crew",
                                // "on" is found at 8, so first is the first 11 characters,
                                // "Sprayed on ".
                                if (objCustomEntryField.ClassId.Split('-')[0] == AppSetting.Field.REQPROGRAMACTIONS)
                                {
                                    string first = string.Empty;
                                    string second = string.Empty;
                                    var newtext = objCustomEntryField.Text.IndexOf("on", StringComparison.Ordinal);
                                    if (newtext > 0)
                                        first = objCustomEntryField.Text.Substring(0, Math.Min(newtext + 3, objCustomEntryField.Text.Length));

                                    // "by" is found at 18, so second starts one character earlier,
                                    // giving " by crew". A part stays empty when its word is
                                    // missing or starts at index 0, and the middle comes from
                                    // Common.getBetween.
                                    newtext = objCustomEntryField.Text.IndexOf("by", StringComparison.Ordinal);
                                    if (newtext > 0)
                                        second = objCustomEntryField.Text.Substring(newtext - 1, objCustomEntryField.Text.Length - (newtext - 1));
                                      objCustomEntryField.Text = first + FieldSeekerMAUI.Helpers.Common.getBetween(objCustomEntryField.Text, "on", "by") + second;
                                }
                            }
                            break;
                        case "CustomEditor":
                            CustomEditor objCustomEditor = child as CustomEditor;
                            if (objCustomEditor.ClassId.Split('-')[0] == item.Key)
                            {
                                // Editors take both the value and the enabled state straight from
                                // the arguments.
                                objCustomEditor.Text = ObjAttributesValueDictionary[item.Key] != null ? ObjAttributesValueDictionary[item.Key].ToString() : string.Empty;
                                objCustomEditor.isEnabled = IsEnable;
                            }
                            break;
                        case "CustomPicker":
                            CustomPicker ObjPicker = child as CustomPicker;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // Picker options are looked up by the full ClassId, unlike the
                                // field match above, which uses only the part before the dash.
                                var ObjPLst = ObjPickerHelperList.Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                if (ObjPLst.Count > 0)
                                {
                                    // When the record carries Active and it is 0, the symbology
                                    // picker is forced to its "inactive" item, matched
                                    // case-insensitively; if no such item exists, IndexOf gets
                                    // null, returns -1, and the selection is cleared.
                                    if (item.Key.ToLower() == AppSetting.Field.SymbologyLower && ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Active) && active == 0)
                                    {
                                        var InactiveValue = ObjPicker.Items.Where(x => x.ToLower() == "inactive").FirstOrDefault();
                                        var index = ObjPicker.Items.IndexOf(InactiveValue);
                                        ObjPicker.SelectedIndex = index;

                                        ObjPicker.isEnabled = false;
                                    }
                                    else if (item.Value != null && item.Value.ToString() != string.Empty)
                                    {
                                        // Maps the stored code to its display text, e.g. a stored
                                        // "2" with a helper entry {PickerCode "2", PickerValue
                                        // "Medium"} selects "Medium"; if that text is not among
                                        // the items, the index is -1 and nothing is selected.
                                        ObjPLst = ObjPLst.Where(x => x.PickerCode == ObjAttributesValueDictionary[item.Key].ToString()).ToList();

                                        if (ObjPLst != null && ObjPLst.Count > 0)
                                        {
                                            ObjPicker.SelectedIndex = ObjPicker.Items.ToList().IndexOf(ObjPLst[0].PickerValue);
                                               
                                        }
                                    }
                                }
                                // Runs for every matched picker after the branches above, so the
                                // final enabled state follows IsEnable.
                                ObjPicker.isEnabled = IsEnable;
                                // Hides caller pickers for anonymous callers but keeps CLRANON
                                // itself visible.
                                if (AnonCaller)
                                {
                                    var str = ObjPicker.ClassId.Split('-');
                                    if (str[0].Contains("CLR") && str[0] != "CLRANON")
                                    {
                                        ObjPicker.IsVisible = false;
                                    }
                                }
                            }
                            break;
                        case "CustomDateTimePicker":
                            CustomDateTimePicker itm = child as CustomDateTimePicker;
                            if (itm.ClassId.Split('-')[0] == item.Key)
                            {
                                // In Information mode the stored value must be a DateTimeOffset,
                                // and any other type throws into the outer catch, which ends the
                                // binding. Its DateTime has Unspecified kind, which ToLocalTime
                                // treats as UTC before the date and time are split into the two
                                // values.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    var dt = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).DateTime.ToLocalTime();
                                    itm.DateValue = dt.Date;
                                    itm.IsDateLabelFrameVisible = false;
                                    itm.IsDateTimeGridVisible = true;
                                    itm.TimeValue = dt.TimeOfDay;
                                }
                                else
                                {
                                    // With no stored date, or outside Information mode, the picker
                                    // starts at the current local time and shows the label frame
                                    // instead of the date/time grid.
                                    var dt = DateTime.Now;
                                    itm.DateValue = dt.Date;
                                    itm.IsDateLabelFrameVisible = true;
                                    itm.IsDateTimeGridVisible = false;
                                    itm.TimeValue = dt.TimeOfDay;
                                }
                                itm.isEnabled = IsEnable;
                            }
                            break;
                    }

                    // Called for every child on every attribute pass, matched or not; with 20
                    // attributes and 30 children that is 600 calls.
                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(child);
                }
            }

            // When the layer has both area fields, the one that doesn't fit the measurement type
            // is dropped: ACRES for "metric" and HECTARE for "us", compared case-insensitively;
            // iFound guards against removing at the default index 0.
            if (AppSetting.AcresHectaresBothPresent)
            {
                var IndexToRemove = 0;
                var iFound = 0;
                if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                {
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("ACRES"))
                        {
                            // If several entries match, the last one found wins.
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                            iFound = 1;
                        }
                    }
                }
                else if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                {
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("HECTARE"))
                        {
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                            iFound = 1;
                        }
                    }
                }

                if (iFound == 1)
                {
                    // Removing twice at the same index takes out the matched entry and then
                    // whichever child had followed it, since the list shifts down after the first
                    // removal.
                    MainFormLayout.Children.RemoveAt(IndexToRemove);
                    MainFormLayout.Children.RemoveAt(IndexToRemove);
                }
            }

            // Same removal for line features, with -1 marking "not found": metric drops the feet
            // length and width fields, US drops the meter ones.
            if (AppSetting.LineMeterFeetBothPresent)
            {
                var IndexToRemove = -1;
                if (AppSetting.MeasureMentType.ToLower() == "Metric".ToLower())
                {
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("LENGTH_FT"))
                        {
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                        }
                    }
                    if (IndexToRemove >= 0)
                    {
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                    }

                    // The width search starts again from scratch because removing the length pair
                    // shifted the indices.
                    IndexToRemove = -1;
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("WIDTH_FT"))
                        {
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                        }
                    }
                    if (IndexToRemove >= 0)
                    {
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                    }
                }
                else if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                {
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("LENGTH_METERS"))
                        {
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                        }
                    }
                    if (IndexToRemove >= 0)
                    {
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                    }

                    IndexToRemove = -1;
                    foreach (var child in MainFormLayout.Children.Where(x => x.GetType().Name == "CustomEntryField"))
                    {
                        CustomEntryField objCustomEntryField = child as CustomEntryField;
                        if (objCustomEntryField.ClassId.Contains("WIDTH_METERS"))
                        {
                            IndexToRemove = MainFormLayout.Children.IndexOf(child);
                        }
                    }
                    if (IndexToRemove >= 0)
                    {
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                        MainFormLayout.Children.RemoveAt(IndexToRemove);
                    }
                }
            }
            // From here on, picker and entry changes count as user edits.
            dataUpdate = true;
        }
        catch (Exception ex)
        {
            // Any failure in the binding passes is reported to App Center Crashes, and the
            // remaining steps are skipped.
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Any switch toggle marks the form as changed, even while binding is running.
    /// </summary>
    private void Cell_OnChanged(object sender, ToggledEventArgs e)
    {
        try
        {
            IsUpdate = true;

            var KeyPair = ((Microsoft.Maui.Controls.SwitchCell)sender).ClassId.Split('-')[0].Trim();
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }


    /// <summary>
    /// Picker changes count as edits only after binding has finished, but the control is always
    /// passed on to AddOrUpdateControl. There is no try/catch, so a sender that isn't a
    /// CustomPicker throws.
    /// </summary>
    private void ObjPicker_SelectedIndexChanged1(object sender, object e)
    {
        if (dataUpdate)
        {
            IsUpdate = true;
        }

        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomPicker)sender);
    }

    /// <summary>
    /// Same rule as the picker handler, applied to entry text changes.
    /// </summary>
    private void ObjEntry_TextChanged(object sender, object e)
    {
      
        if (dataUpdate)
        {
            IsUpdate = true;
        }
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomEntryField)sender);
    }

    /// <summary>
    /// Date changes always mark the form changed, whatever dataUpdate holds; IsFireChangedEvent
    /// decides whether the sender is read as a CustomDateTimePicker or a CustomDatePick.
    /// </summary>
    private void ObjDatePicker_DateSelected(object sender, object e)
    {
        IsUpdate = true;
        if (IsFireChangedEvent)
        {
            CustomDateTimePicker dp = sender as CustomDateTimePicker;
            try
            {
                var ChildId = dp.ClassId;
                // Only the next-action-scheduled date drives the symbology, and only for pickers
                // placed in MainFormLayout.
                if (ChildId != null && ChildId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                {
                    var ObjPickerList = MainFormLayout.Children.Where(x => x.GetType().Name == "CustomPicker").ToList();
                    if (ObjPickerList != null && ObjPickerList.Count > 0)
                    {
                        List<CustomPicker> ObjSymbologyList = new List<CustomPicker>();
                        List<CustomPicker> ObjInventorySymbologyList = new List<CustomPicker>();
                        foreach (var item in ObjPickerList)
                        {
                            if (((Microsoft.Maui.Controls.Element)item).ClassId.Split('-')[0] == AppSetting.Field.Symbology)
                            {
                                ObjSymbologyList.Add((CustomPicker)item);
                            }
                        }

                        foreach (var item in ObjPickerList)
                        {
                            if (((Microsoft.Maui.Controls.Element)item).ClassId.Split('-')[0] == AppSetting.Field.ActiveInUpperCase)
                            {
                                ObjInventorySymbologyList.Add((CustomPicker)item);
                            }
                        }

                        if (ObjInventorySymbologyList != null && ObjInventorySymbologyList.Count > 0)
                        {
                            var ObjPicker = ObjInventorySymbologyList[0];

                            // Proceeds only when the first Active picker shows "true"
                            // (case-insensitive); with no selection, indexing throws and the catch
                            // reports it.
                            if (ObjPicker.Items[ObjPicker.SelectedIndex].ToString().ToLower() == bool.TrueString.ToLower())
                            {
                                var ObjTodayDate = DateTime.Now;
                                var ObjSchedule = dp.DateValue;
                                // Compare gives 0 or more when now is at or after the scheduled
                                // date, e.g. a schedule of yesterday yields "Action required". If
                                // DateValue holds midnight, a date of today also counts as due.
                                var result = DateTime.Compare(ObjTodayDate, ObjSchedule);

                                if (ObjSymbologyList != null && ObjSymbologyList.Count > 0)
                                {
                                    var ObjSymbologyPicker = ObjSymbologyList[0];
                                    if (result >= 0)
                                    {
                                        // IndexOf returns -1 when the label is absent, which
                                        // clears the selection.
                                        ObjSymbologyPicker.SelectedIndex = ObjSymbologyPicker.Items.IndexOf("Action required");
                                    }
                                    else
                                    {
                                        ObjSymbologyPicker.SelectedIndex = ObjSymbologyPicker.Items.IndexOf("No action required");
                                    }
                                }
                            }
                        }
                    }
                }
                // The date control is forwarded whether or not it is the scheduled-date field.
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(dp);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        else
        {
            // Without IsFireChangedEvent the sender is read as a CustomDatePick; any other type
            // becomes null before it is forwarded.
            CustomDatePick dp = sender as CustomDatePick;
            try
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(dp);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }

    /// <summary>
    /// Range-checks a 32-bit integer field as the user types.
    /// </summary>
    private void OnEntry_32TypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            var ObjEntry = (CustomEntryField)sender;
            if (ObjEntry.Text.Length > 0)
            {
                var CurrentText = ((FieldSeeker.Controls.CustomEntryField)sender).Text;
                // Parsing as Int64 lets values just beyond the Int32 range be caught without
                // overflow. Text that isn't numeric, such as a lone "-", throws into the catch, so
                // AddOrUpdateControl is skipped for that keystroke.
                var ValueCon = Convert.ToInt64(ObjEntry.Text);
                int maxValue = int.MaxValue; // this gets the max value for Int32
                int minValue = int.MinValue;
                if (ValueCon < minValue || ValueCon > maxValue)
                {
                    // The alert is not awaited, and the last typed character is dropped right
                    // away: "2147483648" becomes "214748364".
                    this.DisplayAlert("OK", $"You can enter upto {int.MaxValue}", "OK");
                    ObjEntry.Text = CurrentText.Remove(CurrentText.Length - 1);
                }
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
            }
            else
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Range-checks a 16-bit field against the bounds in AppConstant.
    /// </summary>
    private void OnEntry_16TypeChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            var ObjEntry = (CustomEntryField)sender;
            if (ObjEntry.Text.Length > 0)
            {
                var CurrentText = ((FieldSeeker.Controls.CustomEntryField)sender).Text;
                // Parsing as Int32 means input beyond Int32 throws OverflowException into the
                // catch, so no character is trimmed and the control is not forwarded.
                var ValueCon = Convert.ToInt32(ObjEntry.Text);
                int minValue = AppConstant.Min16Value;
                int maxValue = AppConstant.Max16Value;

                if (ValueCon < minValue || ValueCon > maxValue)
                {
                    // The message quotes the maximum even when the value is below the minimum.
                    this.DisplayAlert("OK", $"You can enter upto {maxValue}", "OK");
                    ObjEntry.Text = CurrentText.Remove(CurrentText.Length - 1);
                }
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
            }
            else
            {
                FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(ObjEntry);
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Float entries get no range check: every change marks the form updated, even during binding,
    /// and is forwarded.
    /// </summary>
    private void OnEntry_FloatTypeChangedAlt(object sender, object e)
    {
        IsUpdate = true;
        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl((CustomEntryField)sender);
    }
}
