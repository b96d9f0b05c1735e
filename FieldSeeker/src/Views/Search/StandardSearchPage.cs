/*
 * Builds a search form for one map layer, creating one input control for each attribute field that
 * the layer's popup marks as visible. On creation the page fills a layer picker with the
 * configured search layers found in the map, with "Select Layer" held at index 0. Choosing a layer
 * clears the form and loads that layer's fields and popup definition from the web map, then adds a
 * toggle, picker, entry, editor or date control for each field depending on its domain, name and
 * field type. Each control's ClassId is set to "fieldName-FieldType", and coded values for pickers
 * are recorded in the view model's ObjPickerHelperList under the same key. A busy overlay is shown
 * while the app's layers load online and is cleared when a WRLayerLoaded message arrives.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Controls;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Models.WeakReferences;
using FieldSeeker.ValidationBehavior;
using FieldSeeker.ViewModels;
using FieldSeekerMAUI;
using FieldSeekerMAUI.Constants;
using FieldSeekerMAUI.Helpers;
using Microsoft.AppCenter.Crashes;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Networking;
using System.Collections.ObjectModel;

namespace FieldSeeker.Views.Search;

public partial class StandardSearchPage : ContentPage
{
    /// <summary>
    /// Serves as the page's BindingContext, so the busy flag, titles and visibility flags set here
    /// drive the XAML bindings.
    /// </summary>
    public StandardSearchViewModel StandardSearchViewModel { get; set; }
    TapGestureRecognizer DateLabelTapGestureRecognizer;
    /// <summary>
    /// Holds the name of the selected layer. Because it is static, one value is shared by every
    /// instance of this page, which is why the constructor resets it to empty.
    /// </summary>
    public static string FeatureLayer = string.Empty;
    /// <summary>
    /// Maps each field name to its alias for the selected layer. It is rebuilt on every layer
    /// selection.
    /// </summary>
    Dictionary<string, string> ActiveFieldsDictonary;
    CustomEntryField ObjEntry;
    /// <summary>
    /// The map is handed to the view model because AddVisibleLayer looks up layers in objMap.
    /// </summary>
    public StandardSearchPage(Esri.ArcGISRuntime.Mapping.Map map)
    {
        try
        {
            // Must run first, since every later step uses named controls such as
            // FeatureLayerPicker and StandardSearchGrid.
            InitializeComponent();
            Weakreferences();
            // Sets the view model before AddVisibleLayer runs, because that method reads objMap
            // and sets visibility flags on it.
            BindingContext = StandardSearchViewModel = new StandardSearchViewModel();
            StandardSearchViewModel.TitleLableContent = "Search";
            StandardSearchViewModel.IsIconVisible = false;
            StandardSearchViewModel.IsActionButtonVisible = false;
            StandardSearchViewModel.objMap = map;
            FeatureLayer = "";
            // AddVisibleLayer is async void. It runs until its first await and then finishes
            // later, so the picker may still be filling after the constructor returns.
            AddVisibleLayer();
            AddBottomBar();
            // Adds the shared top search menu to the page grid with the arguments "Standard" and
            // 0.
            FieldSeekerMAUI.Helpers.Common.AddTopSearchMenu(StandardSearchGrid, "Standard", 0);

        }
        catch (System.Exception ex)
        {

        }
    }

    /// <summary>
    /// Turns on the loading overlay only when the app is online and App.AllLayerLoading is still
    /// false. The overlay is turned off again by OnMessageReceived once layers report as loaded.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (!AppSetting.IsOffline && !App.AllLayerLoading)
        {
            // The busy state and loader text are set through the main thread because they are
            // bound to UI elements.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                StandardSearchViewModel.IsBusy = true;
                StandardSearchViewModel.LoaderLabelText = "Layer Loading in Progress, Please Wait...";

            });
        }
    }

    #region Weak References
    /// <summary>
    /// Subscribes this page to WRLayerLoaded messages with the page as the recipient.
    /// WeakReferenceMessenger keeps only a weak reference to it, so the subscription alone does not
    /// keep the page alive.
    /// </summary>
    public void Weakreferences()
    {
        WeakReferenceMessenger.Default.Register<WRLayerLoaded>(this, (r, m) =>
        {
            OnMessageReceived(m.Value);
        });
    }
    /// <summary>
    /// Ignores the message payload and only hides the busy overlay that OnAppearing showed.
    /// </summary>
    private void OnMessageReceived(string value)
    {
        StandardSearchViewModel.IsBusy = false;
    }
    #endregion
    #region Add Bottom Menu
    /// <summary>
    /// Attaches the shared bottom menu to StandardSearchGrid with the arguments "Search" and 4.
    /// </summary>
    private void AddBottomBar()
    {
        FieldSeekerMAUI.Helpers.Common.AddBottomMenu(StandardSearchGrid, "Search", 4);
    }
    #endregion
    /// <summary>
    /// Fills FeatureLayerPicker with a "Select Layer" prompt followed by the display name of each
    /// configured search layer found in the map, and hides the search form until a layer is chosen.
    /// </summary>
    private async void AddVisibleLayer()
    {
        // Clears any earlier entries so that calling this again does not duplicate layer names.
        if (FeatureLayerPicker.Items != null && FeatureLayerPicker.Items.Count > 0)
        {
            FeatureLayerPicker.Items.Clear();
        }

        // The prompt always sits at index 0, which is why the selection handler acts only when
        // SelectedIndex > 0.
        FeatureLayerPicker.Items.Add("Select Layer");
        StandardSearchViewModel.IsCancelSearchGridVisible = false;
        StandardSearchViewModel.IsVisibleLayer = false;
        // Names in SearchLayerVisibility that are not found in the map give null and are skipped,
        // so the picker lists only layers that are present.
        foreach (var Layer in FieldSeekerMAUI.Constants.AppConstant.SearchLayerVisibility)
        {
            // Each layer has its own try block, so a failed lookup is logged and the loop moves on
            // to the next layer.
            try
            {
                // This local FeatureLayer hides the static field of the same name, so the loop
                // does not change the shared selected-layer value.
                var FeatureLayer = await FieldSeekerMAUI.Helpers.Common.GetFeatureLayerByName(Layer, StandardSearchViewModel.objMap);
                if (FeatureLayer != null)
                {

                    // 'N' means the full trimmed layer name is used. Any other value keeps only
                    // the second piece after splitting. Example: with '-', "FS - Traps" gives
                    // "Traps", and "A-B-C" gives "B". A name without the splitter is used whole.
                    var FeatureLayerName = (AppSetting.LayerNameSplitter == 'N' || !FeatureLayer.Name.Contains(AppSetting.LayerNameSplitter) ? FeatureLayer.Name.Trim() : FeatureLayer.Name.Split(AppSetting.LayerNameSplitter)[1]).Trim();
                    // Names that end up empty after splitting and trimming are left out of the
                    // picker.
                    if (!string.IsNullOrEmpty(FeatureLayerName))
                    {
                        FeatureLayerPicker.Items.Add(FeatureLayerName);
                    }

                }

            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

        }

    }
    /// <summary>
    /// Rebuilds the search form for the chosen layer. Index 0 or no selection only clears the form.
    /// A missing layer, a layer with no fields or a layer without a popup definition shows an alert
    /// and closes the page.
    /// </summary>
    private async void FeatureLayerPicker_SelectionChanged(object sender, object e)
    {
        // The busy flag is raised here, and the finally block lowers it on every path, including
        // early returns through the alerts.
        StandardSearchViewModel.IsBusy = true;
        try
        {
            if (FeatureLayerPicker.SelectedIndex > 0)
            {
                // The layer name is read from the sender's Placeholder text, not from the picker
                // item at SelectedIndex. It is stored in the static field and in
                // AppSetting.SearchLayerName.
                FeatureLayer = ((CustomPicker)sender).Placeholder.ToString();
                AppSetting.SearchLayerName = FeatureLayer;

                // Removes the controls built for the layer selected before, so fields from two
                // layers never mix on the form.
                if (MainFormStackLayout != null && MainFormStackLayout.Children.Count > 0)
                    MainFormStackLayout.Children?.Clear();

                ObservableCollection<string> source = null;
                CustomEntryField entry = null;
                // Fields are taken from WebMapModel.Webmap, not from the map passed to the
                // constructor. A null result means the layer was not found there.
                IReadOnlyList<Esri.ArcGISRuntime.Data.Field> featureTableFields = await FieldSeekerMAUI.Helpers.Common.GetFieldsByLayerName(FeatureLayer.ToString(), WebMapModel.Webmap);
                var FeatureTableFields = featureTableFields;
                // Shows the form and the cancel grid only when the name is not the prompt text.
                // LayerLocation takes the chosen layer name.
                if (((CustomPicker)sender).Placeholder.ToString() != "Select Layer")
                {
                    MainFormStackLayout.IsVisible = true;
                    StandardSearchViewModel.IsCancelSearchGridVisible = true;
                    StandardSearchViewModel.IsVisibleLayer = true;
                    StandardSearchViewModel.LayerLocation = ((CustomPicker)sender).Placeholder.ToString();
                }
                else
                {
                    MainFormStackLayout.IsVisible = false;
                    StandardSearchViewModel.IsCancelSearchGridVisible = false;
                    StandardSearchViewModel.IsVisibleLayer = false;
                }

                // With no field list, the user is told the layer does not exist and the page is
                // popped off the navigation stack.
                if (FeatureTableFields == null)// Cehck if  featuretablefiled has no value then close page
                {
                    await DisplayAlert("Info!", FeatureLayer + "  feature layer doesn't exist", "Ok");
                    await Navigation.PopAsync();
                    StandardSearchViewModel.IsBusy = false;
                }
                else
                {
                    Esri.ArcGISRuntime.Mapping.Popups.PopupDefinition ObjPopupDefination = null;
                    // An empty field list goes to the "doesn't have any editable attributes" alert
                    // in the else branch below.
                    if (FeatureTableFields.Count > 0)
                    {
                        ObjPopupDefination = await FieldSeekerMAUI.Helpers.Common.GetLayerPopupDefinationByName(FeatureLayer.ToString(), WebMapModel.Webmap);
                        // Without a popup definition no field can be judged visible, so the page
                        // alerts and closes instead of building an empty form.
                        if (ObjPopupDefination == null)
                        {
                            await DisplayAlert("Info!", "Popup configurations are not enable for this layer", "OK");
                            StandardSearchViewModel.IsBusy = false;
                            await Navigation.PopAsync();

                        }
                        else
                        {
                            // Sorts fields by their position in the popup's field list. OrderBy is
                            // stable, and fields missing from the popup get IndexOf -1, so they
                            // sort first. Example: popup order [B, A] and table fields [A, B, C]
                            // give the indexes A=1, B=0, C=-1, so the order is C, B, A. C is then
                            // hidden because it is not in the popup.
                            FeatureTableFields = FeatureTableFields.OrderBy(x => ObjPopupDefination.Fields.Select(y => y.FieldName).ToList().IndexOf(x.Name)).ToList();
                            Helpers.PickerHelper ObjPickerhelper = null;

                            ActiveFieldsDictonary = new Dictionary<string, string>();

                            BoolValueControl LayerConditionActiveControl = new BoolValueControl();
                            LayerConditionActiveControl.LabelText = "";
                            LayerConditionActiveControl.HeightRequest = Convert.ToDouble(0);
                            LayerConditionActiveControl.ShowBoolTextOnOption = false;
                            LayerConditionActiveControl.LeftBtnText = "";
                            LayerConditionActiveControl.RightBtnText = "";

                            // Adds controls to the form in the popup order set above, one pass per
                            // field.
                            foreach (var item in FeatureTableFields)
                            {


                                // Dictionary.Add throws ArgumentException on a repeated field
                                // name. The outer catch would log it and stop building the form.
                                ActiveFieldsDictonary.Add(item.Name, item.Alias);
                                var ftype = item.FieldType;
                                // This key ties a control to its picker helper entries. Example: a
                                // text field named ZONE gives "ZONE-Text".
                                string pickerType = item.Name + "-" + ftype.ToString();
                                bool Visible = false;

                                if (ObjPopupDefination != null && ObjPopupDefination.Fields.Count > 0)
                                {
                                    var fileredField = ObjPopupDefination.Fields.ToList().Where(x => x.FieldName == item.Name).ToList();
                                    // A field is shown only if the first popup field with the same
                                    // name is marked visible. Fields that have no popup entry stay
                                    // hidden.
                                    Visible = fileredField.Count > 0 ? fileredField[0].IsVisible : false;


                                    if (fileredField.Count > 0)
                                    {
                                        // For date fields, the popup's date format string is
                                        // passed to EsriDateFormat. When the popup field has no
                                        // Format, null is passed.
                                        if (ftype.ToString() == FieldType.Date.ToString())
                                        {
                                            EsriDateFormat.CreateDateFormat(fileredField[0].Format?.DateFormat.ToString());
                                        }
                                    }
                                }
                                var editlenght = item.Length;
                                string Editable = item.Alias;
                                var domain = item.Domain;

                                // Object ID fields are never given a search control, even when the
                                // popup marks them visible.
                                if (Visible && ftype != FieldType.OID)
                                {
                                    // Fields with a coded-value domain get a choice control. Other
                                    // fields fall through to the zone lists or to type-based
                                    // inputs.
                                    if (domain != null && domain is CodedValueDomain)
                                    {
                                        // A field whose alias is "active", in any letter case,
                                        // gets a True/False toggle instead of a dropdown.
                                        if (Editable.ToLower() == "active")
                                        {
                                            BoolValueControl ActiveControl = new BoolValueControl();
                                            string lowerCase = Editable.ToLower();
                                            // Makes the lowercased alias title-like. It uppercases
                                            // the first letter and the first character after a
                                            // period followed by whitespace. With ExplicitCapture
                                            // the unnamed groups do not capture, and the whole
                                            // match (". x") is uppercased. Example: "trap type.
                                            // note" becomes "Trap type. Note".
                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            var texstatus = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            ActiveControl.LabelText = texstatus;
                                            ActiveControl.ShowBoolTextOnOption = false;
                                            ActiveControl.LeftBtnText = "True";
                                            ActiveControl.RightBtnText = "False";
                                            // The alias is used as the ClassId here, not the
                                            // "name-type" key used by the other controls.
                                            ActiveControl.ClassId = Editable;
                                            MainFormStackLayout.Children.Add(ActiveControl);
                                            // Clicks are routed to ActiveBoolValueControl_clicked,
                                            // which stores the chosen boolean on the control.
                                            ActiveControl.EventClicked += ActiveBoolValueControl_clicked;
                                        }
                                        else
                                        {


                                            source = new ObservableCollection<string>();
                                            string lowerCase = Editable.ToLower();

                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            var label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            // The first item is the "Select <label>" prompt, so
                                            // real coded values start at index 1.
                                            source.Add("Select " + label);
                                            CustomPicker objpicker = null;
                                            // Each coded value adds its display name to the picker
                                            // and a helper entry holding its code and name under
                                            // pickerType, so a chosen name can be traced back to
                                            // its domain code.
                                            foreach (var code in ((CodedValueDomain)item.Domain).CodedValues)
                                            {
                                                source.Add(code.Name);
                                                ObjPickerhelper = new Helpers.PickerHelper();
                                                ObjPickerhelper.PickerType = pickerType;
                                                ObjPickerhelper.PickerCode = code.Code.ToString();
                                                ObjPickerhelper.PickerValue = code.Name.ToString();
                                                StandardSearchViewModel.ObjPickerHelperList.Add(ObjPickerhelper);
                                            }
                                            objpicker = new CustomPicker();
                                            objpicker.FontColor = Color.FromArgb("#AEAEAE");
                                            objpicker.SetAppThemeColor(CustomPicker.LabelFontColorProperty, Colors.Black, Colors.White);
                                            objpicker.LabelFontsize = 12;
                                            objpicker.EntryFontSize = 14;
                                            objpicker.ClassId = pickerType;
                                            objpicker.Items = source;
                                            objpicker.Placeholder = "Select " + label;
                                            MainFormStackLayout.Children.Add(objpicker);
                                            // Selection changes only restyle the picker, through
                                            // ObjPicker_SelectedIndexChanged.
                                            objpicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                        }
                                    }
                                    else
                                    {
                                        // The zone field gets a picker of map area names only when
                                        // the prefill list has entries. Otherwise it falls through
                                        // to the plain type-based input below.
                                        if (item.Name == AppSetting.Field.Zone && AppPreFillData.MapAreasList != null && AppPreFillData.MapAreasList.Count > 0)
                                        {
                                            source = new ObservableCollection<string>();
                                            string lowerCase = Editable.ToLower();

                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            var label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            source.Add("Select " + label);
                                            // For zones the area name is stored as both code and
                                            // value, since no separate code exists in this list.
                                            foreach (var code in AppPreFillData.MapAreasList)
                                            {
                                                source.Add(code.AreaName);
                                                ObjPickerhelper = new Helpers.PickerHelper();
                                                ObjPickerhelper.PickerType = pickerType;
                                                ObjPickerhelper.PickerCode = code.AreaName.ToString();
                                                ObjPickerhelper.PickerValue = code.AreaName.ToString();
                                                StandardSearchViewModel.ObjPickerHelperList.Add(ObjPickerhelper);
                                            }
                                            var objpicker = new CustomPicker();
                                            objpicker.FontColor = Color.FromArgb("#AEAEAE");
                                            objpicker.SetAppThemeColor(CustomPicker.LabelFontColorProperty, Colors.Black, Colors.White);
                                            objpicker.ClassId = pickerType;
                                            objpicker.LabelFontsize = 12;
                                            objpicker.EntryFontSize = 14;
                                            objpicker.Placeholder = "Select " + label;
                                            objpicker.Items = source;
                                            MainFormStackLayout.Children.Add(objpicker);
                                            objpicker.SelectionChanged += ObjPicker_SelectedIndexChanged;

                                        }
                                        else if (item.Name == AppSetting.Field.Zone2 && AppPreFillData.Zone2List != null && AppPreFillData.Zone2List.Count > 0)
                                        {
                                            source = new ObservableCollection<string>();
                                            string lowerCase = Editable.ToLower();

                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            var label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            source.Add("Select " + label);
                                            foreach (var code in AppPreFillData.Zone2List)
                                            {
                                                source.Add(code.AreaName);
                                                ObjPickerhelper = new Helpers.PickerHelper();
                                                ObjPickerhelper.PickerType = pickerType;
                                                ObjPickerhelper.PickerCode = code.AreaName.ToString();
                                                ObjPickerhelper.PickerValue = code.AreaName.ToString();
                                                StandardSearchViewModel.ObjPickerHelperList.Add(ObjPickerhelper);
                                            }
                                            var objpicker = new CustomPicker();
                                            objpicker.LabelFontColor = Color.FromArgb("#AEAEAE");
                                            objpicker.ClassId = pickerType;
                                            objpicker.LabelFontsize = 12;
                                            objpicker.Placeholder = "Select " + label;
                                            objpicker.Items = source;
                                            MainFormStackLayout.Children.Add(objpicker);
                                            objpicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
                                        }
                                        else if (ftype.ToString() == FieldType.Text.ToString())
                                        {
                                            // Text fields of length 50 or less get a single-line
                                            // entry. Longer ones get a CustomEditor. Example:
                                            // Length 255 gives an editor.
                                            if (editlenght <= 50)
                                            {
                                                entry = new CustomEntryField();
                                                var lowerCase = Editable.ToLower();

                                                var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                                string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                                entry.Placeholder = label;

                                                entry.LabelFontsize = 12;
                                                entry.EntryFontSize = 14;
                                                entry.LabelFontColor = Color.FromArgb("#AEAEAE");
                                                entry.ClassId = pickerType;
                                                MainFormStackLayout.Children.Add(entry);
                                            }
                                            else
                                            {
                                                var editor = new CustomEditor();
                                                var lowerCase = Editable.ToLower();

                                                var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                                string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                                editor.Placeholder = label;
                                                editor.ClassId = pickerType;
                                                editor.LabelFontColor = Color.FromArgb("#AEAEAE");
                                                MainFormStackLayout.Children.Add(editor);
                                            }

                                        }
                                        else if (ftype.ToString() == FieldType.Date.ToString())
                                        {
                                            // The false argument is passed to
                                            // CustomDateTimePicker's constructor. The date-time
                                            // grid and time-frame parts are hidden below.
                                            var DateTimeControl = new CustomDateTimePicker(false);
                                            DateTimeControl.BackgroundColor = Colors.Transparent;
                                            DateTimeControl.ClassId = pickerType;
                                            var lowerCase = Editable.ToLower();
                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            DateTimeControl.PlaceholdervValue = label;
                                            DateTimeControl.IsDateTimeGridVisible = false;
                                            DateTimeControl.IsTimeFrameVisible = false;
                                            MainFormStackLayout.Children.Add(DateTimeControl);
                                        }
                                        else if (ftype.ToString() == FieldType.Int16.ToString() || ftype.ToString() == FieldType.Int32.ToString())
                                        {
                                            if (ftype.ToString() == FieldType.Int16.ToString())
                                            {
                                                entry = new CustomEntryField();
                                                var lowerCase = Editable.ToLower();

                                                var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                                string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                                entry.Placeholder = label;

                                                entry.LabelFontsize = 12;
                                                entry.EntryFontSize = 14;
                                                entry.LabelFontColor = Color.FromArgb("#AEAEAE");
                                                entry.ClassId = pickerType;

                                                // MaxLength is set from Int16.MaxValue (32767) for
                                                // 16-bit fields.
                                                entry.Behaviors.Add(new NumberValidationBehavior { MaxLength = Int16.MaxValue });

                                            }
                                            else
                                            {
                                                entry = new CustomEntryField();
                                                var lowerCase = Editable.ToLower();

                                                var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                                string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                                entry.Placeholder = label;

                                                entry.LabelFontsize = 12;
                                                entry.EntryFontSize = 14;
                                                entry.LabelFontColor = Color.FromArgb("#AEAEAE");
                                                entry.ClassId = pickerType;

                                                // MaxLength is set from int.MaxValue for 32-bit
                                                // fields.
                                                entry.Behaviors.Add(new NumberValidationBehavior { MaxLength = int.MaxValue });
                                            }

                                            // A single add covers both integer branches, because
                                            // each assigns the shared entry variable.
                                            MainFormStackLayout.Children.Add(entry);

                                        }
                                        else if (ftype.ToString() == FieldType.Float32.ToString() || ftype.ToString() == FieldType.Float64.ToString())
                                        {
                                            entry = new CustomEntryField();
                                            var lowerCase = Editable.ToLower();

                                            var regex = new System.Text.RegularExpressions.Regex(@"(^[a-z])|\.\s+(.)", System.Text.RegularExpressions.RegexOptions.ExplicitCapture);
                                            string label = regex.Replace(lowerCase, s => s.Value.ToUpper());
                                            entry.Placeholder = label;

                                            entry.LabelFontsize = 12;
                                            entry.EntryFontSize = 14;
                                            entry.ClassId = pickerType;
                                            entry.LabelFontColor = Color.FromArgb("#AEAEAE");
                                            if (ftype.ToString() == FieldType.Float32.ToString())
                                            {
                                                // Float32 fields get a NumericValidationBehavior
                                                // with MaxLength 8.
                                                entry.Behaviors.Add(new NumericValidationBehavior { MaxLength = 8 });
                                            }
                                            else
                                            {
                                                // Float64 fields get MaxLength 16.
                                                entry.Behaviors.Add(new NumericValidationBehavior { MaxLength = 16 });
                                            }

                                            MainFormStackLayout.Children.Add(entry);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // With a field list that is not null but empty, the user is alerted and
                        // the page is popped.
                        await DisplayAlert("Info!", FeatureLayer + "  feature layer doesn't have any editable attributes", "Ok");
                        await Navigation.PopAsync();
                        StandardSearchViewModel.IsBusy = false;
                    }
                    // Drops the references to the popup definition and field list once the form
                    // has been built.
                    StandardSearchViewModel.IsBusy = false;
                    ObjPopupDefination = null;
                    FeatureTableFields = null;
                }
            }
            else
            {
                // Choosing the prompt at index 0, or clearing the selection, only empties the
                // form.
                if (MainFormStackLayout != null && MainFormStackLayout.Children.Count > 0)
                    MainFormStackLayout.Children?.Clear();
            }
        }
        catch (Exception ex)
        {
            // Any failure while building the form, such as a duplicate field name, is reported to
            // App Center and the busy flag is lowered.
            Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            StandardSearchViewModel.IsBusy = false;
        }
        finally
        {
            StandardSearchViewModel.IsBusy = false;
        }
    }
    /// <summary>
    /// Restyles a dropdown after a selection. When its Placeholder still starts with "Select", the
    /// text is grey. Otherwise the font uses the theme color, black in light theme and white in
    /// dark theme. The label stays grey in both cases.
    /// </summary>
    private void ObjPicker_SelectedIndexChanged(object sender, object e)
    {
        try
        {
            if (((CustomPicker)sender).Placeholder.StartsWith("Select"))
            {
                ((CustomPicker)sender).FontColor = Color.FromArgb("#AEAEAE");
                ((CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");
            }
            else
            {
                ((CustomPicker)sender).SetAppThemeColor(CustomPicker.FontColorProperty, Colors.Black, Colors.White);
                ((CustomPicker)sender).LabelFontColor = Color.FromArgb("#AEAEAE");
            }

        }
        catch (Exception ex)
        {
            // Failures here are only written to the console, not sent to App Center.
            Console.WriteLine("Exception is " + ex);
        }
    }

    /// <summary>
    /// Stores the clicked boolean as the control's SelectedItem string ("True" or "False") and sets
    /// the label text to "Active". The event argument must be something Convert.ToBoolean accepts,
    /// such as a bool or the string "True". This handler has no try block, so a conversion error
    /// propagates.
    /// </summary>
    public void ActiveBoolValueControl_clicked(object sender, object e)
    {
        BoolValueControl Control = sender as BoolValueControl;
        (sender as BoolValueControl).SelectedItem = Convert.ToBoolean(e).ToString();
        Control.LabelText = "Active";
    }

    /// <summary>
    /// Checks that the entry's text stays within the 32-bit range. It parses the text as Int64 so
    /// that values just outside the range can still be compared. Example: "2147483648" is above
    /// int.MaxValue, so an alert is shown and the last character is removed, giving "214748364".
    /// </summary>
    void OnEntry_32TypeChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            var text = sender as CustomEntryField;
            if (text.Text.Length > 0)
            {
                var previousText = ((CustomEntryField)sender).Text;
                // Text that is not a whole number makes Convert.ToInt64 throw. The catch then
                // reports it to App Center and leaves the text unchanged.
                long value = Convert.ToInt64(text.Text);
                var max = Convert.ToInt64(int.MaxValue);
                var min = Convert.ToInt64(int.MinValue);
                if (value < min || value > max)
                {
                    // DisplayAlert is not awaited, so the text is trimmed right away without
                    // waiting for the user to close the alert.
                    DisplayAlert("OK", "You can enter upto " + max, "OK");
                    text.Text = previousText.Remove(previousText.Length - 1);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }

    /// <summary>
    /// Works like the 32-bit check but for the Int16 range, parsing with Int32. Example: "32768" is
    /// above 32767, so an alert is shown and the text becomes "3276". Values beyond the Int32 range
    /// make Convert.ToInt32 throw, and the catch reports it to App Center.
    /// </summary>
    void OnEntry_16TypeChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            var text = sender as CustomEntryField;
            if (text.Text.Length > 0)
            {
                var previousText = ((CustomEntryField)sender).Text;
                int value = Convert.ToInt32(text.Text);

                var max = Convert.ToInt32(Int16.MaxValue);
                var min = Convert.ToInt32(Int16.MinValue);
                if (value < min || value > max)
                {
                    // The alert is not awaited here either, so the last character is removed at
                    // once.
                    DisplayAlert("OK", "You can enter upto " + max, "OK");
                    text.Text = previousText.Remove(previousText.Length - 1);
                }
            }
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
