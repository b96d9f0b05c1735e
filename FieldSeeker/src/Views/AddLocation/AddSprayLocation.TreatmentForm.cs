/*
 * Builds the treatment-entry form for this page from the web map's treatment layer. The layer's
 * fields are fetched first. The page shows an alert and navigates back if the layer is missing,
 * has no fields, or has no popup definition. It then records whether both the acres and hectares
 * fields exist. For a fixed set of weather, location and unit fields, it adds a picker or entry
 * control to TreatMentFormLayout, chosen by the field's domain and type, and fills EquipmentPicker
 * from the equipment-type domain. Coded-value options are recorded in ObjPickerHelperList under
 * the same key used as each control's ClassId, so the wired change handlers can link a control to
 * its field and codes.
 */
using CommunityToolkit.Maui.Core;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Plugin.Firebase.CloudMessaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    /// <summary>
    /// Being async void, callers cannot await completion, and IsBusy is set false here only on the
    /// early-exit paths; on a successful build it stays as the caller left it.
    /// </summary>
    private async void loadEditableTreatmentForm()
    {
        // Reset on every load so option entries from an earlier load do not pile up; each
        // coded-value or unit option added below is appended here with its field key.
        ObjPickerHelperList = new List<PickerHelper>();
        ObservableCollection<string> itmPicker = null;
        PickerHelper pickerHelperValue = null;
        CustomPicker customControlPicker = null;
        CustomEntryField customControlEntry = null;

        // A null result means the layer was not found in the web map, while an empty list means it
        // has no attributes; each case exits separately below.
        IReadOnlyList<Field> fieldsOfTreatedLayer = await Common.GetFieldsByLayerName(FieldSeeker.Models.AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);
        if (fieldsOfTreatedLayer == null)
        {
            // The alert and the navigation pop are queued on the main thread, and the method
            // returns at once without waiting for the alert to be dismissed.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Info!", FieldSeeker.Models.AppSetting.Layers.Treatment + "  feature layer doesn't exist", "OK");
                Navigation.PopAsync();
            });

            addNewLocationViewModel.IsBusy = false;
            return;
        }
        else
        {
            if (fieldsOfTreatedLayer.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", FieldSeeker.Models.AppSetting.Layers.Treatment + "  feature layer doesn't have any editable attributes", "OK");
                    Navigation.PopAsync();
                });

                addNewLocationViewModel.IsBusy = false;
                return;
            }

            // Matches are case-insensitive, and the shared flag is set only when the count reaches
            // 2, meaning one field matches each constant; with just one of them present the flag
            // is left as it was, never reset to false here.
            int treateAcreHectareCount = 0;
            foreach (Field item in fieldsOfTreatedLayer)
            {
                if (item.Name.ToLower() == FieldSeeker.Models.AppSetting.Field.TreatAcresInUpperCase.ToLower() ||
                    item.Name.ToLower() == FieldSeeker.Models.AppSetting.Field.TreatHectaresInUpperCase.ToLower())
                {
                    treateAcreHectareCount += 1;
                }
            }

            if (treateAcreHectareCount == 2)
            {
                FieldSeeker.Models.AppSetting.TreatAcresHectaresBothPresent = true;
            }
        }


        // The popup definition supplies the per-field visibility and editability used below, so
        // without one no form can be built and the page leaves.
        PopupDefinition ObjPopupDefination = null;
        //creating treatment layer form
        ObjPopupDefination = await Common.GetLayerPopupDefinationByName(FieldSeeker.Models.AppSetting.Layers.Treatment, FieldSeeker.Models.WebMapModel.Webmap);
        //check feature layer form configuration condition.

        if (ObjPopupDefination == null)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                Navigation.PopAsync();
            });

            addNewLocationViewModel.IsBusy = false;
            return;
        }

        List<PopupField> objPopupFields = null;

        if (fieldsOfTreatedLayer != null && fieldsOfTreatedLayer.Count > 0)
        {
            foreach (Field item in fieldsOfTreatedLayer)
            {
                // Only these fields get form controls, and AREAUNIT only for ULV locations; these
                // name checks are case-sensitive, unlike the acres/hectares count above.
                if ((item.Name == FieldSeeker.Models.AppSetting.Field.AveTempKeyInUpperCase) || 
                (item.Name == FieldSeeker.Models.AppSetting.Field.WindSpeedKeyInUpperCase) || 
                (item.Name == FieldSeeker.Models.AppSetting.Field.INVLOC) || 
                (item.Name == FieldSeeker.Models.AppSetting.Field.WindDirKeyInUpperCase) ||
                (item.Name == FieldSeeker.Models.AppSetting.Field.AREAUNIT && _newLocationType == NewLocationType.ULVLocation))
                {
                    // The key becomes ClassId and PickerType; for example a nullable Text field
                    // named X that the popup marks editable ends as "X-Text-True-True" once the
                    // editable flag is appended below.
                    string entryKeyType = (item.Name + '-' + item.FieldType + '-' + item.IsNullable);
                    bool isFieldEditable = true;
                    // Starts hidden, so if the popup has no fields at all, no control is built for
                    // this field.
                    bool isFieldVisible = false;
                    if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                    {
                        //filtering popup field by item field
                        objPopupFields = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();

                        // A field missing from the popup definition is treated as hidden and not
                        // editable.
                        isFieldVisible = (objPopupFields.Count > 0) ? objPopupFields[0].IsVisible : false;

                        isFieldEditable = (objPopupFields.Count > 0) ? objPopupFields[0].IsEditable : false;

                        entryKeyType = entryKeyType + '-' + isFieldEditable;

                        // Date fields configure the shared EsriDateFormat from the popup field's
                        // format; with no popup field, "ShortDate" is used, and a null Format
                        // passes null.
                        if ((item.FieldType.ToString() == FieldType.Date.ToString()))
                        {
                            if (objPopupFields.Count > 0 && objPopupFields[0] != null)
                            {
                                Esri.ArcGISRuntime.Mapping.Popups.PopupFieldFormat objfieldFormate = objPopupFields[0].Format;
                                //config time
                                EsriDateFormat.CreateDateFormat(objfieldFormate?.DateFormat.ToString());
                            }
                            else
                            {
                                EsriDateFormat.CreateDateFormat("ShortDate");
                            }
                        }
                    }

                    bool isNullable = item.IsNullable;
                    int esriFieldLength = item.Length;
                    string esriFieldAlias = item.Alias;

                    Domain esriFieldPickerDomain = item.Domain;

                    // Hidden fields and geometry fields get no control.
                    if (isFieldVisible && (item.FieldType != FieldType.Geometry))
                    {
                        if (!isNullable)
                        {
                            // The asterisk marks a required field and carries into the placeholder
                            // and prompt text.
                            esriFieldAlias = esriFieldAlias + '*';
                        }

                        if (esriFieldPickerDomain is CodedValueDomain)
                        {
                            itmPicker = new ObservableCollection<string>();
                            // Options are sorted by display name, so picker index 0 is the "Select
                            // ..." prompt and indexes 1..n follow this order.
                            List<CodedValue> objOrderedItems = ((CodedValueDomain)item.Domain).CodedValues.OrderBy(x => x.Name).ToList();

                            string picker1 = esriFieldAlias.ToLower();
                            // The regex uppercases the first letter and any character following a
                            // period plus whitespace; with ExplicitCapture the groups do not
                            // capture, so the whole match is uppercased, e.g. "wind dir. speed*"
                            // becomes "Wind dir. Speed*".
                            Regex regex1 = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            string result = regex1.Replace(picker1, s => s.Value.ToUpper());

                            itmPicker.Add("Select " + result);

                            if (objOrderedItems != null)
                            {
                                foreach (CodedValue item_cell in objOrderedItems)
                                {
                                    itmPicker.Add(item_cell.Name);

                                    pickerHelperValue = new PickerHelper();

                                    pickerHelperValue.PickerType = entryKeyType;
                                    pickerHelperValue.PickerCode = item_cell.Code.ToString();
                                    pickerHelperValue.PickerValue = item_cell.Name.ToString();
                                    ObjPickerHelperList.Add(pickerHelperValue);
                                }

                                customControlPicker = new CustomPicker();
                                customControlPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                customControlPicker.Items = itmPicker;
                                customControlPicker.ClassId = entryKeyType;
                                customControlPicker.Placeholder = "Select " + result;

                                // AREAUNIT swaps the domain picker for fixed unit options, while
                                // the coded-value entries already added to ObjPickerHelperList for
                                // this key stay in the list alongside the unit entries.
                                if (item.Name.ToLower() == FieldSeeker.Models.AppSetting.Field.AREAUNIT.ToLower())
                                {
                                    customControlPicker = null;
                                    itmPicker = new ObservableCollection<string>();
                                    string picker = esriFieldAlias.ToLower();
                                    Regex regex = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                                    result = regex.Replace(picker, s => s.Value.ToUpper());

                                    itmPicker.Add("Select " + result);
                                    List<string> measurementsEnum = new List<string>();
                                    // Case-insensitive, so "us" or "US" gives acre and sq ft; any
                                    // other setting gives ha and sq m.
                                    if (FieldSeeker.Models.AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                                    {
                                        measurementsEnum.Add("acre");
                                        measurementsEnum.Add("sq ft");
                                    }
                                    else
                                    {
                                        measurementsEnum.Add("ha");
                                        measurementsEnum.Add("sq m");
                                    }

                                    foreach (string item_cell in measurementsEnum)
                                    {
                                        itmPicker.Add(item_cell);

                                        pickerHelperValue = new PickerHelper();

                                        pickerHelperValue.PickerType = entryKeyType;
                                        // For units, the stored code and the displayed value are
                                        // the same text.
                                        pickerHelperValue.PickerCode = item_cell;
                                        pickerHelperValue.PickerValue = item_cell;
                                        ObjPickerHelperList.Add(pickerHelperValue);
                                    }

                                    customControlPicker = new CustomPicker();

                                    customControlPicker.Items = itmPicker;
                                    customControlPicker.ClassId = entryKeyType;
                                    customControlPicker.Placeholder = "Select " + result;

                                    customControlPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;

                                    // The unit picker is also kept in the AreaUnitPicker member
                                    // besides being added to the layout.
                                    AreaUnitPicker = customControlPicker;
                                }

                                TreatMentFormLayout.Children.Add(customControlPicker);
                            }
                        }
                        else if (item.FieldType.ToString() == FieldType.Text.ToString())
                        {
                            // INVLOC is shown read-only and pre-filled with the vehicle label;
                            // this check uses the literal name rather than the setting constant
                            // tested above.
                            if (item.Name == "INVLOC")
                            {
                                isFieldEditable = false;
                                customControlEntry = new CustomEntryField();
                                customControlEntry.ClassId = entryKeyType;
                                customControlEntry.isEnabled = isFieldEditable;
                                customControlEntry.Placeholder = esriFieldAlias;
                                customControlEntry.Text = FieldSeeker.Models.AppSetting.VehicleLabelName;
                                customControlEntry.TextChanged += ObjEntry_TextChanged;
                            }
                            else
                            {
                                customControlEntry = new CustomEntryField();
                                customControlEntry.ClassId = entryKeyType;
                                customControlEntry.isEnabled = isFieldEditable;
                                customControlEntry.Placeholder = esriFieldAlias;
                                customControlEntry.TextChanged += ObjEntry_TextChanged;
                            }

                            TreatMentFormLayout.Children.Add(customControlEntry);
                        }
                        else if ((item.FieldType.ToString() == FieldType.Int16.ToString()) ||
                            (item.FieldType.ToString() == FieldType.Int32.ToString()))
                        {
                            // The two integer cases differ only in Maxlength, set to the type's
                            // maximum value (32767 or 2147483647), which limits characters typed,
                            // not the numeric range.
                            if (item.FieldType.ToString() == FieldType.Int16.ToString())
                            {
                                customControlEntry = new CustomEntryField();
                                customControlEntry.ClassId = entryKeyType;
                                customControlEntry.isEnabled = isFieldEditable;
                                customControlEntry.Placeholder = esriFieldAlias;
                                customControlEntry.Maxlength = Int16.MaxValue;
                                customControlEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                                customControlEntry.TextChanged += ObjEntry_TextChanged;
                            }
                            else
                            {
                                customControlEntry = new CustomEntryField();
                                customControlEntry.ClassId = entryKeyType;
                                customControlEntry.isEnabled = isFieldEditable;
                                customControlEntry.Placeholder = esriFieldAlias;
                                customControlEntry.Maxlength = Int32.MaxValue;
                                customControlEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                                customControlEntry.TextChanged += ObjEntry_TextChanged;
                            }

                            TreatMentFormLayout.Children.Add(customControlEntry);
                        }
                        else if ((item.FieldType.ToString() == FieldType.Float32.ToString()) ||
                            (item.FieldType.ToString() == FieldType.Float64.ToString()))
                        {
                            customControlEntry = new CustomEntryField();
                            customControlEntry.ClassId = entryKeyType;
                            customControlEntry.isEnabled = isFieldEditable;
                            customControlEntry.Placeholder = esriFieldAlias;
                            customControlEntry.KeyboardType = Microsoft.Maui.Keyboard.Numeric;
                            customControlEntry.TextChanged += ObjEntry_TextChanged;

                            // Floats get a fixed character limit: 8 for Float32, 16 for Float64.
                            if (item.FieldType.ToString() == FieldType.Float32.ToString())
                            {
                                customControlEntry.Maxlength = 8;
                            }
                            else
                            {
                                customControlEntry.Maxlength = 16;
                            }

                            TreatMentFormLayout.Children.Add(customControlEntry);
                        }
                    }
                }
                else if ((item.Name == FieldSeeker.Models.AppSetting.Field.EquipTypeKeyInUpperCase) && (item.Domain != null))
                {
                    itmPicker = new ObservableCollection<string>();
                    List<CodedValue> objOrderedItems = ((CodedValueDomain)item.Domain).CodedValues.OrderBy(x => x.Name).ToList();
                    if (objOrderedItems != null)
                    {
                        // Its options get no PickerHelper entries, only the fixed prompt followed
                        // by the sorted names.
                        ObservableCollection<string> itm = new ObservableCollection<string>();
                        itm.Add("Select Equipment Type *");

                        foreach (CodedValue item_cell in objOrderedItems)
                        {
                            itm.Add(item_cell.Name);
                        }

                        // The items are replaced rather than appended, so reloading the form does
                        // not duplicate the options.
                        EquipmentPicker.Items.Clear();
                        EquipmentPicker.Items = itm;
                    }
                }

            }
        }
    }
}
