/*
 * Builds the add, edit or view form for a location from the fields of the feature layer named by
 * layerType in the current web map, adding one input control per field to MainFormLayout. The
 * layer's fields give the order (by Index), data type, nullability, length and coded value domain,
 * while the layer's popup definition decides which fields are shown, which are editable, their
 * labels and the date format. Each control is tagged with a composite field ID in ClassId, and
 * picker options are recorded as PickerHelper entries in both the page's list and the shared
 * Common list under that same ID. Several AppSetting flags are set as a side effect for later use.
 * After the controls exist, the form is either filled and locked for viewing, or registered,
 * prefilled and restored from a pending submission.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using Microsoft.Maui.Controls.Shapes;
using static FieldSeekerMAUI.Constants.AppConstant;
using static FieldSeekerMAUI.Helpers.Common;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation
{
    /// <summary>
    /// Runs the whole build with the view model's IsBusy set, and clears IsBusy again on each exit
    /// path: the three early returns, the normal end and the catch.
    /// </summary>
    private async Task GetLayerFeatures()
    {
        try
        {
            addNewLocationViewModel.IsBusy = true;

            // A fresh recognizer is created on every build, so a form rebuilt on this page does
            // not keep the previous build's gesture instance.
            DateLabelTapGestureRecognizer = new TapGestureRecognizer();

            // These locals are reused for every field in the loop below; each one is reassigned
            // before use, so a value left over from an earlier field is never added to the layout.
            ObservableCollection<string> codedCollection = null;

            CustomEditor descriptionEditor = null;

            CustomEntryField objEntry = null;

            CustomDateTimePicker objCustomDateTimePicker = null;

            // A null result means no layer with this name was found in the web map, and an empty
            // list means it has no editable attributes; in both cases the page shows an info alert
            // and closes.
            var layerFields = await GetFieldsByLayerName(layerType, WebMapModel.Webmap);
            if (layerFields == null)
            {
                // DisplayAlert and PopAsync are not awaited, so the page is popped right after the
                // alert is raised, without waiting for it to be dismissed; IsBusy is cleared at
                // once on the calling thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", layerType + "  feature layer doesn't exist", "OK");
                    Navigation.PopAsync();
                });
                addNewLocationViewModel.IsBusy = false;
                return;
            }

            if (layerFields.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", layerType + "  feature layer doesn't have any editable attributes",
                        "OK");
                    Navigation.PopAsync();
                });
                addNewLocationViewModel.IsBusy = false;
                return;
            }

            // Counts how many field names equal ACRES or HECTARES, ignoring case. A count of 2 is
            // read as both being present, which sets a global flag that other code can use to keep
            // the two units in step.
            int acrePresent = 0;
            foreach (var item in layerFields)
            {
                // Both sides are lowered, so "Acres", "ACRES" and "acres" all match the same
                // AppSetting name.
                if (item.Name.ToLower() == AppSetting.Field.ACRES.ToLower() ||
                    item.Name.ToLower() == AppSetting.Field.HECTARES.ToLower())
                {
                    acrePresent++;
                }
            }

            if (acrePresent == 2)
            {
                AppSetting.AcresHectaresBothPresent = true;
            }
            
            // Same check for the four line-dimension fields: the flag is set only when
            // LENGTH_METERS, WIDTH_METERS, WIDTH_FT and LENGTH_FT all appear, so that metre and
            // foot values can be paired.
            int widthLengthPresent = 0;
            foreach (var item in layerFields)
            {
                if (item.Name.ToLower() == "LENGTH_METERS".ToLower() ||
                    item.Name.ToLower() == "WIDTH_METERS".ToLower() || item.Name.ToLower() == "WIDTH_FT".ToLower() 
                    || item.Name.ToLower() == "LENGTH_FT".ToLower())
                {
                    widthLengthPresent++;
                }
            }

            // When fewer than four of these names match, LineMeterFeetBothPresent is left at
            // whatever value it already had.
            if (widthLengthPresent == 4)
            {
                AppSetting.LineMeterFeetBothPresent = true;
            }

            // Without a popup definition the form cannot tell which fields are visible or
            // editable, so this case closes the page the same way the missing-layer case does.
            var objpopupDefination = await GetLayerPopupDefinationByName(layerType, WebMapModel.Webmap);
            if (objpopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    Navigation.PopAsync();
                });
                addNewLocationViewModel.IsBusy = false;
                return;
            }
            
            // Builds the controls in the layer's own field order. This order matters below,
            // because the last-treatment time is compared with the next-treatment picker only if
            // that picker was built earlier.
            layerFields = layerFields.OrderBy(o => o.Index).ToList();

            List<PopupField> attributeFields = new List<PopupField>();

            // Both picker helper lists start empty for this build: the page's own list is
            // replaced, and the shared list in Common is cleared. Every picker option created
            // below is added to both of them.
            ObjPickerHelperList = new List<PickerHelper>();
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList?.Clear();
            PickerHelper picker = null;

            foreach (var item in layerFields)
            {
                var fieldType = item.FieldType;
                // Composite key, for example "SITECOND-Text-True" for a nullable text field. Once
                // the popup's editable flag is appended it becomes "SITECOND-Text-True-True". It
                // is used as the control's ClassId and as the PickerType of that control's
                // options.
                string fieldID = item.Name + "-" + fieldType + "-" + item.IsNullable;
                bool isFieldEnabled = true, isFieldNullable = false;

                if (objpopupDefination != null)
                {
                    if (objpopupDefination.Fields.Count > 0)
                    {
                        // Finds the popup entry for this field by exact name. isFieldNullable
                        // takes the popup's IsVisible flag and isFieldEnabled takes its IsEditable
                        // flag; both become false when the popup does not list the field.
                        attributeFields = objpopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                        isFieldNullable = attributeFields.Count > 0 ? attributeFields[0].IsVisible : false;
                        isFieldEnabled = attributeFields.Count > 0 ? attributeFields[0].IsEditable : false;
                        fieldID += "-" + isFieldEnabled;
                        // For each date field, the shared EsriDateFormat is set up from that
                        // field's popup date format. Its TimeFormatType decides below which kind
                        // of date-time picker is built.
                        if (fieldType.ToString() == FieldType.Date.ToString() && attributeFields.Count > 0)
                        {
                            if (attributeFields[0] != null)
                            {
                                var m = attributeFields[0].Format?.DateFormat;

                                EsriDateFormat.CreateDateFormat(m?.ToString());
                            }
                            else
                            {
                                EsriDateFormat.CreateDateFormat(PopupDateFormat.ShortDate.ToString());
                            }
                        }
                    }
                }

                var isNullable = item.IsNullable;
                var length = item.Length;
                // The label comes from the popup entry when there is one, otherwise from the layer
                // field's alias.
                string fieldName = attributeFields.Count > 0 ? attributeFields[0]?.Label : item.Alias;

                Domain codedValueDomain = null;

                // The domain of larvinspectinterval is ignored, so that field is built as a plain
                // typed input instead of a picker.
                if (item.Name.ToLower() != "larvinspectinterval".ToLower())
                {
                    codedValueDomain = item.Domain;
                }


                // These three fields are always treated as required: they get the asterisk and
                // never reach the multi-option branch, whatever the layer says about nullability.
                if (item.Name == "WIDTH_METERS" || item.Name == "LENGTH_METERS" || item.Name == AppSetting.Field.HECTARES)
                {
                    isNullable = false;
                }

                // fieldtech is always shown and editable, overriding whatever the popup definition
                // says about it.
                if (item.Name.ToLower() == "fieldtech")
                {
                    isFieldNullable = true;
                    isFieldEnabled = true;
                }

                // Fields hidden in the popup (or not listed there) and GUID fields get no control
                // at all.
                if (!isFieldNullable || fieldType == FieldType.Guid)
                {
                    continue;
                }

                // A required field is marked by a trailing asterisk on its label, for example
                // "Site Name*". Only nullable fields can become the issue or site-condition
                // multi-option controls.
                if (!isNullable)
                {
                    fieldName += "*";
                }
                else
                {
                    if (item.Name == "ISSUESREPORTED")
                    {
                        // Stores the field length so that the combined selection can later be
                        // checked against it; the field must carry a coded value domain, because
                        // the direct cast throws otherwise and the build then ends in the catch
                        // below.
                        IssueReportedItemLength = item.Length;
                        var codedIssueValueDomain = (CodedValueDomain)item.Domain;
                        var codedDomains = codedIssueValueDomain.CodedValues;
                        // With SortDomainValue on, the options are listed alphabetically by
                        // display name instead of in domain order.
                        if (AppSetting.SortDomainValue)
                        {
                            codedDomains = codedIssueValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                        }

                        var domainList = new List<string>();
                        foreach (var itm in codedDomains)
                        {
                            domainList.Add(itm.Name.ToString());
                        }

                        // The control shows domain display names, while the preselection below
                        // matches domain codes.
                        var issueReportedMultiOption = new MultiOption("Issue reported", domainList, null)
                        {
                            ClassId = fieldID
                        };

                        issueReportedMultiOption.MultiOptionSelect += IsssueMultiOptionSelect;

                        // Rebuilds IssueReportedList from any stored value. The stored string is
                        // split on '|' and trimmed, each part is kept only when it equals a domain
                        // code, and duplicates are dropped. For example, "A | B | A" with codes A,
                        // B and C gives [A, B], in domain order.
                        foreach (var job in codedDomains)
                        {
                            if (ObjAttributesValueDictionary.Keys.Contains("ISSUESREPORTED"))
                            {
                                if (ObjAttributesValueDictionary["ISSUESREPORTED"] != null)
                                {
                                    foreach (var item2 in ObjAttributesValueDictionary["ISSUESREPORTED"].ToString()
                                                 .Split('|'))
                                    {
                                        if (item2.Trim().ToString() == job.Code.ToString() &&
                                            !IssueReportedList.Contains(item2.Trim()))
                                        {
                                            IssueReportedList.Add(item2.Trim());
                                        }
                                    }
                                }
                            }
                        }

                        // continue skips the generic picker and typed-input branches, so this
                        // field gets only the multi-option control.
                        MainFormLayout.Children.Add(issueReportedMultiOption);
                        continue;
                    }
                    else if (item.Name == "SITECOND")
                    {
                        // Same pattern as ISSUESREPORTED: the length is stored, options are shown
                        // by name, stored '|'-separated codes are restored into SiteConditionList
                        // without duplicates, and no other control is built for the field.
                        SiteConditionItemLength = item.Length;

                        var siteConditionValueDomain = (CodedValueDomain)item.Domain;

                        var siteConditionDomains = siteConditionValueDomain.CodedValues;
                        if (AppSetting.SortDomainValue)
                        {
                            siteConditionDomains = siteConditionValueDomain.CodedValues.OrderBy(x => x.Name)
                                .ToList();
                        }

                        var siteList = new List<string>();
                        foreach (var itm in siteConditionDomains)
                        {
                            siteList.Add(itm.Name.ToString());
                        }

                        var siteConditionMultiOption = new MultiOption("Select Conditions", siteList, null)
                        {
                            ClassId = fieldID
                        };
                        siteConditionMultiOption.MultiOptionSelect += SiteConditionMultiOptionSelect;
                        foreach (var job in siteConditionDomains)
                        {
                            if (ObjAttributesValueDictionary.Keys.Contains("SITECOND"))
                            {
                                if (ObjAttributesValueDictionary["SITECOND"] != null)
                                {
                                    foreach (var item2 in ObjAttributesValueDictionary["SITECOND"].ToString()
                                                 .Split('|'))
                                    {
                                        if (item2.Trim().ToString() == job.Code.ToString() &&
                                            !SiteConditionList.Contains(item2.Trim()))
                                        {
                                            SiteConditionList.Add(item2.Trim());
                                        }
                                    }
                                }
                            }
                        }

                        MainFormLayout.Children.Add(siteConditionMultiOption);
                        continue;
                    }
                }

                if (item.Name.ToLower() == "fieldtech")
                {
                    // The technician picker's options come from GetFieldList. Each technician NAME
                    // serves as both the code and the value of its PickerHelper.
                    List<Technician> data = await GetFieldList();

                    codedCollection = new ObservableCollection<string>();

                    var fieldId = fieldName.ToLower();

                    // Capitalises the first letter of the lowered label, and also the letter after
                    // any ". " sequence. For example, "field tech" becomes "Field tech", giving
                    // the first item "Select Field tech".
                    var rg = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                    var result = rg.Replace(fieldId, s => s.Value.ToUpper());
                    // The first item is a prompt, so real options start at index 1 in the picker's
                    // items.
                    codedCollection.Add("Select " + result);

                    foreach (var job in data)
                    {
                        codedCollection.Add(job.NAME);

                        picker = new PickerHelper();
                        picker.PickerType = fieldID;
                        picker.PickerCode = job.NAME.ToString();
                        picker.PickerValue = job.NAME.ToString();
                        FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Add(picker);
                        this.ObjPickerHelperList.Add(picker);
                    }

                    CustomPicker objPicker = new CustomPicker();
                    objPicker.SelectionChanged += ObjPicker_SelectedIndexChanged1;
                    objPicker.Items = codedCollection;
                    objPicker.ClassId = fieldID;
                    objPicker.Placeholder = "Select " + result;
                    // Preselects the technician stored in AppSetting.FieldTech. IndexOf returns -1
                    // when that name is not among the items, including when the name is empty.
                    objPicker.SelectedIndex = objPicker.Items.ToList().IndexOf(AppSetting.FieldTech);
                    MainFormLayout.Children.Add(objPicker);
                }
                else if (codedValueDomain != null)
                {
                    codedCollection = new ObservableCollection<string>();
                    var objCodedDomain = (CodedValueDomain)item.Domain;

                    List<CodedValue> codedDomains = new List<CodedValue>();

                    if (AppSetting.SortDomainValue)
                    {
                        codedDomains = objCodedDomain.CodedValues.OrderBy(x => x.Name).ToList();
                    }
                    else
                    {
                        codedDomains = objCodedDomain.CodedValues.ToList();
                    }

                    if (codedDomains != null)
                    {

                        // Only a field with exactly this name gets a table of switches, one per
                        // code. Each switch starts off and is listed in ObjMultiSelectList under
                        // the field name as its category, and a companion entry is added after the
                        // table.
                        if (item.Name == "RequiredFieldNameOfMultiSelect")
                        {
                            // The table is given 45 units of height per option. For example, 4
                            // codes give 180, even though each row is 30.
                            int tableheight = codedDomains.Count * 45;
                            MultiSelectOption multiSelectOption = null;
                            TableView objTableView = new TableView()
                            {
                                ClassId = item.Name,
                                HeightRequest = tableheight,
                                RowHeight = 30
                            };
                            TableSection objTableSection = new TableSection();
                            foreach (var job in codedDomains)
                            {
                                multiSelectOption = new MultiSelectOption()
                                {
                                    Name = job.Code.ToString(),
                                    Category = item.Name,
                                };
                                ObjMultiSelectList.Add(multiSelectOption);
                                
                                var cellCode = new SwitchCell() { ClassId = fieldID, Text = job.Code.ToString(), On = false, IsEnabled = isFieldEnabled };
                                cellCode.OnChanged += Cell_OnChanged;
                                objTableSection.Add(cellCode);
                            }

                            objTableView.Root.Add(objTableSection);
                            MainFormLayout.Children.Add(objTableView);
                            MainFormLayout.Children.Add(CreateEntry(fieldID, false, false));
                        }
                        else
                        {
                            CustomPicker objPicker = null;
                            
                            var fieldId = fieldName.ToLower();

                            var rg = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            var result = rg.Replace(fieldId, s => s.Value.ToUpper());
                            codedCollection.Add("Select " + result);
                            foreach (var job in codedDomains)
                            {
                                // Any coded field with a code equal to "treat" (ignoring case)
                                // sets SymbologyTreatPresent. The flag is set while the options
                                // are listed and is never cleared here.
                                if (job.Code.ToString().ToLower() == "treat")
                                {
                                    AppSetting.SymbologyTreatPresent = true;
                                }

                                // When a new StormDrain is created, the "Treated" option is left
                                // out of the Symbology picker, both from the items and from the
                                // picker helpers. All other fields and modes list every domain
                                // value.
                                if (Featuresmode == FeaturesMode.Create.ToString() && layerType == "StormDrain")
                                {
                                    if (item.Name == "Symbology")
                                    {
                                        if (job.Name.ToString() != "Treated")
                                        {
                                            codedCollection.Add(job.Name.ToString());

                                            picker = new PickerHelper();
                                            picker.PickerType = fieldID;
                                            picker.PickerCode = job.Code.ToString();
                                            picker.PickerValue = job.Name.ToString();
                                            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Add(picker);
                                            this.ObjPickerHelperList.Add(picker);
                                        }
                                    }
                                    else
                                    {
                                        codedCollection.Add(job.Name.ToString());

                                        picker = new PickerHelper();
                                        picker.PickerType = fieldID;
                                        picker.PickerCode = job.Code.ToString();
                                        picker.PickerValue = job.Name.ToString();
                                        FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Add(picker);
                                        this.ObjPickerHelperList.Add(picker);
                                    }
                                }
                                else
                                {
                                    codedCollection.Add(job.Name.ToString());

                                    picker = new PickerHelper();
                                    picker.PickerType = fieldID;
                                    picker.PickerCode = job.Code.ToString();
                                    picker.PickerValue = job.Name.ToString();
                                    FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Add(picker);
                                    this.ObjPickerHelperList.Add(picker);
                                }

                                
                            }

                            // Built for each remaining coded-domain field. The prompt is the first
                            // item, and the selection handler is attached before the default
                            // selections below are applied.
                            objPicker = new CustomPicker();

                            objPicker.Items = codedCollection;
                            objPicker.isEnabled = isFieldEnabled;
                            objPicker.ClassId = fieldID;
                            objPicker.Placeholder = "Select " + result;
                            MainFormLayout.Children.Add(objPicker);
                            objPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;

                            // For the Active field, the option whose code is "1" is preselected.
                            // Its index is looked up by display name, and the prompt at index 0
                            // shifts every option by one.
                            if (item.Name.ToLower() == AppSetting.Field.Active.ToLower())
                            {
                                var collection = codedDomains.ToList().Where(x => x.Code.ToString() == "1").ToList();

                                if (collection != null && collection.Count > 0)
                                {
                                    objPicker.SelectedIndex = objPicker.Items.IndexOf(collection[0].Name.ToString());
                                }
                            }
                            else if (item.Name.ToLower() == AppSetting.Field.Symbology.ToLower())
                            {
                                var collection = codedDomains.ToList().Where(x =>
                                        x.Code.ToString().ToLower() == AppSetting.Field.ActionInUpperCase.ToLower())
                                    .ToList();

                                if (collection != null && collection.Count > 0)
                                {
                                    objPicker.SelectedIndex = objPicker.Items.IndexOf(collection[0].Name);
                                }
                            }

                            // For the Status field, the option coded "assigned" (ignoring case) is
                            // preselected.
                            if (item.Name.ToLower() == AppSetting.Field.Status.ToLower())
                            {
                                var collection = codedDomains.ToList().Where(x =>
                                        x.Code.ToString().ToLower() == "Assigned"
                                            .ToLower())
                                    .ToList();

                                if (collection != null && collection.Count > 0)
                                {
                                    objPicker.SelectedIndex = objPicker.Items.IndexOf(collection[0].Name);
                                }
                            }

                            // For a storm drain location this runs after the Symbology default
                            // above and replaces it with "Needs Treatment". It gives -1 when no
                            // option has that name, which includes the create case where the list
                            // was filtered.
                            if (item.Name.ToLower() == AppSetting.Field.Symbology.ToLower())
                            {
                                if (NewLocationType == NewLocationType.StormDrainLocation)
                                {
                                    objPicker.SelectedIndex =
                                        objPicker.Items.ToList().IndexOf("Needs Treatment");
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (fieldType.ToString() == FieldType.Text.ToString())
                    {
                        // Longer free-text fields get a multi-line editor; every other text field
                        // gets a single-line entry limited to the field's length.
                        if (item.Name == AppSetting.Field.Description ||
                            item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr ||
                            item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES
                            || item.Name == AppSetting.Field.Comments)
                        {
                            descriptionEditor = new CustomEditor();
                            descriptionEditor.Placeholder = fieldName;
                            descriptionEditor.isEnabled = isFieldEnabled;
                            descriptionEditor.ClassId = fieldID;
                            descriptionEditor.TextChanged += ObjEditor_TextChanged;
                            MainFormLayout.Children.Add(descriptionEditor);
                        }
                        else
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = fieldID;
                            objEntry.isEnabled = isFieldEnabled;
                            objEntry.Maxlength = length;
                            objEntry.Placeholder = fieldName;
                            objEntry.TextChanged += ObjEntry_TextChanged;

                            // AssignedTech is shown but never editable here, even when the popup
                            // allows editing.
                            if (item.Name == AppSetting.Field.AssignedTech)
                            {
                                objEntry.isEnabled = false;
                            }

                            MainFormLayout.Children.Add(objEntry);

                            // On create, the CreateUser entry is filled with the logged-in user's
                            // name. Because this happens after the TextChanged handler is
                            // attached, the handler sees the value too.
                            if (Featuresmode == FeaturesMode.Create.ToString())
                            {
                                if (item.Name == AppSetting.Field.CreateUser)
                                {
                                    objEntry.Text = Helpers.LoggedUser.UserName;
                                }
                            }
                        }
                    }
                    else if (fieldType.ToString() == FieldType.Date.ToString())
                    {
                        DateTime current = System.DateTime.Now;

                        // The first build is used when the date format includes a time part; the
                        // second passes extra arguments for a date-only picker. Both get the field
                        // label as their placeholder.
                        if (EsriDateFormat.TimeFormatType != null)
                        {
                            objCustomDateTimePicker = CreateCustomDateTimePicker(fieldID, isFieldEnabled, true);

                            objCustomDateTimePicker.PlaceholdervValue = fieldName;

                            MainFormLayout.Children.Add(objCustomDateTimePicker);
                        }
                        else
                        {
                            objCustomDateTimePicker = CreateCustomDateTimePicker(fieldID, isFieldEnabled, true,
                                null, null, false);

                            objCustomDateTimePicker.PlaceholdervValue = fieldName;

                            MainFormLayout.Children.Add(objCustomDateTimePicker);
                        }

                        objCustomDateTimePicker.OnDateSelect += ObjDatePicker_DateSelected;

                        // Every date picker starts with its date-time grid hidden. Only the fields
                        // checked below turn the grid on, and they default to the current time of
                        // day when the format has a time part.
                        objCustomDateTimePicker.IsDateTimeGridVisible = false;

                        if (EsriDateFormat.TimeFormatType != null)
                        {
                            objCustomDateTimePicker.TimeValue = current.TimeOfDay;
                        }

                        // For the scheduled next-action date, a flag is written into the
                        // attributes dictionary, updating it if the key is already there, and the
                        // grid is shown in place of the date label.
                        if (item.Name == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                        {
                            if (objCustomDateTimePicker != null)
                            {
                                if (ObjAttributesValueDictionary.ContainsKey("ISNextActionDateTimeEnabled"))
                                {
                                    ObjAttributesValueDictionary["ISNextActionDateTimeEnabled"] = true;
                                }
                                else
                                {
                                    ObjAttributesValueDictionary.Add("ISNextActionDateTimeEnabled", true);
                                }

                                objCustomDateTimePicker.IsDateTimeGridVisible = true;
                                objCustomDateTimePicker.IsDateLabelFrameVisible = false;
                            }
                        }

                        // The next-treatment picker is kept in a field so that the last-treatment
                        // picker can be checked against it, and it gets its own date and time
                        // handlers.
                        if (item.Name == AppSetting.Field.NextTreatmentDate)
                        {
                            nextDateTimePicker = objCustomDateTimePicker;
                            nextDateTimePicker.OnDateSelect += NextDatePicker_DateSelected;
                            nextDateTimePicker.OnTimePropertyChanged += NextTime_PropertyChanged;
                        }

                        // The last-treatment picker is kept in a field and gets its own date and
                        // time handlers. When the next-treatment picker was built earlier, its
                        // default time is clamped so that it is not later than the next-treatment
                        // time; for example, now 14:30 with next 09:00 gives 09:00.
                        if (item.Name.ToLower() == AppSetting.Field.LastTreatDate.ToLower())
                        {
                            lastDateTimePicker = objCustomDateTimePicker;
                            lastDateTimePicker.OnDateSelect += LastDatePicker_DateSelected;
                            lastDateTimePicker.OnTimePropertyChanged += LastTime_PropertyChanged;
                            lastDateTimePicker.IsDateTimeGridVisible = true;
                            lastDateTimePicker.IsDateLabelFrameVisible = false;

                            if (lastDateTimePicker != null && nextDateTimePicker != null)
                            {
                                lastDateTimePicker.TimeValue = current.TimeOfDay;

                                if (lastDateTimePicker.TimeValue > nextDateTimePicker.TimeValue)
                                {
                                    lastDateTimePicker.TimeValue = nextDateTimePicker.TimeValue;
                                }

                                // Once the times are aligned, the date label is shown again and
                                // the grid hidden; without a next-treatment picker, the grid stays
                                // visible.
                                lastDateTimePicker.IsDateLabelFrameVisible = true;
                                lastDateTimePicker.IsDateTimeGridVisible = false;
                            }
                        }

                        // On create, the creation date, scheduled next-action date and recdatetime
                        // pickers are explicitly made visible.
                        if (Featuresmode == FeaturesMode.Create.ToString())
                        {
                            if (item.Name.ToLower() == AppSetting.Field.CreateDate.ToLower()
                                || item.Name.ToLower() == AppSetting.Field.NEXTACTIONDATESCHEDULED.ToLower()
                                || item.Name.ToLower() == "recdatetime")
                            {
                                objCustomDateTimePicker.IsVisible = true;

                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    objCustomDateTimePicker.IsVisible = true;
                                }
                            }
                        }
                    }
                    else if (fieldType.ToString() == FieldType.Int16.ToString() ||
                             fieldType.ToString() == FieldType.Int32.ToString())
                    {
                        // Int16 entries allow up to Int16.MaxValue (32767) characters and validate
                        // numeric input with the same limit; Int32 entries use Int32.MaxValue.
                        // Each type has its own TextChanged handler.
                        if (fieldType.ToString() == FieldType.Int16.ToString())
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = fieldID;
                            objEntry.isEnabled = isFieldEnabled;
                            objEntry.Placeholder = fieldName;
                            objEntry.Maxlength = Int16.MaxValue;
                            objEntry.KeyboardType = Keyboard.Numeric;
                            objEntry.TextChanged += OnEntry_16TypeChanged;
                            objEntry.Behaviors.Add(new ValidationBehavior.NumericValidationBehavior()
                                { MaxLength = Int16.MaxValue });
                        }
                        else
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = fieldID;
                            objEntry.isEnabled = isFieldEnabled;
                            objEntry.Placeholder = fieldName;
                            objEntry.KeyboardType = Keyboard.Numeric;
                            objEntry.Maxlength = Int32.MaxValue;
                            objEntry.Behaviors.Add(new ValidationBehavior.NumericValidationBehavior()
                                { MaxLength = Int32.MaxValue });
                            objEntry.TextChanged += OnEntry_32TypeChanged;
                        }

                        MainFormLayout.Children.Add(objEntry);
                    }
                    else if (fieldType.ToString() == FieldType.Float32.ToString() ||
                             fieldType.ToString() == FieldType.Float64.ToString())
                    {
                        objEntry = new CustomEntryField();
                        objEntry.ClassId = fieldID;
                        objEntry.isEnabled = isFieldEnabled;
                        objEntry.Placeholder = fieldName;
                        objEntry.KeyboardType = Keyboard.Numeric;
                        objEntry.LabelFontsize = 12;
                        objEntry.EntryFontSize = 14;
                        objEntry.LabelFontColor = Color.FromArgb("#AEAEAE");
                        // Floats are limited by text length, not by value: 8 characters for
                        // Float32 and 16 for Float64, so "12345.67" fits a Float32 entry while
                        // "123456.78" does not.
                        if (fieldType.ToString() == FieldType.Float32.ToString())
                        {
                            objEntry.Maxlength = 8;
                        }
                        else
                        {
                            objEntry.Maxlength = 16;
                        }

                        MainFormLayout.Children.Add(objEntry);

                        // The length, width and acre fields get their own float handler, distinct
                        // from the one other float fields use, so that changes to them can be
                        // dealt with separately.
                        if (item.Name.ToLower() == "LENGTH_FT".ToLower() || item.Name.ToLower() == "WIDTH_FT".ToLower()
                            || item.Name.ToLower() == "width_meters".ToLower() || item.Name.ToLower() == "length_meters".ToLower()
                            || item.Name.ToLower() == AppSetting.Field.ACRES.ToLower())
                        {
                            objEntry.TextChanged += OnEntry_FloatTypeChanged;
                        }
                        else
                        {
                            objEntry.TextChanged += OnEntry_FloatTypeChangedAlt;
                        }
                    }
                }

                // Cleared at the end of each pass; both are computed again at the top of the next
                // field.
                fieldID = null; fieldName = null;
            }

            // In view mode, the whole form is disabled and filled from the attributes dictionary,
            // which must hold the selected feature layer under "SelectedFeatureLayer".
            if (Featuresmode == FeaturesMode.Information.ToString())
            {
                SelectedFeatureLayer = ObjAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer;

                MainFormStackLayout.IsEnabled = false;
                // For storm drains, EdittableFlag comes from TechSdDelete and the current
                // symbology value is kept. For other locations, it is set to true only when
                // TechAllowDelete is on, and is otherwise left unchanged.
                if (NewLocationType == NewLocationType.StormDrainLocation)
                {
                   EdittableFlag = AppSetting.TechSdDelete;
                   SymbologyCheck = ObjAttributesValueDictionary[AppSetting.Field.SymbologyCamel].ToString();
                }


                if (NewLocationType != NewLocationType.StormDrainLocation)
                {
                    if(AppSetting.TechAllowDelete == true)
                    {
                        EdittableFlag = true;
                    }
                }

                
                
                BindInformationDataToForm(ObjAttributesValueDictionary, false);
            }
            else
            {
                // In create and edit modes, each control added above is passed to
                // Common.AddOrUpdateControl before any prefill is applied.
                foreach (var item in MainFormLayout.Children)
                {
                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(item);
                }

                ApplyPrefillData(MainFormLayout);

                // When a pending submission holds saved attributes, the page waits 700 ms, then
                // restores its images and image count and binds those values into the editable
                // form.
                if (FeaturesSubmitModel.FeatureAtteributesDictionary != null && FeaturesSubmitModel.FeatureAtteributesDictionary.Count > 0)
                {
                    await Task.Delay(700);
                    ObjImageStreamDictionaryLis = FeaturesSubmitModel.FeatureImageStreamDictionaryList;
                    ObjImageFilePath = FeaturesSubmitModel.FeatureImageStream;
                    SetImageCount();
                    BindInformationDataToForm(FeaturesSubmitModel.FeatureAtteributesDictionary, true);
                }
            }
            addNewLocationViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            // Any failure during the build is reported to App Center Crashes and IsBusy is
            // cleared. No alert is shown and the page is not popped, so any controls built before
            // the failure stay on the form.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

            addNewLocationViewModel.IsBusy = false;
        }
    }
}
