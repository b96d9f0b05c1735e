/*
 * Handles the input and menu events of a page that creates or edits a location feature: entry,
 * picker, date and switch-cell handlers check or derive values, then pass the changed control to
 * Common.AddOrUpdateControl to record it. Several handlers find sibling controls by scanning
 * mainFormLayout.Children and matching the part of ClassId before the first '-'. In this way width
 * and length fill the acres field, and the ACTIVE picker and next-action date drive the Symbology
 * picker. The menu methods show or hide frames from IsAttachment, isActivityEnabled and the
 * enterprise attachment setting. HistoryButton_Clicked copies Common.Attributes into
 * _formAttributes before leaving, and OnAppearing restores that copy when the page shows again.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.ActivityHistory;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.AddLocation
{
    public sealed partial class AddNewNonFieldseekerLocation : ContentPage
    {
        #region Custom_Event_Handlers
        /// <summary>
        /// Short Value Data Immediati clone
        /// </summary>
        private void OnEntry_16TypeChanged(object sender, object e)
        {
            // Everything runs inside one try block, so any cast, conversion or range error is sent
            // to Crashes.TrackError and the later AddOrUpdateControl call is skipped for that
            // keystroke.
            try
            {
                // Any edit through this handler marks the form as changed; OnAppearing resets the
                // flag to false.
                IsUpdate = true;
                var senderEntry = sender as CustomEntryField;

                // An empty entry skips the range check and is recorded as it is, so clearing the
                // field is always accepted.
                if (senderEntry.Text.Length > 0)
                {
                    // Store previous value in string variable

                    string previoussel = ((CustomEntryField)sender).Text;
                    // Text that is not a whole number, such as a lone "-" or "1.5", makes
                    // Convert.ToInt32 throw, which the catch block reports.
                    var convertdata = Convert.ToInt32(senderEntry.Text);

                    var maxval = AppConstant.Max16Value;
                    var minval = AppConstant.Min16Value;

                    // Both bounds are inclusive, so AppConstant.Min16Value and
                    // AppConstant.Max16Value themselves are accepted.
                    if (convertdata < minval || convertdata > maxval)
                    {
                        // The alert is not awaited, so the code below trims the text straight away
                        // while the message is still showing.
                        DisplayAlert("OK", "You can enter upto " + maxval, "OK");

                        // Drop the last typed character

                        senderEntry.Text = previoussel.Remove(previoussel.Length - 1);
                    }

                    // The value is recorded after any trimming, so the stored value is the one
                    // that passed the check.
                    Common.AddOrUpdateControl(senderEntry);
                }
                else
                {
                    Common.AddOrUpdateControl(senderEntry);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Float Value Data Immediati clone
        /// </summary>
        private void OnEntry_FloatTypeChanged(object sender, object e)
        {
            // Recomputes the acres field from the first LENGTH_FT and WIDTH_FT entries whenever a
            // float entry changes, then records the sender.
            try
            {
                IsUpdate = true;
                var senderEntry = sender as CustomEntryField;

                // Edits to an acres field are only recorded, not recomputed. Writing the computed
                // value into the acres entry therefore does not start another area calculation.
                if (senderEntry.ClassId.Contains(AppSetting.Field.ACRES) || senderEntry.ClassId.ToLower().Contains("acres"))
                {
                    Common.AddOrUpdateControl(senderEntry);
                    return;
                }


                if (mainFormLayout != null)
                {
                    // The three lists gather entries by the ClassId prefix before '-', compared
                    // without regard to case. Only the first entry of each list is used below.
                    List<CustomEntryField> objAcresList = new List<CustomEntryField>();
                    List<CustomEntryField> objLengthList = new List<CustomEntryField>();
                    List<CustomEntryField> objWidthList = new List<CustomEntryField>();

                    foreach (var item in mainFormLayout.Children)
                    {
                        // Matching on the exact runtime type name picks only CustomEntryField
                        // itself, not subclasses.
                        if (item.GetType().Name == "CustomEntryField")
                        {
                            CustomEntryField entryField = (CustomEntryField)item;

                            if (entryField.ClassId.Split('-')[0].ToLower() == AppSetting.Field.ACRES.ToLower())
                            {
                                objAcresList.Add(entryField);
                            }

                            if (entryField.ClassId.Split('-')[0].ToLower() == "LENGTH_FT".ToLower())
                            {
                                objLengthList.Add(entryField);
                            }

                            if (entryField.ClassId.Split('-')[0].ToLower() == "WIDTH_FT".ToLower())
                            {
                                objWidthList.Add(entryField);
                            }
                        }
                    }


                    // The area is only recalculated when the form has both a length and a width
                    // entry; otherwise just the sender is recorded.
                    if (objLengthList != null && objWidthList != null && objLengthList.Count > 0 && objWidthList.Count > 0)
                    {

                        // If either width or length is empty, AcresData is cleared below and the
                        // acres field keeps its current text.
                        if (!string.IsNullOrEmpty(objWidthList[0].Text) && !string.IsNullOrEmpty(objLengthList[0].Text))
                        {
                            Double dWidth = Convert.ToDouble(objWidthList[0].Text);
                            Double dLength = Convert.ToDouble(objLengthList[0].Text);

                            // Each branch turns width times length into square feet and divides by
                            // AppConstant.ACRES_TO_SQFEETS. For example, width 200 and length 100
                            // in feet give 20000 / ACRES_TO_SQFEETS. A lenth_Unit not listed here
                            // leaves AcresData as it was.
                            if (lenth_Unit == "Feet")
                            {
                                AcresData = ((dWidth * dLength) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? "";
                            }
                            else if (lenth_Unit == "Miles")
                            {
                                // Miles Feet constant = 5280, Miles Acere constant = 43560.

                                AcresData = ((dWidth * dLength * 5280) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? "";
                            }
                            else if (lenth_Unit == "m")
                            {
                                // 1 meter in feet = 3.280839895, Miles Acere constant = 43560.

                                AcresData = ((dWidth * 3.280839895 * (dLength * 3.280839895)) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? "";
                            }
                            else if (string.IsNullOrEmpty(lenth_Unit))
                            {
                                // With no unit on the field, the app-wide measurement type
                                // decides: "US", in any letter case, means feet; anything else
                                // means meters.
                                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                                {
                                    AcresData = ((dWidth * dLength) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? "";

                                }
                                else
                                {
                                    // Both meter values are converted to feet with 3.280839895
                                    // before multiplying, so 10 m by 10 m becomes about 1076.39
                                    // square feet before the division.
                                    AcresData = ((dWidth * 3.280839895 * (dLength * 3.280839895)) / AppConstant.ACRES_TO_SQFEETS).ToString() ?? "";
                                }
                            }
                        }
                        else
                        {
                            AcresData = string.Empty; ;
                        }

                        // The area is rounded to four decimals, so a quotient of 0.459136 is
                        // written to the acres entry as "0.4591".
                        if (!string.IsNullOrEmpty(AcresData))
                        {
                            acreVal = String.Format("{0:0.0000}", Convert.ToDouble(AcresData));

                            // This assumes the form has an acres entry; without one, indexing
                            // throws and the catch skips recording the sender.
                            objAcresList[0].Text = acreVal;
                        }
                    }
                }

                Common.AddOrUpdateControl(senderEntry);
            }
            catch (Exception ex)
            {

                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Entry_Picker Data select Immediati clone
        /// </summary>
        private void ObjPicker_SelectedIndexChanged(object sender, object e)
        {
            // For an ACTIVE picker, sets the Symbology picker from the chosen value. "false"
            // selects Inactive and locks it; "true" picks Action required or No action required
            // from the next-action date.
            try
            {

                IsUpdate = true;
                // IsFireChangedEvent gates only the Symbology update; the sender is still recorded
                // below when the flag is off.
                if (IsFireChangedEvent)
                {
                    var senderObjPicker = sender as Picker;
                    // With no selection, SelectedIndex is -1 and this indexing throws, which the
                    // catch handles by skipping the recording call.
                    var val = senderObjPicker.Items[senderObjPicker.SelectedIndex];



                    if (senderObjPicker.ClassId != null)
                    {
                        string strObjPickerName = senderObjPicker.ClassId.Split('-')[0];
                        // Only these two exact spellings of the ClassId prefix are matched, not
                        // other case mixes.
                        if (strObjPickerName == "ACTIVE" || strObjPickerName == "active")
                        {
                            List<CustomPicker> objSymbologyList = new List<CustomPicker>();
                            foreach (var item in mainFormLayout.Children)
                            {
                                if (item.GetType().Name == "CustomPicker")
                                {
                                    CustomPicker entryField = (CustomPicker)item;

                                    objSymbologyList.Add(entryField);
                                }
                            }

                            if (objSymbologyList != null && objSymbologyList.Count > 0)
                            {
                                // Only the first picker whose ClassId prefix equals
                                // AppSetting.Field.Symbology is driven by this handler.
                                List<CustomPicker> objAllItems = objSymbologyList.Where(x => x.ClassId.Split('-')[0] == AppSetting.Field.Symbology).ToList();

                                if (objAllItems != null && objAllItems.Count > 0)
                                {
                                    var objPicker = objAllItems[0];

    
                                    // The selected item is compared as text, so "False" and
                                    // "FALSE" both count as false.
                                    if (val.ToString().ToLower() == "false")
                                    {
                                        // IndexOf returns -1 when the item text is missing, which
                                        // clears the picker's selection instead of throwing.
                                        objPicker.SelectedIndex = objPicker.Items.IndexOf("Inactive");

                                        objPicker.IsEnabled = false;

                                    }
                                    else if (val.ToString().ToLower() == "true")
                                    {

                                        CustomDatePick objDatePick = null;

                                        var objListDatePick = new List<CustomDatePick>();
                                        foreach (var item in mainFormLayout.Children)
                                        {
                                            if (item.GetType().Name == "CustomDatePick")
                                            {
                                                CustomDatePick entryDatePickField = (CustomDatePick)item;

                                                objListDatePick.Add(entryDatePickField);
                                            }
                                        }

                                        // If several date pickers carry the next-action prefix,
                                        // the loop keeps the last match.
                                        foreach (var item in objListDatePick)
                                        {
                                            CustomDatePick date = item;

                                            if (date != null && date.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                            {
                                                objDatePick = item;
                                            }
                                        }


                                        if (objDatePick != null)
                                        {
                                            var selecedDate = objDatePick.DateValue;
                                            // Both dates are cut to midnight so only the calendar
                                            // day counts. A next-action date of today gives
                                            // Compare(today, today) = 0, which selects Action
                                            // required.
                                            selecedDate = new DateTime(selecedDate.Year, selecedDate.Month, selecedDate.Day);

                                            var todayDate = DateTime.Now;
                                            todayDate = new DateTime(todayDate.Year, todayDate.Month, todayDate.Day);


                                            if (DateTime.Compare(todayDate, selecedDate) >= 0)
                                            {
                                                objPicker.SelectedIndex = objPicker.Items.IndexOf("Action required");
                                            }
                                            else
                                            {
                                                objPicker.SelectedIndex = objPicker.Items.IndexOf("No action required");
                                            }

                                            objPicker.isEnabled = true;

                                        }
                                        else
                                        {
                                            // Without a next-action date field, an active location
                                            // is always marked Action required.
                                            objPicker.SelectedIndex = objPicker.Items.IndexOf("Action required");

                                            objPicker.isEnabled = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }


                Common.AddOrUpdateControl((CustomPicker)sender);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Records a picker change without marking the form as changed and without any Symbology
        /// logic.
        /// </summary>
        private void ObjPicker_SelectedIndexChanged1(object sender, object e)
        {
            Common.AddOrUpdateControl((CustomPicker)sender);
        }
        /// <summary>
        /// DateTime_Picker Data select Immediati clone
        /// </summary>
        private void ObjDatePicker_DateSelected(object sender, object e)
        {
            // The whole handler, including recording the sender, runs only while
            // IsFireChangedEvent is set.
            if (IsFireChangedEvent)
            {
                var senderDP = sender as CustomDateTimePicker;
                try
                {
                    // Only a change to the next-action date recomputes the Symbology picker; other
                    // dates are just recorded.
                    if (senderDP.ClassId != null && senderDP.ClassId.Split('-')[0] == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                    {
                        // Picks children whose exact runtime type is CustomPicker, so the casts to
                        // CustomPicker in both loops below succeed.
                        List<IView> lstObj = mainFormLayout.Children.Where(x => x.GetType().Name == "CustomPicker").ToList();

                        if (lstObj != null && lstObj.Count > 0)
                        {
                            List<CustomPicker> objSymbologyList = new List<CustomPicker>();
                            List<CustomPicker> objFinalPickList = new List<CustomPicker>();
                            foreach (var item in lstObj)
                            {
                                CustomPicker entryField = (CustomPicker)item;

                                // Collects Symbology pickers; only the first one found is updated
                                // further down.
                                if (entryField.ClassId.Split('-')[0] == AppSetting.Field.Symbology)
                                {
                                    objSymbologyList.Add(entryField);
                                }
                            }

                            foreach (var item in lstObj)
                            {
                                CustomPicker entryField = (CustomPicker)item;

                                // Collects pickers whose ClassId prefix is
                                // AppSetting.Field.ActiveInUpperCase; the first one decides
                                // whether the location is active.
                                if (entryField.ClassId.Split('-')[0] == AppSetting.Field.ActiveInUpperCase)
                                {
                                    objFinalPickList.Add(entryField);
                                }
                            }

                            if (objFinalPickList != null && objFinalPickList.Count > 0)
                            {
                                var objActivePicker = objFinalPickList[0];
                                // Here the active state is read as the item text "1", while
                                // ObjPicker_SelectedIndexChanged reads "true" and "false".
                                if (objActivePicker.Items[objActivePicker.SelectedIndex].ToLower() == "1")
                                {
                                    var todayDate = DateTime.Now;

                                    var selecedDate = senderDP.DateValue;

                                    // The comparison uses the full current time against DateValue,
                                    // time of day included; a result of 0 or more means the date
                                    // is now or past and selects Action required.
                                    int result = DateTime.Compare(todayDate, selecedDate);

                                    if (objSymbologyList != null && objSymbologyList.Count > 0)
                                    {
                                        CustomPicker objSymbologyPicker = objSymbologyList[0];

                                        if (result >= 0)
                                        {
                                            objSymbologyPicker.SelectedIndex = objSymbologyPicker.Items.IndexOf("Action required");
                                        }
                                        else
                                        {
                                            objSymbologyPicker.SelectedIndex = objSymbologyPicker.Items.IndexOf("No action required");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The date picker is recorded whether or not Symbology was touched, as long as
                    // no step above threw.
                    Common.AddOrUpdateControl(senderDP);
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Short and Long Entry_Editor Data select Immediati clone
        /// </summary>
        private void ObjEntry_TextChanged(object sender, object e)
        {
            // Marks the form as changed and records the entry's current text.
            IsUpdate = true;
            Common.AddOrUpdateControl((CustomEntryField)sender);
        }
        private void ObjEditor_TextChanged(object sender, object e)
        {
            // Same as the entry handler, for multi-line editors.
            IsUpdate = true;
            Common.AddOrUpdateControl((CustomEditor)sender);
        }

        /// <summary>
        /// CheckBox MultiSelect
        /// </summary>
        private void Cell_OnChanged(object sender, ToggledEventArgs e)
        {
            // Keeps a multi-select entry in step with its switch cells: the cell's ClassId names
            // both the target entry and the category before '-'.
            try
            {
                IsUpdate = true;
                var value = string.Empty;
                var cell = sender as SwitchCell;
                // The category is the cell's ClassId prefix, trimmed, and it must equal the
                // Category of the options it controls.
                string category = cell.ClassId.Split('-')[0].Trim();
                List<CustomEntryField> currentForm = new List<CustomEntryField>();
                foreach (var item in mainFormLayout.Children)
                {
                    // The target entry is found by an exact, full ClassId match with the cell, not
                    // just the prefix.
                    if (item is CustomEntryField frmItem && frmItem.ClassId == cell.ClassId)
                        currentForm.Add(frmItem);
                }
                // currentForm is never null here, so a cell with no matching entry reaches
                // currentForm[0], throws, and is caught below.
                if (currentForm != null)
                {
                    var field = currentForm[0];
                    // Updating multi select value
                    var multiSelectList = objMultiSelectList;
                    // If no options are loaded, the entry is left unchanged.
                    if (multiSelectList.Count > 0)
                    {
                        // Every option with the same Name and Category as the cell takes the
                        // switch's On state, so duplicate names are toggled together.
                        multiSelectList.Where(x => x.Name == cell.Text && x.Category == category).ToList()
                            .ForEach(y => { y.Status = cell.On; });
                        // The text is rebuilt from every option currently on in that category, in
                        // list order. With options A, B and C where A and C are on, the entry
                        // becomes "A, C".
                        var filtered = multiSelectList.Where(x => x.Status == true && x.Category == category).ToList();
                        if (filtered.Count > 0)
                        {
                            foreach (MultiSelectOption multiSelectOption in filtered)
                            {
                                if (value == string.Empty)
                                    value = multiSelectOption.Name;
                                else
                                    value = value + ", " + multiSelectOption.Name;
                            }
                            field.Text = value;
                        }
                        else
                            field.Text = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        #endregion

        #region Attachment and media

        /// <summary>
        /// Removes one attachment: its StackLayout in imageLayout, its stream and path entries, all
        /// keyed by the delete button's ClassId, then refreshes the count.
        /// </summary>
        private void BTNDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                StackLayout objSLayout = null;
                ImageButton btnDelet = (ImageButton)sender;
                foreach (var item in imageLayout.Children)
                {
                    // Only direct StackLayout children are checked; if several share the ClassId,
                    // the last one is removed.
                    if (item.GetType().Name == "StackLayout")
                    {
                        StackLayout stackLayout = (StackLayout)item;
                        if (stackLayout.ClassId == btnDelet.ClassId)
                        {
                            objSLayout = stackLayout;
                        }
                    }
                }
                if (objSLayout != null)
                {
                    imageLayout.Children.Remove(objSLayout);
                }
                // These removals run even when no matching layout was found, so the attachment
                // data is dropped in any case.
                objImageStreamDictionaryLis.Remove(btnDelet.ClassId);
                objImageFilePath.Remove(btnDelet.ClassId);
                // The key is kept in deleteImageList so the deletion can be applied later, beyond
                // just hiding the image.
                deleteImageList.Add(btnDelet.ClassId);
                // SetImageCount runs last so the count reflects the removals above.
                SetImageCount();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }
        #endregion

        #region Navigation

        protected override void OnAppearing()
        {
            // Each time the page appears, the change flag is reset before anything else.
            base.OnAppearing();
            IsUpdate = false;
            // Restores the shared Common.Attributes from the snapshot that HistoryButton_Clicked
            // takes before opening the history page, so fields edited before leaving come back
            // intact.
            if (_formAttributes != null && _formAttributes.Count > 0)
            {
                // The shared attributes are cleared first so entries written by the history page
                // do not mix with this form's values.
                Common.Attributes.Clear();
                foreach (var item in _formAttributes)
                {
                    Common.Attributes.Add(item.Key, item.Value);
                }
            }
        }

        /// <summary>
        /// Navigate back to root page when Close Button is clicked
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            // Closes the page through PopPage without saving.
            PopPage();
        }
        private void ApplyButton_Clicked(object sender, EventArgs e)
        {
            // Saving is delegated to SaveFeaturesData.
            SaveFeaturesData();
        }

        #endregion

        #region Menu Function

        /// <summary>
        /// ViewMenuVisibility is used to manage the visibility of visual element within the form in view mode
        /// </summary>
        private void ViewMenuVisibility()
        {
            // When enterprise attachment visibility is set, IsAttachment is cleared in the field
            // itself, so later menu calls also see it as false.
            if (AppSetting.EnterpriseAttachmentVisibility)
            {
                IsAttachment = false;
            }

            // Both branches give the same view-mode layout: navigation and attachment frames
            // shown; activity, history and move-to frames hidden.
            if (IsAttachment)
            {
                NavigationFrame.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = true;
                ActivityFrameVisibility.IsVisible = false;
                HistoryFrameVisibility.IsVisible = false;
                MoveToFrameVisibility.IsVisible = false;
            }
            else
            {
                NavigationFrame.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = true;
                ActivityFrameVisibility.IsVisible = false;
                HistoryFrameVisibility.IsVisible = false;
                MoveToFrameVisibility.IsVisible = false;
            }
        }

        /// <summary>
        /// EditMenuVisibility is used to manage the visibility of visual element within the form when Edit is clicked
        /// </summary>
        private void EditMenuVisibility()
        {
            // Same enterprise override as in view mode: it permanently clears IsAttachment.
            if (AppSetting.EnterpriseAttachmentVisibility)
            {
                IsAttachment = false;
            }

            // Without activities, this block decides the layout: navigation is shown and the
            // attachment frame follows IsAttachment; history, activity and move-to stay hidden.
            if (IsAttachment)
            {
                if (isActivityEnabled)
                {
                    NavigationFrame.IsVisible = true;
                    AttachmentFrameVisibility.IsVisible = true;
                    HistoryFrameVisibility.IsVisible = false;
                    ActivityFrameVisibility.IsVisible = false;
                    MoveToFrameVisibility.IsVisible = false;
                }
                else
                {

                    NavigationFrame.IsVisible = true;
                    AttachmentFrameVisibility.IsVisible = true;
                    HistoryFrameVisibility.IsVisible = false;
                    ActivityFrameVisibility.IsVisible = false;
                    MoveToFrameVisibility.IsVisible = false;
                }
            }
            else
            {
                NavigationFrame.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = false;
                HistoryFrameVisibility.IsVisible = false;
                ActivityFrameVisibility.IsVisible = false;
                MoveToFrameVisibility.IsVisible = false;
            }

            // When activities are enabled, this block overrides everything above: navigation,
            // attachment, history and activity frames are shown and only move-to stays hidden,
            // whatever IsAttachment is.
            if (isActivityEnabled)
            {
                NavigationFrame.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = true;
                HistoryFrameVisibility.IsVisible = true;
                ActivityFrameVisibility.IsVisible = true;
                MoveToFrameVisibility.IsVisible = false;

                if (IsAttachment)
                {
                    ActivityFrameVisibility.IsVisible = true;
                }
                else
                {
                    ActivityFrameVisibility.IsVisible = true;
                }
            }

        }

        /// <summary>
        /// MainMenuVisibility function is used to manage the visibility of visual element within the form when Navigation button is click or map is clear selection
        /// </summary>
        private void MainMenuVisibility()
        {
            // Delete and edit frames are always hidden first, whichever branch runs below.
            DeleteFrameVisibility.IsVisible = false;
            EditFormFrameVisibility.IsVisible = false;

            // The enterprise setting clears IsAttachment here as well, forcing the branch without
            // attachments.
            if (AppSetting.EnterpriseAttachmentVisibility)
            {
                IsAttachment = false;
            }

            if (IsAttachment)
            {
                // In this branch ExpanderVisibility is left untouched, so it keeps whatever state
                // it had before.
                NavigationFrame.IsVisible = true;
                AttachmentFrameVisibility.IsVisible = true;
                ActivityFrameVisibility.IsVisible = false;
                HistoryFrameVisibility.IsVisible = false;
                MoveToFrameVisibility.IsVisible = false;
            }
            else
            {
                NavigationFrame.IsVisible = true;
                // Without attachments, the expander is hidden too, leaving only the navigation
                // frame.
                ExpanderVisibility.IsVisible = false;
                AttachmentFrameVisibility.IsVisible = false;
                ActivityFrameVisibility.IsVisible = false;
                HistoryFrameVisibility.IsVisible = false;
                MoveToFrameVisibility.IsVisible = false;
            }
        }

        #endregion

        #region Menu Event Handlers

        /// <summary>
        /// NavigationFrame_Tapped is used to navigate to native navigation app
        /// </summary>
        private void NavigationFrame_Tapped(object sender, TappedEventArgs e)
        {
            // Directions are only requested when a geometry is stored under "FeatureGeometry" and
            // IsNavigation allows it; the value is cast with as, so a non-geometry object becomes
            // null.
            if (objAttributesValueDictionary["FeatureGeometry"] != null && IsNavigation)
            {
                Common.ShowDirection(objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
            }
        }

        /// <summary>
        /// ActivityButton_Clicked lets the user choose an activity to add
        /// </summary>
        private async void ActivityButton_Clicked(object sender, TappedEventArgs e)
        {
            string val = string.Empty;


            // Each action-sheet entry is the Value.Value text of an ActivityList item, and the
            // chosen text is passed to AddActivity as it is.
            var actionSheetItems = ActivityList.Select(x => x.Value.Value).ToArray();

            val = await CurrentPage.Instance
                .DisplayActionSheet("Select your choice", "Cancel", null,
                    actionSheetItems);


            // A dismissed sheet returns null and the Cancel button returns "Cancel"; both end here
            // without adding an activity.
            if (val == null || val == "Cancel") return;
            else
            {
                AddActivity(val);
            }
        }


        /// <summary>
        /// HistoryButton_Clicked is used to navigate to the Activity History page
        /// </summary>
        private async void HistoryButton_Clicked(object sender, TappedEventArgs e)
        {
            // Stays empty unless a selected layer is known, in which case it is filled from the
            // queried feature.
            var dictionary = new Dictionary<string, object>();
            if (objAttributesValueDictionary.ContainsKey("SelectedFeatureLayer") &&
                objAttributesValueDictionary["SelectedFeatureLayer"] != null)
            {
                // Selects the feature by object ID; for an ID of 42 the clause reads the object-id
                // field name followed by " = 42". Geometry is not needed for the history list.
                var query = new QueryParameters()
                {
                    WhereClause = AppSetting.Field.ObjectId + " = " +
                                  Convert.ToInt32(objAttributesValueDictionary[AppSetting.Field.ObjectId])
                                      .ToString(),
                    ReturnGeometry = false
                };
                // SelectionMode.New replaces any existing selection on selectedFeatureLayer with
                // this feature.
                await selectedFeatureLayer.SelectFeaturesAsync(query, Esri.ArcGISRuntime.Mapping.SelectionMode.New);
                var selectedFeatures = await selectedFeatureLayer.GetSelectedFeaturesAsync();
                foreach (ArcGISFeature feature in selectedFeatures)
                {
                    // The dictionary is rebuilt for each selected feature, so the last one wins;
                    // it holds the feature's attributes plus the feature itself under
                    // "SelectedArcGISFeature".
                    dictionary = new Dictionary<string, object>(feature.Attributes);
                    if (dictionary.ContainsKey("SelectedArcGISFeature"))
                        dictionary["SelectedArcGISFeature"] = feature;
                    else
                        dictionary.Add("SelectedArcGISFeature", feature);
                }
            }

            // The snapshot is taken just before navigating so OnAppearing can restore
            // Common.Attributes when the history page is closed.
            _formAttributes.Clear();
            foreach (KeyValuePair<string, object> p in Common.Attributes)
                _formAttributes.Add(p.Key, p.Value);

            // The history page always receives GeometryTypeLocal.Point, with an empty dictionary
            // if no feature was found.
            await Navigation.PushAsync(new ActivityHistoryList(dictionary, GeometryTypeLocal.Point));
        }

        private void MoveToButton_Clicked(object sender, TappedEventArgs e)
        {
        }

        #endregion



        #region Button_Events

        /// <summary>
        /// AddAttachment_Tapped is used to add attachment in form
        /// </summary>
        private async void AddAttachment_Tapped(object sender, TappedEventArgs e)
        {
            // In any mode other than Create, opening attachments first checks whether there are
            // any to show.
            if (featuresmode != FieldSeekerMAUI.Constants.AppConstant.FeaturesMode.Create.ToString())
            {
                // The count is read from the label text, so only the exact text "0" blocks; while
                // editing, the user may still add media.
                if (CountBtn.Text == "0" && !IsEditFlag)
                {
                    // The alert is awaited, and the method returns without opening the media view.
                    await DisplayAlert("Attachment not found!", "No attachment available for this location", "OK");
                    return;
                }
                else
                {
                    AddMedia(false);
                }
            }
            else
            {
                AddMedia(false);
            }
        }

        /// <summary>
        /// EditButton_Clicked is used to edit the selected feature
        /// </summary>
        private void EditButton_Clicked(object sender, TappedEventArgs e)
        {
            (sender as Microsoft.Maui.Controls.Frame)!.IsEnabled = false;
            // Turning on edit mode: the tapped frame was disabled on the line above so edit cannot
            // start twice, and Apply is enabled so the edits can be saved.
            ApplyButton.IsEnabled = true;
            IsEditFlag = true;
            IsFirstTime = false;
            IsAvailableInInfoMode = false;
            // Both zones are recomputed from the stored feature geometry each time editing starts.
            ZoneArea = Common.GetCurrentZoneSpatial(objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
            Zone2Area = Common.GetCurrentZone2Spatial(objAttributesValueDictionary["FeatureGeometry"] as Esri.ArcGISRuntime.Geometry.Geometry);
            // Prefill runs between the two enable passes, after the controls are first enabled and
            // before EnableDataFormControls1 runs.
            Common.EnableDataFormControls(mainFormLayout, true);
            ApplyPrefillData(mainFormLayout);
            Common.EnableDataFormControls1(mainFormLayout, true);
        }


        /// <summary>
        /// DeleteButton_Clicked is used to delete the selected feature
        /// </summary>
        private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
        {
            // Only features marked editable can be deleted; otherwise the user gets an awaited
            // message and nothing else happens.
            if (EdittableFlag)
            {
                DeleteInformation();
            }
            else
            {
                await DisplayAlert("Info!", "You are not allowed to delete this feature", "OK");
            }
        }

        /// <summary>
        /// dynamicFloater_ExpandedChanged is used to change the image based on the expander value
        /// </summary>
        private void dynamicFloater_ExpandedChanged(object sender, ExpandedChangedEventArgs e)
        {
            // Picks the cross icon when expanded and the plus icon when collapsed; SetAppTheme
            // chooses the light or dark file. The size is 30 by 30 in both states.
            if (dynamicFloater.IsExpanded)
            {
                expanderImage.SetAppTheme(Image.SourceProperty, "expander_cross.png", "expander_cross_dark.png");
                expanderImage.HeightRequest = 30;
                expanderImage.WidthRequest = 30;
            }
            else
            {
                expanderImage.SetAppTheme(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
                expanderImage.HeightRequest = 30;
                expanderImage.WidthRequest = 30;
            }
        }

        #endregion


    }
}
