/*
 * Builds the spray-location page's data-entry form at run time from the schema and popup settings
 * of the layer named by secondaryLayer in the web map. Fields are sorted by their popup position,
 * and each visible field becomes a control chosen by its domain and field type. Coded-value
 * pickers go into TreatMentFormLayout and all other controls into MainFormLayout. Each control's
 * ClassId carries a "name-type-nullable-editable" key that ties it back to its field. Once the
 * form is built, it is filled either with a stored feature's values in Information mode or with
 * attributes already held in FeaturesSubmitModel. The busy flag stays raised from start to finish
 * and is cleared on each exit path, including the catch.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.Tasks.Offline;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Geometry = Esri.ArcGISRuntime.Geometry.Geometry;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    #region Methods

    /// <summary>
    /// Binds primary fields and treatment info on form
    /// </summary>
    /// <returns></returns>
    private async Task BindMainAndSecondaryDataToForm()
    {
        // The busy flag is raised before any await, so it covers the whole build; every return
        // below clears it first.
        addNewLocationViewModel.IsBusy = true;
        // A fresh recognizer is created on every call, replacing whatever
        // DateLabelTapGestureRecognizer held before.
        DateLabelTapGestureRecognizer = new TapGestureRecognizer();

        try
        {
            // These locals are reused across loop iterations, and each branch assigns a new
            // control before using one.
            ObservableCollection<string> items = null;
            CustomEditor objEditor = null;
            CustomEntryField objEntry = null;
            CustomDateTimePicker objDateTime = null;

            // A null result means the web map has no layer with this name; an empty list means the
            // layer has no editable attributes. Each case gets its own alert below.
            IReadOnlyList<Field> objSecondaryFields = await Common.GetFieldsByLayerName(secondaryLayer, WebMapModel.Webmap);

            if (objSecondaryFields == null)
            {
                // The alert and the page pop are posted to the UI thread, and the method returns
                // at once. The return inside the lambda only ends the lambda.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", $"{secondaryLayer}  feature layer doesn't exist", "OK");
                    Navigation.PopAsync();
                    return;
                });
                addNewLocationViewModel.IsBusy = false;
                return;
            }

            if (objSecondaryFields.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", $"{secondaryLayer}  feature layer doesn't have any editable attributes", "OK");
                    Navigation.PopAsync();
                    return;
                });
                addNewLocationViewModel.IsBusy = false;
                return;
            }

            // Without a popup definition there is nothing to read visibility, editability, labels
            // or order from, so the page closes as in the cases above.
            PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(secondaryLayer, WebMapModel.Webmap);

            if (ObjPopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    Navigation.PopAsync();
                    return;
                });

                addNewLocationViewModel.IsBusy = false;
                return;
            }
            // Order fields by FieldIndex [0 -> n]
            objSecondaryFields = objSecondaryFields.OrderBy((x) => x.GetFieldIndex(ObjPopupDefination)).ToList();
            List<PopupField> filteredPopupFields = null;

            if (objSecondaryFields != null && objSecondaryFields.Count > 0)
            {
                PickerHelper objPickerHelper = null;

                foreach (var item in objSecondaryFields)
                {
                    // strType starts as "Name-FieldType-IsNullable", and "-isEditable" is appended
                    // once a popup definition with fields is present. For example, a nullable,
                    // editable Float64 field QTY gives "QTY-Float64-True-True".
                    FieldType fieldType = item.FieldType;
                    string strType = $"{item.Name}-{fieldType}-{item.IsNullable}";

                    // If the popup definition has no fields, isVisible stays false and no control
                    // is built for this field.
                    var isVisible = false;
                    bool isEditable = true;
                    if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                    {
                        // Popup fields are matched to the layer field by exact FieldName. When
                        // nothing matches, the field is treated as hidden and read-only.
                        filteredPopupFields = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                        isVisible = filteredPopupFields.Count > 0 ? filteredPopupFields[0].IsVisible : false;
                        isEditable = filteredPopupFields.Count > 0 ? filteredPopupFields[0].IsEditable : false;

                        strType = $"{strType}-{isEditable}";

                        // Each date field rewrites the shared EsriDateFormat with its own popup
                        // format, or with ShortDate when no popup field matches. The later
                        // TimeFormatType check therefore reads the format of the field being
                        // built. A null Format passes null to CreateDateFormat.
                        if (fieldType.ToString() == FieldType.Date.ToString())
                        {
                            if (filteredPopupFields.Count > 0 && filteredPopupFields[0] != null)
                            {
                                EsriDateFormat.CreateDateFormat(filteredPopupFields[0].Format?.DateFormat.ToString());
                            }
                            else
                            {
                                EsriDateFormat.CreateDateFormat(PopupDateFormat.ShortDate.ToString());
                            }
                        }
                    }
                    bool isNullable = item.IsNullable;
                    int fieldLength = item.Length;
                    // The popup label is preferred, and the layer field's alias is used when no
                    // popup field matched.
                    var fieldLabel = filteredPopupFields?.Count > 0 && filteredPopupFields[0] != null ? filteredPopupFields[0]?.Label : item.Alias;
                    var fieldDomain = item.Domain;

                    // Int64 fields are never rendered, even when the popup marks them visible.
                    if (isVisible == true && fieldType != FieldType.Int64)
                    {
                        // Non-nullable fields are marked as required by appending an asterisk to
                        // their label.
                        if (isNullable == false)
                        {
                            // Mandatory Fields
                            fieldLabel = $"{fieldLabel}*";
                        }

                        // Codedvalue Domain -> Picker
                        if (fieldDomain is CodedValueDomain)
                        {
                            // Each coded-value field gets its own item list. Entry 0 is the
                            // "Select …" prompt, so coded value i sits at picker index i+1.
                            items = new ObservableCollection<string>();
                            // Only coded-value domains reach this branch. Other domain types are
                            // built from their field type below.
                            CodedValueDomain domain = (CodedValueDomain)item.Domain;
                            var codedValues = domain.CodedValues.ToList();
                            // Coded values keep the domain's order unless the SortDomainValue
                            // setting asks for alphabetical order by name.
                            if (AppSetting.SortDomainValue)
                            {
                                codedValues = domain.CodedValues.OrderBy(x => x.Name).ToList();
                            }
                            // The label is lowercased, and the regex then uppercases the first
                            // character and each match of a period, whitespace and the following
                            // character. For example, "TREAT TYPE*" becomes "Treat type*", and the
                            // prompt reads "Select Treat type*".
                            var lowerFieldLabel = fieldLabel.ToLower();
                            var regex1 = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            var result = regex1.Replace(lowerFieldLabel, s => s.Value.ToUpper());
                            items.Add($"Select {result}");
                            if (codedValues != null)
                            {
                                CustomPicker objPicker = null;

                                foreach (var cv in codedValues)
                                {
                                    items.Add(cv.Name);
                                    // One helper is added per coded value, pairing its code and
                                    // name under this field's strType. The shared
                                    // ObjPickerHelperList therefore holds the code/name pairs of
                                    // every picker, each keyed by its field.
                                    objPickerHelper = new PickerHelper();
                                    objPickerHelper.PickerType = strType;
                                    objPickerHelper.PickerCode = cv.Code.ToString();
                                    objPickerHelper.PickerValue = cv.Name.ToString();
                                    ObjPickerHelperList.Add(objPickerHelper);
                                }
                                // The picker's ClassId equals the PickerType of its helpers, which
                                // lets the two be matched. Pickers are placed in
                                // TreatMentFormLayout, not MainFormLayout.
                                objPicker = new CustomPicker();
                                objPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                objPicker.Items = items;
                                objPicker.ClassId = strType;
                                objPicker.Placeholder = $"Select {result}";
                                TreatMentFormLayout.Children.Add(objPicker);
                            }
                        }
                        else
                        {
                            // Text Field => Description | Free text field type
                            if (fieldType.ToString() == FieldType.Text.ToString())
                            {
                                // The listed long-text fields get a multi-line editor with no
                                // length limit. Every other text field gets a single-line entry
                                // capped at the field's declared length.
                                if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                                {
                                    objEditor = new CustomEditor();
                                    objEditor.Placeholder = fieldLabel;
                                    objEditor.isEnabled = isEditable;
                                    objEditor.ClassId = strType;
                                    objEditor.TextChanged += ObjEditor_TextChanged;
                                    MainFormLayout.Children.Add(objEditor);
                                }
                                else
                                {
                                    objEntry = new CustomEntryField();
                                    objEntry.ClassId = strType;
                                    objEntry.isEnabled = isEditable;
                                    objEntry.Maxlength = fieldLength;
                                    objEntry.Placeholder = fieldLabel;
                                    objEntry.TextChanged += ObjEntry_TextChanged;
                                    objEntry.Maxlength = fieldLength;
                                    MainFormLayout.Children.Add(objEntry);
                                }
                            }
                            // Date Time Picker / Time Picker [Esri.ArcGISRuntime.Data.FieldType.Date]
                            else if (fieldType.ToString() == FieldType.Date.ToString())
                            {
                                // In Information mode, these two flags are set whenever the layer
                                // has a visible date field.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                                {
                                    // Flag to load picker values in form
                                    IsFirstTime = true;
                                    IsAvailableInInfoMode = true;
                                }
                                // The current time is read once per date field and used as the
                                // default time of that field's picker.
                                DateTime currentDateTime = DateTime.Now;
                                if (item.Name == AppSetting.Field.ENDDATETIME)
                                {
                                    // The end-date picker is kept in a page field because the
                                    // TREATDATE picker below copies its date.
                                    EndDateTimePicker = Common.CreateCustomDateTimePicker(strType, isEditable);
                                    EndDateTimePicker.PlaceholdervValue = fieldLabel;
                                    EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                                    EndDateTimePicker.IsDateTimeGridVisible = true;
                                    EndDateTimePicker.IsDateLabelFrameVisible = false;
                                    MainFormLayout.Children.Add(EndDateTimePicker);
                                    EndDateTimePicker.OnFrameTapped += OnFrameTapChanged;

                                    // The time part and its change handler are wired only when the
                                    // field's date format includes a time format.
                                    if (!string.IsNullOrEmpty(EsriDateFormat.TimeFormatType))
                                    {
                                        EndDateTimePicker.TimeValue = currentDateTime.TimeOfDay;
                                        EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
                                    }
                                }
                                else if (item.Name == AppSetting.Field.TREATDATE)
                                {
                                    // TREATDATE is shown disabled with its time frame hidden. It
                                    // takes its date from EndDateTimePicker, so ENDDATETIME must
                                    // precede TREATDATE in the popup order.
                                    TreatDateTimePicker = Common.CreateCustomDateTimePicker(strType, isEditable);
                                    TreatDateTimePicker.PlaceholdervValue = fieldLabel;
                                    TreatDateTimePicker.isEnabled = false;
                                    TreatDateTimePicker.IsDateTimeGridVisible = true;
                                    TreatDateTimePicker.IsDateLabelFrameVisible = false;
                                    TreatDateTimePicker.DateValue = EndDateTimePicker.DateValue;
                                    TreatDateTimePicker.TimeValue = currentDateTime.TimeOfDay;
                                    TreatDateTimePicker.IsTimeFrameVisible = false;
                                    MainFormLayout.Children.Add(TreatDateTimePicker);
                                }

                                else
                                {
                                    // Any other date field gets a generic picker that is not kept
                                    // in a page field.
                                    objDateTime = Common.CreateCustomDateTimePicker(strType, isEditable);
                                    objDateTime.PlaceholdervValue = fieldLabel;
                                    objDateTime.TimeValue = currentDateTime.TimeOfDay;
                                    // This name comparison is case-insensitive, unlike the other
                                    // field-name checks. The date defaults to today plus
                                    // LarvInspectIntrval days; an interval of 7 gives one week
                                    // ahead.
                                    if (item.Name.ToLower() == AppSetting.Field.NEXTACTIONDATESCHEDULED.ToLower())
                                    {
                                        objDateTime.DateValue = currentDateTime.AddDays(AppSetting.LarvInspectIntrval);
                                    }
                                    if (item.Name == AppSetting.Field.StartDateTimeKey)
                                    {
                                        // For the start-date field, StartDatePicker_DateChanged is
                                        // attached both to the page's StartDateTimePicker and to
                                        // the new picker.
                                        StartDateTimePicker.OnDateSelect += StartDatePicker_DateChanged;
                                        objDateTime.OnDateSelect += StartDatePicker_DateChanged;
                                    }
                                    MainFormLayout.Children.Add(objDateTime);
                                }
                            }
                            else if (fieldType.ToString() == FieldType.Int16.ToString() || fieldType.ToString() == FieldType.Int32.ToString())
                            {
                                if (fieldType.ToString() == FieldType.Int16.ToString())
                                {
                                    // Int16 entries get a character limit of 32767, and Int32
                                    // entries get int.MaxValue; both use the numeric keyboard.
                                    objEntry = new CustomEntryField();
                                    objEntry.ClassId = strType;
                                    objEntry.isEnabled = isEditable;
                                    objEntry.Placeholder = fieldLabel;
                                    objEntry.Maxlength = 32767;
                                    objEntry.KeyboardType = Keyboard.Numeric;
                                    objEntry.TextChanged += ObjEntry_TextChanged;
                                }
                                else
                                {
                                    objEntry = new CustomEntryField();
                                    objEntry.ClassId = strType;
                                    objEntry.isEnabled = isEditable;
                                    objEntry.Placeholder = fieldLabel;
                                    objEntry.Maxlength = int.MaxValue;
                                    objEntry.KeyboardType = Keyboard.Numeric;
                                    objEntry.TextChanged += ObjEntry_TextChanged;
                                }
                                MainFormLayout.Children.Add(objEntry);
                            }
                            else if (fieldType.ToString() == FieldType.Float32.ToString()
                                || fieldType.ToString() == FieldType.Float64.ToString())
                            {
                                // Float32 entries are limited to 8 characters and Float64 entries
                                // to 16.
                                objEntry = new CustomEntryField();
                                objEntry.ClassId = strType;
                                objEntry.isEnabled = isEditable;
                                objEntry.Placeholder = fieldLabel;
                                objEntry.KeyboardType = Keyboard.Numeric;
                                objEntry.TextChanged += ObjEntry_TextChanged;
                                if (fieldType.ToString() == FieldType.Float32.ToString())
                                {
                                    objEntry.Maxlength = 8;
                                }
                                else {
                                    objEntry.Maxlength = 16;
                                }
                                MainFormLayout.Children.Add(objEntry);
                            }
                        }
                    }
                }
                // The picker code/name pairs gathered above are published to Common once all
                // fields are built.
                Common.ObjPickerHelperList = ObjPickerHelperList;
                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                {
                    // In Information mode the whole form is disabled. EdittableFlag is set only by
                    // the checks below and is never cleared here.
                    MainFormStackLayout.IsEnabled = false;
                    if (ObjAttributesValueDictionary != null && ObjAttributesValueDictionary.ContainsKey("last_edited_date") && ObjAttributesValueDictionary["last_edited_date"] != null && ObjAttributesValueDictionary.ContainsKey("last_edited_user") && ObjAttributesValueDictionary["last_edited_user"] != null)
                    {
                        DateTime currentDate = DateTime.Now;
                        // The stored value must be a DateTimeOffset, or the cast throws and the
                        // catch below handles it. ToLocalTime treats the extracted DateTime, whose
                        // Kind is Unspecified, as UTC.
                        DateTime lastEditedDate = ((DateTimeOffset)ObjAttributesValueDictionary["last_edited_date"]).DateTime;
                        lastEditedDate = lastEditedDate.ToLocalTime();

                        // Both times are cut to midnight, so only the calendar day is compared.
                        // For example, an edit at 23:30 yesterday and one at 00:10 today differ.
                        currentDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
                        lastEditedDate = new DateTime(lastEditedDate.Year, lastEditedDate.Month, lastEditedDate.Day);

                        //Check whether last edited day is current day or not
                        if (DateTime.Compare(currentDate, lastEditedDate) == 0)
                        {
                            // The flag is set only when the feature was last edited today by the
                            // logged-in user.
                            if (ObjAttributesValueDictionary["last_edited_user"].ToString() == LoggedUser.UserName)
                            {
                                EdittableFlag = true;
                            }
                        }
                    }
                    // For every location type except StormDrainLocation, the setting
                    // TechAllowDelete overwrites the result of the same-day, same-user check.
                    if (NewLocationType != NewLocationType.StormDrainLocation)
                    {
                        EdittableFlag = AppSetting.TechAllowDelete;
                    }
                    // The three layouts are filled from ObjAttributesValueDictionary before the
                    // controls are disabled.
                    BindInformationDataToForm(MainFormStackLayout);
                    BindInformationDataToForm(MainFormLayout);
                    BindInformationDataToForm(TreatMentFormLayout);
                    EnableDataFormControls(MainFormStackLayout, false);
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.EquipTypeKeyInUpperCase) && ObjAttributesValueDictionary[AppSetting.Field.EquipTypeKeyInUpperCase] != null)
                    {
                        // IndexOf returns -1 when the stored value is not among the picker's
                        // items.
                        EquipmentPicker.SelectedIndex = EquipmentPicker.Items.ToList().IndexOf(this.ObjAttributesValueDictionary[AppSetting.Field.EquipTypeKeyInUpperCase].ToString());
                    }
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.QTY) && ObjAttributesValueDictionary[AppSetting.Field.QTY] != null)
                    {
                        TxtQty.Text = ObjAttributesValueDictionary[AppSetting.Field.QTY].ToString();
                    }
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.QTYUNIT) && ObjAttributesValueDictionary[AppSetting.Field.QTYUNIT] != null)
                    {
                        // bindingPickerValue is true only for the duration of this selection, so
                        // any code that reads it during the resulting selection change sees true.
                        bindingPickerValue = true;
                        QuantityUnitPicker.SelectedIndex = QuantityUnitPicker.Items.ToList().IndexOf(this.ObjAttributesValueDictionary[AppSetting.Field.QTYUNIT].ToString());
                        bindingPickerValue = false;
                    }
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.TreatmentLengthUnitsKeyInUpperCase) && ObjAttributesValueDictionary[AppSetting.Field.TreatmentLengthUnitsKeyInUpperCase] != null)
                    {
                        TreatLengthUnitPicker.SelectedIndex = TreatLengthUnitPicker.Items.ToList().IndexOf(this.ObjAttributesValueDictionary[AppSetting.Field.TreatmentLengthUnitsKeyInUpperCase].ToString());
                        // The matched unit index is also kept in TreatLengthUnitIndex.
                        TreatLengthUnitIndex = TreatLengthUnitPicker.SelectedIndex;
                    }
                }
                else if (FeaturesSubmitModel.FeatureAtteributesDictionary != null && FeaturesSubmitModel.FeatureAtteributesDictionary.Count > 0)
                {
                    // When a new location already has submitted attributes, the end-date editor is
                    // shown in place of its label.
                    EndDateLabelStackLayout.IsVisible = false;
                    EndDateStackLayout.IsVisible = true;
                    // Main attributes are merged first and secondary attributes second. On a
                    // duplicate key, the secondary value wins, and existing entries are
                    // overwritten rather than added twice.
                    foreach (var item in FeaturesSubmitModel.FeatureAtteributesDictionary)
                    {
                        if (ObjAttributesValueDictionary.ContainsKey(item.Key))
                        {
                            ObjAttributesValueDictionary[item.Key] = item.Value;
                        }
                        else
                        {
                            ObjAttributesValueDictionary.Add(item.Key, item.Value);
                        }
                    }
                    if (FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary != null && FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary.Count > 0)
                    {
                        foreach (var item in FeaturesSubmitModel.SecondaryFeatureAtteributesDictionary)
                        {
                            if (ObjAttributesValueDictionary.ContainsKey(item.Key))
                            {
                                ObjAttributesValueDictionary[item.Key] = item.Value;
                            }
                            else
                            {
                                ObjAttributesValueDictionary.Add(item.Key, item.Value);
                            }
                        }
                    }
                    // TREATDATE always mirrors ENDDATETIME here. If ENDDATETIME is missing, the
                    // indexer throws KeyNotFoundException, which the catch below handles.
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.TREATDATE))
                    {
                        ObjAttributesValueDictionary[AppSetting.Field.TREATDATE] = ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME];
                    }
                    else
                    {
                        ObjAttributesValueDictionary.Add(AppSetting.Field.TREATDATE, ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME]);
                    }
                    // The method waits 800 ms before filling the layouts, and binds them in a
                    // different order than Information mode does.
                    await Task.Delay(800);
                    BindInformationDataToForm(MainFormStackLayout);
                    BindInformationDataToForm(TreatMentFormLayout);
                    BindInformationDataToForm(MainFormLayout);
                }
            }
            // Reached only when no exception was thrown; each early return and the catch clear the
            // flag themselves.
            addNewLocationViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            // Failures are reported to App Center and the busy flag is cleared, but no alert is
            // shown. Controls already added stay on the form.
            Crashes.TrackError(ex);
            addNewLocationViewModel.IsBusy = false;
        }
    }

    #endregion Methods
}
