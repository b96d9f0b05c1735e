/*
 * Fills the site-visit inspection form from a dictionary of attribute values and sets its controls
 * editable or read-only. It makes three passes over the direct children of MainFormLayout. The
 * first pass highlights chips in the multi-option groups, using related habitat or container
 * features or '|'-separated attribute values. The second matches each attribute by ClassId prefix
 * to bool, entry, editor, picker and date-time controls. The third highlights the habitat and
 * container groups again from the AppSetting lists and repeats the first pass for the action,
 * site-condition and stage groups. Selected chip texts are gathered without duplicates into
 * HabitatList, ContainerList, LstagesList, SitecondList and ActionList. The staged LstagesType,
 * SitecondType and ActionType in AppSetting are read by the first pass and cleared before the
 * later passes.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Interface;
using FieldSeekerMAUI.ViewModels;
using static FieldSeekerMAUI.Constants.AppConstant;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using MauiPopup;
using System.Collections.Concurrent;
using System.Runtime.InteropServices.JavaScript;
using System.Threading.Tasks;
using Font = Microsoft.Maui.Font;
using Path = System.IO.Path;
using Dispatcher = Microsoft.Maui.Dispatching.Dispatcher;
using CommunityToolkit.Maui.Core.Extensions;
using System.Diagnostics.Metrics;
using System.Net.Http;
using System.ComponentModel;

namespace FieldSeeker.Views.RecordActvity
{
    //***********************************
    // SiteVisitMosquitoInspection - Site Visit - Container Inspections
    //***********************************
    public partial class SiteVisitMosquitoInspection : ContentPage
    {

        /// <summary>
        /// Takes the attribute values keyed by field name and one flag that sets every matched
        /// control enabled or disabled. A control is matched by the part of its ClassId before the
        /// first '-', compared case-sensitively with a key, so a ClassId of "Comments-1" binds to
        /// the "Comments" key. A failure in one chip group or one attribute is written to the
        /// console and the loop goes on to the next. Anything thrown outside those inner catches
        /// goes to App Center Crashes, and the method then returns normally.
        /// </summary>
        private async Task togglecontrol(Dictionary<string, object> ObjAttributesValueDictionary, bool IsEnable)
        {
            try
            {
                // Only direct children of MainFormLayout are scanned, and the test is on the
                // runtime type's simple name. A MultiOption nested inside another layout, or a
                // subclass with a different type name, is not collected and gets no chip
                // highlighting or enabled state from these passes.
                List<FieldSeeker.Controls.MultiOption> MultiOptionControl = new List<FieldSeeker.Controls.MultiOption>();
                foreach (var item in this.MainFormLayout.Children)
                {
                    if (item.GetType().Name == "MultiOption")
                    {
                        FieldSeeker.Controls.MultiOption objMultioptioncontrol = (FieldSeeker.Controls.MultiOption)item;
                        MultiOptionControl.Add(objMultioptioncontrol);
                    }
                }

                // The list was created just above, so this test always passes; with no groups
                // found, the loop simply does nothing.
                if (MultiOptionControl != null)
                {
                    foreach (var item in MultiOptionControl)
                    {
                        // Each group has its own try, so a bad ClassId, a missing key or an
                        // unexpected layout in one group is logged and the remaining groups are
                        // still filled.
                        try
                        {
                            var objID = item.ClassId;
                            // A null ClassId gives an empty key, which matches no case, so that
                            // group is left untouched. Example: "LSTAGES-2" yields "LSTAGES".
                            var obj = objID == null ? "" : objID.Split('-')[0];
                            var oflexlayout = item.LogicalChildren;
                            // Only the keys listed below are handled. Any other group keeps its
                            // current chips and enabled state in this pass.
                            switch (obj)
                            {
                                case "HabitatType":
                                case "ContainerType":
                                    // If SiteVisit is not new then displaying the Container types in details page
                                    // using webmap feature instead of using objAttributes since user can change the Habitat list.

                                    List<Feature> lsitContainerEntryFeatures = new List<Feature>();
                                    // Stays empty when the attribute dictionary has no GlobalId.
                                    // The group is then still enabled or disabled below, but no
                                    // chip is highlighted and this pass does not make its flex
                                    // layout visible.
                                    string whereContainerEntryClause = string.Empty;
                                    // The full ClassId picks the related table: container entries
                                    // are linked through MosquitoInspID and habitat entries
                                    // through Foreign_ID.
                                    if (objID != null && objID.Contains("ContainerType"))
                                    {
                                        if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId.ToString()))
                                        {
                                            // new Guid parses the stored id, and a malformed value
                                            // throws FormatException, which the per-group catch
                                            // logs. Guid.ToString writes the parsed id in
                                            // lower-case hyphenated form without braces. Braces
                                            // are added here, and the query's UPPER turns the
                                            // literal to upper case before the comparison,
                                            // whatever form the stored id had.
                                            whereContainerEntryClause = AppSetting.Field.MosquitoInspID + "=UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()).ToString() + "}')";
                                            // The query is awaited, so the chip work below starts
                                            // only once the related container features have been
                                            // returned.
                                            lsitContainerEntryFeatures = await FieldSeekerMAUI.Helpers.Common.GetFeatureDetailsList(AppSetting.Layers.ContainerRelate, whereContainerEntryClause);
                                        }
                                    }
                                    else
                                    {
                                        if (objID != null && objID.Contains("HabitatType"))
                                        {
                                            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.GlobalId.ToString()))
                                            {
                                                // Same normalisation of the GlobalId as the
                                                // container query, but matched against the habitat
                                                // table's Foreign_ID field.
                                                whereContainerEntryClause = AppSetting.Field.Foreign_ID + " = UPPER('{" + new Guid(ObjAttributesValueDictionary[AppSetting.Field.GlobalId].ToString()).ToString() + "}')";
                                                lsitContainerEntryFeatures = await FieldSeekerMAUI.Helpers.Common.GetFeatureDetailsList(AppSetting.Layers.HabitatRelate, whereContainerEntryClause);
                                            }
                                        }
                                    }
                                    // A null result from the helper skips this block, leaving the
                                    // group's enabled state and chips as they were.
                                    if (lsitContainerEntryFeatures != null)
                                    {
                                        // IsEnabled and IsMultioptionListEnabled are set together
                                        // so that both the group and its option list follow the
                                        // caller's flag.
                                        item.IsEnabled = IsEnable;
                                        item.IsMultioptionListEnabled = IsEnable;
                                        // The chip tree must be MultiOption, then
                                        // VerticalStackLayout, then FlexLayout, then Frame, then
                                        // HorizontalStackLayout, then Label. A logical child that
                                        // isn't a VerticalStackLayout makes the 'as' cast null,
                                        // and reading Children then throws; the per-group catch
                                        // logs it.
                                        foreach (var itemlayout in item.LogicalChildren)
                                        {
                                            foreach (var layNext in (itemlayout as VerticalStackLayout).Children)
                                            {
                                                if (layNext.GetType().Name == "FlexLayout")
                                                {
                                                    FlexLayout objdynamicFlexLayout = (FlexLayout)layNext;
                                                    foreach (var itemChild in objdynamicFlexLayout.Children)
                                                    {
                                                        // Every FlexLayout child is cast straight to Frame,
                                                        // so any other element type throws
                                                        // InvalidCastException and ends the work on this
                                                        // group.
                                                        Microsoft.Maui.Controls.Frame objFrame = (Microsoft.Maui.Controls.Frame)itemChild;
                                                        var sss = objFrame.ClassId;
                                                        foreach (var itemframe in (objFrame.Content as HorizontalStackLayout).Children)
                                                        {
                                                            // The cast runs before the type-name check, so every
                                                            // element in the frame's row must already be a Label
                                                            // for the loop to continue.
                                                            Microsoft.Maui.Controls.Label objLabel = (Microsoft.Maui.Controls.Label)itemframe;
                                                            if (itemframe.GetType().Name == "Label")
                                                            {
                                                                // Every related feature is compared against every
                                                                // label. One label can match several features, and
                                                                // the Contains checks below keep the page lists free
                                                                // of repeats.
                                                                foreach (Feature objfeature in lsitContainerEntryFeatures)
                                                                {
                                                                    // Reset for each feature so that a title never
                                                                    // carries over from the previous feature.
                                                                    string ListTitle = string.Empty;
                                                                    if (objID != null && objID.Contains("HabitatType"))
                                                                    {
                                                                        // A null HABITATTYPE attribute throws on ToString
                                                                        // and ends the work on this group.
                                                                        ListTitle = objfeature.Attributes[AppSetting.Field.HABITATTYPE].ToString();

                                                                        // Finds the first habitat history entry whose
                                                                        // HabitatType equals the feature's value and splits
                                                                        // that value on '|'. If no entry matches,
                                                                        // FirstOrDefault returns null, the dereference
                                                                        // throws, and the group's pass ends. Example: a
                                                                        // title of "A | B" splits into "A " and " B", and
                                                                        // each piece is trimmed before it is compared with
                                                                        // the label.
                                                                        foreach (var objvalue in this.HabitatRelateHistories.Where(h => h.HabitatType == ListTitle).FirstOrDefault().HabitatType.ToString().Split('|'))
                                                                        {
                                                                            // Label text must equal the trimmed piece exactly,
                                                                            // including case.
                                                                            if (objLabel.Text == objvalue.Trim())
                                                                            {
                                                                                // A selected chip is shown with white text on a red
                                                                                // frame. The same pair of colours marks a selection
                                                                                // in every highlighting block of this method.
                                                                                objLabel.TextColor = Colors.White;
                                                                                objFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#D2121F");
                                                                                if (objID != null && objID.Contains("HabitatType"))
                                                                                {
                                                                                    // Contains before Add keeps HabitatList free of
                                                                                    // duplicates when the same value arrives from
                                                                                    // several features or from a later pass.
                                                                                    if (!this.HabitatList.Contains(objvalue.Trim()))
                                                                                    {
                                                                                        HabitatList.Add(objvalue.Trim());
                                                                                    }
                                                                                }
                                                                                else if (objID != null && objID.Contains("ContainerType"))
                                                                                {
                                                                                    if (!ContainerList.Contains(objvalue.Trim()))
                                                                                    {
                                                                                        ContainerList.Add(objvalue.Trim());
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // Container features are read by the literal
                                                                        // attribute name "ContainerType". If the attribute
                                                                        // is missing, the lookup throws and the work on this
                                                                        // group ends.
                                                                        ListTitle = objfeature.Attributes["ContainerType"].ToString();

                                                                        // Same lookup as the habitat branch, against
                                                                        // ContainerRelateHistories. A value with no matching
                                                                        // history entry yields null, which throws and ends
                                                                        // this group's pass.
                                                                        foreach (var objvalue in this.ContainerRelateHistories.Where(c => c.ContainerType == ListTitle).FirstOrDefault().ContainerType.ToString().Split('|'))
                                                                        {
                                                                            if (objLabel.Text == objvalue.Trim())
                                                                            {
                                                                                objLabel.TextColor = Colors.White;
                                                                                objFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#D2121F");
                                                                                // This branch is reached only when the ClassId lacks
                                                                                // HabitatType, so only the container list can
                                                                                // receive the value here.
                                                                                if (objID != null && objID.Contains("HabitatType"))
                                                                                {
                                                                                    if (!this.HabitatList.Contains(objvalue.Trim()))
                                                                                    {
                                                                                        HabitatList.Add(objvalue.Trim());
                                                                                    }
                                                                                }
                                                                                else if (objID != null && objID.Contains("ContainerType"))
                                                                                {
                                                                                    if (!ContainerList.Contains(objvalue.Trim()))
                                                                                    {
                                                                                        ContainerList.Add(objvalue.Trim());
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                    // Set once for each related feature. With no
                                                                    // features, the flex layout keeps whatever
                                                                    // visibility it already had.
                                                                    objdynamicFlexLayout.IsVisible = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Both upper- and lower-case spellings are listed because the key
                                // is taken straight from the ClassId and switch matching is
                                // case-sensitive.
                                case "ACTIONTAKEN":
                                case "actiontaken":
                                case "SITECOND":
                                case "sitecond":
                                case "LSTAGES":
                                case "lstages":
                                    object value = "";
                                    // When either draw flag is set, the selections come from
                                    // values staged in AppSetting rather than from the attribute
                                    // dictionary. Those values are cleared right after this pass,
                                    // so only this pass sees them.
                                    if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
                                    {
                                        // Once feature was locked every option is disabled in treatment form.
                                        if (obj == "lstages" || obj == "LSTAGES")
                                        {
                                            // A null staged value skips highlighting below, but
                                            // the enabled state is still applied.
                                            value = AppSetting.LstagesType;
                                        }
                                        else if (obj == "sitecond" || obj == "SITECOND")
                                        {
                                            value = AppSetting.SitecondType;
                                        }
                                        else
                                        {
                                            // Any key that is neither a stage key nor a
                                            // site-condition key reads the staged action value.
                                            value = AppSetting.ActionType;
                                        }
                                    }
                                    else
                                    {
                                        // Indexer lookup: if the key is absent from the
                                        // dictionary, it throws KeyNotFoundException and the
                                        // per-group catch skips this group entirely, enabled state
                                        // included.
                                        value = ObjAttributesValueDictionary[obj];
                                    }
                                    // Enabled state is applied before the null check, so a group
                                    // with a null value is still enabled or disabled.
                                    item.IsEnabled = IsEnable;
                                    item.IsMultioptionListEnabled = IsEnable;
                                    if (value != null)
                                    {
                                        // Multi-selection values are stored '|'-separated.
                                        // Example: "A | B" splits into "A " and " B". Both are
                                        // trimmed and compared with each chip label, so chips
                                        // labelled "A" and "B" are both highlighted.
                                        string[] datalist = value.ToString().Split('|');
                                        foreach (var itemlayout in item.LogicalChildren)
                                        {
                                            foreach (var layNext in (itemlayout as VerticalStackLayout).Children)
                                            {
                                                if (layNext.GetType().Name == "FlexLayout")
                                                {
                                                    FlexLayout objdynamicFlexLayout = (FlexLayout)layNext;
                                                    foreach (var itemChild in objdynamicFlexLayout.Children)
                                                    {
                                                        Microsoft.Maui.Controls.Frame objFrame = (Microsoft.Maui.Controls.Frame)itemChild;
                                                        var sss = objFrame.ClassId;
                                                        foreach (var itemframe in (objFrame.Content as HorizontalStackLayout).Children)
                                                        {
                                                            Microsoft.Maui.Controls.Label objLabel = (Microsoft.Maui.Controls.Label)itemframe;
                                                            // Every item in the row was already cast to Label
                                                            // above, so this name check always holds once it is
                                                            // reached.
                                                            if (itemframe.GetType().Name == "Label")
                                                            {
                                                                foreach (string ss in datalist)
                                                                {
                                                                    if (objLabel.Text == ss.Trim())
                                                                    {
                                                                        objLabel.TextColor = Colors.White;
                                                                        objFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#D2121F");
                                                                        // The key decides which page list receives the
                                                                        // selection. Anything that isn't a stage or
                                                                        // site-condition key goes to ActionList.
                                                                        if (obj == "lstages" || obj == "LSTAGES")
                                                                        {
                                                                            if (!LstagesList.Contains(ss.Trim()))
                                                                            {
                                                                                LstagesList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                        else if (obj == "sitecond" || obj == "SITECOND")
                                                                        {
                                                                            if (!SitecondList.Contains(ss.Trim()))
                                                                            {
                                                                                SitecondList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (!ActionList.Contains(ss.Trim()))
                                                                            {
                                                                                ActionList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                // Made visible for every label scanned once a value
                                                                // is present, even when no piece matched that label.
                                                                objdynamicFlexLayout.IsVisible = true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Failures are only written to the console here and are not sent to
                            // Crashes. The loop carries on with the next group.
                            System.Console.WriteLine(ex.ToString());
                        }
                    }
                }



                // Clears the staged draw-mode values so they are not applied again later. The
                // third pass below reads these same properties and therefore sees null.
                AppSetting.LstagesType = null;
                AppSetting.ActionType = null;
                AppSetting.SitecondType = null;

                // Need to fix the logic flow to properly apply the proper permissions on edit forms.
                // All fields become editable if the SV is completed.
                // This sets each control based on IsEnable value.
                foreach (var item in ObjAttributesValueDictionary)
                {
                    // Each attribute is checked against every direct child of MainFormLayout, so
                    // the work grows with attributes times controls. The try wraps the whole
                    // attribute, so an exception on one child, such as a null ClassId reaching
                    // Split, skips that attribute's remaining children.
                    try
                    {
                        foreach (var itemframe in this.MainFormLayout.Children)
                        {
                            string key = item.Key;
                            // Dispatch is on the runtime type's simple name. Types not listed,
                            // including the MultiOption groups handled above, fall to default.
                            string itemName = itemframe.GetType().Name;
                            switch (itemName)
                            {
                                case "BoolValueControl":
                                    {
                                        // The ClassId of each bool control is split on '-', and
                                        // its first part is compared with the attribute key.
                                        var objBoolControl = (FieldSeeker.Controls.BoolValueControl)itemframe;
                                        // Assumes the first element included in the class id property list matches the fields lookups.
                                        if (objBoolControl.ClassId.Split('-')[0] == item.Key)
                                        {
                                            // Refers to the same control as objBoolControl.
                                            var objIsciHabitatControl = objBoolControl;
                                            // A null attribute gives an empty SelectedItem, which
                                            // matches neither branch below, so no button is drawn
                                            // as selected. A non-null value goes through
                                            // Convert.ToBoolean and becomes "True" or "False". A
                                            // value it cannot convert throws, and the rest of this
                                            // attribute is skipped.
                                            objIsciHabitatControl.SelectedItem = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : Convert.ToBoolean(ObjAttributesValueDictionary[item.Key]).ToString();
                                            if (objIsciHabitatControl.SelectedItem == "True")
                                            {
                                                objIsciHabitatControl.LeftBtnSelectedVisualState();
                                            }
                                            else if (objIsciHabitatControl.SelectedItem == "False")
                                            {
                                                objIsciHabitatControl.RightBtnSelectedVisualState();
                                            }
                                            // DisableControl takes the inverse of the caller's
                                            // flag.
                                            objBoolControl.DisableControl = !IsEnable;
                                            // Each matched control is passed to the shared
                                            // AddOrUpdateControl helper once its value and state
                                            // have been set.
                                            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(objIsciHabitatControl);
                                        }
                                        break;
                                    }
                                case "CustomEntryField":
                                    var objCustomEntryControl = (FieldSeeker.Controls.CustomEntryField)itemframe;
                                    if (objCustomEntryControl.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // A null attribute value becomes an empty string in the
                                        // entry, and any other value is shown through its ToString
                                        // form.
                                        objCustomEntryControl.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();
                                        objCustomEntryControl.IsEnabled = IsEnable;
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(objCustomEntryControl);
                                    }
                                    break;
                                case "CustomEditor":
                                    // In this case the editor only gets its text; no enabled state
                                    // is set on it here.
                                    var btnObjCustomEntryControl = (FieldSeeker.Controls.CustomEditor)itemframe;
                                    if (btnObjCustomEntryControl.ClassId.Split('-')[0] == item.Key)
                                    {
                                        btnObjCustomEntryControl.Text = ObjAttributesValueDictionary[item.Key] == null ? string.Empty : ObjAttributesValueDictionary[item.Key].ToString();
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(btnObjCustomEntryControl);
                                    }
                                    break;
                                case "CustomPicker":
                                    FieldSeeker.Controls.CustomPicker customPickerControl = (FieldSeeker.Controls.CustomPicker)itemframe;
                                    if (customPickerControl.ClassId.Split('-')[0] == item.Key)
                                    {
                                        // GetPickerName serves as the filter that picks out the
                                        // helper entries belonging to this picker.
                                        List<PickerHelper> PickerSourceList = ObjPickerHelperList.Where(p => customPickerControl.GetPickerName(p)).ToList();
                                        // The selection changes only when there are helper entries
                                        // and the value is non-empty. A null or empty value leaves
                                        // the picker's current index as it was.
                                        if (PickerSourceList.Count > 0 && item.Value != null && item.Value.ToString() != string.Empty)
                                        {
                                            // Keeps only the entries whose PickerValue equals the
                                            // value's string form exactly.
                                            PickerSourceList = PickerSourceList.Where(v => v.PickerValue == item.Value.ToString()).ToList();

                                            if (PickerSourceList != null && PickerSourceList.Count > 0)
                                            {
                                                // Finds the first match's PickerValue in the
                                                // picker's Items. If Items lacks it, IndexOf returns
                                                // -1, and that -1 is assigned as is.
                                                customPickerControl.SelectedIndex = customPickerControl.Items.ToList().IndexOf(PickerSourceList[0].PickerValue);
                                            }
                                        }
                                        customPickerControl.isEnabled = IsEnable;
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(customPickerControl);
                                    }
                                    break;
                                case "CustomDateTimePicker":
                                    FieldSeeker.Controls.CustomDateTimePicker objCustomDateTimeControl = (FieldSeeker.Controls.CustomDateTimePicker)itemframe;
                                    if (objCustomDateTimeControl.ClassId.Split('-')[0] == item.Key)
                                    {
                                        DateTime dt;
                                        // Stored dates are shown only in Information mode and when
                                        // the value is non-null. Otherwise the control shows the
                                        // device's current time, with the label frame visible
                                        // instead of the date-time grid.
                                        if (this.Featuresmode == FeaturesMode.Information.ToString() && ObjAttributesValueDictionary[item.Key] != null)
                                        {
                                            // Once the feature was locked the StartDate/EndDate (which were not editable) were showing the wrong time.
                                            if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
                                            {
                                                // In draw mode the value must already be a DateTime,
                                                // and it is used without any time-zone conversion.
                                                // Any other type fails the cast and skips this
                                                // attribute.
                                                dt = (DateTime)ObjAttributesValueDictionary[item.Key];
                                            }
                                            else
                                            {
                                                // Feature values arrive as DateTimeOffset.
                                                // LocalDateTime converts the stored instant, offset
                                                // included, to device time. For example, 14:00
                                                // +00:00 shows as 09:00 on a device at UTC-5. A
                                                // value of any other type throws here, and the
                                                // per-attribute catch skips the rest of this
                                                // attribute.
                                                dt = ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).LocalDateTime;
                                            }
                                            // The date and time parts go into the control's
                                            // DateValue and TimeValue. Because of the conversion
                                            // above, both are in device local time outside draw
                                            // mode.
                                            objCustomDateTimeControl.DateValue = dt.Date;
                                            objCustomDateTimeControl.IsDateLabelFrameVisible = false;
                                            objCustomDateTimeControl.IsDateTimeGridVisible = true;
                                            objCustomDateTimeControl.TimeValue = dt.TimeOfDay;
                                        }
                                        else
                                        {
                                            // Device local clock, so a new or empty date field
                                            // defaults to now.
                                            DateTime CurrentDate = System.DateTime.Now;
                                            objCustomDateTimeControl.DateValue = CurrentDate.Date;
                                            objCustomDateTimeControl.IsDateLabelFrameVisible = true;
                                            objCustomDateTimeControl.IsDateTimeGridVisible = false;
                                            objCustomDateTimeControl.TimeValue = CurrentDate.TimeOfDay;
                                        }

                                        // Set for every matched date control, whichever branch
                                        // filled its value.
                                        objCustomDateTimeControl.isEnabled = IsEnable;
                                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(objCustomDateTimeControl);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // This call sits inside the per-control loop. Outside field scouting,
                            // the whole form is enabled or disabled once for every
                            // attribute-control pair, each time after that pair's control has been
                            // set.
                            if (!this.IsFieldScouting)
                            {
                                FieldSeekerMAUI.Helpers.Common.EnableDataFormControls(this.MainFormLayout, IsEnable);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged only. The next attribute is still processed.
                        System.Console.WriteLine(ex.ToString());
                    }
                }

                // Get Habitat & Container and update control
                if (MultiOptionControl != null)
                {
                    // Third pass. It reuses the groups collected at the start, so it covers the
                    // same set of controls as the first pass.
                    foreach (var data in MultiOptionControl)
                    {
                        try
                        {
                            var objID = data.ClassId;
                            var obj = objID == null ? "" : objID.Split('-')[0];
                            var oflexlayout = data.LogicalChildren;
                            switch (obj)
                            {
                                case "HabitatType":
                                case "ContainerType":
                                    // In draw mode the page's habitat and container lists are
                                    // replaced by the AppSetting lists before the chips are
                                    // highlighted again.
                                    if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
                                    {
                                        // Once feature was locked every option is disabled in treatment form.
                                        this.HabitatList = AppSetting.HabitatList;
                                        this.ContainerList = AppSetting.ContainerList;
                                    }

                                    // Chips in this pass come from AppSetting.ContainerList or
                                    // AppSetting.HabitatList, whatever the draw flags. The empty
                                    // list is replaced by whichever of them matches the ClassId.
                                    var value2 = new List<string>();

                                    if (objID != null && objID.Contains("ContainerType"))
                                    {
                                        value2 = AppSetting.ContainerList;
                                    }
                                    else if (objID != null && objID.Contains("HabitatType"))
                                    {
                                        value2 = AppSetting.HabitatList;
                                    }

                                    // A null AppSetting list skips highlighting. Unlike the first
                                    // pass, this block leaves the group's enabled state alone.
                                    if (value2 != null)
                                    {
                                        foreach (var itemlayout in data.LogicalChildren)
                                        {
                                            foreach (var layNext in (itemlayout as VerticalStackLayout).Children)
                                            {
                                                if (layNext.GetType().Name == "FlexLayout")
                                                {
                                                    FlexLayout objdynamicFlexLayout = (FlexLayout)layNext;
                                                    foreach (var itemChild in objdynamicFlexLayout.Children)
                                                    {
                                                        Microsoft.Maui.Controls.Frame objFrame = (Microsoft.Maui.Controls.Frame)itemChild;
                                                        var sss = objFrame.ClassId;
                                                        foreach (var itemframe in (objFrame.Content as HorizontalStackLayout).Children)
                                                        {
                                                            Microsoft.Maui.Controls.Label objLabel = (Microsoft.Maui.Controls.Label)itemframe;
                                                            if (itemframe.GetType().Name == "Label")
                                                            {
                                                                // Each list item is trimmed before comparing, so
                                                                // stored values with stray spaces still match their
                                                                // chip.
                                                                foreach (string binItem in value2)
                                                                {
                                                                    if (objLabel.Text == binItem.Trim())
                                                                    {
                                                                        objLabel.TextColor = Colors.White;
                                                                        objFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#D2121F");
                                                                        if (objID != null && objID.Contains("HabitatType"))
                                                                        {
                                                                            if (!HabitatList.Contains(binItem.Trim()))
                                                                            {
                                                                                HabitatList.Add(binItem.Trim());
                                                                            }
                                                                        }
                                                                        else if (objID != null && objID.Contains("ContainerType"))
                                                                        {
                                                                            if (!ContainerList.Contains(binItem.Trim()))
                                                                            {
                                                                                ContainerList.Add(binItem.Trim());
                                                                            }
                                                                        }
                                                                    }
                                                                    // Set inside the loop over list items, so an empty
                                                                    // list leaves the flex layout's visibility
                                                                    // unchanged.
                                                                    objdynamicFlexLayout.IsVisible = true;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                case "ACTIONTAKEN":
                                case "actiontaken":
                                case "SITECOND":
                                case "sitecond":
                                case "LSTAGES":
                                case "lstages":
                                    // Repeats the first pass for these keys. LstagesType,
                                    // SitecondType and ActionType were set to null above, so in
                                    // draw mode the value is null here and only the enabled state
                                    // is applied. Outside draw mode the dictionary value is
                                    // highlighted again, and the Contains checks keep the page
                                    // lists free of repeats.
                                    object value = "";
                                    if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
                                    {
                                        // Once feature was locked every option is disabled in treatment form.
                                        if (obj == "lstages" || obj == "LSTAGES")
                                        {
                                            value = AppSetting.LstagesType;
                                        }
                                        else if (obj == "sitecond" || obj == "SITECOND")
                                        {
                                            value = AppSetting.SitecondType;
                                        }
                                        else
                                        {
                                            value = AppSetting.ActionType;
                                        }
                                    }
                                    else
                                    {
                                        // Same indexer lookup as the first pass. A missing key
                                        // throws and skips this group.
                                        value = ObjAttributesValueDictionary[obj];
                                    }

                                    // Applied before the null check, so draw mode still gets the
                                    // caller's enabled state even though the staged values are now
                                    // null.
                                    data.IsEnabled = IsEnable;
                                    data.IsMultioptionListEnabled = IsEnable;

                                    if (value != null)
                                    {
                                        string[] datalist = value.ToString().Split('|');
                                        foreach (var itemlayout in data.LogicalChildren)
                                        {
                                            foreach (var layNext in (itemlayout as VerticalStackLayout).Children)
                                            {
                                                if (layNext.GetType().Name == "FlexLayout")
                                                {
                                                    FlexLayout objdynamicFlexLayout = (FlexLayout)layNext;
                                                    foreach (var itemChild in objdynamicFlexLayout.Children)
                                                    {
                                                        Microsoft.Maui.Controls.Frame objFrame = (Microsoft.Maui.Controls.Frame)itemChild;
                                                        var sss = objFrame.ClassId;
                                                        foreach (var itemframe in (objFrame.Content as HorizontalStackLayout).Children)
                                                        {
                                                            Microsoft.Maui.Controls.Label objLabel = (Microsoft.Maui.Controls.Label)itemframe;
                                                            if (itemframe.GetType().Name == "Label")
                                                            {
                                                                foreach (string ss in datalist)
                                                                {
                                                                    if (objLabel.Text == ss.Trim())
                                                                    {
                                                                        objLabel.TextColor = Colors.White;
                                                                        objFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#D2121F");
                                                                        if (obj == "lstages" || obj == "LSTAGES")
                                                                        {
                                                                            if (!LstagesList.Contains(ss.Trim()))
                                                                            {
                                                                                LstagesList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                        else if (obj == "sitecond" || obj == "SITECOND")
                                                                        {
                                                                            if (!SitecondList.Contains(ss.Trim()))
                                                                            {
                                                                                SitecondList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (!ActionList.Contains(ss.Trim()))
                                                                            {
                                                                                ActionList.Add(ss.Trim());
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                                objdynamicFlexLayout.IsVisible = true;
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
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.ToString());
                        }
                    }
                    // Clears only the local reference; the groups stay in the layout.
                    MultiOptionControl = null;
                }
            }
            catch (Exception e)
            {
                // Catches exceptions that escape the inner catches, such as a null attribute
                // dictionary reaching the attribute loop. They are reported to App Center and
                // swallowed, so the awaiting caller never receives an exception from this method.
                Crashes.TrackError(e);
            }
        }
    }
}
