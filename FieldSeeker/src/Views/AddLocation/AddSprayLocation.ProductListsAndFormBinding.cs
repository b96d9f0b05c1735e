/*
 * Fills the spray-location form and keeps its date and time pickers consistent. Product pickers
 * are loaded from inventory, filtered by measurement system. Saved attribute values from
 * ObjAttributesValueDictionary are pushed into controls built at run time, matched by the part of
 * each control's ClassId before the first '-'. Controls can be enabled or disabled recursively.
 * Start, end and treat date/time pickers are cross-checked whenever one changes. Change handlers
 * set IsUpdate, and OnBackButtonPressed reads it to decide whether to ask before discarding input.
 * The bindingPickerValue, isTextChanged and TextChanged detach steps surround programmatic
 * assignments during loading.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Maui.Views;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Location = FieldSeeker.Models.Location;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    /// <summary>
    /// Loads spray products from inventory, keeps only units matching AppSetting.MeasureMentType
    /// and fills ProductPicker. When nothing is left after filtering, the page is closed, except
    /// when a saved record is only viewed.
    /// </summary>
    private async Task GetBarrierProductList()
    {
        try
        {
            // IsBusy is raised before the inventory await. Every path through the try resets it at
            // the end, including the path that pops the page, and the catch resets it too.
            addNewLocationViewModel.IsBusy = true;
            GetAllProductList =  await Common.GetUlvBarrierProductList() ;
            
            // Both sides are lowercased, so "US", "us" or "Us" all select the US unit set. Any
            // other setting value falls through to the metric units.
            if (AppSetting.MeasureMentType .ToLower() == "US".ToLower())
            {
                // The unit match ignores case, so a product with QTYUNIT "Gal" or "FL OZ" is kept,
                // while one in "quart" is dropped.
                GetAllProductList = GetAllProductList.Where(x => x.QTYUNIT.ToLower() == "gal" || x.QTYUNIT.ToLower() == "fl oz").ToList<ProductInventory>();   
            }
            else
            {
                // The metric branch keeps only "liter" and "ml". A product listed as "L" or
                // "litre" is dropped, for example.
                GetAllProductList = GetAllProductList.Where(x => x.QTYUNIT.ToLower() == "liter" || x.QTYUNIT.ToLower() == "ml").ToList<ProductInventory>();
            }

            // An empty filtered list shows the alert and pops the page, except in Information mode
            // when isEditMode is false: viewing a saved record keeps the page open.
            if (GetAllProductList.Count <= 0 || GetAllProductList == null)
            {
                if (Featuresmode != AppConstant.FeaturesMode.Information.ToString() ||
                    (isEditMode && Featuresmode == AppConstant.FeaturesMode.Information.ToString()))
                {
                    // The alert is awaited first, so the user dismisses it before the page is
                    // popped.
                    await DisplayAlert("Info!", "No ULV products exist in inventory.Please Contact Administrator.",
                        "OK");
                    // Popping does not leave the method. Execution continues to the busy reset and
                    // the Information-mode check below.
                    await Navigation.PopAsync();
}
            }
            else
            {
                // Index 0 is a placeholder prompt, so the product at list position i appears at
                // picker index i+1. For example, products [A, B] give the items ["Select Product
                // *", A, B].
                ObservableCollection<string?> ProductList = new ObservableCollection<string?>();

                ProductList.Add("Select Product *");
                foreach (ProductInventory Product in GetAllProductList)
                {
                    ProductList.Add(Product.PRODUCT);
                }
                // A saved product that is no longer in the filtered inventory is appended, so an
                // existing record still shows its value. A saved "X" missing from [A, B] gives
                // [prompt, A, B, X].
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT))
                {
                    if (!ProductList.Contains(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString()))
                    {
                        ProductList.Add(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString());

                    }
                }
                // The picker's item collection is replaced as a whole, not appended to, so calling
                // this again does not duplicate entries.
                ProductPicker.Items.Clear();
                ProductPicker.Items = ProductList;
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT))
                {
                    // bindingPickerValue is true only while SelectedIndex is set from the saved
                    // record, which marks the change as loading rather than a user pick. The saved
                    // value was appended above when missing, so IndexOf finds it.
                    bindingPickerValue = true;
                    ProductPicker.SelectedIndex = ProductPicker.Items.ToList<string>()
                        .IndexOf(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString());
                    bindingPickerValue = false;
                }
            }

            addNewLocationViewModel.IsBusy = false;
            if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
            {
                // Index 0 is the placeholder and -1 means nothing is selected. Both count as no
                // product chosen.
                if (ProductPicker.SelectedIndex == 0 || ProductPicker.SelectedIndex == -1)

                {
                    // Only reached with an empty list, while a saved record is viewed. The saved
                    // product is then shown as read-only text in place of the picker.
                    if (GetAllProductList.Count == 0)
                    {
                        ProductPicker.IsVisible = false;
                        TxtProduct.IsVisible = true;
                        TxtProduct.Text = ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString();
                    }
                }
            }
        }

        catch (Exception ex)
        {
            // Errors are reported to App Center and swallowed. The picker stays as far as it was
            // filled, with the busy state cleared.
            addNewLocationViewModel.IsBusy = false;
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

        }
    }
    /// <summary>
    /// Step for step the same as GetBarrierProductList: the same Common.GetUlvBarrierProductList
    /// call, unit filter, alert text, placeholder, saved-product append and read-only fallback.
    /// Edits to one need to be mirrored in the other to keep the two pickers consistent.
    /// </summary>
    private async Task GetUlvProductList()
    {
        try
        {
            addNewLocationViewModel.IsBusy = true;
            GetAllProductList = await Common.GetUlvBarrierProductList();

            if (AppSetting.MeasureMentType.ToLower() == "US".ToLower())
            {
                GetAllProductList = GetAllProductList.Where(x => x.QTYUNIT.ToLower() == "gal" || x.QTYUNIT.ToLower() == "fl oz").ToList<ProductInventory>();
            }
            else
            {
                GetAllProductList = GetAllProductList.Where(x => x.QTYUNIT.ToLower() == "liter" || x.QTYUNIT.ToLower() == "ml").ToList<ProductInventory>();
            }

            if (GetAllProductList.Count <= 0 || GetAllProductList == null)
            {
                if (Featuresmode != AppConstant.FeaturesMode.Information.ToString() ||
                    (isEditMode && Featuresmode == AppConstant.FeaturesMode.Information.ToString()))
                {
                    await DisplayAlert("Info!", "No ULV products exist in inventory.Please Contact Administrator.",
                        "OK");
                    await Navigation.PopAsync();
                }
            }
            else
            {
                ObservableCollection<String?> ProductList = new ObservableCollection<string?>();

                ProductList.Add("Select Product *");
                foreach (ProductInventory Product in GetAllProductList)
                {
                    ProductList.Add(Product.PRODUCT);
                }

                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT))
                {
                    if (!ProductList.Contains(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString()))
                    {
                        ProductList.Add(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString());

                    }
                }
                ProductPicker.Items.Clear();
                ProductPicker.Items = ProductList;
                if (ObjAttributesValueDictionary.ContainsKey(AppSetting.Field.PRODUCT))
                {
                    bindingPickerValue = true;
                    ProductPicker.SelectedIndex = ProductPicker.Items.ToList<string>()
                        .IndexOf(ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString());
                    bindingPickerValue = false;
                }
            }

            addNewLocationViewModel.IsBusy = false;
            if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
            {
                // In Information mode, with no real selection and an empty filtered list, the
                // picker is swapped for TxtProduct showing the saved product text.
                if (ProductPicker.SelectedIndex == 0 || ProductPicker.SelectedIndex == -1)

                {
                    if (GetAllProductList.Count == 0)
                    {
                        ProductPicker.IsVisible = false;
                        TxtProduct.IsVisible = true;
                        TxtProduct.Text = ObjAttributesValueDictionary[AppSetting.Field.PRODUCT].ToString();
                    }
                }
            }
        }

        catch (Exception ex)
        {
            addNewLocationViewModel.IsBusy = false;
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// Always returns true, so the platform never performs the back navigation itself. Leaving
    /// happens only through the PopAsync calls queued below. The try/catch wraps only the
    /// scheduling call, because the lambda runs later on the main thread.
    /// </summary>
    protected override bool OnBackButtonPressed()

    {
        try
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString())
                {
                    // In Information mode, a hidden SubmitGrid pops the page without a prompt,
                    // whatever IsUpdate holds. With the grid visible, IsUpdate decides whether the
                    // confirmation is shown.
                    if (SubmitGrid.IsVisible)
                    {
                        if (IsUpdate)
                        {
                            bool val = true;
                            if (IsUpdate)
                            {
                                val = await DisplayAlert("Info!",
                                    "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                            }

                            if (val)
                            {
                                await Navigation.PopAsync();
                            }
                        }

                        else
                        {
                            await Navigation.PopAsync();

                        }
                    }
                    else
                    {
                        await Navigation.PopAsync();
                    }
                }
                else
                {
                    // Outside Information mode, IsUpdate true shows an OK/Cancel prompt, and
                    // Cancel keeps the page open. IsUpdate false pops straight away.
                    bool val = true;
                    if (IsUpdate)
                    {
                        val = await DisplayAlert("Info!",
                            "All your input data will be lost. Do you want to continue?", "OK", "Cancel");
                    }

                    if (val)
                    {
                        await Navigation.PopAsync();
                    }

                }
            });
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            Common.DisplayExceptionMessage(ex.Message);
        }

        return true;
    }

    /// <summary>
    /// For each saved attribute, scans every direct child of Layout and acts on controls whose
    /// ClassId prefix equals the key. For example, ClassId "QTY-Entry" matches key "QTY". Entry
    /// matching ignores case, but editor, picker and date matching are case-sensitive. Nested
    /// stacks are not searched here, except the end date/time stack handled in the second loop.
    /// </summary>
    public void BindInformationDataToForm(StackLayout Layout)
    {
        try
        {
            foreach (var item in ObjAttributesValueDictionary)
            {
                foreach (var objSubStack in Layout.Children)
                {
                    switch (objSubStack.GetType().Name)
                    {
                        case nameof(CustomEntryField):
                            CustomEntryField Entry = objSubStack as CustomEntryField;
                            if (Entry.ClassId.Split('-')[0].ToLower() == item.Key.ToLower())
                            {
                                // isTextChanged is true only around the programmatic Text
                                // assignment, so it is marked as loading and not as typing.
                                isTextChanged = true;
                                CustomEntryField ObjEntryField = Entry;
                                string? text;
                                // A null value becomes an empty string, which clears the entry
                                // instead of leaving earlier text.
                                if (ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    text = ObjAttributesValueDictionary[item.Key].ToString();
                                }
                                else
                                {
                                    text = string.Empty;
                                }

                                ObjEntryField.Text = text;
                                isTextChanged = false;
                                // Quantity and treatment length are also copied into the dedicated
                                // TxtQty and TxtTreatmentLength fields. Their handlers are
                                // detached during the copy, so loading does not run
                                // ProductQtyTextChanged or TreatMentLengthTextChanged. The latter
                                // would set IsUpdate, might prompt about line length and would
                                // recalculate area.
                                if (item.Key.ToLower() == "qty")
                                {
                                    TxtQty.TextChanged -= ProductQtyTextChanged;
                                    isTextChanged = true;
                                    TxtQty.Text = Entry.Text;
                                    isTextChanged = false;
                                    TxtQty.TextChanged += ProductQtyTextChanged;
                                }
                                else if (item.Key.ToLower() == "treatmentlength")
                                {
                                    TxtTreatmentLength.TextChanged -= TreatMentLengthTextChanged;
                                    TxtTreatmentLength.Text = Entry.Text;
                                    TxtTreatmentLength.TextChanged += TreatMentLengthTextChanged;
                                }
                            }
                            break;
                        case nameof(CustomEditor):
                            CustomEditor Editor = objSubStack as CustomEditor;
                            if (Editor.ClassId.Split('-')[0] == item.Key)
                            {
                                CustomEditor ObjEditor = Editor;
                                string? text;
                                if (ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    text = ObjAttributesValueDictionary[item.Key].ToString();
                                }
                                else
                                {
                                    text = string.Empty;
                                }

                                ObjEditor.Text = text;
                            }
                            break;
                        case nameof(CustomPicker):
                            CustomPicker ObjPicker = objSubStack as CustomPicker;
                            if (ObjPicker.ClassId.Split('-')[0] == item.Key)
                            {
                                if (item.Key.ToLower() == AppSetting.Field.Symbology.ToLower())
                                {
                                }
                                else
                                {
                                    // Equipment type and quantity unit pickers hold the stored
                                    // text itself, so they are selected by IndexOf on the raw
                                    // value. Other pickers store a code that is translated through
                                    // ObjPickerHelperList.
                                    if (item.Key.ToLower() == AppSetting.Field.EquipTypeKeyInUpperCase.ToLower())
                                    {
                                        EquipmentPicker.SelectedIndex = EquipmentPicker.Items.ToList<string>()
                                            .IndexOf(ObjAttributesValueDictionary[AppSetting.Field.EquipTypeKeyInUpperCase]
                                                .ToString());
                                    }
                                    else
                                    {
                                        if (item.Key.ToLower() == AppSetting.Field.QTYUNIT.ToLower())
                                        {
                                            QuantityUnitPicker.SelectedIndex =
                                                QuantityUnitPicker.Items.ToList<string>().IndexOf(
                                                    ObjAttributesValueDictionary[AppSetting.Field.QTYUNIT]
                                                        .ToString());
                                        }
                                        else
                                        {
                                            // Helper rows whose PickerType equals the control's
                                            // full ClassId are narrowed to the one whose
                                            // PickerCode equals the saved value. That row's
                                            // PickerValue is the item text selected, so a code "1"
                                            // mapped to "Yes" selects the index of "Yes". With no
                                            // matching row, the selection is left unchanged.
                                            List<PickerHelper> ObjPickerValue = ObjPickerHelperList
                                                .Where(x => x.PickerType == ObjPicker.ClassId.ToString()).ToList();
                                            if (ObjPickerValue.Count > 0 && item.Value != null &&
                                                item.Value.ToString() != string.Empty)
                                            {
                                                ObjPickerValue = ObjPickerValue.Where(x => x.PickerCode ==
                                                    ObjAttributesValueDictionary[item.Key]
                                                        .ToString()).ToList();
                                                if (ObjPickerValue != null &&
                                                    ObjPickerValue.Count > 0)
                                                {
                                                    ObjPicker.SelectedIndex = ObjPicker.Items.ToList<string>()
                                                        .IndexOf(ObjPickerValue[0].PickerValue);
                                                }
                                            }
                                        }
                                    }
                                }
                                
                            }
                            break;

                        case nameof(CustomDateTimePicker):
                            CustomDateTimePicker DateTimePicker = objSubStack as CustomDateTimePicker;
                            if (DateTimePicker.ClassId.Split('-')[0] == item.Key)
                            {
                                // DateTimeOffset.DateTime drops the offset and has Unspecified
                                // kind, which ToLocalTime treats as UTC. A stored 14:00 at offset
                                // +00:00 shows as 09:00 on a device at UTC−5. The date grid is
                                // then shown in place of the label frame.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() &&
                                    ObjAttributesValueDictionary[item.Key] != null)
                                {
                                    DateTime UTCTime =
                                        ((DateTimeOffset)ObjAttributesValueDictionary[item.Key]).DateTime.ToLocalTime();

                                    DateTimePicker.DateValue = UTCTime.Date;
                                    DateTimePicker.IsDateLabelFrameVisible = false;
                                    DateTimePicker.IsDateTimeGridVisible = true;
                                    DateTimePicker.TimeValue = UTCTime.TimeOfDay;
                                }
                                else
                                {
                                    // Outside Information mode, or with no saved value, the picker
                                    // starts at the current local time and shows the date label
                                    // frame instead of the date/time grid.
                                    DateTime LocalTime = DateTime.Now;
                                    DateTimePicker.DateValue = LocalTime.Date;
                                    DateTimePicker.IsDateLabelFrameVisible = true;
                                    DateTimePicker.IsDateTimeGridVisible = false;
                                    DateTimePicker.TimeValue = LocalTime.TimeOfDay;
                                }


                            }
                            break;
                        default:
                            break;


                    }

                    // Called for every child on each pass of the outer loop, so a control is
                    // passed to AddOrUpdateControl once per dictionary entry, whether or not it
                    // matched.
                    Common.AddOrUpdateControl(objSubStack);
                }
            }

            // A second pass handles the end date/time. It sits inside a nested StackLayout with
            // ClassId "ENDDATETIME-Stack", which the first pass does not look into.
            foreach (var item in Layout.Children)
            {
                if (item.GetType().Name == "StackLayout")
                {
                    StackLayout objStack = item as StackLayout;


                    
                    if (objStack.ClassId == "ENDDATETIME-Stack")
                    {
                        // The first CustomDateTimePicker in the stack receives the date, and an
                        // optional second one receives the time. With only one picker, just the
                        // date is set.
                        List<IView> objDTComponents = objStack.Children.Where(x => x.GetType().Name == "CustomDateTimePicker" || x.GetType().Name == "CustomDateTimePicker").ToList<IView>();
                        CustomDateTimePicker DateTimePicker = objDTComponents[0] as CustomDateTimePicker;
                        if (DateTimePicker.ClassId.Split('-')[0] == AppSetting.Field.ENDDATETIME)
                        {
                            if (ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME] != null)
                            {
                                DateTime dataTime;
                                // Information mode converts to local time as above. Other modes
                                // use Convert.ToDateTime, which accepts a DateTime or a string
                                // parsed with the current culture.
                                if (Featuresmode == AppConstant.FeaturesMode.Information.ToString() &&  ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME] != null)
                                {
                                     dataTime =((DateTimeOffset)ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME]).DateTime.ToLocalTime();
                                    
                                }
                                else
                                {
                                    dataTime  = Convert.ToDateTime(ObjAttributesValueDictionary[AppSetting.Field.ENDDATETIME]);
                                }
                                DateTimePicker.DateValue = dataTime.Date;
                                DateTimePicker.IsVisible= true;
                                if (objDTComponents.Count == 2 &&
                                    objDTComponents[1].GetType().Name == typeof(CustomDateTimePicker).Name)
                                {
                                    CustomDateTimePicker TimePicker = objDTComponents[1] as CustomDateTimePicker;
                                    TimePicker.TimeValue = dataTime.TimeOfDay;
                                    TimePicker.IsVisible = true;
                                    Common.AddOrUpdateControl(TimePicker);
                                }
                            }
                        }
                        // The date picker is handed to AddOrUpdateControl even when the saved end
                        // value is null and nothing was set on it.
                        Common.AddOrUpdateControl(DateTimePicker);
                    }
                    
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

        }
    }

    /// <summary>
    /// async void, so callers cannot await it or see its exceptions. loadEditableTreatmentForm
    /// completes synchronously before BindMainAndSecondaryDataToForm starts.
    /// </summary>
    public async void BindForm()
    {
        loadEditableTreatmentForm();
        await BindMainAndSecondaryDataToForm();
    }

    private void OnDateFrameTapped()
    {
    }

    /// <summary>
    /// The entry, editor and picker handlers only set IsUpdate, which makes OnBackButtonPressed ask
    /// for confirmation before leaving.
    /// </summary>
    private void ObjEntry_TextChanged(object sender, object e)
    {
        IsUpdate = true;
    }

    private void ObjEditor_TextChanged(object sender, object e)
    {
        IsUpdate = true;
        
    }

    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        IsUpdate = true;
       
    }
    /// <summary>
    /// Sets each listed control type under Layout to IsEnable and recurses into nested
    /// StackLayouts, so the same rules hold at every depth. Unlisted types are left unchanged. The
    /// walk runs only while MainFormStackLayout is non-null, even when Layout is a different stack.
    /// </summary>
    public void EnableDataFormControls(StackLayout Layout,bool IsEnable)
    {

        try
        {
            if (MainFormStackLayout != null)
            {
                foreach (var item in Layout.Children)
                {
                    switch (item.GetType().Name)
                    {
                        case nameof(CustomEntryField):
                            CustomEntryField Entry = item as CustomEntryField;

                            // Contains matches anywhere in the ClassId, so any entry whose ClassId
                            // includes "INVLOC" or "ZONE" stays disabled even when IsEnable is
                            // true.
                            if (Entry.ClassId.Contains("INVLOC") || Entry.ClassId.Contains("ZONE"))
                            {
                                Entry.isEnabled = false;
                            }
                            else
                            {
                                Entry.isEnabled = IsEnable;
                            }

                            break;
                        case nameof(CustomPicker):
                            CustomPicker Picker = item as CustomPicker;
                            Picker.isEnabled = IsEnable;
                            break;
                        case "CustomDateTimePicker":
                            CustomDateTimePicker DateTimePicker = item as CustomDateTimePicker;
                            // Any date/time picker whose ClassId contains "TREATDATE" stays
                            // disabled, so the treat date is only changed through the start/end
                            // handlers and the frame tap.
                            if (DateTimePicker.ClassId.Contains("TREATDATE"))

                            {
                                DateTimePicker.isEnabled = false;
                            }
                            else
                            {
                                DateTimePicker.isEnabled = IsEnable;
                            }
                            break;
                        case "StackLayout":
                            StackLayout objStack = item as StackLayout;
                            if (objStack != null)
                            {
                                this.EnableDataFormControls(objStack, IsEnable);
                            }

                                break;
                        case "Grid":
                            var Grid = item as Grid;
                            Grid.IsEnabled = IsEnable;
                            break;
                        case nameof(Button):
                            var Btn = (Button)item;
                            Btn.IsEnabled = IsEnable;
                            break;
                        case "CustomEditor":
                            var Editor = item as CustomEditor;
                            Editor.isEnabled = IsEnable;
                            break;
                        default:
                            break;
                    }


                }

            }
        }
        catch (Exception ex)
        {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Acts only on changes to the Time property. When the start and end dates are equal and the
    /// start time is later than the end time, the end time is set to the sender's time. For
    /// example, start 10:00 and end 09:00 on one day become end 10:00 if the start picker sent the
    /// change.
    /// </summary>
    private void ObjTimePicker_PropertyChanged(object sender, object e)
    {
        if (((PropertyChangedEventArgs)e).PropertyName == TimePicker.TimeProperty.PropertyName)
        {
                IsUpdate = true;
                {
                CustomDateTimePicker TimePicker = (CustomDateTimePicker)sender;
                if (EndTimePicker != null)
                {
                    if (StartDatePicker.DateValue == EndDatePicker.DateValue &&
                        StartTimePicker.Time > EndTimePicker.Time)
                    {
                        EndTimePicker.Time = TimePicker.TimeValue;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A new start date is copied into the end picker, then from the end picker into the treat
    /// picker, so both equal the start date even if the end was later. For example, choosing 5 May
    /// sets end and treat to 5 May. MiniEndDate keeps the last start date.
    /// </summary>
    private void StartDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomDateTimePicker StartDatePicker = (CustomDateTimePicker)sender;
            MiniEndDate = StartDatePicker.DateValue;
            if (EndDateTimePicker != null)
            {
                EndDateTimePicker.DateValue = MiniEndDate;
                if (TreatDateTimePicker != null)
                {
                    TreatDateTimePicker.DateValue = EndDateTimePicker.DateValue;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Returns early only when isLoading and isBarrierULVLoading are both true. The checks below
    /// run only once IsFirstTime is false and the end picker itself has focus, so dates set in code
    /// are not rejected.
    /// </summary>
    private  async void EndDatePicker_DateChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
            DateChangedEventArgs dateEvtArgs = (DateChangedEventArgs)e;
            if (isLoading && isBarrierULVLoading)
            {
                return;
            }
            else
            {
                if (!IsFirstTime)
                {
                    // Same day, but the start time is later than the end time: the end date
                    // reverts to the event's OldDate. For example, start 5 May 10:00 with end time
                    // 09:00, moving the end to 5 May, returns it to its previous date.
                    if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue ==
                        EndDateTimePicker.DateValue && StartDateTimePicker.TimeValue > EndDateTimePicker.TimeValue)
                    {
                        await DisplayAlert("Information",
                            "Finish Time can not be less than Start Time", "Ok");
                        EndDateTimePicker.DateValue = dateEvtArgs.OldDate.Value;
                    }
                }

                if (!IsFirstTime)
                {
                    // An end date before the start date is reset to the start date. Start 5 May
                    // with a chosen end of 3 May gives an end of 5 May.
                    if (EndData.IsDatePickerFocused && StartDateTimePicker.DateValue > dateEvtArgs.NewDate)
                    {
                        await DisplayAlert("Information",
                            "Finish Time can not be less than Start Time", "Ok");
                        EndDateTimePicker.DateValue = StartDateTimePicker.DateValue;
                    }
                }

                // The treat date copies the end date after any correction above, so it always
                // reflects the final end value.
                if (TreatDateTimePicker != null)
                {
                    TreatDateTimePicker.DateValue = EndDateTimePicker.DateValue;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    /// <summary>
    /// Tapping the treat frame swaps its label for the date/time grid and starts it at the current
    /// end date.
    /// </summary>
    private void OnFrameTapChanged(object sender, object e)
    {
            try
            {
                if (TreatDateTimePicker != null)
                {
                    TreatDateTimePicker.IsDateLabelFrameVisible = false;
                    TreatDateTimePicker.IsDateTimeGridVisible = true;
                    TreatDateTimePicker.DateValue = EndDateTimePicker.DateValue;
                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

            }
    }
    /// <summary>
    /// Skipped during combined loading. When not IsAvailableInInfoMode and the Time property
    /// changed, the start time is cut to whole minutes. If it is then later than the end time, with
    /// the start date on or after the end date, the end time is raised to match. The treat time
    /// copies the end time on every non-loading call, whichever property changed.
    /// </summary>
    private async void EndTimePicker_PropertyChanged(object sender, object e)
    {
        try
        {
            if (!(isLoading && isBarrierULVLoading))
            {
                PropertyChangedEventArgs propertyEvtArgs = (PropertyChangedEventArgs)e;
                CustomDateTimePicker TimeData = (CustomDateTimePicker)sender;
                if (!IsAvailableInInfoMode)
                {
                    if (propertyEvtArgs.PropertyName == TimePicker.TimeProperty.PropertyName)
                    {
                        IsUpdate = true;
                        CustomDateTimePicker EndData = (CustomDateTimePicker)sender;
                        // Seconds are dropped, so only hours and minutes are compared. Start
                        // 10:15:42 becomes 10:15:00 and no longer counts as later than an end of
                        // 10:15.
                        StartDateTimePicker.TimeValue = new TimeSpan(StartDateTimePicker.TimeValue.Hours,
                            StartDateTimePicker.TimeValue.Minutes, 0);
                        if (StartDateTimePicker.TimeValue > EndData.TimeValue &&
                            StartDateTimePicker.DateValue >= EndDateTimePicker.DateValue)
                        {
                            await DisplayAlert("Information",
                                "Finish Time can not be less than Start Time", "Ok");
                            // For example, start 10:15 and end 10:00 on the same day trigger the
                            // alert and set the end to 10:15.
                            EndDateTimePicker.TimeValue = StartDateTimePicker.TimeValue;
                        }
                    }
                }

                if (TreatDateTimePicker != null)
                {
                    TreatDateTimePicker.TimeValue = EndDateTimePicker.TimeValue;
                }
            }
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
    private async void TreatMentLengthTextChanged(object sender, object e)
    {
        try
        {
            IsUpdate = true;
            if (!IsLengthChanged)
            {
                double NewValue = Convert.ToDouble(TxtTreatmentLength.Text);
                if (NewValue > TreatmentLength)
                {
                    // For example, with a line length of 100, entering 120 prompts. Continue
                    // writes 100 back into the box, which raises this handler again with an
                    // in-range value. Cancel makes 120 the new TreatmentLength.
                    if (await DisplayAlert("Info!",
                            "Entered value exceeds the line length.Do you wish to keep the original length", "Continue",
                            "Cancel") == true)
                    {
                        TxtTreatmentLength.Text = TreatmentLength.ToString();
                    }
                    else
                    {
                        IsLengthChanged = true;
                        TreatmentLength = NewValue;
                    }
                }
            }

            // Runs after every parse that succeeds, including values within the limit and the
            // reset back to the original length.
            TreatAreaCalculation();
        }
        catch (Exception ex)
        {
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
        }
    }
}
