/*
 * Builds the record activity form at run time from two sources: the schema of the layer named by
 * layerType in the current web map, and that layer's popup definition. LoadDynamicFieldsWithPopup
 * first checks that the layer, its fields and its popup definition exist, and shows an alert and
 * leaves the page if any is missing. It then orders the fields by popup order and adds at most one
 * control per visible field to MainFormLayout, tagging each control with a ClassId built from the
 * field. Coded-value choices are recorded as PickerHelper entries, which are finally published to
 * Common.ObjPickerHelperList. The layout is then either registered and prefilled, or disabled and
 * filled from ObjAttributesValueDictionary, and the view model's IsBusy flag is cleared on every
 * exit path, failures included.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Enums;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ValidationBehavior;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;

namespace FieldSeeker.Views.RecordActvity;
public partial class RecordActivityUpdateForm : ContentPage
{
    /// <summary>
    /// Reads layerType, ObjAttributesValueDictionary, Featuresmode, IsInfoMode and the location
    /// type, so these must be set before the call. Controls are only appended to MainFormLayout and
    /// never cleared, so a second call on the same page would add a second copy of the form.
    /// </summary>
    public async Task LoadDynamicFieldsWithPopup()
    {
        try
        {
            // A fresh recognizer replaces any earlier one each time the form is built.
            DateLabelTapGestureRecognizer = new TapGestureRecognizer();

            // Scratch references for the editor, entry and picker item list built most recently;
            // each branch below assigns them fresh before use.
            CustomEditor customeditor = null;
            CustomEntryField customEntry = null;
            ObservableCollection<string> cvDomainObservableCollcetions = null;
            // A null result means the layer is not in the web map, and an empty list is reported
            // as a layer with no editable attributes; both end the build.
            IReadOnlyList<Field> fieldDefinations = await Common.GetFieldsByLayerName(layerType, WebMapModel.Webmap);
            if (fieldDefinations == null)
            {
                // The UI calls are posted to the main thread. The alert is not awaited, so the
                // page is popped as soon as the alert is shown, and IsBusy is cleared without
                // waiting for either call.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Info!", layerType + "  feature layer doesn't exist", "OK");
                    Application.Current.MainPage.Navigation.PopAsync();
                });

                recordActivityUpdateFormViewModel.IsBusy = false;
                return;
            }
            else if (fieldDefinations?.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Info!", layerType + "  feature layer doesn't have any editable attributes", "OK");
                    Application.Current.MainPage.Navigation.PopAsync();
                });
                recordActivityUpdateFormViewModel.IsBusy = false;
                return;
            }


            // Visibility, labels and editability all come from the popup definition, so the build
            // stops here if it is missing.
            PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(layerType, WebMapModel.Webmap);
            if (ObjPopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage.DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    Application.Current.MainPage.Navigation.PopAsync();
                });

                recordActivityUpdateFormViewModel.IsBusy = false;
                return;
            }
            // Sorts the schema fields into their popup order. FindIndex returns -1 for a field
            // absent from the popup, so such fields sort before all popup fields, and OrderBy is
            // stable, so they keep their schema order among themselves. Example: popup order B, A
            // with schema order A, C, B gives C, B, A.
            fieldDefinations = fieldDefinations.OrderBy(x => ObjPopupDefination.Fields.ToList().FindIndex(p => p.FieldName == x.Name)).ToList();
            // Holds the popup entries that match the current field. It is declared outside the
            // loop and only reassigned when the popup has fields.
            List<PopupField> fields = null;
            if (fieldDefinations != null && fieldDefinations?.Count > 0)
            {

                // Local list of code-to-display mappings built for this form; it replaces
                // Common.ObjPickerHelperList after the loop.
                ObjPickerHelperList = new List<PickerHelper>();

                PickerHelper objPickerHelper = null;

                // A read-only heading that names the record is added first, except for the
                // ActivitiesTime location type. The Name field is preferred and LOCATIONNAME is
                // the fallback; if neither has a value, no heading is added.
                if (ObjAttributesValueDictionary != null && _newLocationType != NewLocationType.ActivitiesTime)
                {
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
                    {
                        // Example: InfoTitle "Trap" and Name "T-12" give "Trap (T-12)". A null
                        // InfoTitle becomes an empty string in the concatenation, so the title
                        // then starts with " (".
                        var title = ObjAttributesValueDictionary["InfoTitle"]?.ToString() + " (" + ObjAttributesValueDictionary[AppSetting.Field.Name]?.ToString() + ")";

                        // The empty StackLayout only adds 10 units of space below the heading.
                        StackLayout stacklayout = new StackLayout
                        {
                            Padding = new Thickness(0, 0, 0, 10),
                        };

                        // Colours follow the app theme at build time: white background with black
                        // text in light mode, black background with white text in dark mode.
                        Frame frame = new Frame()
                        {
                            BorderColor = Colors.Transparent,
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6,
                            BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White
                        };

                        // A disabled Entry serves as a display-only label, so the heading cannot
                        // be edited.
                        Entry entry1 = new Entry
                        {
                            Text = title,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Colors.Transparent,
                            IsEnabled = false
                        };
                        frame.Content = entry1;

                        MainFormLayout.Children.Add(frame);
                        MainFormLayout.Children.Add(stacklayout);
                    }
                    else if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LOCATIONNAME) && ObjAttributesValueDictionary[AppSetting.Field.LOCATIONNAME] != null)
                    {
                        // Same heading layout as above, built from LOCATIONNAME instead.
                        var title = ObjAttributesValueDictionary["InfoTitle"]?.ToString() + " (" + ObjAttributesValueDictionary[AppSetting.Field.LOCATIONNAME]?.ToString() + ")";
                        StackLayout stacklayout = new StackLayout
                        {
                            Padding = new Thickness(0, 0, 0, 10),
                        };

                        Frame frame = new Frame()
                        {
                            BorderColor = Colors.Transparent,
                            Padding = new Thickness(10, 0, 0, 0),
                            CornerRadius = 6,
                            BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White
                        };

                        Entry entry1 = new Entry
                        {
                            Text = title,
                            HorizontalOptions = LayoutOptions.Fill,
                            TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 12,
                            Margin = 0,
                            BackgroundColor = Colors.Transparent,
                            IsEnabled = false
                        };
                        frame.Content = entry1;

                        MainFormLayout.Children.Add(frame);
                        MainFormLayout.Children.Add(stacklayout);
                    }
                }

                // One pass per schema field, in popup order. Invisible fields and OID fields get
                // no control, and neither do fields of any type other than Text, Date, Int16,
                // Int32, Float32 or Float64. The NotRequired table is the only case that adds two
                // children.
                foreach (var item in fieldDefinations)
                {
                    var fieldtype = item.FieldType;
                    // Tags each control with the field it edits: name, field type and nullability,
                    // plus the popup editable flag when the popup has fields. Example: a nullable,
                    // editable Text field COMMENTS becomes "COMMENTS-Text-True-True". PickerHelper
                    // entries store the same string as PickerType, which links each helper to its
                    // control.
                    string classId = item.Name + "-" + fieldtype.ToString() + "-" + item.IsNullable.ToString();
                    bool IsVisible = false;
                    // Starts from the schema flag, but the popup flag replaces it whenever the
                    // popup has fields.
                    bool IsEditable = item.IsEditable;

                    // A field that is absent from the popup is hidden and not editable.
                    if (ObjPopupDefination != null && ObjPopupDefination?.Fields?.Count > 0)
                    {
                        fields = ObjPopupDefination?.Fields?.ToList().Where(c => c.FieldName == item.Name).ToList();
                        IsVisible = fields?.Count > 0 ? fields[0].IsVisible : false;
                        IsEditable = fields?.Count > 0 ? fields[0].IsEditable : false;
                        classId = classId + "-" + IsEditable.ToString();

                        // For date fields, the popup's date format is passed to EsriDateFormat
                        // before the control is built. A field with no popup entry gets ShortDate,
                        // and a popup entry with no Format passes null.
                        if (fieldtype.ToString() == FieldType.Date.ToString())
                        {
                            if (fields?.Count > 0 && fields[0] != null)
                            {
                                var dateFormat = fields[0].Format?.DateFormat.ToString();
                                EsriDateFormat.CreateDateFormat(dateFormat);
                            }
                            else
                            {
                                EsriDateFormat.CreateDateFormat("ShortDate");
                            }

                        }

                    }
                    var IsNullable = item.IsNullable;
                    var Length = item.Length;

                    // The popup label is preferred over the schema alias when the field is in the
                    // popup.
                    var LableName = fields?.Count > 0 ? fields[0]?.Label : item.Alias;

                    var domain = item.Domain;

                    // The field tech field is shown and editable whatever the popup says; the name
                    // test ignores case.
                    if (item.Name.ToLower() == "fieldtech") { IsVisible = true; IsEditable = true; }

                    // OID fields are never rendered, even when the popup marks them visible.
                    if (IsVisible && fieldtype.ToString() != FieldType.OID.ToString())
                    {

                        // A field is required when it is non-nullable in the schema or listed in
                        // AppSetting.RequiredTreatmentFieldList, and its label then gets a
                        // trailing asterisk. The four multi-select fields below become
                        // multi-selects only when they are not required; a required one falls
                        // through to the general picker path.
                        if (IsNullable == false || AppSetting.RequiredTreatmentFieldList.Contains(item.Name))
                        {
                            LableName = LableName + '*';
                        }
                        else
                        {
                            if (item.Name == "SITECOND")
                            {
                                SiteConditionItemLength = item.Length;
                                // The cast assumes a coded-value domain. A missing domain or
                                // another domain type throws, and the catch below ends the build,
                                // keeping the controls added so far.
                                var objDomain = (CodedValueDomain)item.Domain;

                                var listCodeValue = objDomain.CodedValues;

                                // With SortDomainValue set, options are listed by display name
                                // instead of domain order.
                                if (AppSetting.SortDomainValue)
                                {
                                    listCodeValue = objDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                }

                                // The multi-select shows coded-value names, while
                                // SiteConditionList below is seeded with codes.
                                var siteConditionList = new List<string>();
                                foreach (var val in listCodeValue)
                                {
                                    siteConditionList.Add(val.Name.ToString());
                                }
                                // The control receives only the names; user selections come back
                                // through SiteConditionMultiOptionSelect.
                                MultiOption multiSelectLayout3 = new MultiOption("Select Conditions", siteConditionList, null);
                                multiSelectLayout3.ClassId = classId;
                                multiSelectLayout3.MultiOptionSelect += SiteConditionMultiOptionSelect;

                                // Preselects from the stored value, a '|'-separated list of codes.
                                // Each trimmed token that equals a domain code is added once to
                                // SiteConditionList, and tokens matching no code are dropped.
                                // Example: stored "A | C" with codes A, B, C adds "A" and "C".
                                foreach (var val in listCodeValue)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains("SITECOND") && ObjAttributesValueDictionary["SITECOND"] != null)
                                    {
                                        foreach (var k in ObjAttributesValueDictionary["SITECOND"].ToString().Split('|'))
                                        {
                                            if (k.Trim().ToString() == val.Code.ToString() && !SiteConditionList.Contains(k.Trim()))
                                            {
                                                SiteConditionList.Add(k.Trim());
                                            }
                                        }
                                    }
                                }
                                MainFormLayout.Children.Add(multiSelectLayout3);
                                // continue skips the general control building for this field.
                                continue;

                            }
                            else if (item.Name == "ACTIONTAKEN")
                            {
                                // Same pattern as SITECOND, with its own length field, handler and
                                // ActiontakenList.
                                ActiontakenItemLength = item.Length;
                                var objDomain = (CodedValueDomain)item.Domain;
                                var listCodeValue = objDomain.CodedValues;
                                if (AppSetting.SortDomainValue)
                                {
                                    listCodeValue = objDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                }
                                var actiontakenList = new List<string>();
                                foreach (var val in listCodeValue)
                                {
                                    actiontakenList.Add(val.Name.ToString());
                                }
                                MultiOption multiSelectLayout4 = new MultiOption("Select Action", actiontakenList, null);
                                multiSelectLayout4.ClassId = classId;
                                multiSelectLayout4.MultiOptionSelect += ActionTakenMultiOptionSelect;
                                foreach (var val in listCodeValue)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains("ACTIONTAKEN") && ObjAttributesValueDictionary["ACTIONTAKEN"] != null)
                                    {
                                        foreach (var k in ObjAttributesValueDictionary["ACTIONTAKEN"].ToString().Split('|'))
                                        {
                                            if (k.Trim().ToString() == val.Code.ToString() && !ActiontakenList.Contains(k.Trim()))
                                            {
                                                ActiontakenList.Add(k.Trim());
                                            }
                                        }
                                    }
                                }
                                MainFormLayout.Children.Add(multiSelectLayout4);
                                continue;
                            }
                            else if (item.Name == "RODENTEVIDENCE")
                            {
                                // Same pattern, backed by RodentEvidenceList and its own handler.
                                RodentEvidenceItemLength = item.Length;
                                var objDomain = (CodedValueDomain)item.Domain;
                                var listCodeValue = objDomain.CodedValues;
                                if (AppSetting.SortDomainValue)
                                {
                                    listCodeValue = objDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                }
                                var rodentEvidenceList = new List<string>();
                                foreach (var val in listCodeValue)
                                {
                                    rodentEvidenceList.Add(val.Name.ToString());
                                }
                                MultiOption RodentEvidenceMultiOption = new MultiOption("Select RodentEvidence", rodentEvidenceList, null);
                                RodentEvidenceMultiOption.ClassId = classId;
                                RodentEvidenceMultiOption.MultiOptionSelect += RodentEvidenceMultiOptionSelect;
                                foreach (var val in listCodeValue)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains("RODENTEVIDENCE") && ObjAttributesValueDictionary["RODENTEVIDENCE"] != null)
                                    {
                                        foreach (var k in ObjAttributesValueDictionary["RODENTEVIDENCE"].ToString().Split('|'))
                                        {
                                            if (k.Trim().ToString() == val.Code.ToString() && !RodentEvidenceList.Contains(k.Trim()))
                                            {
                                                RodentEvidenceList.Add(k.Trim());
                                            }
                                        }
                                    }
                                }
                                MainFormLayout.Children.Add(RodentEvidenceMultiOption);
                                continue;
                            }
                            else if (item.Name == "FOODSOURCE")
                            {
                                // Same pattern, backed by FoodSourceList and its own handler.
                                FoodSourceItemLength = item.Length;
                                var objDomain = (CodedValueDomain)item.Domain;
                                var listCodeValue = objDomain.CodedValues;
                                if (AppSetting.SortDomainValue)
                                {
                                    listCodeValue = objDomain.CodedValues.OrderBy(x => x.Name).ToList();
                                }
                                var foodSourceList = new List<string>();
                                foreach (var val in listCodeValue)
                                {
                                    foodSourceList.Add(val.Name.ToString());
                                }
                                MultiOption MultiOption = new MultiOption("Select FoodSource", foodSourceList, null);
                                MultiOption.ClassId = classId;
                                MultiOption.MultiOptionSelect += FoodSourceConditionMultiOptionSelect;
                                foreach (var val in listCodeValue)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains("FOODSOURCE") && ObjAttributesValueDictionary["FOODSOURCE"] != null)
                                    {
                                        foreach (var k in ObjAttributesValueDictionary["FOODSOURCE"].ToString().Split('|'))
                                        {
                                            if (k.Trim().ToString() == val.Code.ToString() && !FoodSourceList.Contains(k.Trim()))
                                            {
                                                FoodSourceList.Add(k.Trim());
                                            }
                                        }
                                    }
                                }
                                MainFormLayout.Children.Add(MultiOption);
                                continue;
                            }
                        }

                        // Field tech choices come from Common.GetFieldList rather than a domain,
                        // and each technician name serves as both code and display value.
                        if (item.Name.ToLower() == "fieldtech")
                        {
                            var techList = await Common.GetFieldList();
                            cvDomainObservableCollcetions = new ObservableCollection<string>();
                            string tooltip = LableName.ToLower();
                            // The regex upper-cases the first letter of the lowered label and the
                            // character after each ". ", so "FIELD TECH" becomes "Field tech" for
                            // the "Select ..." prompt.
                            Regex r = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            string CDomain = r.Replace(tooltip, s => s.Value.ToUpper());
                            // Index 0 always holds the prompt, so real options start at index 1.
                            cvDomainObservableCollcetions.Add("Select " + CDomain);

                            foreach (var tech in techList)
                            {
                                cvDomainObservableCollcetions.Add(tech.NAME);
                                objPickerHelper = new PickerHelper();
                                objPickerHelper.PickerType = classId;
                                objPickerHelper.PickerCode = tech.NAME.ToString();
                                objPickerHelper.PickerValue = tech.NAME.ToString();
                                // These helpers go into both the shared list and the local one;
                                // the shared list is replaced by the local one after the loop.
                                Common.ObjPickerHelperList.Add(objPickerHelper);
                                ObjPickerHelperList.Add(objPickerHelper);
                            }
                            var multi_picker = new CustomPicker();
                            multi_picker.Items = cvDomainObservableCollcetions;
                            multi_picker.ClassId = classId;
                            multi_picker.isEnabled = IsEditable;
                            multi_picker.Placeholder = "Select " + CDomain;
                            multi_picker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                            // Preselects the technician saved in AppSetting.FieldTech. IndexOf
                            // gives -1 when that name is not among the items.
                            multi_picker.SelectedIndex = multi_picker.Items.ToList().IndexOf(AppSetting.FieldTech);

                            MainFormLayout.Children.Add(multi_picker);
                            continue;
                        }

                        // Only coded-value domains become pickers. Other domain types are built
                        // from their field type below.
                        if (domain is CodedValueDomain)
                        {

                            // New item list for this field's picker.
                            cvDomainObservableCollcetions = new ObservableCollection<string>();

                            var tdomain = (CodedValueDomain)item.Domain;
                            var tListCodeValue = tdomain.CodedValues.ToList();

                            if (AppSetting.SortDomainValue)
                            {
                                tListCodeValue = tdomain.CodedValues.OrderBy(x => x.Name).ToList();
                            }

                            // The field is skipped without a control when the code list is null.
                            if (tListCodeValue == null)
                            {
                                continue;
                            }
                            // A field named NotRequired becomes a table of switches, one per code,
                            // instead of a picker. The height allows 45 units per code, so four
                            // codes give a 180-unit table. Each code is also recorded in
                            // ObjMultiSelectList with the field name as its category.
                            if (item.Name == "NotRequired")
                            {
                                int dynamicheight = tListCodeValue.Count * 45;
                                MultiSelectOption multiSelectOption = null;

                                TableView tableview = new TableView
                                {
                                    ClassId = item.Name,
                                    HeightRequest = dynamicheight,
                                    RowHeight = 30
                                };
                                TableSection tableSection = new TableSection();

                                foreach (var val in tListCodeValue)
                                {
                                    multiSelectOption = new MultiSelectOption();
                                    multiSelectOption.Name = val.Code.ToString();
                                    multiSelectOption.Category = item.Name;
                                    ObjMultiSelectList.Add(multiSelectOption);

                                    // Each switch shows the code rather than the name, starts off,
                                    // and is disabled when the field is not editable;
                                    // Cell_OnChanged handles every switch.
                                    SwitchCell switchCell = new SwitchCell
                                    {
                                        Text = val.Code.ToString(),
                                        On = false,
                                        ClassId = classId,
                                        IsEnabled = IsEditable
                                    };
                                    switchCell.OnChanged += Cell_OnChanged;
                                    tableSection.Add(switchCell);
                                }
                                tableview.Root.Add(tableSection);

                                MainFormLayout.Children.Add(tableview);

                                // hotfix for view not refreshing
                                MainFormLayout.Children.Add(Common.CreateEntry(classId));
                                continue;
                            }

                            // General coded-value picker: the prompt comes first, then one item
                            // per coded-value name. A PickerHelper per code maps the shown name
                            // back to its code under this field's ClassId.
                            CustomPicker multi_picker = null;
                            var tooltip = LableName.ToLower();
                            Regex r = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            string CDomain = r.Replace(tooltip, s => s.Value.ToUpper());
                            cvDomainObservableCollcetions.Add("Select " + CDomain);

                            foreach (var val in tListCodeValue)
                            {
                                cvDomainObservableCollcetions.Add(val.Name);

                                objPickerHelper = new PickerHelper();
                                objPickerHelper.PickerType = classId;
                                objPickerHelper.PickerCode = val.Code.ToString();
                                objPickerHelper.PickerValue = val.Name.ToString();
                                Common.ObjPickerHelperList.Add(objPickerHelper);
                                ObjPickerHelperList.Add(objPickerHelper);
                            }
                            multi_picker = new CustomPicker();
                            multi_picker.Items = cvDomainObservableCollcetions;
                            multi_picker.isEnabled = IsEditable;
                            multi_picker.ClassId = classId;
                            multi_picker.Placeholder = "Select " + CDomain;

                            // For domspecies, the default species in AppSetting.LCDefaultSpecies
                            // is preselected by name. The index found is one past its position in
                            // the code list because of the prompt at index 0, and nothing is
                            // selected when no name matches.
                            if (item.Name.ToLower() == "domspecies" && !string.IsNullOrEmpty(AppSetting.LCDefaultSpecies))
                            {
                                foreach (var obj in tListCodeValue)
                                {
                                    if (obj.Name.ToString() == AppSetting.LCDefaultSpecies)
                                    {
                                        multi_picker.SelectedIndex = cvDomainObservableCollcetions.IndexOf(obj.Name.ToString());
                                        break;
                                    }
                                }
                            }
                            MainFormLayout.Children.Add(multi_picker);
                            // The selection handler is attached only after the default is set and
                            // the picker is in the layout.
                            multi_picker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                            continue;

                        }



                        // Text fields: the product field becomes a picker, the long note fields a
                        // multi-line editor, and all others a single-line entry.
                        if (fieldtype.ToString() == FieldType.Text.ToString())
                        {
                            if (item.Name == AppSetting.Field.PRODUCT)
                            {
                                // The product picker lists the inventory of the vehicle in
                                // AppSetting.VehicleName. With no vehicle name or an empty
                                // inventory, the field gets no control at all, because the
                                // continue below runs either way.
                                var vehicleName = AppSetting.VehicleName;
                                if (vehicleName != null && vehicleName != string.Empty)
                                {

                                    ObservableCollection<ProductInventory> inventory = await ProductInventory.GetProductInventoryDataList(vehicleName);

                                    if (inventory != null && inventory.Count > 0)
                                    {
                                        cvDomainObservableCollcetions = new ObservableCollection<string>();

                                        var tooltip = LableName.ToLower();
                                        Regex r = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                                        string CDomain = r.Replace(tooltip, s => s.Value.ToUpper());
                                        cvDomainObservableCollcetions.Add("Select " + CDomain);

                                        if (AppSetting.SortDomainValue)
                                        {
                                            inventory = new ObservableCollection<ProductInventory>(inventory.OrderBy(x => x.PRODUCT).ToList());
                                        }

                                        foreach (var productInventory in inventory)
                                        {
                                            cvDomainObservableCollcetions.Add(productInventory.PRODUCT);
                                            objPickerHelper = new PickerHelper();
                                            objPickerHelper.PickerType = classId;
                                            objPickerHelper.PickerCode = productInventory.PRODUCT;
                                            objPickerHelper.PickerValue = productInventory.PRODUCT;
                                            // Product helpers are added only to the local list,
                                            // which still reaches Common.ObjPickerHelperList
                                            // through the assignment after the loop.
                                            ObjPickerHelperList.Add(objPickerHelper);
                                        }
                                        // ProductPicker is a page field, so the last product
                                        // picker built stays reachable from the rest of the class.
                                        ProductPicker = new CustomPicker();
                                        ProductPicker.Items = cvDomainObservableCollcetions;
                                        ProductPicker.isEnabled = IsEditable;
                                        ProductPicker.ClassId = classId;
                                        ProductPicker.Placeholder = "Select " + CDomain;
                                        ProductPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                        MainFormLayout.Children.Add(ProductPicker);
                                    }
                                }
                                continue;
                            }

                            var MaximumLength = "You can enter up to " + Length + " characters.";

                            // These description and note fields get a CustomEditor with no length
                            // limit set here.
                            if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr ||
                                item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                customeditor = new CustomEditor();
                                customeditor.Placeholder = LableName;
                                customeditor.isEnabled = IsEditable;
                                customeditor.ClassId = classId;
                                customeditor.TextChanged += ObjEditor_TextChanged;
                                MainFormLayout.Children.Add(customeditor);


                            }
                            else
                            {
                                // Entry length is capped at the field's schema length.
                                customEntry = new CustomEntryField();
                                customEntry.ClassId = classId;
                                customEntry.isEnabled = IsEditable;
                                customEntry.Maxlength = Length;
                                customEntry.Placeholder = LableName;
                                customEntry.TextChanged += ObjEntry_TextChanged;
                                // The assigned technician field is shown but never editable,
                                // whatever the popup says.
                                if (item.Name == AppSetting.Field.AssignedTech)
                                {
                                    customEntry.isEnabled = false;
                                }

                                MainFormLayout.Children.Add(customEntry);
                                // In Create mode, the creator field is prefilled with the
                                // signed-in user's name after the entry is in the layout.
                                if (Featuresmode == AppConstant.FeaturesMode.Create.ToString())
                                {
                                    if (item.Name == AppSetting.Field.CreateUser)
                                    {
                                        customEntry.Text = LoggedUser.UserName;
                                    }
                                }

                            }

                        }
                        else if (fieldtype.ToString() == FieldType.Date.ToString())
                        {
                            // Information mode marks the date state with IsFirstTime and
                            // IsAvailableInInfoMode.
                            if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                            {
                                IsFirstTime = true;
                                IsAvailableInInfoMode = true;
                            }
                            // The current time of day becomes the initial time whenever
                            // EsriDateFormat.TimeFormatType is set.
                            DateTime todayDate = DateTime.Now;
                            // The end and start fields get their own page-level pickers, with the
                            // date and time grid shown and separate date and time handlers. The
                            // extra arguments to CreateCustomDateTimePicker are used only when a
                            // time format is set.
                            if (item.Name == AppSetting.Field.ENDDATETIME)
                            {
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    EndDateTimePicker = Common.CreateCustomDateTimePicker(classId, IsEditable, true, null, null, true);
                                    EndDateTimePicker.TimeValue = todayDate.TimeOfDay;
                                }
                                else
                                {
                                    EndDateTimePicker = Common.CreateCustomDateTimePicker(classId, IsEditable, true);
                                }
                                EndDateTimePicker.PlaceholdervValue = LableName;
                                EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                                EndDateTimePicker.IsDateTimeGridVisible = true;
                                EndDateTimePicker.IsDateLabelFrameVisible = false;
                                EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    EndDateTimePicker.TimeValue = todayDate.TimeOfDay;
                                }
                                MainFormLayout.Children.Add(EndDateTimePicker);
                            }
                            else if (item.Name == AppSetting.Field.StartDateTimeKey)
                            {
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    StartDateTimePicker = Common.CreateCustomDateTimePicker(classId, IsEditable, true, null, null, true);
                                    StartDateTimePicker.TimeValue = todayDate.TimeOfDay;
                                }
                                else
                                {
                                    StartDateTimePicker = Common.CreateCustomDateTimePicker(classId, IsEditable, true);
                                }
                                StartDateTimePicker.PlaceholdervValue = LableName;
                                StartDateTimePicker.OnDateSelect += StartDatePicker_DateChanged;
                                StartDateTimePicker.OnTimePropertyChanged += StartTimePicker_PropertyChanged;
                                StartDateTimePicker.IsDateTimeGridVisible = true;
                                StartDateTimePicker.IsDateLabelFrameVisible = false;
                                MainFormLayout.Children.Add(StartDateTimePicker);
                            }
                            else
                            {
                                // Any other date field gets a generic picker stored in
                                // ObjDateTimePicker, so that field refers to the last one built.
                                // Its grid is hidden except for REVIEWEDDATE.
                                ObjDateTimePicker = Common.CreateCustomDateTimePicker(classId, IsEditable);
                                ObjDateTimePicker.PlaceholdervValue = LableName;
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    ObjDateTimePicker.TimeValue = todayDate.TimeOfDay;
                                }
                                if (item.Name != AppSetting.Field.StartDateTimeKey)
                                {
                                    ObjDateTimePicker.IsDateTimeGridVisible = false;
                                }

                                if (item.Name == "REVIEWEDDATE")
                                {
                                    ObjDateTimePicker.IsDateTimeGridVisible = true;
                                    ObjDateTimePicker.IsDateLabelFrameVisible = false;
                                }
                                // On every layer except TrapData, picking a date in these fields
                                // runs the same handler as the end date.
                                if (layerType != "TrapData")
                                    ObjDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                                MainFormLayout.Children.Add(ObjDateTimePicker);
                            }
                        }
                        else if (fieldtype.ToString() == FieldType.Int16.ToString() || fieldtype.ToString() == FieldType.Int32.ToString())
                        {

                            // Int16 and Int32 fields get numeric entries whose Maxlength and
                            // validator limit are both set to the type's maximum value, 32767 or
                            // 2147483647. Each type has its own TextChanged handler.
                            if (fieldtype.ToString() == FieldType.Int16.ToString())
                            {
                                var message = "You can enter numeric values up to " + short.MaxValue;

                                customEntry = new CustomEntryField();
                                customEntry.ClassId = classId;
                                customEntry.isEnabled = IsEditable;
                                customEntry.Placeholder = LableName;
                                customEntry.Maxlength = short.MaxValue;
                                customEntry.KeyboardType = Keyboard.Numeric;
                                customEntry.TextChanged += OnEntry_16TypeChanged;
                                customEntry.Behaviors.Add(new NumericValidationBehavior { MaxLength = short.MaxValue });
                            }
                            else if (fieldtype.ToString() == FieldType.Int32.ToString())
                            {
                                var message = "You can enter numeric values up to " + int.MaxValue;

                                customEntry = new CustomEntryField();
                                customEntry.ClassId = classId;
                                customEntry.isEnabled = IsEditable;
                                customEntry.Placeholder = LableName;
                                customEntry.KeyboardType = Keyboard.Numeric;
                                customEntry.Maxlength = int.MaxValue;
                                customEntry.Behaviors.Add(new NumericValidationBehavior { MaxLength = int.MaxValue });
                                customEntry.TextChanged += OnEntry_32TypeChanged;
                            }
                            MainFormLayout.Children.Add(customEntry);
                        }
                        else if (fieldtype.ToString() == FieldType.Float64.ToString() || fieldtype.ToString() == FieldType.Float32.ToString())
                        {
                            // Float fields get a numeric entry limited to 8 characters for Float32
                            // and 16 for Float64. It has two TextChanged handlers, the Int32 one
                            // and OnFloatEntry_TextChanged.
                            customEntry = new CustomEntryField();
                            customEntry.ClassId = classId;
                            customEntry.isEnabled = IsEditable;
                            customEntry.Placeholder = LableName;
                            customEntry.KeyboardType = Keyboard.Numeric;
                            customEntry.TextChanged += OnEntry_32TypeChanged;
                            if (fieldtype.ToString() == FieldType.Float32.ToString())
                            {
                                customEntry.Maxlength = 8;
                            }
                            else
                            {
                                customEntry.Maxlength = 16;
                            }
                            customEntry.TextChanged += OnFloatEntry_TextChanged;

                            MainFormLayout.Children.Add(customEntry);
                        }
                    }
                }
                // Publishes the form's helpers, replacing whatever the shared list held, including
                // the entries added to it during the loop.
                Common.ObjPickerHelperList = ObjPickerHelperList;
                // With IsInfoMode, every control except Labels is registered through
                // Common.AddOrUpdateControl and then prefilled by ApplyPrefillData. Otherwise the
                // whole form is disabled and filled from ObjAttributesValueDictionary.
                if (IsInfoMode)
                {
                    // ToList takes a snapshot of the children before they are registered.
                    foreach (var x in MainFormLayout.Children.Where(x => x.GetType().Name != "Label").ToList())
                    {
                        Common.AddOrUpdateControl(x);

                    }
                    ApplyPrefillData(MainFormLayout);
                }
                else
                {
                    MainFormStackLayout.IsEnabled = false;
                    BindInformationDataToForm(ObjAttributesValueDictionary);
                }

                // Reached only after the form is fully built; failures clear IsBusy in the catch
                // instead.
                recordActivityUpdateFormViewModel.IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            // Any failure, such as a domain cast or a failed lookup, is reported to App Center and
            // the busy state is cleared. The page stays open with whatever controls were already
            // added.
            Crashes.TrackError(ex);
            recordActivityUpdateFormViewModel.IsBusy = false;
        }
    }
}
