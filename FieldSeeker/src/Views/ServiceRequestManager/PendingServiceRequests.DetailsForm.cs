/*
 * Builds the pending service request details form at run time from the service request layer of
 * the web map. It fetches that layer's fields and popup definition, sorts the fields into popup
 * order and fills the header labels from ObjAttributesValueDictionary. It then adds one input
 * control per field to MainFormLayout, picked by field name, coded-value domain and field type.
 * Each control's ClassId is tagged "name-type-nullable". Picker code/name pairs collected along
 * the way are published to Common.ObjPickerHelperList. In Information mode the finished form is
 * disabled and filled from the attributes. Any exception is reported to App Center Crashes and the
 * loading indicator is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FieldSeeker.Models;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using FieldSeeker.Controls;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Helpers;
using Microsoft.AppCenter.Crashes;
using Esri.ArcGISRuntime.Data;

namespace FieldSeeker.Views.ServiceRequestManager
{
    public partial class PendingServiceRequests : ContentPage
    {
        /// <summary>
        /// ObjAttributesValueDictionary must be filled before this runs, because it reads Title,
        /// STATUS, ZONE, REQCITY, RECDATETIME and FeaturesMode directly by indexer. Any exception
        /// from those lookups or from building a control ends in the catch at the bottom.
        /// </summary>
        private async Task DataBindServReqDetailsForm()
        {
            try
            {
                DisplayLoading(true);

                // A new recognizer replaces any earlier one each time the form is rebuilt.
                DateLabelTapGestureRecognizer = new TapGestureRecognizer();

                // These locals are reused across loop iterations. pickerListItems is reassigned
                // for each picker so no two pickers share an item collection.
                ObservableCollection<string> pickerListItems = null;
                CustomEditor objeditor = null;
                CustomEntryField objEntry = null;

                // A null result is treated as the layer being absent from the web map, and an
                // empty list as having no attributes. Both cases leave the page.
                IReadOnlyList<Esri.ArcGISRuntime.Data.Field> serviceRequestFields = await Common.GetFieldsByLayerName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                if (serviceRequestFields == null)
                {
                    // The alert and the pop are queued on the main thread without being awaited.
                    // The page is popped right after the alert is shown, and this method returns
                    // at once.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't exist", "OK");
                        Navigation.PopAsync();
                    });
                    DisplayLoading(false);
                    return;
                }
                if (serviceRequestFields.Count <= 0)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", AppSetting.Layers.ServiceRequest + "  feature layer doesn't have any editable attributes", "OK");
                        Navigation.PopAsync();
                    });
                    DisplayLoading(false);
                    return;
                }

                // The popup definition supplies three things per field: display order, visibility
                // (used below as "required") and editability.
                PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.ServiceRequest, WebMapModel.Webmap);
                if (ObjPopupDefination == null)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                    });
                    await Navigation.PopAsync();
                    return;
                }

                // Fields are sorted by their index in the popup field list. FindIndex gives -1 for
                // fields the popup does not list, so those come first, and the stable OrderBy
                // keeps them in layer order. Example: popup [STATUS, ZONE] and layer [ZONE,
                // OBJECTID, STATUS] give keys 1, -1, 0, so the order becomes OBJECTID, STATUS,
                // ZONE.
                serviceRequestFields = serviceRequestFields.OrderBy(x => ObjPopupDefination.Fields.ToList().FindIndex(p => p.FieldName == x.Name)).ToList();
                // A fresh list is made for each build. It is handed to Common once every field has
                // been processed.
                ObjPickerHelperList = new List<PickerHelper>();
                Servereqinfo.IsVisible = true;
                // Header labels are set only for non-null values, so a null attribute leaves that
                // label's previous text in place.
                if (ObjAttributesValueDictionary["Title"] != null)
                {
                    lblLocation.Text = ObjAttributesValueDictionary["Title"].ToString();
                }
                if (ObjAttributesValueDictionary["STATUS"] != null)
                {
                    lblStatus.Text = ObjAttributesValueDictionary["STATUS"].ToString();
                }
                if (ObjAttributesValueDictionary["ZONE"] != null)
                {
                    lblZone.Text = ObjAttributesValueDictionary["ZONE"].ToString();
                }
                if (ObjAttributesValueDictionary["REQCITY"] != null)
                {
                    lblReqCity.Text = ObjAttributesValueDictionary["REQCITY"].ToString();
                }
                if (ObjAttributesValueDictionary["RECDATETIME"] != null)
                {
                    lblDateTime.Text = ObjAttributesValueDictionary["RECDATETIME"].ToString();
                }

                // Most fields yield at most one control. NotRequired adds a switch table plus an
                // entry, and REQFLDNOTES adds an editor plus a button. ISSUESREPORTED is handled
                // before any required check. The following fields get no control: those that are
                // not required, OID fields, and types other than Text, Date, Int16, Int32, Float32
                // and Float64.
                foreach (var serviceRequestField in serviceRequestFields)
                {
                    //field type/nullable info
                    string prototypeField = $"{serviceRequestField.Name}-{serviceRequestField.FieldType.ToString()}" + "-" + $"{serviceRequestField.IsNullable}";
                    bool required = false;
                    bool isAttributeEditable = false;
                    if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                    {
                        var popupFieldDefination = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == serviceRequestField.Name).ToList();
                        // "Required" here means the popup marks the field visible. A field the
                        // popup does not list is treated as not required and gets no control
                        // unless it is forced below.
                        required = popupFieldDefination.Count > 0 ? popupFieldDefination[0].IsVisible : false;
                        // When _isPreviousPageClosedSR is set, every popup-driven field is
                        // read-only. The fieldtech field is still forced editable further down.
                        if (_isPreviousPageClosedSR)
                        {
                            isAttributeEditable = false;
                        }
                        else
                        {
                            isAttributeEditable = popupFieldDefination.Count > 0 ? popupFieldDefination[0].IsEditable : false;
                        }


                        // The date format is passed to EsriDateFormat before this field's control
                        // is built. The Date branch below then reads
                        // EsriDateFormat.TimeFormatType.
                        if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Date.ToString() && popupFieldDefination.Count > 0)
                        {
                            // Format may be null, in which case the null-conditional passes a null
                            // string to CreateDateFormat.
                            string dateformat = popupFieldDefination[0].Format?.DateFormat.ToString();
                            EsriDateFormat.CreateDateFormat(dateformat);
                        }
                    }
                    var nullable = serviceRequestField.IsNullable;
                    var maxLength = serviceRequestField.Length;
                    var fieldAlias = serviceRequestField.Alias;
                    var domainObj = serviceRequestField.Domain;
                    // ISSUESREPORTED becomes a multi-option control whatever its visibility or
                    // editability. The cast expects a CodedValueDomain: another domain type throws
                    // InvalidCastException, and a null domain fails at CodedValues. Either way the
                    // catch handles it.
                    if (serviceRequestField.Name == "ISSUESREPORTED")
                    {

                        IssueReportedItemLength = serviceRequestField.Length;
                        var codedLstTypes = (CodedValueDomain)serviceRequestField.Domain;
                        var domainLstTypes2 = codedLstTypes.CodedValues;
                        // With SortDomainValue, values are ordered by display name. Otherwise they
                        // keep the domain's own order.
                        if (AppSetting.SortDomainValue)
                        {
                            domainLstTypes2 = codedLstTypes.CodedValues.OrderBy(x => x.Name).ToList();

                        }

                        var lstIssuesReported = new List<string>();

                        foreach (var itm in domainLstTypes2)
                        {
                            lstIssuesReported.Add(itm.Name.ToString());
                        }
                        // The options list shows domain names, while the preselection gathered
                        // below stores domain codes.
                        var obj_IssuesReported = new MultiOption("Issue reported", lstIssuesReported, null);
                        obj_IssuesReported.ClassId = prototypeField;
                        obj_IssuesReported.MultiOptionSelect += IsssueMultiOptionSelect;


                        // The stored value is a pipe-separated list of codes. For example, "A | C"
                        // splits and trims to "A" and "C", and each one that equals a domain code
                        // is added to IssueReportedList. Codes not in the domain are ignored. The
                        // Contains check stops duplicates, including across repeated builds, since
                        // the list is not cleared here.
                        foreach (var itm in domainLstTypes2)
                        {
                            if (ObjAttributesValueDictionary.Keys.Contains("ISSUESREPORTED"))
                            {
                                if (ObjAttributesValueDictionary["ISSUESREPORTED"] != null)
                                {
                                    foreach (var ins in ObjAttributesValueDictionary["ISSUESREPORTED"].ToString().Split('|'))
                                    {
                                        if (ins.Trim().ToString() == itm.Code.ToString())
                                        {
                                            if (!IssueReportedList.Contains(ins.Trim()))
                                            {
                                                IssueReportedList.Add(ins.Trim());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The continue skips the required and type-based handling for this field.
                        MainFormLayout.Children.Add(obj_IssuesReported);
                        continue;
                    }
                    // The name check ignores case. fieldtech is always shown and editable, even
                    // when the previous page closed the request.
                    if (serviceRequestField.Name.ToLower() == "fieldtech")
                    {
                        required = true;
                        isAttributeEditable = true;
                    }
                    // OID fields never get a control. The asterisk is added only when the field is
                    // not nullable.
                    if (required && serviceRequestField.FieldType != Esri.ArcGISRuntime.Data.FieldType.OID)
                    {
                        if (!nullable)
                        {
                            fieldAlias += "*";
                        }
                        if (serviceRequestField.Name.ToLower() == "fieldtech")
                        {
                            // Each field tech's NAME serves as both code and value in the picker
                            // helpers.
                            var fieldTechList = await Common.GetFieldList();
                            pickerListItems = new ObservableCollection<string>();
                            string str = fieldAlias.ToLower();
                            // The regex uppercases the first letter and the character after a
                            // period plus whitespace. For example, "assigned. tech*" becomes
                            // "Assigned. Tech*", and "field tech*" becomes "Field tech*".
                            Regex regex = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                            string result = regex.Replace(str, match => match.Value.ToUpper());
                            // The prompt item sits at index 0, so real entries start at index 1.
                            pickerListItems.Add("Select " + result);
                            foreach (var item in fieldTechList)
                            {
                                pickerListItems.Add(item.NAME);
                                PickerHelper helper = new PickerHelper()
                                {
                                    PickerType = prototypeField,
                                    PickerCode = item.NAME.ToString(),
                                    PickerValue = item.NAME.ToString()
                                };
                                ObjPickerHelperList.Add(helper);
                            }
                            // SelectedIndex preselects AppSetting.FieldTech. IndexOf returns -1
                            // when that name is not in the list.
                            CustomPicker itm1 = new CustomPicker
                            {
                                Items = pickerListItems,
                                ClassId = prototypeField,
                                Placeholder = "Select " + result,
                                SelectedIndex = pickerListItems.ToList().IndexOf(AppSetting.FieldTech)
                            };
                            MainFormLayout.Children.Add(itm1);
                            continue;
                        }
                        // Any field with a coded-value domain becomes a picker. The continue
                        // means it never falls through to the type-based inputs, even when it has
                        // no coded values.
                        if (domainObj is CodedValueDomain)
                        {
                            pickerListItems = new ObservableCollection<string>();

                            var codedTypes = (CodedValueDomain)serviceRequestField.Domain;
                            var domainTypes = codedTypes.CodedValues;
                            if (AppSetting.SortDomainValue)
                            {
                                domainTypes = codedTypes.CodedValues.OrderBy(x => x.Name).ToList();

                            }

                            // A null value list adds no control, but the continue below still
                            // applies.
                            if (domainTypes != null)
                            {
                                // The name match is exact and case-sensitive. This field becomes a
                                // table of switches, one per code, instead of a picker.
                                if (serviceRequestField.Name == "NotRequired")
                                {
                                    // Height is 45 per code. For example, 4 codes give a
                                    // HeightRequest of 180, while each row is 30 high.
                                    int nbOfRows = domainTypes.Count * 45;
                                    MultiSelectOption multiselect = null;
                                    TableView tblNotRequired = new TableView()
                                    {
                                        ClassId = serviceRequestField.Name,
                                        HeightRequest = nbOfRows,
                                        RowHeight = 30
                                    };
                                    TableSection tblSection = new TableSection();

                                    foreach (var itm in domainTypes)
                                    {
                                        // Each code is also recorded in ObjMultiSelectList, with
                                        // Category set to the field name.
                                        multiselect = new MultiSelectOption()
                                        {
                                            Name = itm.Code.ToString(),
                                            Category = serviceRequestField.Name
                                        };
                                        ObjMultiSelectList.Add(multiselect);
                                        SwitchCell cellSwitch = new SwitchCell { Text = itm.Code.ToString(), On = false, ClassId = prototypeField };
                                        cellSwitch.IsEnabled = isAttributeEditable;
                                        tblSection.Add(cellSwitch);
                                    }
                                    tblNotRequired.Root.Add(tblSection);
                                    MainFormLayout.Children.Add(tblNotRequired);
                                    // A disabled entry tagged with this field's prototypeField
                                    // follows the switch table.
                                    MainFormLayout.Children.Add(Common.CreateEntry(prototypeField, IsEnabled: false));
                                }
                                else
                                {
                                    CustomPicker itm1 = null;
                                    string str = fieldAlias.ToLower();
                                    Regex regex = new Regex(@"(^[a-z])|\.\s+(.)", RegexOptions.ExplicitCapture);
                                    string result = regex.Replace(str, match => match.Value.ToUpper());
                                    pickerListItems.Add("Select " + result);
                                    // The picker shows names, and each helper pairs that name with
                                    // its domain code under this field's tag. Display index i
                                    // corresponds to domain value i-1 because of the prompt item.
                                    foreach (var itm in domainTypes)
                                    {
                                        pickerListItems.Add(itm.Name);
                                        PickerHelper helper = new PickerHelper()
                                        {
                                            PickerType = prototypeField,
                                            PickerCode = itm.Code.ToString(),
                                            PickerValue = itm.Name.ToString()
                                        };
                                        ObjPickerHelperList.Add(helper);

                                    }
                                    itm1 = new CustomPicker { Items = pickerListItems, isEnabled = isAttributeEditable, ClassId = prototypeField, Placeholder = "Select " + result };
                                    // The SelectionChanged event is routed to
                                    // ObjPicker_SelectedIndexChanged with the picker as sender and
                                    // EventArgs.Empty.
                                    itm1.SelectionChanged += (picker, args) => ObjPicker_SelectedIndexChanged(picker, EventArgs.Empty);

                                    MainFormLayout.Children.Add(itm1);
                                }

                            }
                            continue;
                        }
                        // A reported length of 0 becomes 4. Only the single-line text entry below
                        // uses maxLength.
                        maxLength = maxLength == 0 ? 4 : maxLength;

                        if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Text.ToString())
                        {
                            // The listed long-text fields get a multi-line editor. Other text
                            // fields get a single-line entry capped at the field length.
                            if (serviceRequestField.Name == AppSetting.Field.Description || serviceRequestField.Name == AppSetting.Field.Accessdesc || serviceRequestField.Name == AppSetting.Field.Reqdscr || serviceRequestField.Name == AppSetting.Field.ReqNotesForTech || serviceRequestField.Name == AppSetting.Field.REQFLDNOTES || serviceRequestField.Name == AppSetting.Field.Comments)
                            {
                                objeditor = new CustomEditor();
                                objeditor.Placeholder = fieldAlias;
                                objeditor.isEnabled = isAttributeEditable;
                                objeditor.ClassId = prototypeField;
                                objeditor.TextChanged += ObjEditor_TextChanged;
                                MainFormLayout.Children.Add(objeditor);

                                if (serviceRequestField.Name == AppSetting.Field.REQFLDNOTES)
                                {
                                    // REQFLDNOTES also gets a Save Field Notes button. Whether it
                                    // is enabled comes from isAddActionBtn at build time, and it
                                    // is kept in BtnAddAction.
                                    BtnAddAction = new Button()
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
                                objEntry = new CustomEntryField
                                {
                                    ClassId = prototypeField,
                                    isEnabled = isAttributeEditable,
                                    Maxlength = maxLength,
                                    Placeholder = fieldAlias
                                };
                                objEntry.TextChanged += ObjEntry_TextChanged;
                                MainFormLayout.Children.Add(objEntry);
                            }
                        }
                        else if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Date.ToString())
                        {
                            var currentdatetime = DateTime.Now;
                            // ObjDateTimePicker is a page field, so after the loop it refers to
                            // the last date picker created.
                            ObjDateTimePicker = Common.CreateCustomDateTimePicker(prototypeField, isAttributeEditable);
                            ObjDateTimePicker.PlaceholdervValue = fieldAlias;
                            // The time part is preset to the current time of day only when a time
                            // format is set. The date part is left as the picker creates it.
                            if (EsriDateFormat.TimeFormatType != null)
                            {
                                ObjDateTimePicker.TimeValue = currentdatetime.TimeOfDay;
                            }
                            MainFormLayout.Children.Add(ObjDateTimePicker);
                        }
                        else if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Int16.ToString() || serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Int32.ToString())
                        {
                            if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Int16.ToString())
                            {
                                objEntry = new CustomEntryField
                                {
                                    ClassId = prototypeField,
                                    isEnabled = isAttributeEditable,
                                    Placeholder = fieldAlias,
                                };
                                // 32767 is the Int16 maximum. It is used as both the entry
                                // Maxlength and the validation behavior's MaxLength.
                                objEntry.Maxlength = 32767;
                                objEntry.KeyboardType = Keyboard.Numeric;
                                objEntry.TextChanged += OnEntry_16TypeChanged;

                                objEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumericValidationBehavior { MaxLength = 32767 });
                            }
                            else
                            {
                                objEntry = new CustomEntryField
                                {
                                    ClassId = prototypeField,
                                    isEnabled = isAttributeEditable,
                                    Placeholder = fieldAlias,
                                };
                                objEntry.KeyboardType = Keyboard.Numeric;
                                // 2147483647 is the Int32 maximum. It is used as both the entry
                                // Maxlength and the validation behavior's MaxLength.
                                objEntry.Maxlength = 2147483647;
                                objEntry.Behaviors.Add(new FieldSeeker.ValidationBehavior.NumericValidationBehavior { MaxLength = 2147483647 });
                                objEntry.TextChanged += OnEntry_32TypeChanged;
                            }
                            MainFormLayout.Children.Add(objEntry);
                        }
                        else if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Float64.ToString() || serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Float32.ToString())
                        {
                            // Float entries use smaller fonts and a grey label, and get no
                            // TextChanged handler. Their Maxlength is 8 for Float32 and 16 for
                            // Float64.
                            objEntry = new CustomEntryField
                            {
                                ClassId = prototypeField,
                                isEnabled = isAttributeEditable,
                                Placeholder = fieldAlias,
                                KeyboardType = Keyboard.Numeric,
                                LabelFontsize = 12,
                                EntryFontSize = 14,
                                LabelFontColor = Color.FromArgb("#AEAEAE")
                            };
                            if (serviceRequestField.FieldType.ToString() == Esri.ArcGISRuntime.Data.FieldType.Float32.ToString())
                            {
                                objEntry.Maxlength = 8;
                            }
                            else
                            {
                                objEntry.Maxlength = 16;
                            }
                            MainFormLayout.Children.Add(objEntry);
                        }
                    }
                }
                // The collected code/name pairs are copied to the static Common property, so code
                // outside this page can read them.
                FieldSeekerMAUI.Helpers.Common.ObjPickerHelperList = ObjPickerHelperList;
                // Calling ToString on a null FeaturesMode throws, which lands in the catch and
                // leaves the form as built so far.
                if (ObjAttributesValueDictionary["FeaturesMode"].ToString() == AppConstant.FeaturesMode.Information.ToString())
                {
                    // The whole stack is disabled so that Information mode is read-only. The
                    // values are bound 700 ms after the controls are added.
                    MainFormStackLayout.IsEnabled = false;
                    await Task.Delay(700);
                    BindInformationDataToForm(ObjAttributesValueDictionary);
                }
                DisplayLoading(false);
            }
            catch (Exception ex)
            {
                // The error is reported to App Center and the loading indicator hidden. Controls
                // already added stay on the page.
                Crashes.TrackError(ex);
                DisplayLoading(false);
            }
        }
    }
}
