/*
 * Builds the add-location form at run time from the named feature layer's field schema and the
 * popup settings in the current web map, appending one control per visible field to
 * mainFormLayout. The popup settings decide which fields get a control, whether each control is
 * enabled, its label and its date format. The field's type and name pick the control: a
 * multi-choice list, a picker, a switch table, an editor, an entry or a date-time picker. Each
 * control gets a ClassId string made from the field's name, type, nullability and editability, and
 * picker codes are kept in a list that is also copied into Common.ObjPickerHelperList. Once the
 * controls are built, Information mode works out the edit flag and binds the stored attributes,
 * while Create mode registers the controls, applies prefill data and restores any earlier unsent
 * submission.
 */
namespace FieldSeeker.Views.AddLocation;

using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Symbology;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using static FieldSeekerMAUI.Constants.AppConstant;
using DateTime = System.DateTime;

public partial class AddNewNonFieldseekerLocation : ContentPage
{
    /// <summary>
    /// Sets the busy flag, loads the layer's fields and popup definition, and stops with an alert
    /// and a page pop if the layer is missing, has no fields, or has no popup definition. Otherwise
    /// it builds the controls and then loads data for the current mode. Any exception is logged
    /// with Crashes.TrackError and swallowed, so the form keeps whatever controls were added before
    /// the failure.
    /// </summary>
    private async Task GenerateDynamicControls()
	{
        // A new recognizer is made on each call.
        this.dateLabelTapGestureRecognizer = new TapGestureRecognizer();
        this.addNewLocationViewModel.IsBusy = true;
        ObservableCollection<string>? dynamicFields = null;
        CustomEditor? objCustomEditor = null;
        CustomEntryField? objEntryField = null;
        CustomDateTimePicker? objCustomDatePicker = null;
        List<PopupField>? listPopupFiels = null;
        // The helper list is replaced on each call, so picker entries from an earlier build are
        // dropped. mainFormLayout, objMultiSelectList and the multi-value selection lists are not
        // cleared here.
        this.objPickerHelperList = new List<PickerHelper>();
        try
        {
            PickerHelper? objPicker;
            // A null result means the layer was not found in the web map. An empty list is handled
            // separately in the final else branch below.
            var fields = await Common.GetFieldsByLayerName(this.layerName, WebMapModel.Webmap);
            
            if(fields is null)
            {
                // The alert and the pop are queued on the UI thread and neither is awaited, so the
                // page is popped without waiting for the alert to be dismissed. This method goes
                // on at once to clear the busy flag and reach its end.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Info!", this.layerName + "  feature layer doesn't exist", "OK");
                    this.Navigation.PopAsync();
                });
                this.addNewLocationViewModel.IsBusy = false;
            }
            else if(fields.Count > 0)
            {
                // Fields are only shown when the layer has popup settings in the web map, because
                // visibility, editability and labels all come from them.
                var objPopupDefination = await Common.GetLayerPopupDefinationByName(this.layerName, WebMapModel.Webmap);
                if(objPopupDefination is null)
                {
                    // Same queued alert and pop as above, here for a layer without popup settings.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        this.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                        this.Navigation.PopAsync();
                    });
                    this.addNewLocationViewModel.IsBusy = false;
                }
                else
                {
                    // Each control is appended to the layout in loop order, so DisplayIndex sets
                    // the order of the controls on screen.
                    fields = fields.OrderBy(x => x.DisplayIndex).ToList();
                    foreach (var item in fields)
                    {
                        var fieldType = item.FieldType;
                        // Example: a non-nullable Text field STATUS that the popup marks editable
                        // yields "STATUS-Text-False" here and "STATUS-Text-False-True" after the
                        // editable flag is added below. This string is the ClassId of the field's
                        // control and the PickerType of its picker entries.
                        var selectionBehaviour = item.Name.ToString() + "-" + fieldType.ToString() + "-" + item.IsNullable.ToString();
                        var isVisible = false;
                        var isEditable = true;
                        
                        // If the popup definition lists no fields, isVisible stays false for every
                        // field, so no control is built for any of them.
                        if (objPopupDefination is not null && objPopupDefination.Fields.Count > 0)
                        {
                            // Only the first popup field whose FieldName equals the schema name is
                            // used. A field with no match is treated as hidden and not editable.
                            listPopupFiels = objPopupDefination.Fields.ToList().Where(b => b.FieldName == item.Name).ToList();
                            isVisible = (listPopupFiels.Count > 0) ? listPopupFiels[0].IsVisible : false;
                            isEditable = (listPopupFiels.Count > 0) ? listPopupFiels[0].IsEditable : false;
                            selectionBehaviour = selectionBehaviour + "-" + isEditable.ToString();
                            // The date format is created earlier in the same iteration than the
                            // date control built below, which reads EsriDateFormat.TimeFormatType.
                            if (fieldType.ToString() == FieldType.Date.ToString() && listPopupFiels.Count > 0)
                            {
                                if (listPopupFiels[0] is not null)
                                {
                                    EsriDateFormat.CreateDateFormat(listPopupFiels[0].Format?.DateFormat.ToString());
                                }
                                else
                                {
                                    EsriDateFormat.CreateDateFormat("ShortDate");
                                }
                            }
                        }

                        var isNullType = item.IsNullable;
                        var fieldLength = item.Length;
                        // The popup label is used when the field has a popup match; otherwise the
                        // schema alias is used.
                        var fieldAlias = listPopupFiels?.Count > 0 ? listPopupFiels[0]?.Label : item.Alias;
                        var domain = item.Domain;
                        // The fieldtech field is forced editable. The editable flag is already
                        // inside selectionBehaviour at this point, so its ClassId keeps the
                        // popup's value while its picker is enabled.
                        if (item.Name.ToLower() == "fieldtech")
                        {
                            this.IsVisible = true;
                            isEditable = true;
                        }

                        // Hidden fields and the object-ID field get no control.
                        if (!isVisible || (fieldType == FieldType.OID))
                        {
                            continue;
                        }

                        // A trailing asterisk marks a required field in its label or placeholder,
                        // e.g. "Status" becomes "Status*".
                        if (!isNullType)
                        {
                            fieldAlias = fieldAlias + "*";
                        }

                        // SITECOND, ACTIONTAKEN, RODENTEVIDENCE and FOODSOURCE follow one pattern,
                        // and only when the field is nullable. The field length is saved to a page
                        // property, the coded values become a multi-choice list, and the stored
                        // value is parsed into a selection list. The cast needs a coded-value
                        // domain; any other domain, or none, throws and ends the whole build
                        // through the catch.
                        if (isNullType && item.Name == "SITECOND")
                        {
                            this.SiteConditionItemLength = item.Length;
                            CodedValueDomain codedDomainConditions = (CodedValueDomain)item.Domain;
                            IReadOnlyList<CodedValue> listSiteCondition = codedDomainConditions.CodedValues;
                            // When SortDomainValue is set, options are ordered by display name;
                            // otherwise the domain's own order is kept.
                            if (AppSetting.SortDomainValue == true)
                            {
                                listSiteCondition = codedDomainConditions.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            List<string> siteConditions = new List<string>();
                            foreach (var codedValConditon in listSiteCondition)
                            {
                                siteConditions.Add(codedValConditon.Name.ToString());
                            }

                            // The list shows coded-value names, while the selection list below
                            // holds codes.
                            var listViewSiteCondition = new MultiOption("Select Conditions", siteConditions, null!);
                            listViewSiteCondition.ClassId = selectionBehaviour;
                            listViewSiteCondition.MultiOptionSelect += this.SiteConditionMultiOptionSelect;

                            // Pre-selection follows coded-value order, not the order in the stored
                            // value. Example: stored "3| 1" and codes 1, 2, 3 gives
                            // SiteConditionList "1", "3". Codes already in the list are not added
                            // again, and codes missing from the domain are ignored.
                            foreach (var codedValCondition in listSiteCondition)
                            {
                                if (this.objAttributesValueDictionary.Keys.Contains("SITECOND") && this.objAttributesValueDictionary["SITECOND"] is not null)
                                {
                                    //// The column can hold several values, e.g. 1|2|3, so each value is checked on its own
                                    foreach (var splitedCondition in this.objAttributesValueDictionary["SITECOND"].ToString().Split('|'))
                                    {
                                        if (splitedCondition.Trim().ToString() == codedValCondition.Code.ToString() && !this.SiteConditionList.Contains(splitedCondition.Trim()))
                                        {
                                            this.SiteConditionList.Add(splitedCondition.Trim());
                                        }
                                    }

                                }
                            }

                            // The control is added only after its selection list is filled.
                            this.mainFormLayout.Children.Add(listViewSiteCondition);
                        }
                        else if (isNullType && item.Name == "ACTIONTAKEN")
                        {
                            // Same pattern as SITECOND, filling ActiontakenList from the stored
                            // ACTIONTAKEN value.
                            this.ActiontakenItemLength = item.Length;
                            CodedValueDomain codedDomainAction = (CodedValueDomain)item.Domain;
                            IReadOnlyList<CodedValue> listActiontaken = codedDomainAction.CodedValues;
                            if (AppSetting.SortDomainValue == true)
                            {
                                listActiontaken = codedDomainAction.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            List<string> actiontaken = new List<string>();
                            foreach (var itm in listActiontaken)
                            {
                                actiontaken.Add(itm.Name.ToString());
                            }

                            var listViewActiontaken = new MultiOption("Select Action", actiontaken, null!);
                            listViewActiontaken.ClassId = selectionBehaviour;
                            listViewActiontaken.MultiOptionSelect += this.ActionTakenMultiOptionSelect;

                            foreach (var actionCode in listActiontaken)
                            {
                                if (this.objAttributesValueDictionary.Keys.Contains("ACTIONTAKEN") && this.objAttributesValueDictionary["ACTIONTAKEN"] is not null)
                                {
                                    //// The column can hold several values, e.g. 1|2|3, so each value is checked on its own
                                    foreach (var splitedActionTaken in this.objAttributesValueDictionary["ACTIONTAKEN"].ToString().Split('|'))
                                    {
                                        if (splitedActionTaken.Trim().ToString() == actionCode.Code.ToString() && !this.ActiontakenList.Contains(splitedActionTaken.Trim()))
                                        {
                                            this.ActiontakenList.Add(splitedActionTaken.Trim());
                                        }
                                    }

                                }
                            }

                            this.mainFormLayout.Children.Add(listViewActiontaken);
                        }
                        else if (isNullType && item.Name == "RODENTEVIDENCE")
                        {
                            // Same pattern, filling RodentEvidenceList from the stored
                            // RODENTEVIDENCE value.
                            this.RodentEvidenceItemLength = item.Length;
                            CodedValueDomain codedDomainRodent = (CodedValueDomain)item.Domain;
                            IReadOnlyList<CodedValue> listRodentEvidence = codedDomainRodent.CodedValues;
                            if (AppSetting.SortDomainValue == true)
                            {
                                listRodentEvidence = codedDomainRodent.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            List<string> rodentEvidence = new List<string>();
                            foreach (var resCode in listRodentEvidence)
                            {
                                rodentEvidence.Add(resCode.Name.ToString());
                            }

                            var listViewRodentEvidence = new MultiOption("Select RodentEvidence", rodentEvidence, null!);
                            listViewRodentEvidence.ClassId = selectionBehaviour;
                            listViewRodentEvidence.MultiOptionSelect += this.RodentEvidenceMultiOptionSelect;

                            foreach (var rodentKey in listRodentEvidence)
                            {
                                if (this.objAttributesValueDictionary.Keys.Contains("RODENTEVIDENCE") && this.objAttributesValueDictionary["RODENTEVIDENCE"] is not null)
                                {
                                    //// The column can hold several values, e.g. 1|2|3, so each value is checked on its own
                                    foreach (var splitedRodontEvidence in this.objAttributesValueDictionary["RODENTEVIDENCE"].ToString().Split('|'))
                                    {
                                        if (splitedRodontEvidence.Trim().ToString() == rodentKey.Code.ToString() && !this.RodentEvidenceList.Contains(splitedRodontEvidence.Trim()))
                                        {
                                            this.RodentEvidenceList.Add(splitedRodontEvidence.Trim());
                                        }
                                    }

                                }
                            }

                            this.mainFormLayout.Children.Add(listViewRodentEvidence);
                        }
                        else if (isNullType && item.Name == "FOODSOURCE")
                        {
                            // Same pattern, filling FoodSourceList from the stored FOODSOURCE
                            // value.
                            this.FoodSourceItemLength = item.Length;
                            CodedValueDomain codedDomainfoodSource = (CodedValueDomain)item.Domain;
                            IReadOnlyList<CodedValue> listFoodSource = codedDomainfoodSource.CodedValues;
                            if (AppSetting.SortDomainValue == true)
                            {
                                listFoodSource = codedDomainfoodSource.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            List<string> foodSources = new List<string>();
                            foreach (var foodSourceCode in listFoodSource)
                            {
                                foodSources.Add(foodSourceCode.Name.ToString());
                            }

                            var listViewFoodSource = new MultiOption("Select FoodSource", foodSources, null!);
                            listViewFoodSource.ClassId = selectionBehaviour;
                            listViewFoodSource.MultiOptionSelect += this.FoodSourceConditionMultiOptionSelect;

                            foreach (var foodSourceKey in listFoodSource)
                            {
                                if (this.objAttributesValueDictionary.Keys.Contains("FOODSOURCE") && this.objAttributesValueDictionary["FOODSOURCE"] is not null)
                                {
                                    //// The column can hold several values, e.g. 1|2|3, so each value is checked on its own
                                    foreach (var splitedFoodSource in this.objAttributesValueDictionary["FOODSOURCE"].ToString().Split('|'))
                                    {
                                        if (splitedFoodSource.Trim().ToString() == foodSourceKey.Code.ToString() && !this.FoodSourceList.Contains(splitedFoodSource.Trim()))
                                        {
                                            this.FoodSourceList.Add(splitedFoodSource.Trim());
                                        }
                                    }

                                }
                            }

                            this.mainFormLayout.Children.Add(listViewFoodSource);
                        }
                        else if (item.Name.ToLower() == "fieldtech")
                        {
                            // The picker options for fieldtech come from Common.GetFieldList
                            // rather than from a domain.
                            var objTechnicianList = await Common.GetFieldList();
                            dynamicFields = new ObservableCollection<string>();
                            var alisaName = fieldAlias.ToLower();
                            // The alias is lowercased, then its first letter and any character
                            // after a period and whitespace are uppercased. Example: "FIELD TECH.
                            // NAME" becomes "Field tech. Name".
                            Regex reg = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            var finalFieldAlias = reg.Replace(alisaName, s => s.Value.ToUpper());
                            dynamicFields.Add("Select " + finalFieldAlias);
                            // For technicians, the code and the value of each picker entry are
                            // both the technician's name.
                            foreach (var itm in objTechnicianList)
                            {
                                dynamicFields.Add(itm.NAME);
                                objPicker = new PickerHelper();
                                objPicker.PickerType = selectionBehaviour;
                                objPicker.PickerCode = itm.NAME.ToString();
                                objPicker.PickerValue = itm.NAME.ToString();
                                this.objPickerHelperList.Add(objPicker);
                            }

                            var objPickcer = new CustomPicker();
                            objPickcer.SelectionChanged += this.ObjPicker_SelectedIndexChanged1;
                            objPickcer.Items = dynamicFields;
                            objPickcer.ClassId = selectionBehaviour;
                            objPickcer.Placeholder = "Select " + finalFieldAlias;
                            objPickcer.isEnabled = isEditable;
                            // Index 0 is the "Select ..." prompt, so a matching technician is at
                            // index 1 or higher, and IndexOf gives -1 when AppSetting.FieldTech is
                            // not in the list. The selection handler is attached before this
                            // preset, whereas the coded-domain picker below attaches its handler
                            // after its presets.
                            objPickcer.SelectedIndex = (objPickcer.Items).ToList().IndexOf(AppSetting.FieldTech!);
                            this.mainFormLayout.Children.Add(objPickcer);
                        }
                        else if (domain is not null)
                        {
                            dynamicFields = new ObservableCollection<string>();
                            // Any domain that is not a coded-value domain makes this cast throw,
                            // which ends the build through the catch.
                            var codedDomain = (CodedValueDomain)item.Domain;
                            var codedValues = codedDomain.CodedValues.ToList();
                            if (AppSetting.SortDomainValue == true)
                            {
                                codedValues = codedDomain.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            if (codedValues is not null)
                            {
                                // Only a field with this exact name gets a table of switches
                                // instead of a picker.
                                if (item.Name == "RequiredFieldNameOfMultiSelect")
                                {
                                    // Each option gets 45 units of height; for example, 4 coded
                                    // values give a table 180 high.
                                    int newHeight = codedValues.Count * 45;

                                    MultiSelectOption? multiselect = null;
                                    var tableView = new TableView { ClassId = item.Name, HeightRequest = newHeight, RowHeight = 30 };
                                    var tableSection = new TableSection();
                                    foreach (var res in codedValues)
                                    {
                                        multiselect = new MultiSelectOption();
                                        multiselect.Name = res.Code.ToString();
                                        multiselect.Category = item.Name;
                                        // One MultiSelectOption per code, tagged with the field
                                        // name, is appended to the page-wide objMultiSelectList.
                                        this.objMultiSelectList.Add(multiselect);
                                        var cell = new SwitchCell { Text = res.Code.ToString(), On = false };
                                        cell.ClassId = selectionBehaviour;
                                        cell.IsEnabled = isEditable;
                                        cell.OnChanged += this.Cell_OnChanged;
                                        tableSection.Add(cell);
                                    }

                                    tableView.Root.Add(tableSection);
                                    this.mainFormLayout.Children.Add(tableView);
                                    // An entry carrying the same ClassId is added after the switch
                                    // table.
                                    this.mainFormLayout.Children.Add(Common.CreateEntry(selectionBehaviour, false, false, null, null));
                                }
                                else
                                {
                                    CustomPicker? objPickcer = null;
                                    var alisaName = fieldAlias.ToLower();
                                    Regex reg = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                                    var finalFieldAlias = reg.Replace(alisaName, s => s.Value.ToUpper());
                                    // The prompt item takes index 0, so coded value n in
                                    // codedValues is at index n + 1 in Items.
                                    dynamicFields.Add("Select " + finalFieldAlias);
                                    foreach (var res in codedValues)
                                    {
                                        dynamicFields.Add(res.Name.ToString());
                                        // These entries link each display name back to its domain
                                        // code for this field's ClassId.
                                        objPicker = new PickerHelper();
                                        objPicker.PickerType = selectionBehaviour;
                                        objPicker.PickerCode = res.Code.ToString();
                                        objPicker.PickerValue = res.Name.ToString();
                                        this.objPickerHelperList.Add(objPicker);
                                    }

                                    objPickcer = new CustomPicker();
                                    objPickcer.Items = dynamicFields;
                                    objPickcer.isEnabled = isEditable;
                                    objPickcer.ClassId = selectionBehaviour;
                                    objPickcer.Placeholder = "Select " + finalFieldAlias;
                                    this.mainFormLayout.Children.Add(objPickcer);
                                    // For the Active field, the option whose code is "1" is
                                    // preselected when such a code exists.
                                    if (item.Name.ToLower() == AppSetting.Field.ActiveInUpperCase.ToLower())
                                    {
                                        var codeAssignedStatus = codedValues.ToList().Where(x => x.Code.ToString() == "1").ToList();

                                        if (codeAssignedStatus is not null && codeAssignedStatus.Count > 0)
                                        {
                                            objPickcer.SelectedIndex = objPickcer.Items.IndexOf(codeAssignedStatus[0].Name.ToString());
                                        }
                                    }
                                    else if (item.Name.ToLower() == AppSetting.Field.Symbology.ToLower())
                                    {
                                        // For the Symbology field, the option whose code matches
                                        // AppSetting.Field.ActionInUpperCase, ignoring case, is
                                        // preselected.
                                        var codeAssignedStatus = codedValues.ToList().Where(x => x.Code.ToString().ToLower() == AppSetting.Field.ActionInUpperCase.ToLower()).ToList();
                                        if (codeAssignedStatus is not null && codeAssignedStatus.Count > 0)
                                        {
                                            objPickcer.SelectedIndex = objPickcer.Items.IndexOf(codeAssignedStatus[0].Name);
                                        }
                                    }

                                    //// Default status is Assigned
                                    if (item.Name.ToLower() == AppSetting.Field.Status.ToLower())
                                    {
                                        // This check is separate from the Active and Symbology
                                        // chain above. For the Status field, the option whose code
                                        // is "assigned", ignoring case, is preselected.
                                        var statuskey = codedValues.ToList().Where(x => x.Code.ToString().ToLower() == "Assigned".ToLower()).ToList();
                                        if (statuskey is not null && statuskey.Count > 0)
                                        {
                                            objPickcer.SelectedIndex = objPickcer.Items.IndexOf(statuskey[0].Name);
                                        }
                                    }

                                    // The handler is attached after the default selections are
                                    // made.
                                    objPickcer.SelectionChanged += this.ObjPicker_SelectedIndexChanged;
                                }
                            }
                        }
                        else if (fieldType.ToString() == FieldType.Text.ToString())
                        {
                            // These named text fields get a multi-line editor with no length limit
                            // set; all other text fields get a single-line entry.
                            if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                objCustomEditor = new CustomEditor();
                                objCustomEditor.Placeholder = fieldAlias;
                                objCustomEditor.isEnabled = isEditable;
                                objCustomEditor.ClassId = selectionBehaviour;
                                objCustomEditor.TextChanged += this.ObjEditor_TextChanged;
                                this.mainFormLayout.Children.Add(objCustomEditor);
                            }
                            else
                            {
                                objEntryField = new CustomEntryField();
                                objEntryField.ClassId = selectionBehaviour;
                                objEntryField.isEnabled = isEditable;
                                // The entry's maximum length is the field's schema length.
                                objEntryField.Maxlength = fieldLength;
                                objEntryField.Placeholder = fieldAlias;
                                objEntryField.TextChanged += this.ObjEntry_TextChanged;
                                if (item.Name == AppSetting.Field.AssignedTech)
                                {
                                    // The assigned-technician entry is always disabled, whatever
                                    // the popup says.
                                    objEntryField.isEnabled = false;
                                }

                                this.mainFormLayout.Children.Add(objEntryField);
                                // In Create mode the create-user entry is prefilled with the
                                // signed-in user's name, after the entry is added and its handler
                                // attached.
                                if (this.featuresmode == FeaturesMode.Create.ToString() && item.Name == AppSetting.Field.CreateUser)
                                {
                                    objEntryField.Text = Helpers.LoggedUser.UserName;
                                }
                            }
                        }
                        else if (fieldType.ToString() == FieldType.Date.ToString())
                        {
                            // In Information mode, every date field sets these two flags again.
                            if (this.featuresmode == FeaturesMode.Information.ToString())
                            {
                                this.IsFirstTime = true;
                                this.IsAvailableInInfoMode = true;
                            }

                            // The start and end pickers are kept in page properties so their date
                            // and time handlers can use them later. When the popup's format
                            // includes time, the last argument is true and the time is preset to
                            // the current time of day.
                            if (item.Name == AppSetting.Field.StartDateTimeKey)
                            {
                                DateTime dateTime = DateTime.Now;
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    this.StartDateTimePicker = Common.CreateCustomDateTimePicker(selectionBehaviour, isEditable!, true, null, null, true);
                                    this.StartDateTimePicker.TimeValue = dateTime.TimeOfDay;
                                }
                                else
                                {
                                    this.StartDateTimePicker = Common.CreateCustomDateTimePicker(selectionBehaviour, isEditable!, true, null, null, false);
                                }

                                this.StartDateTimePicker.PlaceholdervValue = fieldAlias;
                                this.StartDateTimePicker.OnDateSelect += this.StartDatePicker_DateChanged;
                                this.StartDateTimePicker.OnTimePropertyChanged += this.StartTimePicker_PropertyChanged;
                                this.StartDateTimePicker.IsDateTimeGridVisible = true;
                                this.StartDateTimePicker.IsDateLabelFrameVisible = false;
                                this.StartDateTimePicker.isEnabled = isEditable;
                                this.mainFormLayout.Children.Add(this.StartDateTimePicker);
                            }
                            else if (item.Name == AppSetting.Field.ENDDATETIME)
                            {
                                // The end picker follows the same steps as the start picker, with
                                // its own handlers.
                                DateTime dateTime = DateTime.Now;
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    this.EndDateTimePicker = Common.CreateCustomDateTimePicker(selectionBehaviour, isEditable!, true, null, null, true);
                                    this.EndDateTimePicker.TimeValue = dateTime.TimeOfDay;
                                }
                                else
                                {
                                    this.EndDateTimePicker = Common.CreateCustomDateTimePicker(selectionBehaviour, isEditable!, true, null, null, false);
                                }

                                this.EndDateTimePicker.PlaceholdervValue = fieldAlias;
                                this.EndDateTimePicker.OnDateSelect += this.EndDatePicker_DateChanged;
                                this.EndDateTimePicker.IsDateTimeGridVisible = true;
                                this.EndDateTimePicker.IsDateLabelFrameVisible = false;
                                this.EndDateTimePicker.OnTimePropertyChanged += this.EndTimePicker_PropertyChanged;
                                this.EndDateTimePicker.isEnabled = isEditable;
                                this.mainFormLayout.Children.Add(this.EndDateTimePicker);
                            }
                            else
                            {
                                DateTime dateTime = DateTime.Now;
                                // Other date fields get a picker made with the last argument
                                // false, and their date-time grid is hidden.
                                objCustomDatePicker = Common.CreateCustomDateTimePicker(selectionBehaviour, isEditable!, true, null, null, false);
                                objCustomDatePicker.PlaceholdervValue = fieldAlias;
                                this.mainFormLayout.Children.Add(objCustomDatePicker);
                                objCustomDatePicker.OnDateSelect += this.ObjDatePicker_DateSelected;
                                objCustomDatePicker.IsDateTimeGridVisible = false;
                                objCustomDatePicker.OnTimePropertyChanged += this.Time_PropertyChanged;
                                objCustomDatePicker.isEnabled = isEditable;
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    // When the popup's format includes time, the time is preset to
                                    // now.
                                    objCustomDatePicker.TimeValue = dateTime.TimeOfDay;
                                }


                                if (item.Name == AppSetting.Field.NEXTACTIONDATESCHEDULED)
                                {
                                    // The next-action date is the only other date field that shows
                                    // the date-time grid.
                                    objCustomDatePicker.IsDateTimeGridVisible = true;
                                    objCustomDatePicker.IsDateLabelFrameVisible = false;
                                }
                            }
                        }
                        else if ((fieldType.ToString() == FieldType.Int16.ToString()) || (fieldType.ToString() == FieldType.Int32.ToString()))
                        {
                            // Integer fields use a numeric keyboard. The two widths differ only in
                            // Maxlength and in which TextChanged handler is attached.
                            objEntryField = new CustomEntryField();
                            objEntryField.ClassId = selectionBehaviour;
                            objEntryField.isEnabled = isEditable;
                            objEntryField.Placeholder = fieldAlias;
                            objEntryField.KeyboardType = Keyboard.Numeric;
                            if (fieldType.ToString() == FieldType.Int16.ToString())
                            {
                                objEntryField.Maxlength = short.MaxValue;
                                objEntryField.TextChanged += this.OnEntry_16TypeChanged;
                            }
                            else
                            {
                                objEntryField.Maxlength = int.MaxValue;
                                objEntryField.TextChanged += this.OnEntry_32TypeChanged;
                            }

                            this.mainFormLayout.Children.Add(objEntryField);
                        }
                        else if ((fieldType.ToString() == FieldType.Float32.ToString()) || (fieldType.ToString() == FieldType.Float64.ToString()))
                        {
                            // Float32 entries are limited to 8 characters and Float64 entries to
                            // 16.
                            objEntryField = new CustomEntryField();
                            objEntryField.ClassId = selectionBehaviour;
                            objEntryField.isEnabled = isEditable;
                            objEntryField.Placeholder = fieldAlias;
                            objEntryField.KeyboardType = Keyboard.Numeric;
                            if (fieldType.ToString() == FieldType.Float32.ToString())
                            {
                                objEntryField.Maxlength = 8;
                            }
                            else
                            {
                                objEntryField.Maxlength = 16;
                            }

                            if (item.Name.ToLower() == "AVETEMP".ToLower() || item.Name.ToLower() == "WINDSPEED".ToLower()
                                 || item.Name.ToLower() == "RAINGAUGE".ToLower() || item.Name.ToLower() == "MANHOURS".ToLower() 
                                 || item.Name.ToLower() == "LENGTH_FT".ToLower() || item.Name.ToLower() == "WIDTH_FT".ToLower() 
                                 || item.Name.ToLower() == AppSetting.Field.ACRES.ToLower())
                            {
                                // Only these named float fields, plus the acres field, get a
                                // TextChanged handler; other float entries get none here.
                                objEntryField.TextChanged += this.OnEntry_FloatTypeChanged;
                            }

                            this.mainFormLayout.Children.Add(objEntryField);
                        }
                    }

                    //// Added to reset picklist domains
                    FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = this.objPickerHelperList;
                    // Information mode loads an existing feature's attributes, which the caller
                    // must put in objAttributesValueDictionary, including the feature layer under
                    // "SelectedFeatureLayer".
                    if (this.featuresmode == FeaturesMode.Information.ToString())
                    {
                        // The indexer throws when the "SelectedFeatureLayer" key is missing, which
                        // is caught by the handler below, so binding is skipped.
                        this.selectedFeatureLayer = (this.objAttributesValueDictionary["SelectedFeatureLayer"] as FeatureLayer)!;
                        if (this.objAttributesValueDictionary is not null && this.objAttributesValueDictionary.ContainsKey("last_edited_date") && this.objAttributesValueDictionary.ContainsKey("last_edited_user") && this.objAttributesValueDictionary["last_edited_date"] is not null && this.objAttributesValueDictionary["last_edited_user"] is not null)
                        {
                            DateTime yourDate, editdate;
                            yourDate = DateTime.Now;
                            // DateTimeOffset.DateTime gives the clock time with an unspecified
                            // kind, and ToLocalTime treats that time as UTC. Example: 23:30 with a
                            // zero offset becomes 18:30 in a zone five hours behind UTC.
                            editdate = ((DateTimeOffset)this.objAttributesValueDictionary["last_edited_date"]).DateTime;
                            editdate = editdate.ToLocalTime();
                            // Both dates are cut to midnight, so the comparison is by calendar day
                            // only.
                            yourDate = new DateTime(yourDate.Year, yourDate.Month, yourDate.Day);
                            editdate = new DateTime(editdate.Year, editdate.Month, editdate.Day);
                            var compareResult = (DateTime.Compare(yourDate, editdate));

                            var editedBy = this.objAttributesValueDictionary["last_edited_user"].ToString();
                            // The edit flag is set only when the signed-in user made the last edit
                            // today. A false result never clears a flag that is already set.
                            if ((compareResult == 0) && (editedBy == Helpers.LoggedUser.UserName))
                            {
                                this.EdittableFlag = true;
                            }
                        }

                        if (NewLocationType != NewLocationType.StormDrainLocation)
                        {
                            // For any location type other than storm drain, the flag is
                            // overwritten with AppSetting.TechAllowDelete, so the same-day rule
                            // only lasts for storm drain locations.
                            this.EdittableFlag = AppSetting.TechAllowDelete;
                        }

                        // The stored attributes are bound after a 500 ms wait, with false as the
                        // second argument.
                        await Task.Delay(500);
                        this.BindInformationDataToForm(this.objAttributesValueDictionary, false);
                    }
                    else if (this.featuresmode == FeaturesMode.Create.ToString())
                    {
                        foreach (var item in this.mainFormLayout.Children)
                        {
                            // Every control in the layout is passed to Common.AddOrUpdateControl
                            // before prefill and binding.
                            FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(item);
                        }

                        if (this.objAttributesValueDictionary.ContainsKey(AppSetting.Field.Unit) && this.objAttributesValueDictionary[AppSetting.Field.Unit] is not null)
                        {
                            // The stored unit value, when present, is kept in lenth_Unit.
                            this.lenth_Unit = this.objAttributesValueDictionary[AppSetting.Field.Unit].ToString()!;
                        }

                        // Prefill is applied to the layout after the controls are registered.
                        this.ApplyPrefillData(this.mainFormLayout);

                        // Update details from create mode
                        if (FeaturesSubmitModel.FeatureAtteributesDictionary is not null && FeaturesSubmitModel.FeatureAtteributesDictionary.Count > 0)
                        {
                            // After a 200 ms wait, a saved submission from FeaturesSubmitModel is
                            // restored: images first, then the image count, then the attributes,
                            // bound with true.
                            await Task.Delay(200);
                            this.objImageStreamDictionaryLis = FeaturesSubmitModel.FeatureImageStreamDictionaryList;
                            this.objImageFilePath = FeaturesSubmitModel.FeatureImageStream;
                            this.SetImageCount();
                            this.BindInformationDataToForm(FeaturesSubmitModel.FeatureAtteributesDictionary, true);
                        }
                    }
                }
            }
            else
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    this.DisplayAlert("Info!", this.layerName + "  feature layer doesn't have any editable attributes", "OK");
                    this.Navigation.PopAsync();
                });
                this.addNewLocationViewModel.IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            // The failure is logged and not rethrown, so callers get a completed task even when
            // building failed part-way.
            Crashes.TrackError(ex);
        }

        // The busy flag is cleared on every path, including the early-exit branches that already
        // cleared it.
        this.addNewLocationViewModel.IsBusy = false;
    }
}
