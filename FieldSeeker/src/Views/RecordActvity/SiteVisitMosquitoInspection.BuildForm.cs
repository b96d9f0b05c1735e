/*
 * Builds the mosquito inspection form at runtime from the web map. It reads the inspection layer's
 * fields and popup definition, and the habitat and container related layers, then adds one control
 * to MainFormLayout for each visible popup field. Habitat and container multi-selects come first,
 * and the remaining controls follow the popup definition's field order. Each control's ClassId
 * records the field name, field type, nullability and editability, and the info-mode pass reads
 * these back to register controls with Common.AddOrUpdateControl. Stored attribute values are
 * gathered into page lists such as HabitatList, ContainerList, ActionList, SitecondList and
 * LstagesList. Depending on the page mode, the method ends by filling the controls through
 * ApplyPrefillData or togglecontrol.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ValidationBehavior;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitMosquitoInspection : ContentPage
{
    /// <summary>
    /// The method is async void, so callers can neither await it nor see its exceptions. Anything
    /// thrown inside the try goes to Crashes.TrackError, including invalid casts of stored
    /// attributes and bad interval numbers. The finally always clears IsBusy, and that includes the
    /// early returns.
    /// </summary>
    private async void CustomizeSiteVisitMosquitoInspection()
    {
        // A new recognizer is created on every build. Handlers attached to an earlier instance are
        // not carried over.
        DateLabelTapGestureRecognizer = new TapGestureRecognizer();
        // Busy stays on for the whole build. Every early-return branch also clears it before
        // returning, and the finally clears it once more.
        recordActivityViewModel.IsBusy = true;
        CustomDateTimePicker? objEntDate = null;
        ObservableCollection<string> itemsPicCoded = null;
        CustomEditor? objEditor = null;
        CustomEntryField? objEntry = null;
        PickerHelper objPickerHelper = null;

        try
        {
            // The two failures give two different alerts. A null result means the layer is not in
            // the web map. An empty list means the layer exists but exposes no editable fields.
            var lstFields = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
            if (lstFields == null)
            {
                // The alert and the page pop are posted to the main thread together. PopAsync is
                // called right after DisplayAlert starts, without waiting for the alert to be
                // dismissed.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", AppSetting.Layers.MosquitoInspection + "  feature layer doesn't exist", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }
            else if (lstFields.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", AppSetting.Layers.MosquitoInspection + "  feature layer doesn't have any editable attributes", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            // The habitat field list is used only to read the length of HABITATTYPE. Even so, a
            // missing HabitatRelate layer aborts the whole form, including when the habitat
            // multi-select would never be shown.
            var HabitatfieldList = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(AppSetting.Layers.HabitatRelate, WebMapModel.Webmap);
            if (HabitatfieldList == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", AppSetting.Layers.HabitatRelate + "  feature layer doesn't exist", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            // The null-conditional access lets HasPopupRelatedRecords be read before the null
            // check below. The flag gates both the habitat and the container multi-selects.
            var lstPopupDefination = await FieldSeekerMAUI.Helpers.Common.GetLayerPopupDefinationByName(AppSetting.Layers.MosquitoInspection, WebMapModel.Webmap);
            PopupDefinition ObjPopupDefination = lstPopupDefination;
            var HasPopupRelatedRecords = false;
            if (ObjPopupDefination?.RelatedFeaturesDefinition != null)
                HasPopupRelatedRecords = ObjPopupDefination.RelatedFeaturesDefinition.ShowRelatedFeatures;

            if (ObjPopupDefination == null)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            // The alias sort does not change the layout. The main loop walks the popup fields, and
            // lstFields is only searched by name.
            lstFields = lstFields.OrderBy(x => x.Alias).ToList();

            // Control order on the page follows this popup field order. A popup field with no
            // matching layer field is skipped later.
            List<PopupField> newOrderList = ObjPopupDefination.Fields.ToList();

            List<PopupField>? newOrderedPopupFieldList = null;
            ObjPickerHelperList = new List<PickerHelper>();

            //Some variables
            string strTreatmentName = string.Empty;
            // The heading text depends on where the page was opened from. From
            // AcceptServiceRequest it becomes "Location Name: (<Title>)". Otherwise, when a name
            // attribute exists, it becomes "<InfoTitle> (<Name>)".
            if (ObjAttributesValueDictionary.ContainsKey("PreviousForm") && ObjAttributesValueDictionary["PreviousForm"].ToString() == "AcceptServiceRequest")
            {
                strTreatmentName += $"Location Name: ({ObjAttributesValueDictionary["Title"]?.ToString()})";
            }
            else if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) && ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
            {
                strTreatmentName += $"{ObjAttributesValueDictionary["InfoTitle"]?.ToString()} ({ObjAttributesValueDictionary[AppSetting.Field.Name]?.ToString()})";
            }

            // Here we aer checking that does it has Habitat or HabitatType or not.
            if ((ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.HABITAT) && ObjAttributesValueDictionary[AppSetting.Field.HABITAT] != null || ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.HABITATTYPE) && ObjAttributesValueDictionary[AppSetting.Field.HABITATTYPE] != null) && HasPopupRelatedRecords)
            {
                // Here will we get the data of Habitat Type which is coming from Habitat_releate layer.
                var HabitateDomainList = await FieldSeekerMAUI.Helpers.Common.GetCodedValueByLayerName(AppSetting.Layers.HabitatRelate, WebMapModel.Webmap, AppSetting.Field.HABITATTYPE);
                // HabitateCodedValueList keeps the domains for later use by the page.
                // habitatItemsLength takes the length of the HABITATTYPE field, the last match
                // wins if there are several, and the value is unchanged when no field matches.
                HabitateCodedValueList = HabitateDomainList;
                foreach (var item in HabitatfieldList)
                {
                    if (item.Name == AppSetting.Field.HABITATTYPE)
                    {
                        habitatItemsLength = item.Length;
                    }
                }

                if (HabitateCodedValueList != null)
                {
                    foreach (CodedValueDomain item in HabitateCodedValueList)
                    {

                        // This ClassId has only three hyphen segments. That is harmless because
                        // the info-mode switch never splits a MultiOption's ClassId.
                        var key = "HabitatType-Text-True";
                        var itemsCoded = item.CodedValues;
                        if (AppSetting.SortDomainValue)
                        {
                            itemsCoded = item.CodedValues.OrderBy(x => x.Name).ToList();
                        }

                        // Options are the domain value names, optionally sorted by name. Entries
                        // already in HabitatList are appended next, then AppSetting.HabitatList,
                        // with duplicates dropped. Example: names [Ditch, Pond] with HabitatList
                        // [Pond, Tire] give [Ditch, Pond, Tire].
                        var lst = new List<string>();
                        foreach (var c in itemsCoded)
                        {
                            lst.Add(c.Name.ToString());
                        }

                        // HabitatList is read here before this call adds any stored values to it,
                        // so it only contributes entries it held from earlier.
                        if (HabitatList.Count > 0)
                        {
                            foreach (var string1 in HabitatList)
                            {
                                if (!lst.Contains(string1))
                                {
                                    lst.Add(string1);
                                }
                            }
                        }

                        if (AppSetting.HabitatList.Count > 0)
                        {
                            foreach (var string1 in AppSetting.HabitatList)
                            {
                                if (!lst.Contains(string1))
                                {
                                    lst.Add(string1);
                                }
                            }
                        }


                        MultiOption objHabitatType = new MultiOption("Select Habitat *", lst)
                        {
                            ClassId = key,
                        };
                        objHabitatType.MultiOptionSelect += habitatType;
                        // The stored HABITATTYPE value must be a List<string>, and any other type
                        // throws InvalidCastException into the catch. Stored values are compared
                        // with domain codes, while the options above show names. Each matching
                        // code is added to HabitatList only once.
                        foreach (var item1 in itemsCoded)
                        {
                            if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.HABITATTYPE) && ObjAttributesValueDictionary[AppSetting.Field.HABITATTYPE] != null)
                            {
                                var Keyvalue = (List<string>)ObjAttributesValueDictionary[AppSetting.Field.HABITATTYPE];
                                foreach (var HabitatValue in Keyvalue)
                                {
                                    if (HabitatValue == item1.Code.ToString() && !HabitatList.Contains(HabitatValue))
                                    {
                                        HabitatList.Add(HabitatValue.ToString());
                                    }
                                }
                            }
                        }
                        MainFormLayout.Children.Add(objHabitatType);
                    }
                }
            }

            //Container Type
            // Here will we get the data of Container Type which is coming from Container_releate layer.
            var ContainerDomainList = await FieldSeekerMAUI.Helpers.Common.GetCodedValueByLayerName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap, AppSetting.Field.ContainerTypeKey);

            // The container domain is fetched first, but the multi-select is built only when a
            // domain exists and the popup shows related records. A null field list is replaced by
            // an empty one, so containerItemsLength then keeps its previous value.
            if (ContainerDomainList != null && HasPopupRelatedRecords)
            {
                var lstFieldsContainerRelate = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(AppSetting.Layers.ContainerRelate, WebMapModel.Webmap);
                if (lstFieldsContainerRelate == null)
                {
                    lstFieldsContainerRelate = new List<Field>();
                }
                foreach (var item in lstFieldsContainerRelate)
                {
                    if (item.Name == AppSetting.Field.ContainerTypeKey)
                    {
                        containerItemsLength = item.Length;
                    }
                }

                // Unlike the habitat options, container options are domain codes rather than
                // names. No extra entries from existing lists are appended.
                foreach (CodedValueDomain item in ContainerDomainList)
                {
                    var key = "ContainerType-Text-True";
                    var itemsCoded = item.CodedValues;
                    if (AppSetting.SortDomainValue)
                    {
                        itemsCoded = item.CodedValues.OrderBy(x => x.Name).ToList();
                    }

                    var lst = new List<string>();
                    foreach (var c in itemsCoded)
                    {
                        lst.Add(c.Code.ToString());
                    }

                    MultiOption objList = new MultiOption("Select Container", lst)
                    {
                        ClassId = key,
                    };

                    objList.MultiOptionSelect += containerType;
                    foreach (var it in itemsCoded)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ContainerTypeKey) && ObjAttributesValueDictionary[AppSetting.Field.ContainerTypeKey] != null)
                        {
                            // The stored container value must also be a List<string>. Here stored
                            // values are compared against domain codes, matching the options above.
                            var Keyvalue = (List<string>)ObjAttributesValueDictionary[AppSetting.Field.ContainerTypeKey];
                            foreach (var ContainerValue in Keyvalue)
                            {
                                if (ContainerValue == it.Code.ToString() && !ContainerList.Contains(ContainerValue))
                                {
                                    ContainerList.Add(ContainerValue.ToString());
                                }
                            }
                        }
                    }
                    MainFormLayout.Children.Add(objList);
                }
            }

            // This flag makes sure at most one "required fields" alert and page pop are queued,
            // however many required fields the popup hides.
            bool requiredFieldsAlertQueued = false;
            foreach (var items in newOrderList)
            {
                // Popup fields are matched to layer fields by exact name, and only the first match
                // is used. Popup-only fields, such as expressions with no layer field, are
                // skipped.
                var ObjFieldWhere = lstFields.Where(x => x.Name == items.FieldName).ToList();
                if (ObjFieldWhere == null || ObjFieldWhere.Count <= 0)
                    continue;
                var item = ObjFieldWhere[0];


                var fieldType = item.FieldType;

                // The key starts as name-type-nullability, for example "DEPTH-Float64-True". The
                // editability flag is appended below, giving "DEPTH-Float64-True-True". The
                // info-mode pass reads segments 2 and 3 of this string.
                var key = item.Name + "-" + fieldType + "-" + item.IsNullable;

                bool isVisible = false;
                bool isEditable = true;
                if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                {
                    // The current item was found by this popup field's name, so the filtered list
                    // always holds at least one entry and index 0 is safe. If the popup lists the
                    // same field twice, the first entry's visibility, editability and label apply.
                    newOrderedPopupFieldList = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                    isVisible = newOrderedPopupFieldList.Count > 0 ? newOrderedPopupFieldList[0].IsVisible : false;
                    isEditable = newOrderedPopupFieldList.Count > 0 ? newOrderedPopupFieldList[0].IsEditable : false;
                    key += "-" + isEditable;
                    //check if editor type is 'DATE' then we get the 'TimeFormatType'
                    if (fieldType.ToString() == FieldType.Date.ToString())
                    {
                        if (newOrderedPopupFieldList[0] != null)
                        {
                            EsriDateFormat.CreateDateFormat(newOrderedPopupFieldList[0].Format?.DateFormat.ToString());
                        }
                        else
                        {
                            EsriDateFormat.CreateDateFormat("ShortDate");
                        }
                    }
                }
                //also get the field is nullble or not
                var isNullble = item.IsNullable;
                //also get the field lenght
                var length = item.Length;

                // The label comes from the popup entry's label. A " *" may be appended later,
                // which affects the label comparisons further down.
                var label = newOrderedPopupFieldList.Count > 0 ? newOrderedPopupFieldList[0]?.Label : item.Alias;

                //Check if it has domain or not
                var domain = item.Domain;
                // A required field hidden by the popup queues an alert and a page pop once, and
                // the loop keeps building the remaining controls.
                if (!isVisible)
                {
                    // This check runs before the fieldtech override below. A hidden fieldtech
                    // field that is listed as required therefore still queues the alert and the
                    // pop.
                    if (AppSetting.RequiredInspectionFieldList.Contains(item.Name) && !requiredFieldsAlertQueued)
                    {
                        requiredFieldsAlertQueued = true;
                        MainThread.BeginInvokeOnMainThread(() =>
                        {
                            DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
                            Navigation.PopAsync();
                        });
                    }
                }
                //if field name is 'ENDDATETIME' then we check next inspection calculation
                if (item.Name == AppSetting.Field.ENDDATETIME && ObjAttributesValueDictionary.ContainsKey("PageTitle") && ObjAttributesValueDictionary["PageTitle"] != null && ObjAttributesValueDictionary["PageTitle"].ToString().ToLower() != "history" && ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.NEXTACTIONDATESCHEDULED))
                {
                    // The next-inspection picker goes into the layout just before ENDDATETIME's
                    // own picker, which is added later in this same iteration. It appears only
                    // outside history pages and only when the attributes carry
                    // NEXTACTIONDATESCHEDULED.
                    var nextLarvalInterval = AppSetting.LarvInspectIntrval;
                    if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.LARVINSPECTINTERVAL) && ObjAttributesValueDictionary[AppSetting.Field.LARVINSPECTINTERVAL] != null)
                    {
                        // Only a stored interval overrides the app default. A non-numeric string
                        // throws FormatException into the outer catch.
                        nextLarvalInterval = Convert.ToInt32(ObjAttributesValueDictionary[AppSetting.Field.LARVINSPECTINTERVAL]);
                    }
                    if (EsriDateFormat.TimeFormatType != null)
                    {
                        // The ClassId is fixed rather than built from a layer field, but it still
                        // has the four segments the info-mode pass expects. The picker takes
                        // ENDDATETIME's editability, and the last argument decides whether a time
                        // part is shown.
                        var EndDatePtr = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker("NEXTACTIONDATESCHEDULED-Date-True-True", isEditable, true, null, null, true);
                        EndDatePtr.TimeValue = CurrentDate.TimeOfDay;
                        InspDateTimePicker = EndDatePtr;
                    }
                    else
                    {
                        var EndDatePtr = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker("NEXTACTIONDATESCHEDULED-Date-True-True", isEditable, true, null, null, false);
                        InspDateTimePicker = EndDatePtr;
                    }
                    InspDateTimePicker.PlaceholdervValue = "Next Inspection";
                    InspDateTimePicker.IsDateTimeGridVisible = true;
                    InspDateTimePicker.IsDateLabelFrameVisible = false;
                    // The date is the current local time plus the interval. For example, an
                    // interval of 7 days on the 10th at 14:00 gives the 17th at 14:00.
                    InspDateTimePicker.DateValue = DateTime.Now.AddDays(nextLarvalInterval);
                    MainFormLayout.Children.Add(InspDateTimePicker);
                }
                // fieldtech is always shown and editable, whatever the popup configuration says.
                if (item.Name.ToLower() == "fieldtech")
                {
                    isVisible = true;
                    isEditable = true;
                }
                if (isVisible && fieldType != FieldType.GlobalID)
                {
                    //Before processing the each control checking below
                    if (!isNullble || AppSetting.RequiredInspectionFieldList.Contains(item.Name))
                    {
                        if (label != "Start" && label != "Finish")
                            label += " *";
                    }

                    //if the field name is 'FIELDTECH'-- only single value picker control will be added and all other logic will skipped
                    if (item.Name.ToLower() == "fieldtech")
                    {
                        // Index 0 of the items is the "Select …" placeholder, and technician names
                        // follow from GetFieldList. Each name also becomes a PickerHelper whose
                        // code and value are both the name, filed under this field's key.
                        itemsPicCoded = new ObservableCollection<string>();
                        var obsTech = await FieldSeekerMAUI.Helpers.Common.GetFieldList();

                        var strTemp = label.ToLower();
                        // The regex uppercases the first letter and any character that follows a
                        // period plus whitespace. For example, "field tech. name" becomes "Field
                        // tech. Name".
                        Regex rxPropers = new Regex(@"(^[a-z])|\.\s+(.)",
                        RegexOptions.ExplicitCapture);
                        var newLabel = rxPropers.Replace(strTemp, s => s.Value.ToUpper());
                        itemsPicCoded.Add("Select " + newLabel);

                        foreach (var techItem in obsTech)
                        {
                            itemsPicCoded.Add(techItem.NAME);
                            objPickerHelper = new PickerHelper();
                            objPickerHelper.PickerType = key;
                            objPickerHelper.PickerCode = techItem.NAME.ToString();
                            objPickerHelper.PickerValue = techItem.NAME.ToString();
                            ObjPickerHelperList.Add(objPickerHelper);
                        }

                        var employeePicker = new CustomPicker
                        {
                            Items = itemsPicCoded,
                            ClassId = key,
                            isEnabled = isEditable,
                            Placeholder = "Select " + newLabel,
                        };

                        employeePicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                        // The picker is preselected to AppSetting.FieldTech's position in the
                        // items. The index is -1 when that name is not in the list.
                        employeePicker.SelectedIndex = employeePicker.Items.ToList().IndexOf(AppSetting.FieldTech);
                        MainFormLayout.Children.Add(employeePicker);
                        // The continue skips the domain and type branches and the key and label
                        // reset at the end of the loop body.
                        continue;
                    }

                    //this is for domain area
                    if (domain != null)
                    {
                        // site activity
                        if (item.Name == AppSetting.Field.ACTIONTAKEN)
                        {
                            // The cast assumes a coded-value domain, and any other domain type
                            // throws InvalidCastException into the catch. Options show the coded
                            // names, while the stored value is a '|'-joined list of codes. For
                            // example, "A | B" splits into "A " and " B", which are trimmed before
                            // matching.
                            siteActionsLength = item.Length;
                            var codedValues = (CodedValueDomain)item.Domain;
                            var itemsCoded = codedValues.CodedValues;

                            if (AppSetting.SortDomainValue)
                                itemsCoded = codedValues.CodedValues.OrderBy(x => x.Name).ToList();

                            var lst = new List<string>();
                            foreach (var items1 in itemsCoded)
                            {
                                lst.Add(items1.Name.ToString());
                            }
                            MultiOption action = new MultiOption("Action", lst)
                            {
                                ClassId = key,
                            };

                            action.MultiOptionSelect += actionType;
                            foreach (var items2 in itemsCoded)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ACTIONTAKEN) && ObjAttributesValueDictionary[AppSetting.Field.ACTIONTAKEN] != null)
                                {
                                    string s = ObjAttributesValueDictionary[AppSetting.Field.ACTIONTAKEN].ToString();
                                    // this.action is replaced with the same split on every pass
                                    // over the codes. ActionList.Contains keeps each matching code
                                    // from being added twice.
                                    this.action = s.Split('|');
                                    foreach (var st in this.action)
                                    {
                                        if (st.Trim().ToString() == items2.Code.ToString() && !ActionList.Contains(st.Trim()))
                                        {
                                            ActionList.Add(st.Trim());
                                        }
                                    }
                                }
                            }
                            MainFormLayout.Children.Add(action);
                        }
                        else if (item.Name == AppSetting.Field.SITECOND)
                        {
                            // Site conditions follow the same pattern as actions. The options are
                            // names, the stored value is a '|'-separated list of codes, and
                            // matches are collected into SitecondList without duplicates.
                            siteCondLength = item.Length;
                            var codedValues = (CodedValueDomain)item.Domain;
                            var itemsCoded = codedValues.CodedValues;
                            if (AppSetting.SortDomainValue)
                                itemsCoded = codedValues.CodedValues.OrderBy(x => x.Name).ToList();
                            var lst = new List<string>();
                            foreach (var item1 in itemsCoded)
                            {
                                lst.Add(item1.Name.ToString());
                            }
                            MultiOption sitecond = new MultiOption("Conditions * ", lst)
                            {
                                ClassId = key,
                            };
                            sitecond.MultiOptionSelect += sitecondType;
                            foreach (var item2 in itemsCoded)
                            {
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.SITECOND) && ObjAttributesValueDictionary[AppSetting.Field.SITECOND] != null)
                                {
                                    string s = ObjAttributesValueDictionary[AppSetting.Field.SITECOND].ToString();
                                    this.sitecond = s.Split('|');
                                    foreach (var st in this.sitecond)
                                    {
                                        if (st.Trim().ToString() == item2.Code.ToString() && !SitecondList.Contains(st.Trim()))
                                        {
                                            SitecondList.Add(st.Trim());
                                        }
                                    }
                                }
                            }
                            MainFormLayout.Children.Add(sitecond);
                        }
                        else
                        {
                            // Other coded-value fields start with a "Select <Label>" placeholder
                            // at index 0. The coded value names follow, optionally sorted by name.
                            itemsPicCoded = new ObservableCollection<string>();

                            var strTemp = label.ToLower();
                            Regex rxPropers = new Regex(@"(^[a-z])|\.\s+(.)",
                            RegexOptions.ExplicitCapture);
                            var newLabel = rxPropers.Replace(strTemp, s => s.Value.ToUpper());
                            itemsPicCoded.Add("Select " + newLabel);

                            var codedValues = (CodedValueDomain)item.Domain;
                            var itemsCoded = codedValues.CodedValues.ToList();
                            if (AppSetting.SortDomainValue)
                                itemsCoded = codedValues.CodedValues.OrderBy(x => x.Name).ToList();

                            if (itemsCoded != null)
                            {
                                if (item.Name == "NotRequired")
                                {
                                    // A field named "NotRequired" becomes a table of switches, one
                                    // per code, with every switch off at the start. The height is
                                    // 45 per code, so 4 codes give 180. A separate entry carrying
                                    // the same key is added right after the table.
                                    int col = itemsCoded.Count * 45;
                                    FieldSeeker.Helpers.MultiSelectOption multiSelectOption = null;
                                    var tableView = new TableView
                                    {
                                        ClassId = item.Name,
                                        HeightRequest = col,
                                        RowHeight = 30
                                    };
                                    var section = new TableSection();
                                    foreach (var items1 in itemsCoded)
                                    {
                                        multiSelectOption = new FieldSeeker.Helpers.MultiSelectOption();
                                        multiSelectOption.Name = items1.Code.ToString();
                                        multiSelectOption.Category = item.Name;
                                        ObjMultiSelectList.Add(multiSelectOption);

                                        var sw = new SwitchCell
                                        {
                                            Text = items1.Code.ToString(),
                                            On = false,
                                            ClassId = key,
                                            IsEnabled = isEditable
                                        };

                                        sw.OnChanged += Cell_OnChanged;

                                        section.Add(sw);
                                    }

                                    tableView.Root.Add(section);
                                    MainFormLayout.Children.Add(tableView);

                                    MainFormLayout.Children.Add(FieldSeekerMAUI.Helpers.Common.CreateEntry(key, false, false));
                                }
                                else
                                {
                                    // One PickerHelper per code maps this key to the code and its
                                    // display name. Because of the placeholder, picker index 1
                                    // corresponds to the first coded value.
                                    foreach (var items1 in itemsCoded)
                                    {
                                        itemsPicCoded.Add(items1.Name);
                                        objPickerHelper = new PickerHelper();
                                        objPickerHelper.PickerType = key;
                                        objPickerHelper.PickerCode = items1.Code.ToString();
                                        objPickerHelper.PickerValue = items1.Name.ToString();
                                        ObjPickerHelperList.Add(objPickerHelper);
                                    }
                                   
                                    // Three labels get a two-button control instead of a picker,
                                    // and their PickerHelpers are still registered above. The
                                    // match is exact after lowercasing, so a required label such
                                    // as "Larvae Present *" becomes "larvae present *" and falls
                                    // through to the picker.
                                    if (label.ToLower() == "personal contact")
                                    {
                                        FieldSeeker.Controls.BoolValueControl objControl = new FieldSeeker.Controls.BoolValueControl();
                                        objControl.LabelText = label;
                                        objControl.ShowBoolTextOnOption = false;
                                        objControl.LeftBtnText = "Yes";
                                        objControl.RightBtnText = "No";
                                        objControl.ClassId = key;
                                        objControl.AutomationId = label;
                                        MainFormLayout.Children.Add(objControl);
                                        objControl.EventClicked += ActiveBoolValueControl_clicked;
                                    }
                                    else if (label.ToLower() == "larvae present")
                                    {
                                        FieldSeeker.Controls.BoolValueControl objControl = new FieldSeeker.Controls.BoolValueControl();
                                        objControl.LabelText = label;
                                        objControl.ShowBoolTextOnOption = false;
                                        objControl.LeftBtnText = "True";
                                        objControl.RightBtnText = "False";
                                        objControl.ClassId = key;
                                        objControl.AutomationId = label;
                                        MainFormLayout.Children.Add(objControl);
                                        objControl.EventClicked += ActiveBoolValueControl_clicked;
                                    }
                                    else if (label.ToLower() == "pupae present")
                                    {
                                        FieldSeeker.Controls.BoolValueControl objControl = new FieldSeeker.Controls.BoolValueControl();
                                        objControl.LabelText = label;
                                        objControl.ShowBoolTextOnOption = false;
                                        objControl.LeftBtnText = "True";
                                        objControl.RightBtnText = "False";
                                        objControl.ClassId = key;
                                        objControl.AutomationId = label;
                                        MainFormLayout.Children.Add(objControl);
                                        objControl.EventClicked += ActiveBoolValueControl_clicked;
                                    }
                                    else
                                    {
                                        var employeePicker = new CustomPicker
                                        {
                                            Items = itemsPicCoded,
                                            ClassId = key,
                                            isEnabled = isEditable,
                                            Placeholder = "Select " + newLabel,
                                        };
                                        employeePicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                        MainFormLayout.Children.Add(employeePicker);
                                    }
                                }                                
                            }
                        }
                    }
                    else
                    {
                        //all this if/else case make different-different controls for all the field type.
                        if (fieldType == FieldType.Text)
                        {
                            // Larval stages always offer the fixed options 1 to 4. A stored value
                            // like "1|3" selects "1" and "3" in LstagesList.
                            if (item.Name == AppSetting.Field.LSTAGES)
                            {
                                var lst = new List<string>();
                                lst.Add("1");
                                lst.Add("2");
                                lst.Add("3");
                                lst.Add("4");
                                MultiOption lstages = new MultiOption("Larval Stages", lst);
                                lstages.ClassId = key;
                                lstages.MultiOptionSelect += lstagesType;
                                foreach (var item1 in lst)
                                {
                                    if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.LSTAGES) && ObjAttributesValueDictionary[AppSetting.Field.LSTAGES] != null)
                                    {
                                        string s = ObjAttributesValueDictionary[AppSetting.Field.LSTAGES].ToString();
                                        this.lstages = s.Split('|');
                                        foreach (var st in this.lstages)
                                        {
                                            if (st.ToString().Trim() == item1.ToString().Trim() && !LstagesList.Contains(st.Trim()))
                                            {
                                                LstagesList.Add(st.Trim());
                                            }
                                        }
                                    }
                                }
                                MainFormLayout.Children.Add(lstages);
                            }
                            else if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                            {
                                // The listed long-text fields get a multi-line editor with no
                                // length limit set here. Every other text field gets a single-line
                                // entry capped at the field's length.
                                objEditor = new CustomEditor();
                                objEditor.ClassId = key;
                                objEditor.isEnabled = isEditable;
                                objEditor.TextChanged += ObjEditor_TextChanged;
                                objEditor.Placeholder = label;
                                MainFormLayout.Children.Add(objEditor);
                            }
                            else
                            {
                                objEntry = new CustomEntryField();
                                objEntry.ClassId = key;
                                objEntry.isEnabled = isEditable;
                                objEntry.Maxlength = length;
                                objEntry.Placeholder = label;
                                objEntry.TextChanged += ObjEntry_TextChanged;
                                MainFormLayout.Children.Add(objEntry);
                            }

                        }
                        else if (fieldType == FieldType.Date)
                        {
                            //if first time data is getting entered
                            if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                            {
                                isfirsttime = true;
                                IsAvailableInInfoMode = true;
                            }
                            if (item.Name == AppSetting.Field.ENDDATETIME)
                            {
                                // CurrentDate is shared page state. If the stored end date is
                                // missing or cannot be parsed, the picker shows whatever
                                // CurrentDate already held, which may be the start date parsed for
                                // an earlier field.
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ENDDATETIME) && ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME] != null)
                                {
                                    if (DateTime.TryParse(ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME].ToString(), out DateTime dt))
                                    {
                                        CurrentDate = dt;
                                    }
                                }
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    var EndDatePtr = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, true);
                                    EndDatePtr.TimeValue = CurrentDate.TimeOfDay;
                                    EndDateTimePicker = EndDatePtr;
                                }
                                else
                                {
                                    EndDateTimePicker = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, false);
                                }
                                // The asterisk is added here without a space, whatever the
                                // required rule above decided. The label may therefore already end
                                // with " *" before this.
                                EndDateTimePicker.PlaceholdervValue = label + "*";
                                EndDateTimePicker.DateValue = CurrentDate;
                                EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                                EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
                                EndDateTimePicker.IsDateTimeGridVisible = true;
                                EndDateTimePicker.IsDateLabelFrameVisible = false;
                                MainFormLayout.Children.Add(EndDateTimePicker);
                            }
                            else if (item.Name == AppSetting.Field.StartDateTimeKey)
                            {
                                // The start date follows the same rules as the end date: it
                                // overwrites the shared CurrentDate when it parses, and its picker
                                // gets its own date and time handlers.
                                if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.StartDateTimeKey) && ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey] != null)
                                {
                                    if (DateTime.TryParse(ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey].ToString(), out DateTime dt))
                                    {
                                        CurrentDate = dt;
                                    }
                                }
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    var StartDatePtr = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, true);
                                    StartDatePtr.TimeValue = CurrentDate.TimeOfDay;
                                    StartDateTimePicker = StartDatePtr;
                                }
                                else
                                {
                                    StartDateTimePicker = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, false);
                                }
                                StartDateTimePicker.PlaceholdervValue = label + "*";
                                StartDateTimePicker.DateValue = CurrentDate;
                                StartDateTimePicker.OnDateSelect += StartDatePicker_DateChanged;
                                StartDateTimePicker.OnTimePropertyChanged += StartTimePicker_PropertyChanged;
                                StartDateTimePicker.IsDateTimeGridVisible = true;
                                StartDateTimePicker.IsDateLabelFrameVisible = false;
                                MainFormLayout.Children.Add(StartDateTimePicker);

                            }
                            else
                            {
                                // Other date fields take the time of day from whatever CurrentDate
                                // holds at this point. No date handlers are attached, and the grid
                                // is hidden after the picker is added.
                                if (EsriDateFormat.TimeFormatType != null)
                                {
                                    objEntDate = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, true);
                                    objEntDate.TimeValue = CurrentDate.TimeOfDay;
                                }
                                else
                                {
                                    objEntDate = FieldSeekerMAUI.Helpers.Common.CreateCustomDateTimePicker(key, isEditable, true, null, null, false);
                                }

                                objEntDate.PlaceholdervValue = label;
                                MainFormLayout.Children.Add(objEntDate);
                                objEntDate.IsDateTimeGridVisible = false;
                            }
                        }
                        else if (fieldType == FieldType.Int32 || fieldType == FieldType.Int16)
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = key;
                            objEntry.isEnabled = isEditable;
                            // Int16 entries allow 32767 characters and Int32 entries allow
                            // Int32.MaxValue. The same limit is passed to
                            // NumberValidationBehavior.
                            var len = 32767;
                            if (fieldType == FieldType.Int16)
                                len = 32767;
                            else
                                len = Int32.MaxValue;
                            objEntry.Maxlength = len;
                            objEntry.Placeholder = label;
                            objEntry.KeyboardType = Keyboard.Numeric;
                            objEntry.Behaviors.Add(new NumberValidationBehavior { MaxLength = len });
                            // Each integer size gets its own change handler, so Int16 and Int32
                            // input are checked separately.
                            if (fieldType == FieldType.Int16)
                                objEntry.TextChanged += OnEntry_16TypeChanged;
                            else
                                objEntry.TextChanged += OnEntry_32TypeChanged;
                            MainFormLayout.Children.Add(objEntry);
                        }
                        else if (fieldType == FieldType.Float32 || fieldType == FieldType.Float64)
                        {
                            objEntry = new CustomEntryField();
                            objEntry.ClassId = key;
                            objEntry.isEnabled = isEditable;
                            objEntry.Placeholder = label;
                            objEntry.KeyboardType = Keyboard.Numeric;
                            // Float entries subscribe two change handlers, and each runs on every
                            // change in the order they were added. The character limit is 8 for
                            // Float32 and 16 for Float64.
                            objEntry.TextChanged += OnEntry_32TypeChanged;
                            if (fieldType == FieldType.Float32)
                                objEntry.Maxlength = 8;
                            else
                                objEntry.Maxlength = 16;
                            objEntry.TextChanged += OnFloatEntry_TextChanged;
                            MainFormLayout.Children.Add(objEntry);
                        }
                    }
                    //clear variables from Loop
                    key = null;
                    label = null;
                }
            }
            // The helper list built for this form replaces the shared one in Common. Code that
            // maps picker names back to codes reads it from there.
            FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = ObjPickerHelperList;
            //if inforamtion mode then we are passing only 'true or false' value on attributes, which is stored in database.
            if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
            {
                // Draw modes force the non-info path. IsInfoMode is set back to true after
                // togglecontrol runs in the draw branch below.
                IsInfoMode = false;
            }
            if (IsInfoMode)
            {
                //traversing through each children in mainformlayout
                foreach (var item in MainFormLayout.Children)
                {
                    var requiredValue = "";
                    var isEditValue = "";
                    // Controls are sorted by their runtime type name. Types not listed here, such
                    // as MultiOption, BoolValueControl and TableView, leave both strings empty and
                    // are never registered.
                    switch (item.GetType().Name)
                    {
                        case "CustomEntryField":
                            CustomEntryField objEntryField = item as CustomEntryField;
                            // After splitting the key, segment 3 is the editability flag and
                            // segment 2 is the nullability flag. For example,
                            // "DEPTH-Int32-False-True" gives "True" here and "False" below. These
                            // positions hold only while the field name contains no hyphen.
                            requiredValue = objEntryField.ClassId.Split('-')[3];
                            isEditValue = objEntryField.ClassId.Split('-')[2];
                            break;
                        case "CustomEditor":
                            CustomEditor objEditors = item as CustomEditor;
                            requiredValue = objEditors.ClassId.Split('-')[3];
                            isEditValue = objEditors.ClassId.Split('-')[2];
                            break;
                        case "CustomDatePick":
                            CustomDatePick objDate = item as CustomDatePick;
                            requiredValue = objDate.ClassId.Split('-')[3];
                            isEditValue = objDate.ClassId.Split('-')[2];
                            break;
                        case "CustomTimePick":
                            CustomTimePick objTime = item as CustomTimePick;
                            requiredValue = objTime.ClassId.Split('-')[3];
                            isEditValue = objTime.ClassId.Split('-')[2];
                            break;
                        case "CustomPicker":
                            CustomPicker objPicker = item as CustomPicker;
                            requiredValue = objPicker.ClassId.Split('-')[3];
                            isEditValue = objPicker.ClassId.Split('-')[2];
                            break;
                    }
                    // if there are any required fields which should be filled will be added key-value pair in control array so each field update in JSON object
                    if (requiredValue.ToLower() == "True".ToLower() || isEditValue.ToLower() == "False".ToLower())
                    {
                        FieldSeekerMAUI.Helpers.Common.AddOrUpdateControl(item);
                    }
                }
                // Prefill runs only after all qualifying controls are registered, so it can reach
                // them through the control list.
                ApplyPrefillData(MainFormLayout);
            }
            else if (IsFieldScouting)
            {
                // Field scouting enables the form and fills it from its own attribute dictionary.
                // IsEditSiteVisit is passed as the second argument.
                MainFormStackLayout.IsEnabled = true;
                await togglecontrol(FielsScoutingAttributesValueDictionary, IsEditSiteVisit);
            }
            else if (AppSetting.IsPtaDraw || AppSetting.IsTreatmentDraw)
            {
                // This branch runs only when not field scouting. It fills the form from the
                // temporary draw attributes with the flag set to true, then restores info mode and
                // enables the form.
                await togglecontrol(AppSetting._tempAttributes, true);

                IsInfoMode = true;
                MainFormStackLayout.IsEnabled = true;
            }
            else
            {
                // The default path fills the controls from the page's attribute dictionary with
                // the flag set to false.
                await togglecontrol(ObjAttributesValueDictionary, false);
            }
        }
        catch (Exception ex)
        {
            // The error is reported through App Center Crashes. Controls added before the failure
            // stay on the page.
            Crashes.TrackError(ex, null);
        }
        finally
        {
            recordActivityViewModel.IsBusy = false;
        }
    }
}
