/*
 * Builds the service-request edit form at run time from the service-request layer's fields and its
 * popup definition. It fetches both first, leaving the page with an alert if either is absent,
 * then fills the header labels from the attribute dictionary. Each field, in popup order, becomes
 * a control chosen by its name, domain and type, is appended to the form layout and is tagged with
 * a ClassId that encodes name, type and nullability. Picker code-to-name mappings gathered along
 * the way are published to Common, and in Information mode the form is then filled and disabled.
 */
#pragma warning disable CS0105
#pragma warning disable CS1591
#pragma warning disable CS0169
#pragma warning disable CS0414
#pragma warning disable IDE0006
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Common = FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.ServiceRequestManager
{
    public partial class AcceptedService :
        global::Microsoft.Maui.Controls.ContentPage
    {
        /// <summary>
        /// Exceptions thrown in the body are caught at the end, so a failed load shows an alert
        /// instead of reaching the caller.
        /// </summary>
        private async Task BindServiceRequestForm()
        {
            try
            {
                PopupDefinition objPopupDefination = null;
                DisplayLoading(true);
                DateLabelTapGestureRecognizer = new TapGestureRecognizer();
                ObservableCollection<string> pickerItems = null;
                CustomEditor objEditor = null;
                CustomEntryField objEntry = null;

                // Null and empty results are handled separately below, each with its own alert,
                // and both close the page.
                IReadOnlyList<Esri.ArcGISRuntime.Data.Field> fields = await Common.GetFieldsByLayerName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                if (fields == null)
                {
                    // The alert and the pop are posted to the main thread and not awaited, so the
                    // method returns without waiting for the user to dismiss the alert.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't exist", "OK");
                        Navigation.PopAsync();
                    });
                    DisplayLoading(false);
                    return;
                }
                if (fields.Count <= 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't have any editable attributes", "OK");
                        Navigation.PopAsync();
                    });
                    DisplayLoading(false);
                    return;
                }

                objPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                if (objPopupDefination == null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    });
                    await Navigation.PopAsync();
                    return;
                }

                // Reorders fields to follow the popup definition. A field absent from the popup
                // gets index -1 and so sorts before every listed field, and OrderBy keeps ties in
                // their schema order. For popup order [B, A] and fields [A, C, B], the result is
                // [C, B, A].
                fields = fields.OrderBy(x => objPopupDefination.Fields.ToList().FindIndex(f => f.FieldName == x.Name)).ToList();
                List<PopupField> popupFields = null;
                // The header block is shown only once the layer checks have passed.
                Servereqinfo.IsVisible = true;
                ObjPickerHelperList = new List<PickerHelper>();

                // Each header label is set only when its attribute is non-null, so a null value
                // leaves the label's previous text in place.
                if (ObjAttributesValueDictionary["Title"] != null)
                    lblLocation.Text = ObjAttributesValueDictionary["Title"].ToString();
                if (ObjAttributesValueDictionary["STATUS"] != null)
                    lblStatus.Text = ObjAttributesValueDictionary["STATUS"].ToString();
                if (ObjAttributesValueDictionary["ZONE"] != null)
                    lblZone.Text = ObjAttributesValueDictionary["ZONE"].ToString();
                if (ObjAttributesValueDictionary["REQCITY"] != null)
                    lblReqCity.Text = ObjAttributesValueDictionary["REQCITY"].ToString();
                if (ObjAttributesValueDictionary["RECDATETIME"] != null)
                    lblDateTime.Text = ObjAttributesValueDictionary["RECDATETIME"].ToString();

                foreach (var item in fields)
                {
                    FieldType fieldType = item.FieldType;
                    // ClassId ties each generated control back to its field; a nullable text field
                    // ZONE gets "ZONE-Text-True". Picker helpers store the same string as their
                    // PickerType.
                    string classId = item.Name + "-" + fieldType.ToString() + "-" + item.IsNullable.ToString();
                    bool isVisible = false;
                    bool isEditable = false;

                    // Visibility and editability default to false, so a field with no popup entry
                    // is skipped below unless it is the field tech field.
                    if (objPopupDefination != null && objPopupDefination.Fields.Count > 0)
                    {
                        popupFields = objPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                        isVisible = popupFields.Count > 0 ? popupFields[0].IsVisible : false;
                        isEditable = popupFields.Count > 0 ? popupFields[0].IsEditable : false;
                        // For a date field with a popup entry, the popup's date format is applied
                        // through EsriDateFormat before the field's picker is built. That format
                        // later decides whether the picker gets the current time.
                        if (fieldType.ToString() == FieldType.Date.ToString() && popupFields.Count > 0)
                        {
                            EsriDateFormat.CreateDateFormat(popupFields[0].Format?.DateFormat.ToString());
                        }
                    }

                    bool isNullable = item.IsNullable;
                    int length = item.Length;
                    string alias = item.Alias;
                    var domain = item.Domain;

                    // ISSUESREPORTED is handled before the visibility check, so its multi-option
                    // control is added even when the popup hides the field.
                    if (item.Name == "ISSUESREPORTED")
                    {
                        IssueReportedItemLength = item.Length;
                        CodedValueDomain issueDomain = (CodedValueDomain)item.Domain;
                        IReadOnlyList<CodedValue> issueValues = issueDomain.CodedValues;
                        // With SortDomainValue on, options are ordered by display name instead of
                        // the domain's own order.
                        if (AppSetting.SortDomainValue)
                            issueValues = issueDomain.CodedValues.OrderBy(x => x.Name).ToList();

                        List<string> options = new List<string>();
                        foreach (var codedValue in issueValues)
                            options.Add(codedValue.Name.ToString());

                        MultiOption issueOption = new MultiOption("Issue reported", options, null);
                        issueOption.ClassId = classId;
                        issueOption.MultiOptionSelect += IsssueMultiOptionSelect;

                        // The stored value is a pipe-separated list of codes; each trimmed part
                        // that equals a domain code is added to IssueReportedList once. For "A |
                        // B|X" with codes A and B, the list gains "A" and "B" and drops "X".
                        foreach (var codedValue in issueValues)
                        {
                            if (ObjAttributesValueDictionary.Keys.Contains("ISSUESREPORTED") && ObjAttributesValueDictionary["ISSUESREPORTED"] != null)
                            {
                                foreach (string issue in ObjAttributesValueDictionary["ISSUESREPORTED"].ToString().Split('|'))
                                {
                                    if (issue.Trim().ToString() == codedValue.Code.ToString() && !IssueReportedList.Contains(issue.Trim()))
                                        IssueReportedList.Add(issue.Trim());
                                }
                            }
                        }
                        // The control is appended here, and continue skips the generic control
                        // building for this field.
                        MainFormLayout.Children.Add(issueOption);
                        continue;
                    }

                    // The field tech field is forced visible and editable whatever the popup says;
                    // the name match ignores case.
                    if (item.Name.ToLower() == "fieldtech")
                    {
                        isVisible = true;
                        isEditable = true;
                    }

                    // Hidden fields and GlobalID fields get no control at all.
                    if (!isVisible || fieldType == FieldType.GlobalID)
                        continue;

                    // A trailing asterisk marks a non-nullable field, and this marked alias feeds
                    // the placeholders and picker titles below.
                    if (!isNullable)
                        alias += "*";

                    if (item.Name.ToLower() == "fieldtech")
                    {
                        // Picker items start with a "Select ..." prompt at index 0, so technician
                        // names begin at index 1. Each technician's name serves as both code and
                        // value in its picker helper.
                        List<Technician> technicians = await Common.GetFieldList();
                        pickerItems = new ObservableCollection<string>();
                        string lowerAlias = alias.ToLower();
                        // The regex upper-cases the first letter of the lower-cased alias and the
                        // first character after a period and spaces, so "FIELD TECH*" becomes
                        // "Field tech*".
                        Regex regex = new Regex("(^[a-z])|\\.\\s+(.)", RegexOptions.ExplicitCapture);
                        string title = regex.Replace(lowerAlias, s => s.Value.ToUpper());
                        pickerItems.Add("Select " + title);
                        foreach (var technician in technicians)
                        {
                            pickerItems.Add(technician.NAME);
                            ObjPickerHelper = new PickerHelper();
                            ObjPickerHelper.PickerType = classId;
                            ObjPickerHelper.PickerCode = technician.NAME.ToString();
                            ObjPickerHelper.PickerValue = technician.NAME.ToString();
                            ObjPickerHelperList.Add(ObjPickerHelper);
                        }
                        CustomPicker techPicker = new CustomPicker();
                        techPicker.Items = pickerItems;
                        techPicker.ClassId = classId;
                        techPicker.Placeholder = "Select " + title;
                        // Preselects the stored field tech by name; IndexOf returns -1 when that
                        // name is not among the items.
                        techPicker.SelectedIndex = techPicker.Items.ToList().IndexOf(AppSetting.FieldTech);
                        MainFormLayout.Children.Add(techPicker);
                        continue;
                    }

                    // Any other field with a domain becomes either a switch table or a picker
                    // built from its coded values.
                    if (domain != null)
                    {
                        pickerItems = new ObservableCollection<string>();
                        CodedValueDomain codedValueDomain = (CodedValueDomain)item.Domain;
                        IReadOnlyList<CodedValue> codedValues = codedValueDomain.CodedValues;
                        if (AppSetting.SortDomainValue)
                            codedValues = codedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();

                        if (codedValues != null)
                        {
                            // The NotRequired field becomes a table of switches, one per coded
                            // value and labeled with the code, 45 units tall per value, so 4
                            // values give 180. Each value is also recorded as a MultiSelectOption
                            // in ObjMultiSelectList under the field's name.
                            if (item.Name == "NotRequired")
                            {
                                int height = codedValues.Count * 45;
                                MultiSelectOption option = null;
                                TableView tableView = new TableView();
                                tableView.ClassId = item.Name;
                                tableView.HeightRequest = height;
                                tableView.RowHeight = 30;
                                TableSection section = new TableSection();
                                foreach (var codedValue in codedValues)
                                {
                                    option = new MultiSelectOption();
                                    option.Name = codedValue.Code.ToString();
                                    option.Category = item.Name;
                                    ObjMultiSelectList.Add(option);
                                    SwitchCell switchCell = new SwitchCell { Text = codedValue.Code.ToString(), On = false };
                                    switchCell.ClassId = classId;
                                    switchCell.IsEnabled = isEditable;
                                    section.Add(switchCell);
                                }
                                tableView.Root.Add(section);
                                MainFormLayout.Children.Add(tableView);
                                // An entry with the same ClassId follows the switch table.
                                MainFormLayout.Children.Add(Common.CreateEntry(classId, false, false, null, null, false, 0));
                            }
                            else
                            {
                                // Other domain fields get a picker listing the prompt and then the
                                // value names, while picker helpers map each name back to its code
                                // under this field's ClassId.
                                CustomPicker objPicker = null;
                                string lowerAlias = alias.ToLower();
                                Regex regex = new Regex("(^[a-z])|\\.\\s+(.)", RegexOptions.ExplicitCapture);
                                string title = regex.Replace(lowerAlias, s => s.Value.ToUpper());
                                pickerItems.Add("Select " + title);
                                foreach (var codedValue in codedValues)
                                {
                                    pickerItems.Add(codedValue.Name);
                                    ObjPickerHelper = new PickerHelper();
                                    ObjPickerHelper.PickerType = classId;
                                    ObjPickerHelper.PickerCode = codedValue.Code.ToString();
                                    ObjPickerHelper.PickerValue = codedValue.Name.ToString();
                                    ObjPickerHelperList.Add(ObjPickerHelper);
                                }
                                objPicker = new CustomPicker();
                                objPicker.Items = pickerItems;
                                objPicker.isEnabled = isEditable;
                                objPicker.ClassId = classId;
                                objPicker.Placeholder = "Select " + title;
                                MainFormLayout.Children.Add(objPicker);
                            }
                        }
                    }
                    else
                    {
                        // A reported length of 0 is replaced by 4 before it becomes the text
                        // entry's maximum length.
                        length = length == 0 ? 4 : length;
                        if (fieldType.ToString() == FieldType.Text.ToString())
                        {
                            // Long-text fields named in AppSetting.Field get a multi-line editor;
                            // every other text field gets a single-line entry capped at the field
                            // length.
                            if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                objEditor = new CustomEditor();
                                objEditor.Placeholder = alias;
                                objEditor.isEnabled = isEditable;
                                objEditor.ClassId = classId;
                                objEditor.TextChanged += ObjEditor_TextChanged;
                                MainFormLayout.Children.Add(objEditor);
                                // Only the REQFLDNOTES editor is followed by a Save Field Notes
                                // button, whose enabled state comes from isAddActionBtn.
                                if (item.Name == AppSetting.Field.REQFLDNOTES)
                                {
                                    BtnAddAction = new Button
                                    {
                                        Text = "Save Field Notes",
                                        HorizontalOptions = LayoutOptions.Start,
                                        VerticalOptions = LayoutOptions.Center,
                                        IsEnabled = isAddActionBtn
                                    };
                                    MainFormLayout.Children.Add(BtnAddAction);
                                    BtnAddAction.Clicked += BtnAddAction_Clicked;
                                }
                            }
                            else
                            {
                                objEntry = new CustomEntryField();
                                objEntry.ClassId = classId;
                                objEntry.isEnabled = isEditable;
                                objEntry.Maxlength = length;
                                objEntry.Placeholder = alias;
                                objEntry.TextChanged += ObjEntry_TextChanged;
                                MainFormLayout.Children.Add(objEntry);
                            }
                        }
                        else if (fieldType.ToString() == FieldType.Date.ToString())
                        {
                            // Date fields get a date-time picker whose grid starts hidden. When
                            // the applied format has a time format type, the time is preset to the
                            // current time of day.
                            DateTime now = DateTime.Now;
                            ObjDateTimePicker = Common.CreateCustomDateTimePicker(classId, isEditable, true, null, null, false);
                            ObjDateTimePicker.PlaceholdervValue = alias;
                            MainFormLayout.Children.Add(ObjDateTimePicker);
                            ObjDateTimePicker.IsDateTimeGridVisible = false;
                            if (EsriDateFormat.TimeFormatType != null)
                                ObjDateTimePicker.TimeValue = now.TimeOfDay;
                        }
                        else if (fieldType.ToString() == FieldType.Int16.ToString() || fieldType.ToString() == FieldType.Int32.ToString())
                        {
                            // Int16 entries allow 32767 characters and Int32 entries int.MaxValue,
                            // and each width has its own text-change handler.
                            if (fieldType.ToString() == FieldType.Int16.ToString())
                            {
                                objEntry = new CustomEntryField();
                                objEntry.ClassId = classId;
                                objEntry.isEnabled = isEditable;
                                objEntry.Placeholder = alias;
                                objEntry.Maxlength = 32767;
                                objEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                                objEntry.TextChanged += OnEntry_16TypeChanged;
                            }
                            else
                            {
                                objEntry = new CustomEntryField();
                                objEntry.ClassId = classId;
                                objEntry.isEnabled = isEditable;
                                objEntry.Placeholder = alias;
                                objEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                                objEntry.Maxlength = int.MaxValue;
                                objEntry.TextChanged += OnEntry_32TypeChanged;
                            }
                            MainFormLayout.Children.Add(objEntry);
                        }
                        else if (fieldType.ToString() == FieldType.Float32.ToString() || fieldType.ToString() == FieldType.Float64.ToString())
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = classId;
                            objEntry.isEnabled = isEditable;
                            objEntry.Placeholder = alias;
                            objEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                            // Float32 entries allow 8 characters and Float64 entries 16, and both
                            // share one text-change handler.
                            if (fieldType.ToString() == FieldType.Float32.ToString())
                                objEntry.Maxlength = 8;
                            else
                                objEntry.Maxlength = 16;
                            objEntry.TextChanged += ObjEntry_FloatTypeChanged;
                            MainFormLayout.Children.Add(objEntry);
                        }
                    }
                }

                // Publishes the code-to-name mappings built above so that code reading
                // Common.ObjPickerHelperList sees this form's pickers.
                Common.ObjPickerHelperList = ObjPickerHelperList;
                // In Information mode, after a 700 ms pause, the whole form stack is disabled and
                // filled with the stored attributes, which makes the page read-only.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                {
                    await Task.Delay(700);
                    MainFormStackLayout.IsEnabled = false;
                    BindInformationDataToForm(ObjAttributesValueDictionary);
                }
                DisplayLoading(false);
            }
            catch (Exception ex)
            {
                // The failure goes to crash reporting, the loader is hidden and a generic error
                // alert is shown, while the page stays open.
                Crashes.TrackError(ex);
                DisplayLoading(false);
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Error!", "Unable to load the service request form", "OK");
                });
            }
        }
    }
}
