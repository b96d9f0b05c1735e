/*
 * Builds the QA mosquito inspection form at runtime from the web map's field list and popup
 * definition for the QA mosquito inspection layer. InitMethod loads the layer fields and walks the
 * popup fields in popup order. For each one that is visible and not a Guid, it adds a control to
 * MainFormLayout, chosen by field name, domain and field type: a technician picker, multi-option
 * lists for pipe-separated coded-value fields, coded-value pickers, text entries or editors,
 * date-time pickers, or numeric entries. Each control's ClassId encodes the field's name, type,
 * nullability and editability, and coded-value pickers record code/name pairs in
 * ObjPickerHelperList, which is then published to the shared static list. After the form is built
 * it is either prefilled, or disabled and bound to ObjAttributesValueDictionary, depending on
 * IsInfoMode.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Constants;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ValidationBehavior;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Views.RecordActvity;

public partial class QAMosquitoInspection : ContentPage
{
    /// <summary>
    /// Declared async void, so callers cannot await it or see its exceptions; failures are caught
    /// below and sent to Crashes.TrackError. Every exit path, including the three early returns and
    /// the catch, sets qaMosquitoInspectionViewModel.IsBusy to false, so any new return added here
    /// must do the same. Controls are appended to MainFormLayout as each field is processed, so the
    /// on-screen order is the order of the popup definition's fields.
    /// </summary>
    private async void InitMethod()
    {
        try
        {
            var _redcolor = Colors.Red;
            Color _bgcolor;
            if (!IsInfoMode)
            {
                _bgcolor = Colors.Transparent;
            }

            // Each run replaces whatever recognizer DateLabelTapGestureRecognizer held before;
            // this method does not attach it to any view.
            DateLabelTapGestureRecognizer = new TapGestureRecognizer();


            // Reassigned for every field to hold the popup entries whose FieldName matches that
            // field; the label, visibility and editability all come from its first entry.
            List<Esri.ArcGISRuntime.Mapping.Popups.PopupField> objPopupFieldList;
            ObservableCollection<string> objItemSourceList;

            // Declared outside the field loop so the most recent multi-line editor stays reachable
            // on later iterations; the technician picker branch unfocuses it before adding itself.
            CustomEditor objEditor = null;
            CustomEntryField objEntryField = null;

            // using webmap
            var _lstWebmapFeils = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(AppSetting.Layers.QAMosquitoInspection, WebMapModel.Webmap);
            // A null result means the layer is not in the web map; that case falls to the outer
            // else, which alerts, pops the page and stops.
            if (_lstWebmapFeils != null)
            {
                // A layer with zero fields is treated separately from a missing layer and gets its
                // own "no editable attributes" alert and pop.
                if (_lstWebmapFeils.Count > 0)
                {
                    // The popup definition drives field order, visibility, editability, labels and
                    // date formats; without it no form is built, so the page shows an alert and
                    // navigates back.
                    var ObjPopupDefination = await FieldSeekerMAUI.Helpers.Common.GetLayerPopupDefinationByName(AppSetting.Layers.QAMosquitoInspection, WebMapModel.Webmap);
                    if (ObjPopupDefination == null)
                    {
                        // The alert and the pop are posted to the main thread and neither is
                        // awaited, so IsBusy is cleared and the method returns before the user
                        // sees the message.
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            _ = DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                            _ = Navigation.PopAsync();
                        });
                        qaMosquitoInspectionViewModel.IsBusy = false;
                        return;
                    }

                    //Order by webmap fields
                    _lstWebmapFeils = _lstWebmapFeils.OrderBy(x => ObjPopupDefination.Fields.Select(p => p.FieldName).ToList().IndexOf(x.Name)).ToList();

                    // The loop below walks these popup fields, not the web map fields, so controls
                    // follow popup order; the sorted _lstWebmapFeils is only searched by name. Web
                    // map fields absent from the popup get index -1 in the ordering above and sort
                    // first, but never receive a control.
                    var popupFields = ObjPopupDefination.Fields.ToList();
                    objPopupFieldList = null;
                    // A fresh list per build, filled by both picker branches and assigned to the
                    // shared static list once every field is processed.
                    ObjPickerHelperList = new List<PickerHelper>();

                    // Adds a read-only title above the fields only when a Name attribute is
                    // present. The title joins the InfoTitle value with the Name value in
                    // brackets; for example InfoTitle "Pool" and Name "P-7" give "Pool (P-7)".
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                    {
                        var serviceRequest = ObjAttributesValueDictionary["InfoTitle"]?.ToString() + " (" + ObjAttributesValueDictionary[AppSetting.Field.Name]?.ToString() + ")";
                        var mainStackLayout = new StackLayout
                        {
                            Padding = new Thickness(0, 0, 0, 10),
                        };
                        // Background and text colours are picked from RequestedTheme once, when
                        // the form is built, so the title stays readable on the theme active at
                        // that moment.
                        var frame = new Frame
                        {
                            BorderColor = Colors.Transparent,
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6,
                            BackgroundColor =
                                        Application.Current.RequestedTheme == AppTheme.Dark
                                            ? Colors.Black
                                            : Colors.White,
                        };
                        // Disabled so the title text cannot be edited; the Entry only displays the
                        // combined title.
                        var serviceRequestNumber = new Entry
                        {
                            Text = serviceRequest,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Application.Current.RequestedTheme == AppTheme.Dark
                                ? Colors.White
                                : Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Colors.Transparent,
                            IsEnabled = false
                        };
                        frame.Content = serviceRequestNumber;
                        // The frame goes in first and the empty stack layout second; the stack's
                        // only role is its bottom padding of 10, which spaces the title from the
                        // first field.
                        MainFormLayout.Children.Add(frame);
                        MainFormLayout.Children.Add(mainStackLayout);
                    }


                    // One pass per popup field; every control for the form is created and appended
                    // inside this loop.
                    foreach (var objPopupField in popupFields)
                    {
                        var _fldTitle = string.Empty;
                        // Matches on the exact field name, so a popup field with no counterpart
                        // among the layer fields is skipped by the continue below.
                        var items = _lstWebmapFeils.Where(x => x.Name == objPopupField.FieldName)
                            .ToList();

                        if (items == null || items.Count <= 0)
                        {
                            continue;
                        }

                        // If several layer fields share the name, only the first is used.
                        var item = items[0];

                        var _fldType = item.FieldType;

                        string _label;
                        // The ClassId key starts as name-type-nullability, for example
                        // "ACTION_-Text-True", and gains the editability flag below, giving
                        // "ACTION_-Text-True-False". Change handlers and picker helper entries
                        // identify the field by this string, so its format must stay in step with
                        // whatever parses it.
                        var _fieldName = item.Name + "-" + _fldType.ToString() + "-" + item.IsNullable.ToString();
                        
                        // Get field visibility and editability from webmap
                        var _isWebmapVisible = false;
                        // This layer value is only a starting point; the popup entry's IsEditable
                        // overwrites it below, so the popup setting decides editability.
                        var _isWebmapEditable = item.IsEditable;

                       
                        // Holds for every field in this loop, because the definition was
                        // null-checked above and the loop only runs when its field list is
                        // non-empty.
                        if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                        {
                            // A field with no popup entry ends up invisible and not editable, so
                            // no control is built for it unless it is the technician field.
                            objPopupFieldList = ObjPopupDefination.Fields.ToList().Where(x =>
                                x.FieldName == item.Name).ToList();
                            _isWebmapVisible = objPopupFieldList.Count > 0 ? objPopupFieldList[0].IsVisible : false;
                            var _isPopupEditable = objPopupFieldList.Count > 0 ? objPopupFieldList[0].IsEditable : false;
                            _isWebmapEditable = _isPopupEditable;
                            _fieldName += "-" + _isWebmapEditable.ToString();
                            // Check for esri date type fields
                            if (_fldType.ToString() == FieldType.Date.ToString())
                            {
                                // EsriDateFormat is shared static state, so each date field resets
                                // it from its own popup format before its picker is made; without
                                // a popup entry, "ShortDate" is used. The date branch further down
                                // reads TimeFormatType from this call.
                                if (objPopupFieldList.Count > 0 && objPopupFieldList[0] != null)
                                {
                                    EsriDateFormat.CreateDateFormat(objPopupFieldList[0].Format?.DateFormat
                                        .ToString());
                                }
                                else
                                {
                                    // Get Date Format
                                    EsriDateFormat.CreateDateFormat("ShortDate");
                                }
                            }
                           
                        }

                        var _isNullable = item.IsNullable;
                        var _fieldLength = item.Length;
                        // The popup label wins over the layer alias whenever a popup entry exists;
                        // the asterisk for required fields is appended to whichever is chosen.
                        _label = objPopupFieldList.Count > 0 ? objPopupFieldList[0]?.Label : item.Alias;
                        
                        var _domain = item.Domain;
                        
                        //special case for FieldTech
                        if (item.Name.ToLower() == "fieldtech")
                        {
                            // The technician field is compared in lower case, so any
                            // capitalisation matches, and it is forced visible and editable
                            // whatever the popup definition says.
                            _isWebmapVisible = true;
                            _isWebmapEditable = true;
                        }

                        // Hidden fields and Guid fields get no control at all, so their values are
                        // never shown or edited through this form.
                        if(_isWebmapVisible && _fldType != FieldType.Guid)
                        {
                            // A field is marked required when it is not nullable or its name is in
                            // RequiredTreatmentFieldList, e.g. the label "Comments" becomes
                            // "Comments*".
                            if (!_isNullable || AppSetting.RequiredTreatmentFieldList.Contains(item.Name))
                            {
                                _label += "*";
                            }
                                                    
                            // The technician field gets a picker filled from the local list
                            // returned by GetFieldList, not from a coded-value domain.
                            if (item.Name.ToLower() == "fieldtech")
                            {
                                // Create the picker
                                var _customPicker = new CustomPicker();

                                // Each technician NAME is used as both the displayed item and the
                                // stored code.
                                var techniciansFromDb = await FieldSeekerMAUI.Helpers.Common.GetFieldList();



                                // Populate with the technician names from DB
                                 objItemSourceList = new ObservableCollection<string>();

                                // The label is lower-cased, then the regex capitalises the first
                                // letter and the first character after a period followed by
                                // whitespace. For example "FIELD TECH. NOTES*" becomes "Field
                                // tech. Notes*", so the prompt reads "Select Field tech. Notes*".
                                var _cleanlabel = _label.ToLower();
                                var regex = new Regex("(^[a-z])|\\.\\s+(.)",RegexOptions.ExplicitCapture);
                              var  _cleanedlabel = regex.Replace(_cleanlabel, match => match.Value.ToUpper());
                                // The "Select ..." prompt occupies index 0, so real technicians
                                // start at index 1.
                                objItemSourceList.Add("Select " + _cleanedlabel);

                                foreach (var tech in techniciansFromDb)
                                {
                                    // Add the technician name to the picker
                                    objItemSourceList.Add(tech.NAME);

                                    // Adding techniciand key and values into static variable
                                    var _obj = new PickerHelper();
                                    // Each entry is added both to the shared static list and to
                                    // this page's list; the static list is replaced by this page's
                                    // list at the end, which already contains these entries.
                                    _obj.PickerType = _fieldName;
                                    _obj.PickerCode = tech.NAME.ToString();
                                    _obj.PickerValue = tech.NAME.ToString();
                                    FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList.Add(_obj);
                                    ObjPickerHelperList.Add(_obj);
                                }
                                _customPicker.Items = objItemSourceList;
                                _customPicker.ClassId = _fieldName;
                                _customPicker.isEnabled = _isWebmapEditable;
                                _customPicker.Placeholder = "Select " + _cleanedlabel;
                                _customPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                // Preselects the technician named in AppSetting.FieldTech; IndexOf
                                // returns -1 when that name is not among the items.
                                // SelectionChanged is subscribed before this assignment.
                                _customPicker.SelectedIndex = _customPicker.Items
                                                            .ToList()
                                                            .IndexOf(AppSetting.FieldTech);

                            // Null-conditional, so this does nothing until a multi-line editor has
                            // been created for an earlier field.
                            objEditor?.Unfocus();

                                // Added after the editor is unfocused, so the picker is the next
                                // control in the layout.
                                MainFormLayout.Children.Add(_customPicker);
                            }

                            
                            else if (_domain is CodedValueDomain)
                            {

                                // Eight coded-value fields (ACTION_, SOURCEREDUCTION, VEGETATION,
                                // AQUATICORGANISMS, WATERCONDITIONS, WATERSOURCE, SOILCONDITIONS
                                // and MOSQUITOHABITAT) become multi-option lists; every other
                                // coded-value field gets a single-choice picker. In each
                                // multi-option branch the stored length is kept in a class field
                                // and the options show domain names.
                                if(item.Name == "ACTION_")
                                {
                                    // The field length is stored in a class field.
                                    actionItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues;
                                    // With SortDomainValue set, options are ordered by display
                                    // name; otherwise they keep the domain's order.
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listAction = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                   
                                        // Options show the domain names, while the stored
                                        // attribute and ActionList use the codes.
                                        listAction.Add(codedValue.Name.ToString());

                                    }
                                    // "Action" is the heading shown on the control; selections are
                                    // reported through the actionType handler.
                                    var ObjActionType = new MultiOption("Action", listAction);
                                    ObjActionType.ClassId = _fieldName;
                                    ObjActionType.MultiOptionSelect += actionType;

                                    // Restores earlier selections. The stored attribute is a
                                    // '|'-separated list of codes, and each trimmed code that
                                    // equals a domain code is added to ActionList once. For
                                    // example "A1| B2" with domain codes A1, B2 and C3 adds "A1"
                                    // and "B2"; codes not in the domain are ignored. The string is
                                    // split again for every coded value, and the split result is
                                    // kept in the action field.
                                    foreach (var codedValue in codedValues)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains("ACTION_") && ObjAttributesValueDictionary["ACTION_"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["ACTION_"].ToString();
                                            // show only checked options
                                            action = isChecked.Split('|');
                                            foreach (string _action in action)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // The Contains check stops a code from being added
                                                    // twice when the stored string repeats it or
                                                    // ActionList already holds it.
                                                    if (!ActionList.Contains(_action.Trim()))
                                                    {
                                                        ActionList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }
                                    }
                                    // Appended after ActionList is filled; the MultiOption itself
                                    // was built only from the option names.
                                    MainFormLayout.Children.Add(ObjActionType);
                                }
                                else if(item.Name == "SOURCEREDUCTION")
                                {
                                    // Same pattern as ACTION_, with restored codes collected in
                                    // SourceRedList and selections reported through sourceredType.
                                    sourceReductionItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues; 
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listSourceReduction = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listSourceReduction.Add(codedValue.Name.ToString());
                                   
                                    }
                                    var ObjSourceredType = new MultiOption("Source Reduction", listSourceReduction);
                                    ObjSourceredType.ClassId = _fieldName;
                                    ObjSourceredType.MultiOptionSelect += sourceredType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        // A missing or null SOURCEREDUCTION attribute leaves
                                        // SourceRedList unchanged, so nothing is restored.
                                        if (ObjAttributesValueDictionary.Keys.Contains("SOURCEREDUCTION") && ObjAttributesValueDictionary["SOURCEREDUCTION"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["SOURCEREDUCTION"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // Duplicate codes, from the stored string or from an
                                                    // earlier pass, are added to SourceRedList only
                                                    // once.
                                                    if (!SourceRedList.Contains(_action.Trim()))
                                                    {
                                                    SourceRedList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }
                                    }
                                    MainFormLayout.Children.Add(ObjSourceredType);
                                }
                                else if (item.Name == "VEGETATION")
                                {
                                    // Vegetation follows the same pattern: the length goes to
                                    // vegetationItemLength, restored codes to VegetationList, and
                                    // changes are reported through vegetationType.
                                    vegetationItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues; 
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listVegetation = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listVegetation.Add(codedValue.Name.ToString());
                                    }
                                    var ObjVegetationType = new MultiOption("Vegetation", listVegetation);
                                    ObjVegetationType.ClassId = _fieldName;
                                    ObjVegetationType.MultiOptionSelect += vegetationType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        // Only codes present both in the stored VEGETATION string
                                        // and in the domain are restored; comparison is exact
                                        // after trimming, so case must match.
                                        if (ObjAttributesValueDictionary.Keys.Contains("VEGETATION") && ObjAttributesValueDictionary["VEGETATION"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["VEGETATION"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    if (!VegetationList.Contains(_action.Trim()))
                                                    {
                                                        VegetationList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjVegetationType);
                                }
                                else if (item.Name == "AQUATICORGANISMS")
                                {
                                    // Aquatic organisms use the same pattern, with restored codes
                                    // in AquaticList and the aquaticType handler.
                                    aquaticOrganismsItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues; 
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listAquatic = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listAquatic.Add(codedValue.Name.ToString());
                                    }
                                    var ObjAquaticType = new MultiOption("Aquatic Organisms", listAquatic);
                                    ObjAquaticType.ClassId = _fieldName;
                                    ObjAquaticType.MultiOptionSelect += aquaticType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains("AQUATICORGANISMS") && ObjAttributesValueDictionary["AQUATICORGANISMS"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["AQUATICORGANISMS"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // Each matching code enters AquaticList at most
                                                    // once.
                                                    if (!AquaticList.Contains(_action.Trim()))
                                                    {
                                                        AquaticList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjAquaticType);
                                }
                                else if (item.Name == "WATERCONDITIONS")
                                {
                                    // Water conditions use the same pattern, with restored codes
                                    // in WaterCondList and the watercondType handler.
                                    waterConditionItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues;
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listWaterCond = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listWaterCond.Add(codedValue.Name.ToString());
                                    }
                                    var ObjWaterCondType = new MultiOption("Water Conditions", listWaterCond);
                                    ObjWaterCondType.ClassId = _fieldName;
                                    ObjWaterCondType.MultiOptionSelect += watercondType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        // An empty stored string splits to a single empty entry,
                                        // which matches no domain code unless a code is empty, so
                                        // normally nothing is restored.
                                        if (ObjAttributesValueDictionary.Keys.Contains("WATERCONDITIONS") && ObjAttributesValueDictionary["WATERCONDITIONS"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["WATERCONDITIONS"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    if (!WaterCondList.Contains(_action.Trim()))
                                                    {
                                                        WaterCondList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjWaterCondType);
                                }
                                else if (item.Name == "WATERSOURCE")
                                {
                                    // Water source uses the same pattern, with restored codes in
                                    // WaterSourceList and the watersourceType handler.
                                    waterSourceItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues;
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listWatersource = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listWatersource.Add(codedValue.Name.ToString());
                                    }
                                    var ObjWatersourceType = new MultiOption("Water Source", listWatersource);
                                    ObjWatersourceType.ClassId = _fieldName;
                                    ObjWatersourceType.MultiOptionSelect += watersourceType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains("WATERSOURCE") && ObjAttributesValueDictionary["WATERSOURCE"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["WATERSOURCE"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // Each code is added to WaterSourceList at most
                                                    // once.
                                                    if (!WaterSourceList.Contains(_action.Trim()))
                                                    {
                                                        WaterSourceList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjWatersourceType);
                                }
                                else if (item.Name == "SOILCONDITIONS")
                                {
                                    // Soil conditions use the same pattern, with restored codes in
                                    // SoilList and the soilType handler.
                                    soilConditionItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues;
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listSoil = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listSoil.Add(codedValue.Name.ToString());
                                    }
                                    var ObjSoilType = new MultiOption("Soil Conditions", listSoil);
                                    ObjSoilType.ClassId = _fieldName;
                                    ObjSoilType.MultiOptionSelect += soilType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains("SOILCONDITIONS") && ObjAttributesValueDictionary["SOILCONDITIONS"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["SOILCONDITIONS"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // Each code is added to SoilList at most once.
                                                    if (!SoilList.Contains(_action.Trim()))
                                                    {
                                                        SoilList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjSoilType);

                                }
                                else if (item.Name == "MOSQUITOHABITAT")
                                {
                                    // Mosquito habitat uses the same pattern, with the heading
                                    // "Mosquito habitat indicators", restored codes in HabitatList
                                    // and the habitatType handler.
                                    mosquitoHabitatItemLength = item.Length;
                                    var objCodedValueDomain = (CodedValueDomain)item.Domain;
                                    var codedValues = objCodedValueDomain.CodedValues;
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = objCodedValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                    }

                                    var listHabitat = new List<string>();
                                    //Populate source of ActionBindingList to ActionType which is multioption
                                    foreach (var codedValue in codedValues)
                                    {
                                        listHabitat.Add(codedValue.Name.ToString());
                                    }
                                    var ObjHabitatType = new MultiOption("Mosquito habitat indicators", listHabitat);
                                    ObjHabitatType.ClassId = _fieldName;
                                    ObjHabitatType.MultiOptionSelect += habitatType;

                                    foreach (var codedValue in codedValues)
                                    {
                                        if (ObjAttributesValueDictionary.Keys.Contains("MOSQUITOHABITAT") && ObjAttributesValueDictionary["MOSQUITOHABITAT"] != null)
                                        {
                                            var isChecked = ObjAttributesValueDictionary["MOSQUITOHABITAT"].ToString();
                                            // show only checked options
                                            var _splitAction = isChecked.Split('|');
                                            foreach (string _action in _splitAction)
                                            {
                                                if (_action.Trim().ToString() == codedValue.Code.ToString())
                                                {

                                                    // Each code is added to HabitatList at most once.
                                                    if (!HabitatList.Contains(_action.Trim()))
                                                    {
                                                        HabitatList.Add(_action.Trim());
                                                    }

                                                }
                                            }

                                        }

                                    }
                                    MainFormLayout.Children.Add(ObjHabitatType);
                                }
                                else
                                {
                                    // Any other coded-value field becomes a single-choice picker
                                    // whose index 0 is the "Select ..." prompt, built the same way
                                    // as the technician prompt. Unlike the technician picker,
                                    // nothing is preselected here.
                                    objItemSourceList = new ObservableCollection<string>();
                                    var _cleanlabel = _label.ToLower();
                                    var regex = new Regex("(^[a-z])|\\.\\s+(.)",RegexOptions.ExplicitCapture);
                                    var _cleanedlabel = regex.Replace(_cleanlabel, match => match.Value.ToUpper());

                                    // For coded domain types
                                    var cvd = (CodedValueDomain)item.Domain;
                                    var codedValues = cvd.CodedValues.ToList();

                                    objItemSourceList.Add("Select " + _cleanedlabel);
                                    // Sorting happens after the prompt is added, so the prompt
                                    // stays first and only the domain entries are reordered.
                                    if (AppSetting.SortDomainValue)
                                    {
                                        codedValues = cvd.CodedValues.OrderBy(x => x.Name).ToList();
                                    }
                                    foreach (var codedValue in codedValues)
                                    {
                                        var name = codedValue.Name;
                                        objItemSourceList.Add(codedValue.Name);
                                        // Adding key and values into picker helper list
                                        var _obj = new PickerHelper();
                                        // Each PickerHelper ties a displayed name to its domain
                                        // code under the picker's ClassId, so the code for a
                                        // chosen name can be found by matching PickerType and
                                        // PickerValue.
                                        _obj.PickerType = _fieldName;
                                        _obj.PickerCode = codedValue.Code.ToString();
                                        _obj.PickerValue = codedValue.Name.ToString();
                                        ObjPickerHelperList.Add(_obj);
                                    }

                                    // Create picker
                                    var _customPicker = new CustomPicker();
                                    _customPicker.Items = objItemSourceList;
                                    _customPicker.ClassId = _fieldName;
                                    // Editability comes from the popup entry; a disabled picker
                                    // still shows its items.
                                    _customPicker.isEnabled = _isWebmapEditable;
                                    _customPicker.Placeholder = "Select " + _cleanedlabel;
                                    _customPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;

                                    MainFormLayout.Children.Add(_customPicker);
                                }
                            }
                            else
                            {
                                // Only text, date, 16- and 32-bit integer, and 32- and 64-bit
                                // float fields get a control in this branch; any other type, such
                                // as a 64-bit integer, falls through and is left off the form.
                                if (_fldType.ToString() == FieldType.Text.ToString())
                                {
                                    var _placeholderlength = "You can enter up to " + _fieldLength.ToString() + " characters.";
                                    // These six description and notes fields get a multi-line
                                    // editor with no length limit; every other text field gets a
                                    // single-line entry.
                                    if (item.Name == AppSetting.Field.Description ||
                                        item.Name == AppSetting.Field.Accessdesc ||
                                        item.Name == AppSetting.Field.Reqdscr ||
                                        item.Name == AppSetting.Field.ReqNotesForTech ||
                                        item.Name == AppSetting.Field.REQFLDNOTES ||
                                        item.Name == AppSetting.Field.Comments)
                                    {
                                        // Multi-line
                                        objEditor = new CustomEditor();
                                        // The editor uses the plain label as its placeholder and
                                        // reports changes through ObjEditor_TextChanged.
                                        objEditor.ClassId = _fieldName;
                                        objEditor.Placeholder = _label;
                                        objEditor.IsEnabled = _isWebmapEditable;
                                        objEditor.TextChanged += ObjEditor_TextChanged;
                                        MainFormLayout.Children.Add(objEditor);
                                    }
                                    else
                                    {
                                        objEntryField = new CustomEntryField();
                                        // Single-line
                                        objEntryField.ClassId = _fieldName;
                                        objEntryField.Placeholder = _label;
                                        objEntryField.isEnabled = _isWebmapEditable;
                                        // The entry's limit is the field length, e.g. 25
                                        // characters for a length-25 field; a reported length of 0
                                        // falls back to a limit of 5.
                                        var maxL = _fieldLength == 0 ? 5 : _fieldLength;
                                        objEntryField.Maxlength = maxL;
                                        objEntryField.TextChanged += ObjEntry_TextChanged;

                                        MainFormLayout.Children.Add(objEntryField);
                                    }
                                }
                                else if (_fldType.ToString() == FieldType.Date.ToString())
                                {
                                    // When Featuresmode is the Information mode, the two flags are
                                    // set for every date field.
                                    if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                                    {
                                        IsFirstTime = true;
                                        IsAvailableInInfoMode = true;
                                    }

                                    // Read once per date field; it is used only as the default
                                    // time of day when the field's format includes a time.
                                    var dt = DateTime.Now;

                                    // The end and start fields each get their own picker, kept in
                                    // a named field with its own date and time handlers. An
                                    // asterisk is appended to the placeholder here whatever the
                                    // field's nullability, even if the required check above
                                    // already added one.
                                    if (item.Name == AppSetting.Field.ENDDATETIME)
                                    {
                                        EndDateTimePicker =
                                            FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(
                                                _fieldName,
                                                _isWebmapEditable);
                                        EndDateTimePicker.PlaceholdervValue = _label + "*";
                                        EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                                        EndDateTimePicker.IsDateTimeGridVisible = true;
                                        EndDateTimePicker.IsDateLabelFrameVisible = false;
                                        EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
                                        // TimeFormatType was set by the CreateDateFormat call for
                                        // this same field above, so the current time is prefilled
                                        // only when this field's format includes a time.
                                        if (EsriDateFormat.TimeFormatType != null)
                                        {
                                            EndDateTimePicker.TimeValue = dt.TimeOfDay;
                                        }

                                        MainFormLayout.Children.Add(EndDateTimePicker);
                                    }
                                    else if (item.Name == AppSetting.Field.StartDateTimeKey)
                                    {
                                        // Mirrors the end-date setup, but stores the picker in
                                        // StartDateTimePicker and uses the start-date handlers.
                                        StartDateTimePicker =
                                            FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(
                                                _fieldName,
                                                _isWebmapEditable);
                                        StartDateTimePicker.PlaceholdervValue = _label + "*";
                                        StartDateTimePicker.OnDateSelect += StartDatePicker_DateChanged;
                                        StartDateTimePicker.IsDateTimeGridVisible = true;
                                        StartDateTimePicker.IsDateLabelFrameVisible = false;
                                        StartDateTimePicker.OnTimePropertyChanged += StartTimePicker_PropertyChanged;
                                        if (EsriDateFormat.TimeFormatType != null)
                                        {
                                            StartDateTimePicker.TimeValue = dt.TimeOfDay;
                                        }

                                        MainFormLayout.Children.Add(StartDateTimePicker);
                                    }
                                    else
                                    {
                                        // Every other date field reuses ObjDateTimePicker, so
                                        // after the loop that field refers only to the last such
                                        // picker created, although all of them stay in the layout.
                                        ObjDateTimePicker =
                                            FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(
                                                _fieldName,
                                                _isWebmapEditable);
                                        ObjDateTimePicker.PlaceholdervValue = _label;
                                        if (EsriDateFormat.TimeFormatType != null)
                                        {
                                            ObjDateTimePicker.TimeValue = dt.TimeOfDay;
                                        }

                                        // This always holds in this branch, because the start
                                        // field was handled above; the grid is therefore hidden
                                        // unless the REVIEWEDDATE case below turns it back on.
                                        if (item.Name != AppSetting.Field.StartDateTimeKey)
                                        {
                                            ObjDateTimePicker.IsDateTimeGridVisible = false;
                                        }

                                        if (item.Name == "REVIEWEDDATE")
                                        {
                                            ObjDateTimePicker.IsDateTimeGridVisible = true;
                                            ObjDateTimePicker.IsDateLabelFrameVisible = false;
                                        }

                                        // Unlike the start and end pickers, these pickers register
                                        // no time-change handler, only
                                        // OtherDatePicker_DateChanged.
                                        ObjDateTimePicker.OnDateSelect += OtherDatePicker_DateChanged;

                                        MainFormLayout.Children.Add(ObjDateTimePicker);
                                    }
                                }
                                else if (_fldType.ToString() == FieldType.Int16.ToString() ||
                                         _fldType.ToString() == FieldType.Int32.ToString())
                                {
                                    // Int16 entries get a Maxlength of 32767 and a
                                    // NumericValidationBehavior with MaxLength 32767; Int32
                                    // entries use Int32.MaxValue for both. The two types report
                                    // changes through separate handlers.
                                    if (_fldType.ToString() == FieldType.Int16.ToString())
                                    {
                                        var _str = "You can enter numeric values up to ";
                                        short maxlength = 32767;
                                        var _placeholderlength = _str + maxlength.ToString();
                                        objEntryField = new CustomEntryField();
                                        objEntryField.ClassId = _fieldName;
                                        objEntryField.isEnabled = _isWebmapEditable;
                                        objEntryField.Placeholder = _label;
                                        objEntryField.Maxlength = 32767;
                                        objEntryField.KeyboardType = Keyboard.Numeric;
                                        objEntryField.TextChanged += OnEntry_16TypeChanged;
                                        objEntryField.Behaviors.Add(new NumericValidationBehavior
                                            { MaxLength = 32767 });
                                    }
                                    else
                                    {
                                        var _str = "You can enter numeric values up to ";
                                        var maxlength = Int32.MaxValue;
                                        var _placeholderlength = _str + maxlength.ToString();
                                        objEntryField = new CustomEntryField();
                                        objEntryField.ClassId = _fieldName;
                                        objEntryField.isEnabled = _isWebmapEditable;
                                        objEntryField.Placeholder = _label;
                                        objEntryField.KeyboardType = Keyboard.Numeric;
                                        objEntryField.Maxlength = Int32.MaxValue;
                                        objEntryField.Behaviors.Add(
                                            new NumericValidationBehavior { MaxLength = Int32.MaxValue });
                                        objEntryField.TextChanged += OnEntry_32TypeChanged;
                                    }

                                    MainFormLayout.Children.Add(objEntryField);
                                }
                                else if (_fldType.ToString() == FieldType.Float32.ToString() ||
                                         _fldType.ToString() == FieldType.Float64.ToString())
                                {
                                    // Float entries use a numeric keyboard and share
                                    // OnFloatEntry_TextChanged; the only difference between the
                                    // two types is the character limit.
                                    objEntryField = new CustomEntryField();
                                    objEntryField.ClassId = _fieldName;
                                    objEntryField.isEnabled = _isWebmapEditable;
                                    objEntryField.Placeholder = _label;
                                    objEntryField.KeyboardType = Keyboard.Numeric;

                                    if (_fldType.ToString() == FieldType.Float32.ToString())
                                    {
                                        // Float32 entries accept up to 8 characters, and Float64
                                        // entries up to 16.
                                        objEntryField.Maxlength = 8;
                                    }
                                    else
                                    {
                                        objEntryField.Maxlength = 16;
                                    }

                                    objEntryField.TextChanged += OnFloatEntry_TextChanged;

                                    MainFormLayout.Children.Add(objEntryField);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the layer exists but has no fields; the alert and pop are not
                    // awaited, and the return stops the build before anything is published or
                    // bound.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        _ = DisplayAlert("Info!", AppSetting.Layers.QAMosquitoInspection + "  feature layer doesn't have any editable attributes","OK");
                        _ = Navigation.PopAsync();
                    });
                    qaMosquitoInspectionViewModel.IsBusy = false;
                    return;
                }
            }
            else
            {
                // Reached when no fields could be fetched for the layer, so it is reported as
                // missing; as with the other early exits, nothing is published or bound.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    _ = DisplayAlert("Info!", AppSetting.Layers.QAMosquitoInspection + "  feature layer doesn't exist", "OK");
                    _ = Navigation.PopAsync();
                   
                });
                qaMosquitoInspectionViewModel.IsBusy = false;
                return;
            }

            // Assigning object to static variable
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = ObjPickerHelperList;

            // When IsInfoMode is true, every control is registered and then prefilled. Otherwise
            // the whole form is disabled and filled from ObjAttributesValueDictionary, so the
            // prefill step runs only after all controls exist.
            if (IsInfoMode)
            {
                // Children are filtered by the runtime type name "Label", so the title frame and
                // spacer stack are registered too, along with every field control.
                foreach (var item in MainFormLayout.Children.Where(x => x.GetType().Name != "Label").ToList())
                {
                    FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(item);
                }

                // Prefill with css attached fields
                ApplyPrefillData(MainFormLayout);
            }
            else
            {
                // Disable all states
                MainFormStackLayout.IsEnabled = false;
                // Bind logined data to a form
                BindInformationDataToForm(ObjAttributesValueDictionary, false);
            }

            // Reached only after a complete build; the earlier returns clear the flag themselves.
            qaMosquitoInspectionViewModel.IsBusy = false;
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so controls added before the failure stay
            // on the page and the form may be only partly built.
            Crashes.TrackError(ex);
            qaMosquitoInspectionViewModel.IsBusy = false;
        }
    }

}
