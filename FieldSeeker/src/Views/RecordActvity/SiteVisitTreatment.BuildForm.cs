/*
 * Builds the treatment record form at run time from the treatment layer's fields and the layer's
 * popup configuration, adding one control per visible field to MainFormLayout. InitializeValue
 * loads the fields, orders them by popup position, adds a read-only header, then chooses a control
 * for each field by field name, domain and field type. Each control's ClassId is set to a
 * composite field key, and picker choices are recorded in ObjPickerHelperList under the same key
 * so that code and display values can be matched later. Several page fields such as
 * AreaUnitPicker, ProductPicker, the date pickers and productNotInVehicle are set here and read by
 * event handlers. Saved or prefilled values are applied only after every control exists.
 */
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    /// <summary>
    /// Being async void, callers cannot await the form build, and the try/catch below is the only
    /// place its exceptions are handled. Each early return posts an alert and a page pop to the
    /// main thread and clears IsBusy first, so the busy indicator never stays on after leaving.
    /// </summary>
    private async void InitializeValue()
    {
        try
        {
            recordActivityViewModel.IsBusy = true;
            // These locals are reused for every field in the loop; each branch overwrites them, so
            // nothing carries over from one field to the next.
            ObservableCollection<string> techPickerCollection = null;
            CustomEditor editor = null;
            CustomEntryField entryField = null;

            // A null result means the treatment layer was not found in the web map, while an empty
            // list means it has no editable attributes; each case gets its own message.
            var layerFields = await Common.GetFieldsByLayerName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
            if (layerFields == null)
            {
                // DisplayAlert is not awaited, so the page pop is started straight after the alert
                // is shown rather than after it is dismissed.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", AppSetting.Layers.Treatment + "  feature layer doesn't exist", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            if (layerFields.Count <= 0)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    DisplayAlert("Info!", AppSetting.Layers.Treatment + "  feature layer doesn't have any editable attributes", "OK");
                    Navigation.PopAsync();
                });
                recordActivityViewModel.IsBusy = false;
                return;
            }

            // Counts how many of the acres and hectares fields exist, comparing names
            // case-insensitively. Only when both are found is the shared flag set; this code never
            // resets it to false.
            int count = 0;
            foreach (var field in layerFields)
            {
                if (field.Name.ToLower() == AppSetting.Field.TreatAcresInUpperCase.ToLower()
                || field.Name.ToLower() == AppSetting.Field.TreatHectaresInUpperCase.ToLower())
                {
                    count++;
                }
            }
            if (count == 2)
            {
                AppSetting.TreatAcresHectaresBothPresent = true;
            }

            // Without a popup definition there is no field visibility or order to follow, so the
            // form is abandoned.
            PopupDefinition ObjPopupDefination = await Common.GetLayerPopupDefinationByName(AppSetting.Layers.Treatment, WebMapModel.Webmap);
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
            // Sorts the layer fields by their position in the popup field list. A field with no
            // popup entry gets index -1 and therefore sorts before every popup field. OrderBy is
            // stable, so ties keep the layer's own order.
            layerFields = layerFields.OrderBy(x => ObjPopupDefination.Fields.ToList().FindIndex(p => p.FieldName.ToLower() == x.Name.ToLower())).ToList();

            List<PopupField> popupFields = new List<PopupField>();

            // ObjPickerHelperList is rebuilt from empty on each call, and every picker branch
            // below appends its code/value pairs to it.
            ObjPickerHelperList = new List<PickerHelper>();
            PickerHelper PHelper = null;

            // Builds the read-only header as "InfoTitle(Name)". For example, an InfoTitle of
            // "Site" with a Name of "Pond 4" gives "Site(Pond 4)". If the record has no name,
            // AppSetting.FeatureName is used in its place, and if both are missing no header is
            // added.
            if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.Name) &&
                ObjAttributesValueDictionary[AppSetting.Field.Name] != null)
            {
                string infoName = $"{ObjAttributesValueDictionary["InfoTitle"]?.ToString()}" +
                                 $"({ObjAttributesValueDictionary[AppSetting.Field.Name]?.ToString()})";
                // An empty StackLayout with bottom padding, used only as a 10-unit gap below the
                // header.
                var rightBody = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 10)
                };

                // The header colours are read once from the current app theme when the header is
                // built.
                var stackFrame = new Frame
                {
                    BorderColor = Colors.Transparent,
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6,
                    BackgroundColor = Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White
                };
                var EntryData = new Entry
                {
                    Text = infoName,
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                    BackgroundColor = Colors.Transparent
                };
                // Disabling the entry keeps the header text visible but stops the user from
                // editing it.
                EntryData.IsEnabled = false;
                stackFrame.Content = EntryData;
                MainFormLayout.Children.Add(stackFrame);
                MainFormLayout.Children.Add(rightBody);
            }
            else if (AppSetting.FeatureName != null)
            {
                string infoName = $"{ObjAttributesValueDictionary["InfoTitle"]?.ToString()}" +
                                $"({AppSetting.FeatureName})";
                var rightBody = new StackLayout
                {
                    Padding = new Thickness(0, 0, 0, 10)
                };

                var stackFrame = new Frame
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    CornerRadius = 6,
                    BorderColor = Colors.Transparent
                };
                stackFrame.BackgroundColor = Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;
                var EntryData = new Entry
                {
                    Text = infoName,
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 12,
                    Margin = 0,
                    BackgroundColor = Colors.Transparent
                };
                EntryData.IsEnabled = false;
                stackFrame.Content = EntryData;
                MainFormLayout.Children.Add(stackFrame);
                MainFormLayout.Children.Add(rightBody);
            }

            // Ensures only one "required fields not displayed" alert is posted, however many
            // required fields are hidden.
            bool requiredFieldsAlertQueued = false;
            foreach (var item in layerFields)
            {
                var layerFieldType = item.FieldType;
                // The field key joins the field name, field type, nullability and, when the popup
                // has fields, the effective editability. For example, a nullable Text field
                // COMMENTS that cannot be edited gives "COMMENTS-Text-True-False". Every control's
                // ClassId and the PickerType of each helper entry use this key.
                string fieldKey = item.Name + "-" + layerFieldType.ToString() + "-" + item.IsNullable;
                bool isEditable;
                bool isVisible = false;
                // Fields can only be edited while editing a site visit. Outside that mode every
                // field is read-only, whatever the layer or popup allows.
                if (isEditSiteVisit)
                {
                    isEditable = item.IsEditable;
                }
                else
                {
                    isEditable = false;
                }
                // When the popup has fields, the popup's IsVisible and IsEditable settings replace
                // the layer's values, still limited by edit mode. A field with no popup entry ends
                // up hidden and read-only.
                if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                {
                    popupFields = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName.ToLower() == item.Name.ToLower()).ToList();
                    isVisible = popupFields.Count > 0 ? popupFields[0].IsVisible : false;
                    isEditable = popupFields.Count > 0 ? popupFields[0].IsEditable : false;
                    isEditable = isEditSiteVisit ? isEditable : false;
                    fieldKey = fieldKey + '-' + isEditable.ToString();
                    if (layerFieldType.ToString() == FieldType.Date.ToString())
                    {
                        // The date format is set from this field's popup format just before its
                        // picker is built. EsriDateFormat.TimeFormatType, checked in the date
                        // branch below, reflects this call.
                        EsriDateFormat.CreateDateFormat(popupFields.Count > 0 ? popupFields[0].Format?.DateFormat.ToString() : null);
                    }
                }
                bool isNullable = item.IsNullable;
                int fieldLength = item.Length;
                // The popup label is preferred as the display title, and the layer alias is the
                // fallback when the field has no popup entry.
                string title = popupFields.Count > 0 ? popupFields[0]?.Label : item.Alias;
                var domain = item.Domain;

                // The alert and pop are only queued. The loop keeps building the form, and one
                // alert is queued for the first hidden required field.
                if(!isVisible && AppSetting.RequiredTreatmentFieldList.Contains(item.Name) && !requiredFieldsAlertQueued)
                {
                    requiredFieldsAlertQueued = true;
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DisplayAlert("Info!", "Some required fields are not displayed!", "OK");
                        Navigation.PopAsync();
                    });
                }

                // The fieldtech field is always shown and always editable, whatever the popup or
                // edit mode says. This override comes after the hidden-required check, so it does
                // not affect that alert.
                if(item.Name.ToLower() == "fieldtech")
                {
                    isVisible = true;
                    isEditable = true;
                }

                // Hidden fields and the object-id field get no control at all.
                if (!isVisible || layerFieldType == FieldType.OID)
                {
                    continue;
                }
                else
                {
                    // A trailing asterisk marks the field as required, either because the layer
                    // disallows null or because the app's required-treatment list names it.
                    if (isNullable == false || AppSetting.RequiredTreatmentFieldList.Contains(item.Name))
                    {
                        title += "*";
                    }
                }
                // The technician picker lists names from Common.GetFieldList after a "Select ..."
                // placeholder entry, so list index 0 is always the placeholder.
                if (item.Name.ToLower() == "fieldtech")
                {
                    var fieldList = await Common.GetFieldList();
                    techPickerCollection = new ObservableCollection<string>();
                    var value = title.ToLower();
                    // The regex upper-cases the first letter and any character that follows a
                    // period and whitespace. For example, the title "Field Tech*" is lower-cased
                    // to "field tech*" and becomes "Field tech*".
                    Regex regex = new Regex(@"(^[a-z])|\.\s+(.)");
                    var valueStr = regex.Replace(value, match => match.Value.ToUpper());
                    techPickerCollection.Add("Select " + valueStr);
                    foreach (var itm in fieldList)
                    {
                        techPickerCollection.Add(itm.NAME);

                        // Technician names are stored as both code and value, so selecting a name
                        // writes the name itself.
                        PHelper = new PickerHelper();
                        PHelper.PickerType = fieldKey;
                        PHelper.PickerCode = itm.NAME.ToString();
                        PHelper.PickerValue = itm.NAME.ToString();

                        ObjPickerHelperList.Add(PHelper);
                    }
                    CustomPicker FieldTechPicker = new CustomPicker()
                    {
                        Items = techPickerCollection,
                        ClassId = fieldKey,
                        isEnabled = isEditable,
                        Placeholder = "Select " + valueStr
                    };
                    // The handler is attached before the saved technician is selected, so that
                    // selection also goes through ObjPicker_SelectedIndexChanged. If
                    // AppSetting.FieldTech is not in the list, IndexOf returns -1 and nothing is
                    // selected.
                    FieldTechPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                    FieldTechPicker.SelectedIndex = FieldTechPicker.Items.ToList().IndexOf(AppSetting.FieldTech);

                    MainFormLayout.Children.Add(FieldTechPicker);
                }
                else if (domain is CodedValueDomain)
                {
                    techPickerCollection = new ObservableCollection<string>();
                    var value = title.ToLower();
                    Regex regex = new Regex(@"(^[a-z])|\.\s+(.)");
                    var valueStr = regex.Replace(value, match => match.Value.ToUpper());
                    techPickerCollection.Add("Select " + valueStr);
                    // Only coded-value domains reach this branch. Other domain types are built
                    // from their field type below.
                    var codeValueDomain = (CodedValueDomain)item.Domain;
                    // Domain values keep the layer's order unless AppSetting.SortDomainValue is
                    // set, in which case they are sorted by display name.
                    var listValues = codeValueDomain.CodedValues.ToList();
                    if (AppSetting.SortDomainValue)
                    {
                        listValues = codeValueDomain.CodedValues.OrderBy(x => x.Name).ToList();
                    }
                    if (listValues != null)
                    {
                        // The NotRequired field becomes a multi-select list of switches instead of
                        // a picker. Each coded value is added to ObjMultiSelectList with this
                        // field's name as its category, and the switch text shows the code rather
                        // than the display name.
                        if (item.Name == "NotRequired")
                        {
                            // The table height grows with the number of options. For example, four
                            // coded values give 4 × 45 = 180.
                            int height = listValues.Count * 45;

                            MultiSelectOption optionSelect = null;
                            var tableView = new TableView
                            {
                                ClassId = item.Name,
                                HeightRequest = height,
                                RowHeight = 30
                            };
                            var table = new TableSection();
                            foreach (var d in listValues)
                            {
                                optionSelect = new MultiSelectOption();
                                optionSelect.Name = d.Code.ToString();
                                optionSelect.Category = item.Name;
                                ObjMultiSelectList.Add(optionSelect);

                                var switchCell = new SwitchCell { Text = d.Code.ToString(), On = false };
                                switchCell.ClassId = fieldKey;
                                switchCell.IsEnabled = isEditable;
                                switchCell.OnChanged += Cell_OnChanged;
                                table.Add(switchCell);
                            }
                            tableView.Root.Add(table);
                            MainFormLayout.Children.Add(tableView);
                            // An entry is added after the switch table with the same field key,
                            // built by Common.CreateEntry.
                            MainFormLayout.Children.Add(Common.CreateEntry(fieldKey, false, false));
                        }
                        else
                        {
                            foreach (var d in listValues)
                            {
                                techPickerCollection.Add(d.Name);

                                // The code is what gets stored and the name is what gets shown;
                                // the helper entry links the two for this field key.
                                PHelper = new PickerHelper();
                                PHelper.PickerType = fieldKey;
                                PHelper.PickerCode = d.Code.ToString();
                                PHelper.PickerValue = d.Name.ToString();

                                ObjPickerHelperList.Add(PHelper);
                            }
                            CustomPicker domainPicker = new CustomPicker()
                            {
                                Items = techPickerCollection,
                                ClassId = fieldKey,
                                isEnabled = isEditable,
                                Placeholder = "Select " + valueStr
                            };
                            // For the area-unit field, the domain's own values are replaced in the
                            // picker by units chosen from the measurement setting: acre and sq ft
                            // for US, and ha and sq m otherwise.
                            if (item.Name.ToLower() == AppSetting.Field.AREAUNIT.ToLower())
                            {
                                domainPicker = null;
                                techPickerCollection = new ObservableCollection<string>();
                                value = title.ToLower();
                                regex = new Regex(@"(^[a-z])|\.\s+(.)");
                                valueStr = regex.Replace(value, match => match.Value.ToUpper());
                                techPickerCollection.Add("Select " + valueStr);
                                var unitCollection = new ObservableCollection<string>();
                                if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                                {
                                    unitCollection.Add("acre");
                                    unitCollection.Add("sq ft");
                                }
                                else
                                {
                                    unitCollection.Add("ha");
                                    unitCollection.Add("sq m");
                                }

                                foreach (var domainUnit in unitCollection)
                                {
                                    techPickerCollection.Add(domainUnit);
                                    PHelper = new PickerHelper();
                                    PHelper.PickerType = fieldKey;
                                    PHelper.PickerCode = domainUnit;
                                    PHelper.PickerValue = domainUnit;

                                    ObjPickerHelperList.Add(PHelper);
                                }
                                domainPicker = new CustomPicker()
                                {
                                    Items = techPickerCollection,
                                    ClassId = fieldKey,
                                    isEnabled = isEditable,
                                    Placeholder = "Select " + valueStr
                                };
                                // The rebuilt picker is kept in the AreaUnitPicker field as well
                                // as being added to the form.
                                AreaUnitPicker = new CustomPicker();
                                AreaUnitPicker = domainPicker;
                                // Index 1 selects the first unit after the placeholder, acre or
                                // ha. It is set before the handler is attached, so this default
                                // does not run AreaUnitPicker_SelectedIndexChanged.
                                domainPicker.SelectedIndex = 1;
                                domainPicker.SelectionChanged += AreaUnitPicker_SelectedIndexChanged;
                            }
                            else if (item.Name.ToLower() == AppSetting.Field.QTYUNIT.ToLower())
                            {
                                // The quantity-unit picker is always shown read-only, even when
                                // the field is editable.
                                domainPicker.IsEnabled = false;
                            }

                            MainFormLayout.Children.Add(domainPicker);
                        }
                    }
                }
                else if (layerFieldType.ToString() == FieldType.Text.ToString())
                {
                    // Text-typed PRODUCT and AREAUNIT fields get pickers, even though they have no
                    // coded-value domain.
                    if (item.Name == AppSetting.Field.PRODUCT || item.Name == AppSetting.Field.AREAUNIT)
                    {
                        if (item.Name == AppSetting.Field.AREAUNIT)
                        {
                            techPickerCollection = new ObservableCollection<string>();
                            var value = title.ToLower();
                            var regex = new Regex(@"(^[a-z])|\.\s+(.)");
                            var valueStr = regex.Replace(value, match => match.Value.ToUpper());
                            techPickerCollection.Add("Select " + valueStr);

                            PHelper = new PickerHelper();

                            // In the Text branch, US settings offer acre and sq ft, while other
                            // settings offer only ha.
                            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
                            {
                                techPickerCollection.Add("acre");
                                techPickerCollection.Add("sq ft");
                                PHelper = new PickerHelper();
                                PHelper.PickerType = fieldKey;
                                PHelper.PickerCode = "acre";
                                PHelper.PickerValue = "acre";
                                ObjPickerHelperList.Add(PHelper);

                                PHelper = new PickerHelper();
                                PHelper.PickerType = fieldKey;
                                PHelper.PickerCode = "sq ft";
                                PHelper.PickerValue = "sq ft";

                                ObjPickerHelperList.Add(PHelper);
                            }
                            else
                            {
                                techPickerCollection.Add("ha");
                                PHelper = new PickerHelper();
                                PHelper.PickerType = fieldKey;
                                PHelper.PickerCode = "ha";
                                PHelper.PickerValue = "ha";

                                ObjPickerHelperList.Add(PHelper);
                            }
                            AreaUnitPicker = new CustomPicker()
                            {
                                Items = techPickerCollection,
                                ClassId = fieldKey,
                                isEnabled = isEditable,
                                Placeholder = "Select " + valueStr
                            };
                            MainFormLayout.Children.Add(AreaUnitPicker);
                            // Here the handler is attached after the picker is added, with no
                            // default selection.
                            AreaUnitPicker.SelectionChanged += AreaUnitPicker_SelectedIndexChanged;
                        }
                        else
                        {
                            // With no vehicle set, no control is added for PRODUCT.
                            var vehicle = AppSetting.VehicleName;
                            if (vehicle != null && vehicle != string.Empty)
                            {
                                ProductInventoryData = new ObservableCollection<ProductInventory>();

                                // In info mode, or after the add icon was clicked, the full
                                // inventory for the vehicle is loaded and the add-icon flag is
                                // cleared so the next build uses the "Edit" query. The
                                // empty-inventory alert is awaited, so building pauses until the
                                // user dismisses it.
                                if (IsInfoMode || AppSetting.addIconClicked == true)
                                {
                                    ProductInventoryData = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName, null);
                                    AppSetting.addIconClicked = false;
                                    if (ProductInventoryData == null || ProductInventoryData.Count <= 0)
                                    {
                                        await DisplayAlert("Info!", "There is no product available in the " + AppSetting.VehicleLabelName, "OK");
                                    }
                                }
                                else
                                {
                                    var inventoryList = await ProductInventory.GetProductInventoryDataList(AppSetting.VehicleName, "Edit");

                                    foreach (ProductInventory item1 in inventoryList.Where(x => x.PRODUCT != null || !string.IsNullOrEmpty(x.PRODUCT)).ToList())
                                    {
                                        ProductInventoryData.Add(item1);
                                    }
                                }
                                // When a product is already recorded, the picker is offered only
                                // if that product is found in the vehicle inventory. When none is
                                // recorded, the picker is always offered.
                                bool isProductExistInList = false;
                                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT)
                                    && ObjAttributesValueDictionary[AppSetting.Field.PRODUCT] != null
                                    && ProductInventoryData != null)
                                {
                                    foreach (ProductInventory prdInv in ProductInventoryData)
                                    {
                                        if (prdInv.PRODUCT.ToString() == ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString())
                                        {
                                            isProductExistInList = true;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    isProductExistInList = true;
                                }

                                if (isProductExistInList && ProductInventoryData != null)
                                {
                                    techPickerCollection = new ObservableCollection<string>();
                                    var value1 = title.ToLower();
                                    var regex = new Regex(@"(^[a-z])|\.\s+(.)");
                                    var valueStr = regex.Replace(value1, match => match.Value.ToUpper());
                                    techPickerCollection.Add("Select " + valueStr);

                                    // Sorting copies the items out, sorts them by product, then
                                    // clears ProductInventoryData and refills it, so the same
                                    // collection instance is kept.
                                    if (AppSetting.SortDomainValue)
                                    {
                                        var productInventories = new List<ProductInventory>();
                                        foreach (var itemProduct in ProductInventoryData)
                                        {
                                            productInventories.Add(itemProduct);
                                        }

                                        productInventories = productInventories.OrderBy(x => x.PRODUCT).ToList();

                                        ProductInventoryData.Clear();
                                        foreach (var proInv in productInventories)
                                        {
                                            ProductInventoryData.Add(proInv);
                                        }
                                    }
                                    foreach (ProductInventory prdInvnt in ProductInventoryData)
                                    {
                                        techPickerCollection.Add(prdInvnt.PRODUCT);

                                        PHelper = new PickerHelper();
                                        PHelper.PickerType = fieldKey;
                                        PHelper.PickerCode = prdInvnt.PRODUCT;
                                        PHelper.PickerValue = prdInvnt.PRODUCT;
                                        // Each product helper also carries the product's quantity
                                        // unit from the inventory.
                                        PHelper.Unit = prdInvnt.QTYUNIT;

                                        ObjPickerHelperList.Add(PHelper);
                                    }

                                    ProductPicker = new CustomPicker()
                                    {
                                        Items = techPickerCollection,
                                        LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                                        ClassId = fieldKey,
                                        isEnabled = isEditable,
                                        Placeholder = "Select " + valueStr
                                    };
                                    MainFormLayout.Children.Add(ProductPicker);
                                    ProductPicker.SelectionChanged += ProductPicker_SelectedIndexChanged;
                                }
                                else
                                {
                                    // If the recorded product is not carried by the vehicle, a
                                    // disabled text entry is shown instead of a picker. The
                                    // productNotInVehicle flag stops the quantity and treat-area
                                    // handlers from being attached, but only for those fields
                                    // built later in the popup order.
                                    CustomEntryField productEntry = new CustomEntryField()
                                    {
                                        Placeholder = title,
                                        LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                                        ClassId = fieldKey,
                                        Maxlength = fieldLength,
                                        isEnabled = false
                                    };
                                    MainFormLayout.Children.Add(productEntry);
                                    productNotInVehicle = true;
                                }
                            }
                        }
                    }
                    else if (item.Name == AppSetting.Field.Description || item.Name == AppSetting.Field.Accessdesc || item.Name == AppSetting.Field.Reqdscr || item.Name == AppSetting.Field.ReqNotesForTech || item.Name == AppSetting.Field.REQFLDNOTES || item.Name == AppSetting.Field.Comments)
                    {
                        editor = new CustomEditor();
                        editor.Placeholder = title;
                        editor.ClassId = fieldKey;
                        editor.LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
                        editor.isEnabled = isEditable;
                        MainFormLayout.Children.Add(editor);
                        editor.TextChanged += ObjEditor_TextChanged;
                    }
                    else
                    {
                        entryField = new CustomEntryField();
                        // INVLOC is always read-only and shows the vehicle's label name.
                        if (item.Name == "INVLOC")
                        {
                            entryField.Placeholder = title;
                            entryField.LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
                            entryField.ClassId = fieldKey;
                            entryField.Maxlength = fieldLength;
                            entryField.isEnabled = false;
                            entryField.Text = AppSetting.VehicleLabelName;
                        }
                        else
                        {
                            entryField.Placeholder = title;
                            entryField.LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE");
                            entryField.ClassId = fieldKey;
                            entryField.Maxlength = fieldLength;
                            entryField.isEnabled = isEditable;
                        }
                        MainFormLayout.Children.Add(entryField);
                    }
                }
                else if (layerFieldType.ToString() == FieldType.Date.ToString())
                {
                    // Date pickers default to the current date and time unless a stored value
                    // parses.
                    DateTime dateTime = DateTime.Now;
                    // The end and start date pickers are loaded from the stored attribute when it
                    // is present and parses; otherwise they keep the current time. Their
                    // placeholders always get an asterisk, and their date/time grid is shown.
                    if (item.Name == AppSetting.Field.ENDDATETIME)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.ENDDATETIME) &&
                        ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME] != null &&
                        DateTime.TryParse(ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME].ToString(), out DateTime dt))
                        {
                            dateTime = dt;
                        }
                        // A non-null TimeFormatType, set by CreateDateFormat above, makes the
                        // picker include a time part, which is then seeded from the chosen
                        // date/time.
                        if (EsriDateFormat.TimeFormatType != null)
                        {
                            EndDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, true);
                            EndDateTimePicker.TimeValue = dateTime.TimeOfDay;
                        }
                        else
                        {
                            EndDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, false);
                        }
                        EndDateTimePicker.PlaceholdervValue = $"{title}*";
                        EndDateTimePicker.DateValue = dateTime;
                        EndDateTimePicker.OnDateSelect += EndDatePicker_DateChanged;
                        EndDateTimePicker.OnTimePropertyChanged += EndTimePicker_PropertyChanged;
                        EndDateTimePicker.IsDateTimeGridVisible = true;
                        EndDateTimePicker.IsDateLabelFrameVisible = false;
                        MainFormLayout.Children.Add(EndDateTimePicker);
                    }
                    else if (item.Name == AppSetting.Field.StartDateTimeKey)
                    {
                        if (ObjAttributesValueDictionary.Keys.Contains(AppSetting.Field.StartDateTimeKey) &&
                        ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey] != null &&
                        DateTime.TryParse(ObjAttributesValueDictionary[AppSetting.Field.StartDateTimeKey].ToString(), out DateTime dt
                        ))
                        {
                            dateTime = dt;
                        }
                        if (EsriDateFormat.TimeFormatType != null)
                        {
                            StartDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, true);
                            StartDateTimePicker.TimeValue = dateTime.TimeOfDay;
                        }
                        else
                        {
                            StartDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, false);
                        }
                        StartDateTimePicker.PlaceholdervValue = $"{title}*";
                        StartDateTimePicker.DateValue = dateTime;
                        StartDateTimePicker.OnDateSelect += StartDatePicker_DateChanged;
                        StartDateTimePicker.OnTimePropertyChanged += StartTimePicker_PropertyChanged;
                        StartDateTimePicker.IsDateTimeGridVisible = true;
                        StartDateTimePicker.IsDateLabelFrameVisible = false;
                        MainFormLayout.Children.Add(StartDateTimePicker);
                    }
                    else
                    {
                        // Every other date field uses ObjDateTimePicker, which therefore ends up
                        // referring to the last such field built. The grid is hidden and no date
                        // value is set here.
                        if (EsriDateFormat.TimeFormatType != null)
                        {
                            ObjDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, true);
                            ObjDateTimePicker.TimeValue = dateTime.TimeOfDay;
                        }
                        else
                        {
                            ObjDateTimePicker = Common.CreateCustomDateTimePicker(fieldKey, isEditable, true, null, null, false);
                        }
                        ObjDateTimePicker.PlaceholdervValue = title;
                        MainFormLayout.Children.Add(ObjDateTimePicker);
                        ObjDateTimePicker.IsDateTimeGridVisible = false;
                    }
                }
                else if (layerFieldType.ToString() == FieldType.Int16.ToString() || layerFieldType.ToString() == FieldType.Int32.ToString())
                {
                    if (layerFieldType.ToString() == FieldType.Int16.ToString())
                    {
                        entryField = new CustomEntryField()
                        {
                            Placeholder = title,
                            LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                            ClassId = fieldKey,
                            Maxlength = Int16.MaxValue,
                            isEnabled = isEditable,
                            KeyboardType = Keyboard.Numeric
                        };

                        // Range checks for each integer width are left to the matching TextChanged
                        // handler.
                        entryField.TextChanged += OnEntry_16TypeChanged;
                    }
                    else
                    {
                        entryField = new CustomEntryField()
                        {
                            Placeholder = title,
                            LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                            ClassId = fieldKey,
                            Maxlength = Int32.MaxValue,
                            isEnabled = isEditable,
                            KeyboardType = Keyboard.Numeric
                        };

                        entryField.TextChanged += OnEntry_32TypeChanged;
                    }
                    MainFormLayout.Children.Add(entryField);
                }
                else if (layerFieldType.ToString() == FieldType.Float32.ToString() || layerFieldType.ToString() == FieldType.Float64.ToString())
                {
                    entryField = new CustomEntryField()
                    {
                        Placeholder = title,
                        LabelFontColor = Microsoft.Maui.Graphics.Color.FromArgb("#AEAEAE"),
                        ClassId = fieldKey,
                        isEnabled = isEditable,
                        KeyboardType = Keyboard.Numeric
                    };
                    // Float32 entries are limited to 8 characters and Float64 entries to 16.
                    if (layerFieldType.ToString() == FieldType.Float32.ToString())
                    {
                        entryField.Maxlength = 8;
                    }
                    else
                    {
                        entryField.Maxlength = 16;
                    }
                    // The quantity and treat-area handlers are attached only when the recorded
                    // product was found in the vehicle inventory.
                    if (item.Name == AppSetting.Field.QTY && productNotInVehicle != true)
                    {
                        entryField.TextChanged += OnQtyTextChanged;
                    }
                    if (item.Name == AppSetting.Field.TreatAreaInUpperCase && productNotInVehicle != true)
                    {
                        entryField.TextChanged += OnTreatAreaTextChanged;
                    }
                    MainFormLayout.Children.Add(entryField);
                }
            }

            // Prefill data is applied only after every control exists, because the controls are
            // found in MainFormLayout. BindInformationDataToForm runs afterwards, so for any
            // control both touch, the record's own value is written last.
            ApplyPrefillData(MainFormLayout);

            BindInformationDataToForm(ObjAttributesValueDictionary, false);

            // Busy is cleared before the optional page insert, so the form is usable while that
            // page is built.
            recordActivityViewModel.IsBusy = false;

            // In treatment-draw mode, a mosquito inspection page is inserted beneath this page, so
            // going back leads there rather than to the previous page.
            if (AppSetting.IsTreatmentDraw == true)
            {
                var mosquitoPage = new SiteVisitMosquitoInspection(AppPreFillData.SiteVisitDictionary, true, null, null, null);
                Navigation.InsertPageBefore(mosquitoPage, this);
            }
        }
        catch (Exception ex)
        {
            // Failures are reported to App Center and the busy flag is cleared. No alert is shown,
            // and any controls already added stay on the form.
            Crashes.TrackError(ex);
            recordActivityViewModel.IsBusy = false;
        }
    }
}
