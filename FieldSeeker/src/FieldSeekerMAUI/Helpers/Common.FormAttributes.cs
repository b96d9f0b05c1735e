/*
 * Copies the values of custom MAUI form controls into the shared Attributes collection. Each value
 * is keyed by the part of the control's ClassId before the first '-', and the part after it names
 * an Esri FieldType that decides how text or picker codes are converted. AddOrUpdateControl is the
 * entry point: it checks whether the key is already present, then either adds a new entry or
 * writes the new value through OnControlValueChanged. Picker-style controls turn the shown option
 * into its stored code through ObjPickerHelperList. Date and time values are also kept as Dates
 * records in DateAndTimeList, which UpdateDateAndTimeInAttributesForPtaDraw later merges back into
 * Attributes.
 */
using System;
using System.Linq;
using FieldSeeker.Controls;
using Esri.ArcGISRuntime.Data;
using Microsoft.AppCenter.Crashes;
using FieldSeeker.Helpers;
using Field = Esri.ArcGISRuntime.Data.Field;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Dispatches on the exact runtime type name, so a subclass of one of these controls falls
        /// to the default case and is ignored. For each type, the update flag is true when
        /// Attributes already holds the ClassId key. For example, ClassId "depth-Float64" checks
        /// key "depth". A null view does nothing, and any exception is reported to Crashes rather
        /// than rethrown.
        /// </summary>
        public static void AddOrUpdateControl(IView view)
        {
            if (view != null)
            {
                try
                {
                    switch (view.GetType().Name)
                    {
                        case "CustomEntryField":                           
                            CustomEntryField CEntry = view as CustomEntryField;
                            bool shouldUpdateEntry = Attributes.Where(x => x.Key == CEntry.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            AddOrUpdateEntryToAttributes(view as CustomEntryField, shouldUpdateEntry);                            
                            break;
                        case "CustomEditor":
                            CustomEditor CEditor = view as CustomEditor;
                            bool shouldUpdateEditor = Attributes.Where(x => x.Key == CEditor.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            AddOrUpdateEditorToAttributes(view as CustomEditor, shouldUpdateEditor);
                            break;
                        case "CustomDatePick":
                            CustomDatePick CDatePicker = view as CustomDatePick;
                            bool shouldUpdateDate = Attributes.Where(x => x.Key == CDatePicker.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            if (shouldUpdateDate)
                                UpdateDate(view);
                            // A Dates entry is appended only when none exists for this key yet,
                            // and it adds to Attributes only when the key is missing, so the
                            // update above is what changes an existing entry.
                            if (!DateAndTimeList.Any(x => x.Key == CDatePicker.ClassId.Split('-')[0]))
                                AddDateAndTimeToAttributes(view as CustomDatePick);                           
                            break;
                        // A lone time picker passed to AddDateAndTimeToAttributes sets no date
                        // picker there, so that call stores nothing, and only UpdateTime changes
                        // state for this case.
                        case "CustomTimePick":
                            CustomTimePick CTimePicker = view as CustomTimePick;
                            bool shouldUpdateTime = Attributes.Where(x => x.Key == CTimePicker.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            if (shouldUpdateTime)
                                UpdateTime(view);
                            AddDateAndTimeToAttributes(view as CustomTimePick);                           
                            break;
                        // Combined date-time pickers are only updated here. When the key is not
                        // yet in Attributes, neither Attributes nor DateAndTimeList receives
                        // anything.
                        case "CustomDateTimePicker":
                            CustomDateTimePicker CDateTimePicker = view as CustomDateTimePicker;
                            bool ShouldUpdateDateTime = Attributes.Where(x => x.Key == CDateTimePicker.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            if (ShouldUpdateDateTime)
                                UpdateDateTime(view);
                            break;
                        case "CustomPicker":
                            CustomPicker CPicker = view as CustomPicker;
                            bool ShouldUpdate = Attributes.Where(x => x.Key == CPicker.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            AddOrUpdatePickerToAttributes(view as CustomPicker, ShouldUpdate);
                            break;
                        case "BoolValueControl":
                            BoolValueControl boolControl = view as BoolValueControl;
                            bool ShouldUpdateBool = Attributes.Where(x => x.Key == boolControl.ClassId.Split('-')[0]).Count() > 0 ? true : false;
                            AddOrUpdateBoolControlValueToAttributes(view as BoolValueControl, ShouldUpdateBool);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }
        }

        /// <summary>
        /// Treats the control like a picker: the selected item is a display value that is mapped to
        /// its stored code, then converted according to the field type in the ClassId suffix. The
        /// flag chooses between adding a new key and overwriting the existing one through
        /// OnControlValueChanged.
        /// </summary>
        public static void AddOrUpdateBoolControlValueToAttributes(BoolValueControl BoolControl, bool shouldUpdateBoolValue = false)
        {
            try
            {
                var BoolControlClassId = BoolControl.ClassId.Split('-');
                object BoolValue = null;

                // When ObjPickerHelperList is null or empty, nothing is added or updated, so the
                // key stays absent from Attributes.
                if (BoolControl.ClassId != null && ObjPickerHelperList != null && ObjPickerHelperList.Count > 0)
                {
                    var PickerSelectedValue = BoolControl.SelectedItem;
                    // Options are matched on the full ClassId, type suffix included. They are then
                    // narrowed to the one whose PickerValue equals the selected item, and that
                    // option's PickerCode is the value stored.
                    var objPicker = ObjPickerHelperList.Where(x => x.PickerType == BoolControl.ClassId.ToString()).ToList();

                    // Float32 fields also receive a double. A code that double.TryParse rejects
                    // leaves the value null.
                    if (BoolControlClassId[1].ToString() == FieldType.Float64.ToString() || BoolControlClassId[1].ToString() == FieldType.Float32.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            double ConvertedValue;
                            if (double.TryParse(objPicker[0].PickerCode, out ConvertedValue))
                                BoolValue = ConvertedValue;
                        }

                    }
                    else if (BoolControlClassId[1].ToString() == FieldType.Int16.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            if (objPicker.Count > 0)
                                BoolValue = Convert.ToInt16(objPicker[0].PickerCode);
                        }
                    }
                    else if (BoolControlClassId[1].ToString() == FieldType.Int32.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            BoolValue = Convert.ToInt32(objPicker[0].PickerCode);
                        }
                    }
                    else
                    {
                        if (objPicker.Count > 0)
                        {
                            // When no option matches the selection, an empty string is stored
                            // instead of null.
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();                            
                            if(objPicker!=null && objPicker.Count>0)
                                BoolValue = objPicker[0].PickerCode;
                            else 
                                BoolValue="";
                        }
                    }
                    // Runs after the type branches, so a conversion that throws skips both the add
                    // and the update.
                    if (!shouldUpdateBoolValue)
                        Attributes.Add(BoolControlClassId[0], BoolValue);
                    else
                        OnControlValueChanged(BoolControl.ClassId, BoolValue);

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Changes only the first DateAndTimeList record with this key, not Attributes. The new
        /// date reaches Attributes when UpdateDateAndTimeInAttributesForPtaDraw runs. With no
        /// matching record nothing changes, and a view of another type makes the cast throw, which
        /// is reported.
        /// </summary>
        public static void UpdateDate(object datePicker)
        {
            try
            {
                CustomDatePick picker = (CustomDatePick)datePicker;
                var result = DateAndTimeList.Where(x => x.Key == picker.ClassId.Split('-')[0]).ToList().FirstOrDefault();
                if (result != null)
                    result.Date = picker.DateValue;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same lookup as UpdateDate, but replaces only the Time part of the first matching record,
        /// leaving its Date as it was.
        /// </summary>
        public static void UpdateTime(object timePicker)
        {
            try
            {
                CustomTimePick picker = (CustomTimePick)timePicker;
                var result = DateAndTimeList.Where(x => x.Key == picker.ClassId.Split('-')[0]).ToList().FirstOrDefault();
                if (result != null)
                    result.Time = picker.Time;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Copies both the date and the time from one control into the first matching record. A
        /// missing record leaves everything unchanged.
        /// </summary>
        public static void UpdateDateTime(object DatetimePicker)
        {
            try
            {
               
                    CustomDateTimePicker picker = (CustomDateTimePicker)DatetimePicker;
                    var result = DateAndTimeList.Where(x => x.Key == picker.ClassId.Split('-')[0]).ToList().FirstOrDefault();
                    if (result != null)
                    {
                        result.Date = picker.DateValue;
                        result.Time = picker.TimeValue;
                    }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Converts the entry's text by the field type named after the '-' in ClassId, then adds it
        /// under the key or overwrites the existing value. A conversion failure is caught before
        /// either write, so Attributes keeps its previous state.
        /// </summary>
        public static void AddOrUpdateEntryToAttributes(CustomEntryField entry, bool shouldUpdateEntry = false)
        {
            try
            {
                var textValue = entry.Text;
                var str = entry.ClassId.Split('-');
                object value = null;

                double ConvertedValue;
                // Float32 fields also get a double here. Text that does not parse, such as "abc",
                // leaves the value null instead of failing.
                if (str[1].ToString() == FieldType.Float64.ToString() || str[1].ToString() == FieldType.Float32.ToString())
                {
                    if (double.TryParse(textValue, out ConvertedValue))
                        value = ConvertedValue;
                }
                else if (str[1].ToString() == FieldType.Int16.ToString())
                {
                    // Empty or null text stays null. Text such as "12.5" makes Convert.ToInt16
                    // throw a format error, and "40000" throws an overflow error because Int16
                    // tops out at 32767. Both are caught, so nothing is written.
                    if (textValue != null && textValue != "")
                        value = Convert.ToInt16(textValue);
                }
                else if (str[1].ToString() == FieldType.Int32.ToString())
                {
                    if (textValue != null && textValue != "")
                        value = Convert.ToInt32(textValue);
                }
                else
                {
                    // Any other field type keeps the raw text, which may be null.
                    value = textValue;
                }
                if (!shouldUpdateEntry)
                    Attributes.Add(str[0], value);
                else
                    OnControlValueChanged(entry.ClassId, value);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Stores the editor's text as is, with no conversion by field type, so the ClassId suffix
        /// is not read here.
        /// </summary>
        public static void AddOrUpdateEditorToAttributes(CustomEditor editor, bool shouldUpdateElement = false)
        {
            try
            {
                var textValue = editor.Text;
                var str = editor.ClassId.Split('-');
                if (!shouldUpdateElement)
                    Attributes.Add(str[0], textValue);
                else
                    OnControlValueChanged(editor.ClassId, textValue);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Same mapping as the bool control, except that the display value comes from Items at
        /// SelectedIndex.
        /// </summary>
        public static void AddOrUpdatePickerToAttributes(CustomPicker picker, bool shouldUpdatePickerValue = false)
        {
            try
            {
                var pickerClassId = picker.ClassId.Split('-');
                object PickerValue = null;

                // SelectedIndex 0 and -1, meaning nothing selected, both skip every write, so the
                // first item counts as no choice and the key is neither added nor updated.
                if (picker.SelectedIndex > 0 && picker.ClassId != null && ObjPickerHelperList != null && ObjPickerHelperList.Count > 0 && picker.Items.Count > 0)
                {
                    var PickerSelectedValue = picker.Items[picker.SelectedIndex];
                    var objPicker = ObjPickerHelperList.Where(x => x.PickerType == picker.ClassId.ToString()).ToList();

                    if (pickerClassId[1].ToString() == FieldType.Float64.ToString() || pickerClassId[1].ToString() == FieldType.Float32.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            double ConvertedValue;
                            if (double.TryParse(objPicker[0].PickerCode, out ConvertedValue))
                                PickerValue = ConvertedValue;
                        }

                    }
                    else if (pickerClassId[1].ToString() == FieldType.Int16.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            if (objPicker.Count > 0)
                                PickerValue = Convert.ToInt16(objPicker[0].PickerCode);
                        }
                    }
                    else if (pickerClassId[1].ToString() == FieldType.Int32.ToString())
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();
                            PickerValue = Convert.ToInt32(objPicker[0].PickerCode);
                        }
                    }
                    else
                    {
                        if (objPicker.Count > 0)
                        {
                            objPicker = objPicker.Where(y => y.PickerValue == PickerSelectedValue).ToList();

                            // No option matching the chosen item stores an empty string.
                            if(objPicker!=null && objPicker.Count>0)
                                PickerValue = objPicker[0].PickerCode;
                            else
                                PickerValue="";
                        }
                    }
                    if (!shouldUpdatePickerValue)
                        Attributes.Add(pickerClassId[0], PickerValue);
                    else
                        OnControlValueChanged(picker.ClassId, PickerValue);

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds a Dates record from the visible DatePicker and TimePicker inside a layout. It
        /// stores the combined value in Attributes only when the layout's key is new.
        /// </summary>
        public static void AddStackLayoutToAttributes(StackLayout layout)
        {
            try
            {
                var str = layout.ClassId.Split('-');
                DatePicker MainDatePicker = null;
                TimePicker ChildTimePicker = null;

                // Only visible children are read. If several pickers of one kind are visible, the
                // last one in child order wins.
                foreach (var child in layout.Children.Where(x => x.Visibility == Visibility.Visible))
                {
                    switch (child.GetType().Name)
                    {
                        case "DatePicker":
                            MainDatePicker = (DatePicker)child;
                            break;
                        case "TimePicker":
                            ChildTimePicker = (TimePicker)child;
                            break;
                        default:
                            break;
                    }
                }
                if (MainDatePicker != null && MainDatePicker.IsVisible)
                {
                    // The picker's nullable Date is read with Value, so an unset date throws. The
                    // catch then leaves both collections unchanged.
                    DateTime date = MainDatePicker.Date.Value;
                    Dates dates = new Dates();
                    var newDate = new DateTime(date.Year, date.Month, date.Day);
                    var SeletedDateTime = Convert.ToDateTime(newDate.ToString());
                    // The record key comes from the date picker's own ClassId, while the
                    // Attributes key below comes from the layout's ClassId.
                    dates.Key = MainDatePicker.ClassId.Split('-')[0];
                    dates.Date = SeletedDateTime.Date;
                    MainDatePicker = null;

                    if (ChildTimePicker != null)
                    {
                        newDate = new DateTime(date.Year, date.Month, date.Day);
                        // The time is added to midnight of the picked day. For example, 14:30
                        // gives that day at 14:30. Formatting and reparsing through the current
                        // culture's default string keeps whole seconds only.
                        newDate = newDate.Add(ChildTimePicker.Time.Value);
                        SeletedDateTime = Convert.ToDateTime(newDate.ToString());
                        dates.Time = ChildTimePicker.Time.Value;
                        ChildTimePicker = null;
                    }
                    // A record is appended on every call, so repeated calls for one key leave
                    // several records, and the update methods change only the first.
                    DateAndTimeList.Add(dates);
                    // An existing key keeps its value, so a later change reaches Attributes only
                    // through the merge method.
                    if (!Attributes.ContainsKey(str[0]))
                        Attributes.Add(str[0], SeletedDateTime);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Handles a single control. Only a visible CustomDatePick produces a record, holding the
        /// picked day with its time left unset.
        /// </summary>
        public static void AddDateAndTimeToAttributes(IView View)
        {
            CustomDatePick MainDatePicker = null;
            CustomTimePick ChildTimePicker = null;
            try
            {
                switch (View.GetType().Name?.ToString())
                {
                    case "CustomDatePick":
                        MainDatePicker = (CustomDatePick)View;
                        break;
                    case "CustomTimePick":
                        ChildTimePicker = (CustomTimePick)View;
                        break;
                    default:
                        break;
                }
                // A hidden date picker or any other view type returns without touching either
                // collection.
                if (MainDatePicker != null && MainDatePicker.IsVisible)
                {
                    DateTime date = MainDatePicker.DateValue;
                    var str = MainDatePicker.ClassId.Split('-');
                    Dates dates = new Dates();
                    var newDate = new DateTime(date.Year, date.Month, date.Day);
                    var SeletedDateTime = Convert.ToDateTime(newDate.ToString());
                    dates.Key = MainDatePicker.ClassId.Split('-')[0];
                    dates.Date = SeletedDateTime.Date;
                    MainDatePicker = null;
                    if (ChildTimePicker != null)
                    {
                        newDate = new DateTime(date.Year, date.Month, date.Day);
                        newDate = newDate.Add(ChildTimePicker.Time);
                        SeletedDateTime = Convert.ToDateTime(newDate.ToString());
                        dates.Time = ChildTimePicker.Time;
                        ChildTimePicker = null;
                    }
                    DateAndTimeList.Add(dates);
                    // Attributes receives the picked day at midnight only when the key is new. An
                    // existing value is left for UpdateDateAndTimeInAttributesForPtaDraw to
                    // overwrite.
                    if (!Attributes.ContainsKey(str[0]))
                        Attributes.Add(str[0], SeletedDateTime);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Writes each record's Date plus Time into Attributes, so a record with day D and Time
        /// 09:15 stores D at 09:15. Records whose key is absent from Attributes are skipped. When
        /// several records share a key, the last one in the list wins. There is no catch here, so
        /// exceptions reach the caller.
        /// </summary>
        public static void UpdateDateAndTimeInAttributesForPtaDraw()
        {
            foreach (var data in DateAndTimeList)
            {
                if (Attributes.Where(x => x.Key == data.Key).Count() > 0)
                {
                    DateTime date = data.Date;
                    var newDate = new DateTime(date.Year, date.Month, date.Day);
                    newDate = newDate.Add(data.Time);
                    var SeletedDateTime = Convert.ToDateTime(newDate.ToString());
                    Attributes[data.Key] = SeletedDateTime;
                }
            }
        }

        /// <summary>
        /// Overwrites the value of the Attributes entry whose key matches the ClassId prefix. If no
        /// key matches, nothing changes. The break ends the enumeration right after the write, so
        /// the loop does not continue past a change to the collection.
        /// </summary>
        private static void OnControlValueChanged(string ClassId, object value)
        {
            try
            {
                var str = ClassId.Split('-');
                foreach (var item in Attributes)
                {
                    if (item.Key == str[0])
                    {
                        Attributes[item.Key] = value;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Builds a form label in one of two modes. A ClassID marks the field as required: the
        /// label text gets " *" appended and the mandatory style. Without a ClassID, the label gets
        /// the bold style and starts aligned to the left.
        /// </summary>
        public static Label CreateMandatoryLabel(string LabelText, string ClassID = null)
        {
            Label label = null;
            Style style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12 });

            try
            {
                if (ClassID != null)
                {
                    label = new Label { Text = LabelText + " *", ClassId = ClassID };
                    // The style is a dynamic resource looked up by key, so the label follows later
                    // changes to that resource. If the key is absent, no style applies.
                    label.SetDynamicResource(VisualElement.StyleProperty, "labelStyleMendatory");
                }
                else
                {
                    label = new Label { Text = LabelText, HorizontalOptions = LayoutOptions.StartAndExpand };
                    label.SetDynamicResource(VisualElement.StyleProperty, "labelStyleInBold");
                }
                // AutomationId is the plain text without the asterisk, so UI tests find the label
                // by the field name alone.
                label.AutomationId = LabelText;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return label;
        }

        /// <summary>
        /// Sets only the text, an optional ClassId and the AutomationId. No style resource or font
        /// is assigned to the returned label.
        /// </summary>
        public static Label CreateBoldLabel(string LabelText, string ClassID = null)
        {
            Label label = null;
            Style style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12 });
            try
            {
                if (ClassID != null)
                {
                    label = new Label { Text = LabelText, ClassId = ClassID };
                }
                else
                {
                    label = new Label { Text = LabelText };
                }
                label.AutomationId = LabelText;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            return label;
        }
    }
}
