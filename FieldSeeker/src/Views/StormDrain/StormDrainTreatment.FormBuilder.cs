/*
 * Builds the stormdrain treatment entry form at runtime from the Treatment layer's schema and its
 * popup configuration in the current web map. CreateControls reads the layer's fields, orders them
 * as the popup lists them, and keeps only fields that are visible, are not the object ID, and
 * appear in AppSetting.RequiredTreatmentFieldList. For each kept field it adds a picker, switch
 * table, editor, entry or date/time picker to TreatmentStack, chosen by domain and field type.
 * Each control's ClassId holds a key built from the field's name, type, nullability and
 * editability, and the same key is stored as PickerType in ObjPickerHelperList so chosen picker
 * items can be mapped back to domain codes. Date pickers, the area-unit picker and several
 * text-changed and date-changed handlers are kept in fields or wired here for use by the rest of
 * the class.
 */
using CommunityToolkit.Maui.Core.Extensions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Common = FieldSeekerMAUI.Helpers.Common;
using FieldSeekerMAUI;

namespace FieldSeeker.Views.StormDrain
{
    public partial class StormDrainTreatment : ContentView
    {
        /// <summary>
        /// Rebuilds the whole form on each call: earlier children are discarded, and
        /// ObjPickerHelperList is replaced with a new list once the popup definition loads. It
        /// awaits layer metadata and the technician list, so a caller that adds controls of its own
        /// should await it first.
        /// </summary>
        private async Task CreateControls()
        {
            // Shows the busy indicator for the whole build; the finally block clears it on every
            // exit path, including the early return and any caught exception.
            webmapViewModel.IsBusy = true;
            try
            {
                // Clearing first means a second call does not leave duplicate controls from the
                // previous build.
                TreatmentStack.Children.Clear();

                PickerHelper pickerHelper;
                CustomEditor objTextAreaEditor = null;
                CustomEntryField customEntryField = null;
                ObservableCollection<string> ObjPickerList = null;

                // A null result means the Treatment layer was not found in the web map. An empty
                // list means the layer was found but has no fields.
                IReadOnlyList<Field> listDefaultField = await Common.GetFieldsByLayerName(AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);

                if (listDefaultField == null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage.DisplayAlert("Info!", Models.AppSetting.Layers.Treatment + "  feature layer doesn't exist", "OK");
                        // DisplayAlert is not awaited, so the page is popped right after the alert
                        // is shown, without waiting for OK.
                        App.Current.MainPage.Navigation.PopAsync();
                    });

                }
                else if (listDefaultField.Count <= 0)
                {
                    // With an empty field list no controls are built, but the page stays open.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        App.Current.MainPage.DisplayAlert("Info!", Models.AppSetting.Layers.Treatment + "  feature layer doesn't have any editable attributes", "OK");
                    });
                }
                else
                {
                    // The popup definition decides which fields are visible, which are editable,
                    // their labels, their order and any date format.
                    PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);

                    if (ObjPopupDefination == null)
                    {
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            App.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                        });
                        // Leaves the form empty; the finally block still resets IsBusy.
                        return;
                    }

                    // Sorts fields by their position in the popup's field list. A field missing
                    // from the popup gets index -1 and sorts ahead of all popup fields. OrderBy is
                    // stable, so fields with equal indexes keep their schema order.
                    listDefaultField = listDefaultField.OrderBy(x => ObjPopupDefination.Fields.ToList().FindIndex(f => f.FieldName == x.Name)).ToList();
                    List<PopupField> popupDefaultField = null;
                    // A new list per build, filled with one PickerHelper per selectable item of
                    // every picker created below.
                    ObjPickerHelperList = new List<PickerHelper>();
                    PickerHelper objPickerHelper = null;
                    foreach (var item in listDefaultField)
                    {
                        FieldType fieldType = item.FieldType;
                        // Key shared by a field's controls and its picker helpers. For example, a
                        // nullable text field named Comments with an editable popup entry gives
                        // "Comments-Text-True-True" after the editability suffix is added below.
                        string creatTextEditor = item.Name + "-" + fieldType.ToString() + "-" + item.IsNullable.ToString();
                        bool isVisible = false;
                        bool editable = item.IsEditable;
                        // If the popup has no field entries, isVisible stays false. Every field
                        // except fieldtech is then skipped below.
                        if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                        {
                            popupDefaultField = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                            // A field with no popup entry is treated as hidden and read-only,
                            // whatever the schema's IsEditable says.
                            isVisible = popupDefaultField.Count > 0 ? popupDefaultField[0].IsVisible : false;
                            editable = popupDefaultField.Count > 0 ? popupDefaultField[0].IsEditable : false;
                            creatTextEditor = creatTextEditor + "-" + editable.ToString();
                            if (fieldType.ToString() == FieldType.Date.ToString() && popupDefaultField.Count > 0)
                            {
                                // Sets the shared EsriDateFormat state from this field's popup
                                // format. The Date branch later checks
                                // EsriDateFormat.TimeFormatType to decide whether to show a time
                                // picker.
                                EsriDateFormat.CreateDateFormat(popupDefaultField[0].Format?.DateFormat.ToString());
                            }
                        }
                        bool nullable = item.IsNullable;
                        int length = item.Length;
                        FieldType fieldValueType = item.FieldType;
                        // Uses the popup label when the field has a popup entry, otherwise the
                        // schema alias.
                        string labelPlaceholder = popupDefaultField?.Count > 0 ? popupDefaultField[0]?.Label : item.Alias;
                        var domainValue = item.Domain;

                        // One alert is queued for each required field hidden by the popup, so
                        // several hidden fields give several alerts. Fieldtech is still checked
                        // here before it is forced visible below.
                        if (!isVisible && (AppSetting.RequiredTreatmentFieldList.Contains(item.Name)))
                        {
                            MainThread.BeginInvokeOnMainThread(() =>
                            {
                                App.Current.MainPage.DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
                            });
                        }
                        // The field technician picker is always shown and editable, whatever the
                        // popup says.
                        if (item.Name.ToLower() == "fieldtech")
                        {
                            isVisible = true;
                            editable = true;
                        }

                        // Only required fields reach the rest of the loop, so the form shows just
                        // the fields named in RequiredTreatmentFieldList.
                        if (!isVisible || fieldType == FieldType.OID || !AppSetting.RequiredTreatmentFieldList.Contains(item.Name))
                            continue;

                        // Every field that gets past the filter above is in the required list, so
                        // every label built below ends with an asterisk.
                        if ((!nullable || AppSetting.RequiredTreatmentFieldList.Contains(item.Name)))
                        {
                            labelPlaceholder += "*";
                        }
                        if (item.Name.ToLower() == "fieldtech")
                        {
                            // The picker lists technician names as returned, and each helper uses
                            // the name as both code and value.
                            List<Models.Technician> technicians = await Common.GetFieldList();
                            ObjPickerList = new ObservableCollection<string>();
                            string s = labelPlaceholder.ToLower();
                            // Uppercases the first character of the lowercased label and the text
                            // matched after each ". ", e.g. "field tech*" becomes "Field tech*".
                            // ExplicitCapture has no effect on the result, because the replacement
                            // uses the whole match.
                            Regex rgx = new Regex("(^[a-z])|\\.\\s+(.)", RegexOptions.ExplicitCapture);
                            string rs = rgx.Replace(s, match => match.Value.ToUpper());
                            // Index 0 is always the "Select …" prompt, so real items start at
                            // index 1 in every picker built here.
                            ObjPickerList.Add("Select " + rs);

                            foreach (var item1 in technicians)
                            {
                                ObjPickerList.Add(item1.NAME);
                                objPickerHelper = new PickerHelper();
                                objPickerHelper.PickerType = creatTextEditor;
                                objPickerHelper.PickerCode = item1.NAME.ToString();
                                objPickerHelper.PickerValue = item1.NAME.ToString();
                                ObjPickerHelperList.Add(objPickerHelper);
                            }
                            // Preselects the technician saved in AppSetting.FieldTech. IndexOf
                            // returns -1 when that name is not in the list.
                            var itmes = new CustomPicker
                            {
                                SelectedIndex = ObjPickerList.ToList().IndexOf(AppSetting.FieldTech),
                                Items = ObjPickerList,
                                ClassId = creatTextEditor,
                                Placeholder = "Select " + rs,
                            };
                            TreatmentStack.Children.Add(itmes);
                        }
                        else if (domainValue != null)
                        {
                            ObjPickerList = new ObservableCollection<string>();
                            // Coded values are sorted by display name, so picker order is
                            // alphabetical rather than the domain's own order.
                            List<CodedValue> lstItems = (domainValue as CodedValueDomain).CodedValues.OrderBy(x => x.Name).ToList();
                            if (lstItems != null)
                            {
                                if (item.Name == "NotRequired")
                                {
                                    // Gives each coded value 45 units of height, e.g. five values
                                    // give a table 225 high.
                                    int end = lstItems.Count * 45;
                                    MultiSelectOption objCategorizedMultiSelectOption = null;
                                    TableView objTableView = new TableView
                                    {
                                        ClassId = item.Name,
                                        HeightRequest = end,
                                        RowHeight = 30
                                    };
                                    var grp = new TableSection();
                                    foreach (var val in lstItems)
                                    {
                                        objCategorizedMultiSelectOption = new MultiSelectOption();
                                        // The multi-select option and its switch are both labelled
                                        // with the domain code, not its display name.
                                        // Cell_OnChanged receives the switch changes.
                                        objCategorizedMultiSelectOption.Name = val.Code.ToString();
                                        objCategorizedMultiSelectOption.Category = item.Name;
                                        ObjMultiSelectList.Add(objCategorizedMultiSelectOption);
                                        var switchCell = new SwitchCell
                                        {
                                            Text = val.Code.ToString(),
                                            ClassId = creatTextEditor,
                                            On = false,
                                            IsEnabled = editable
                                        };
                                        switchCell.OnChanged += Cell_OnChanged;
                                        grp.Add(switchCell);
                                    }
                                    objTableView.Root.Add(grp);
                                    TreatmentStack.Children.Add(objTableView);
                                    // An entry carrying the same ClassId is added after the switch
                                    // table.
                                    TreatmentStack.Children.Add(Common.CreateEntry(creatTextEditor, false, false, null, null, false, 0));
                                }
                                else
                                {
                                    CustomPicker itmes = null;
                                    string s = labelPlaceholder.ToLower();
                                    Regex rgx = new Regex("(^[a-z])|\\.\\s+(.)", RegexOptions.ExplicitCapture);
                                    string rs = rgx.Replace(s, match => match.Value.ToUpper());
                                    // The picker shows names, while each helper pairs the code
                                    // with the name under this field's key, so a selected name can
                                    // be turned back into its code.
                                    ObjPickerList.Add("Select " + rs);
                                    foreach (var val in lstItems)
                                    {
                                        ObjPickerList.Add(val.Name);
                                        objPickerHelper = new PickerHelper();
                                        objPickerHelper.PickerType = creatTextEditor;
                                        objPickerHelper.PickerCode = val.Code.ToString();
                                        objPickerHelper.PickerValue = val.Name.ToString();
                                        ObjPickerHelperList.Add(objPickerHelper);
                                    }
                                    itmes = new CustomPicker
                                    {
                                        Items = ObjPickerList,
                                        isEnabled = editable,
                                        ClassId = creatTextEditor,
                                        Placeholder = "Select " + rs,
                                    };
                                    // Index 1 picks the alphabetically first area unit, just past
                                    // the prompt.
                                    if (item.Name.ToLower() == AppSetting.Field.AREAUNIT.ToLower())
                                    {
                                        itmes.SelectedIndex = 1;
                                    }
                                    else if (item.Name.ToLower() == AppSetting.Field.QTYUNIT.ToLower())
                                    {
                                        // The quantity-unit picker is built but disabled, so the
                                        // user cannot change it here.
                                        itmes.isEnabled = false;
                                    }

                                    TreatmentStack.Children.Add(itmes);
                                }
                            }
                        }
                        else if (fieldType.ToString() == FieldType.Text.ToString())
                        {
                            // A plain-text area-unit field gets a fixed list chosen by the
                            // measurement setting instead of a domain.
                            if (item.Name == AppSetting.Field.AREAUNIT)
                            {
                                ObjPickerList = new ObservableCollection<string>();
                                pickerHelper = new PickerHelper();
                                string s = labelPlaceholder.ToLower();
                                Regex rgx = new Regex("(^[a-z])|\\.\\s+(.)", RegexOptions.ExplicitCapture);
                                string rs = rgx.Replace(s, match => match.Value.ToUpper());
                                ObjPickerList.Add("Select " + rs);
                                // US measurement offers acre and sq ft; any other setting offers
                                // only hec.
                                if (Models.AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                                {
                                    ObjPickerList.Add("acre");
                                    ObjPickerList.Add("sq ft");
                                    pickerHelper = new PickerHelper { PickerType = creatTextEditor, PickerCode = "acre", PickerValue = "acre" };
                                    ObjPickerHelperList.Add(pickerHelper);
                                    pickerHelper = new PickerHelper();
                                    pickerHelper.PickerType = creatTextEditor;
                                    pickerHelper.PickerValue = "sq ft";
                                    pickerHelper.PickerCode = "sq ft";
                                    ObjPickerHelperList.Add(pickerHelper);
                                }
                                else
                                {
                                    ObjPickerList.Add("hec");
                                    pickerHelper = new PickerHelper { PickerType = creatTextEditor, PickerCode = "hec", PickerValue = "hec" };
                                    ObjPickerHelperList.Add(pickerHelper);
                                }
                                // The picker is kept in the AreaUnitPicker field, and this branch
                                // does not add it to TreatmentStack.
                                AreaUnitPicker = new CustomPicker
                                {
                                    Items = ObjPickerList,
                                    isEnabled = editable,
                                    ClassId = creatTextEditor,
                                    Placeholder = "Select " + rs,
                                };
                                // Selects the first real unit, acre or hec, since index 0 is the
                                // prompt.
                                AreaUnitPicker.SelectedIndex = 1;

                            }
                            else
                            {
                                // These long free-text fields get a multi-line editor. Other text
                                // fields get a single-line entry capped at the schema length.
                                if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr
                                        || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                                {
                                    objTextAreaEditor = new CustomEditor()
                                    {
                                        Placeholder = labelPlaceholder,
                                        isEnabled = editable,
                                        ClassId = creatTextEditor
                                    };
                                    TreatmentStack.Children.Add(objTextAreaEditor);
                                }
                                else
                                {
                                    customEntryField = new CustomEntryField()
                                    {
                                        ClassId = creatTextEditor,
                                        isEnabled = editable,
                                        Maxlength = length,
                                        Placeholder = labelPlaceholder,
                                    };
                                    TreatmentStack.Children.Add(customEntryField);
                                }
                            }
                        }
                        else if (fieldValueType.ToString() == FieldType.Date.ToString())
                        {
                            // Each date field overwrites the shared ObjDatePicker and
                            // ObjTimePicker fields, so after the loop they refer to the last date
                            // field built.
                            DateTime minDate = DateTime.Now;
                            ObjDatePicker = Common.CreateCustomDatePicker(creatTextEditor, editable, true, null, null);
                            // MinimumDateValue is the default DateTime, so its TimeOfDay is zero
                            // and the time picker below starts at midnight.
                            ObjDatePicker.MinimumDateValue = new DateTime();
                            ObjDatePicker.PlaceholdervValue = labelPlaceholder;
                            TreatmentStack.Children.Add(ObjDatePicker);
                            ObjTimePicker = Common.CreateCustomTimePicker(creatTextEditor, editable, null);
                            ObjDatePicker.DateValue = minDate.Date;
                            // The date defaults to today and the time to 00:00.
                            ObjTimePicker.Time = ObjDatePicker.MinimumDateValue.TimeOfDay;
                            // The end pickers are kept in fields and wired to their own handlers.
                            // The start pickers get handlers but are only reachable through
                            // ObjDatePicker and ObjTimePicker until another date field replaces
                            // them.
                            if (item.Name == AppSetting.Field.ENDDATETIME)
                            {
                                EndDatePicker = ObjDatePicker;
                                EndTimePicker = ObjTimePicker;
                                EndDatePicker.OnDateSelect += EndDatePicker_DateChanged;
                                EndTimePicker.PropertyChanged += EndTimePicker_PropertyChanged;
                            }
                            else if (item.Name == Models.AppSetting.Field.StartDateTimeKey)
                            {
                                ObjDatePicker.OnDateSelect += StartDatePicker_DateChanged;
                                ObjTimePicker.PropertyChanged += StartTimePicker_PropertyChanged;
                            }
                            // Only the start date and time are shown. The end and any other date
                            // fields are built and wired but hidden.
                            if (item.Name != Models.AppSetting.Field.StartDateTimeKey)
                            {
                                ObjDatePicker.IsVisible = false;
                                ObjTimePicker.IsVisible = false;
                            }

                            // The time picker is added only when the popup date format includes a
                            // time part; otherwise it is created and configured but not placed in
                            // the form.
                            if (!string.IsNullOrEmpty(EsriDateFormat.TimeFormatType))
                            {
                                TreatmentStack.Children.Add(ObjTimePicker);
                            }
                        }
                        else if (fieldValueType.ToString() == FieldType.Int16.ToString() || fieldValueType.ToString() == FieldType.Int32.ToString())
                        {
                            // Int16 and Int32 fields share a numeric keyboard but use different
                            // handlers, OnEntry_16TypeChanged and OnEntry_32TypeChanged.
                            if (fieldValueType.ToString() == FieldType.Int16.ToString())
                            {
                                // This Maxlength is a character limit on the entry, not a bound on
                                // the number entered.
                                customEntryField = new CustomEntryField()
                                {
                                    ClassId = creatTextEditor,
                                    isEnabled = editable,
                                    Placeholder = labelPlaceholder,
                                    Maxlength = 32767,
                                    KeyboardType = Keyboard.Numeric
                                };
                                customEntryField.TextChanged += OnEntry_16TypeChanged;
                                TreatmentStack.Children.Add(customEntryField);

                            }
                            else
                            {
                                // Int32 entries get no practical length limit; int.MaxValue
                                // characters.
                                customEntryField = new CustomEntryField()
                                {
                                    ClassId = creatTextEditor,
                                    isEnabled = editable,
                                    Placeholder = labelPlaceholder,
                                    KeyboardType = Keyboard.Numeric,
                                    Maxlength = int.MaxValue
                                };
                                customEntryField.TextChanged += OnEntry_32TypeChanged;
                                TreatmentStack.Children.Add(customEntryField);
                            }
                        }
                        else if (fieldValueType.ToString() == FieldType.Float32.ToString() || fieldValueType.ToString() == FieldType.Float64.ToString())
                        {
                            customEntryField = new CustomEntryField()
                            {
                                ClassId = creatTextEditor,
                                isEnabled = editable,
                                Placeholder = labelPlaceholder,
                                KeyboardType = Keyboard.Numeric,
                                LabelFontsize = 12,
                                EntryFontSize = 14,
                            };
                            // Float32 entries allow 8 characters and Float64 entries 16.
                            if (fieldValueType.ToString() == FieldType.Float32.ToString())
                            {
                                customEntryField.Maxlength = 8;
                            }
                            else
                            {
                                customEntryField.Maxlength = 16;
                            }
                            // Quantity and treated-area entries get extra text-changed handlers;
                            // other float fields get none.
                            if (item.Name == AppSetting.Field.QTY)
                            {
                                customEntryField.TextChanged += OnQtyTextChanged;
                            }
                            if (item.Name == AppSetting.Field.TreatAreaInUpperCase)
                            {
                                customEntryField.TextChanged += OnTreatAreaTextChanged;
                            }
                            TreatmentStack.Children.Add(customEntryField);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is reported to App Center and ends the build. Controls added
                // before the failure stay in TreatmentStack.
                Crashes.TrackError(ex);
            }
            finally
            {
                // Runs after success, the early return or a caught exception, so the busy
                // indicator is always cleared.
                webmapViewModel.IsBusy = false;
            }
        }
    }
}
