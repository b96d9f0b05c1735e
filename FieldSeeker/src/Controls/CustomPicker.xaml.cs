/*
 * A dropdown-style picker control: a tappable grid shows an entry text and a floating placeholder
 * label, and a tap toggles a CollectionView that lists the string Items. Bindable properties carry
 * text, enabled state, colors, font sizes and the selection, and their change callbacks push
 * values into the named XAML elements EntryField, PlaceholderLabel, Pickergrid and CollectionView.
 * Items[0] acts as a heading: picking it resets the display, while picking a later item writes
 * SelectedIndex, whose callback sets SelectedItem, moves the text down and applies theme colors. A
 * tap on one picker closes the list of the picker tapped before it, through the shared
 * AppSetting.itm. On iOS, ShowDropDown and HideDropDown events are raised and the list height is
 * sized from the item count.
 */
using FieldSeeker.Enums;
using FieldSeeker.Models;
using System.Collections.ObjectModel;

namespace FieldSeeker.Controls;
public partial class CustomPicker : ContentView
{
    /// <summary>
    /// Read once when the instance is created, so a later theme switch is not reflected here, while
    /// the other methods read Application.Current.RequestedTheme at the moment they run.
    /// </summary>
    Microsoft.Maui.ApplicationModel.AppTheme currentTheme = Application.Current.RequestedTheme;
    /// <summary>
    /// InitializeComponent has to run first because EntryField and PlaceholderLabel are only
    /// assigned once the XAML is loaded. After that, text is white on a dark theme and black
    /// otherwise, both through the bindable colors and directly on the two elements.
    /// </summary>
    public CustomPicker()
    {
        InitializeComponent();
        LabelFontsize = 12;
        EntryFontSize = 12;
        if (Application.Current.RequestedTheme == AppTheme.Dark)
        {
            FontColor = Color.FromArgb("#ffffff");
            LabelFontColor = Color.FromArgb("#ffffff");
            EntryField.TextColor = Color.FromArgb("#ffffff");
            PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
        }
        else
        {
            FontColor = Color.FromArgb("#000000");
            LabelFontColor = Color.FromArgb("#000000");
            EntryField.TextColor = Color.FromArgb("#000000");
            PlaceholderLabel.TextColor = Color.FromArgb("#000000");
        }

        EntryFontSize = 12;

        
    }


    /// <summary>
    /// The change callback copies each new value into EntryField.Text, so the shown text follows
    /// the bound string. A null value clears the field.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(
                                         propertyName: "Text",
                                         returnType: typeof(string),
                                         declaringType: typeof(CustomPicker),
                                         defaultBindingMode: BindingMode.OneWay,
                                        defaultValue: null,
                                        propertyChanged: OnTextChanged);
    public string Text
    {
        get => (string)GetValue(TextProperty);
        set { SetValue(TextProperty, value); }
    }

    /// <summary>
    /// Lowercase property, separate from VisualElement.IsEnabled. Its callback copies the value
    /// into IsEnabled and recolors the control. The callback runs only on a change from the default
    /// true, so the enabled look at start comes from the constructor.
    /// </summary>
    public static readonly BindableProperty isEnabledProperty = BindableProperty.Create(
                                         propertyName: "isEnabled",
                                         returnType: typeof(bool),
                                         declaringType: typeof(CustomPicker),
                                         defaultBindingMode: BindingMode.OneWay,
                                         defaultValue: true,
                                         propertyChanged: OnEnableChanged);
    public bool isEnabled
    {
        get => (bool)GetValue(isEnabledProperty);
        set { SetValue(isEnabledProperty, value); }
    }


    public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
                                       propertyName: "Placeholder",
                                       returnType: typeof(string),
                                       declaringType: typeof(CustomPicker),
                                       defaultBindingMode: BindingMode.OneWay);

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set { SetValue(PlaceholderProperty, value); }

    }


    public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
                                    propertyName: "LabelText",
                                    returnType: typeof(string),
                                    declaringType: typeof(CustomPicker),
                                    defaultBindingMode: BindingMode.OneWay);
    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set { SetValue(LabelTextProperty, value); }
    }

    public static readonly BindableProperty LabelFontColorProperty = BindableProperty.Create(
                                    propertyName: "LabelFontColor",
                                    returnType: typeof(Color),
                                    declaringType: typeof(CustomPicker),
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: OnLabelFontColorChanged);
    private static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public Color LabelFontColor
    {
        get => (Color)GetValue(LabelFontColorProperty);
        set { SetValue(LabelFontColorProperty, value); }
    }

    public static readonly BindableProperty FontColorProperty = BindableProperty.Create(
                                     propertyName: "FontColor",
                                     returnType: typeof(Color),
                                     declaringType: typeof(CustomPicker),
                                     defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: OnFontColorChanged);
    private static void OnFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public Color FontColor
    {
        get => (Color)GetValue(FontColorProperty);
        set { SetValue(FontColorProperty, value); }
    }

    /// <summary>
    /// The default of 0 is replaced by 12 in the constructor, and OnSelectedIndexChanged sets it to
    /// 12 again.
    /// </summary>
    public static readonly BindableProperty LabelFontsizeProperty = BindableProperty.Create(
                                    propertyName: "LabelFontsize",
                                    returnType: typeof(float),
                                    declaringType: typeof(CustomPicker),
                                    defaultBindingMode: BindingMode.OneWay,
                                    defaultValue: 0.0f,
                                    propertyChanged: OnLabelFontsizeChanged);
    private static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public float LabelFontsize
    {
        get => (float)GetValue(LabelFontsizeProperty);
        set
        {
            SetValue(LabelFontsizeProperty, value);
        }
    }

    /// <summary>
    /// Set to 12 by the constructor and raised to 14 by OnSelectedIndexChanged once a non-heading
    /// item is chosen.
    /// </summary>
    public static readonly BindableProperty EntryFontSizeProperty = BindableProperty.Create(
                                   propertyName: "EntryFontSize",
                                   returnType: typeof(float),
                                   declaringType: typeof(CustomPicker),
                                   defaultBindingMode: BindingMode.OneWay,
                                   defaultValue: 0.0f,
                                   propertyChanged: OnEntryFontSizeChanged);

    private static void OnEntryFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public float EntryFontSize
    {
        get => (float)GetValue(EntryFontSizeProperty);
        set { SetValue(EntryFontSizeProperty, value); }
    }


    /// <summary>
    /// defaultValueCreator gives every picker its own empty collection instead of one shared
    /// default. This same instance becomes CollectionView.ItemsSource and is what index lookups
    /// search.
    /// </summary>
    public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
                                    propertyName: "Items",
                                    returnType: typeof(ObservableCollection<string>),
                                    declaringType: typeof(CustomPicker),
                                    defaultValueCreator: bindable => new ObservableCollection<string>(),
                                    defaultBindingMode: BindingMode.OneWay);
    public ObservableCollection<string> Items
    {
        get => (ObservableCollection<string>)GetValue(ItemsProperty);
        set { SetValue(ItemsProperty, value); }
    }

    public static readonly BindableProperty IsDropDownVisibleProperty = BindableProperty.Create(
                                   propertyName: "IsDropDownVisible",
                                    returnType: typeof(bool),
                                    declaringType: typeof(CustomPicker),
                                    defaultValue: false,
                                    defaultBindingMode: BindingMode.OneWay);

    public bool IsDropDownVisible
    {
        get => (bool)GetValue(IsDropDownVisibleProperty);
        set { SetValue(IsDropDownVisibleProperty, value); }
    }

    /// <summary>
    /// The default ImageSource is created once, when the type is initialised, and is shared by
    /// every picker that does not set its own icon.
    /// </summary>
    public static readonly BindableProperty DropDownIconProperty = BindableProperty.Create(
                                    propertyName:"DropDownIcon",
                                    returnType: typeof(ImageSource),
                                    declaringType: typeof(CustomPicker),
                                    defaultValue: ImageSource.FromFile("dropdown_icon.png"),
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged:OnDropDownIconChanged);

    public static void OnDropDownIconChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public ImageSource DropDownIcon
    {
        get => (ImageSource)GetValue(DropDownIconProperty);
        set { SetValue(DropDownIconProperty, value); }
    }

    /// <summary>
    /// The default is the display width in pixels divided by density, which gives
    /// device-independent units; for example, 1080 px at density 3 gives 360. It is evaluated once
    /// during static initialisation, and the property is registered under the name "WindowWidth".
    /// </summary>
    public static readonly BindableProperty WidthRequestBindableProperty =
                                    BindableProperty.Create(
                                    // Propertyname
                                    "WindowWidth",
                                    // Return type
                                    typeof(double),
                                    // Declaring type
                                    typeof(CustomPicker),
                                    // Default value for the bindable property
                                    DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density,
                                    // BindingMode
                                    defaultBindingMode: BindingMode.OneWay);
    public double WindowWidth
    {
        get => (double)GetValue(WidthRequestBindableProperty);
        set
        {
            SetValue(WidthRequestBindableProperty, value);
        }
    }

    /// <summary>
    /// Defaults to PickerSelectionMode.Single.
    /// </summary>
    public static readonly BindableProperty selectionModeProperty = BindableProperty.Create(
                                  propertyName: "selectionMode",
                                  returnType: typeof(PickerSelectionMode),
                                  declaringType: typeof(CustomPicker),
                                  defaultValue: PickerSelectionMode.Single,
                                  defaultBindingMode: BindingMode.OneWay);
    public PickerSelectionMode selectionMode
    {
        get => (PickerSelectionMode)GetValue(selectionModeProperty);
        set { SetValue(selectionModeProperty, value); }
    }

    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
                                    propertyName: "SelectedItem",
                                    returnType: typeof(string),
                                    declaringType: typeof(CustomPicker),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: OnSelectedItemChanged);

    /// <summary>
    /// Writes back the value that was just set. BindableObject raises propertyChanged only when the
    /// value differs, so this does not recurse.
    /// </summary>
    private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CustomPicker customPicker = (CustomPicker)bindable;
        customPicker.SelectedItem = (string)newValue;
    }

    public string SelectedItem
    {
        get => (string)GetValue(SelectedItemProperty);
        set { SetValue(SelectedItemProperty, value); }
    }

    /// <summary>
    /// The argument passed is the CollectionView that raised the selection, not the chosen string.
    /// Its SelectedItem is still set while handlers run, because it is cleared only afterwards.
    /// </summary>
    public event EventHandler<object> SelectionChanged;

    /// <summary>
    /// Raised only on iOS, before the list is shown. HideDropDown below is likewise raised only on
    /// iOS, before the list is hidden.
    /// </summary>
    public event EventHandler<object> ShowDropDown;
    public event EventHandler<object> HideDropDown;

    /// <summary>
    /// The default of -1 means nothing is chosen. Index 0 is also treated as no choice, because
    /// Items[0] is the heading.
    /// </summary>
    public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
                                   propertyName: "SelectedIndex",
                                   returnType: typeof(int),
                                   declaringType: typeof(CustomPicker),
                                   defaultValue: -1,
                                   defaultBindingMode: BindingMode.OneWay,
                                   propertyChanged: OnSelectedIndexChanged);

    /// <summary>
    /// Maps an index to the displayed item and style. It is reached both from bindings and from
    /// CollectionView_SelectionChanged, which sets SelectedIndex.
    /// </summary>
    private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CustomPicker customPicker = (CustomPicker)bindable;
        customPicker.SelectedIndex = (int)newValue;
        // Index 0 (the heading), -1 and anything at or past Items.Count fall to the else branch.
        // Example: with Items {"Select","Red","Blue"}, index 2 gives SelectedItem "Blue",
        // EntryField "Blue" and label "Select", while index 3 gives SelectedItem null.
        if (customPicker.SelectedIndex > 0 && customPicker.SelectedIndex < customPicker.Items.Count)
        {
            customPicker.SelectedItem = customPicker.Items[customPicker.SelectedIndex];
            customPicker.PlaceholderLabel.IsVisible = true;
            customPicker.EntryField.Text = customPicker.SelectedItem;
            customPicker.PlaceholderLabel.Text = customPicker.Items[0];
            // Moves the text 20 units down without animation, so it sits below the floating label
            // that now shows Items[0].
            customPicker.EntryField.TranslationY = 20;
            customPicker.LabelFontsize = 12;
            customPicker.EntryFontSize = 14;
            customPicker.SetAppThemeColor(FontColorProperty,Colors.Black, Colors.White);
            // When enabled, text, label and placeholder colors follow the theme at call time:
            // white on dark, black otherwise.
            if (customPicker.isEnabled == true)
            {
                customPicker.LabelFontColor = Color.FromArgb("#AEAEAE");
                if (Application.Current.RequestedTheme == AppTheme.Dark)
                {
                    customPicker.EntryField.TextColor = Color.FromArgb("#ffffff");
                    customPicker.LabelFontColor = Color.FromArgb("#ffffff");
                    customPicker.FontColor = Color.FromArgb("#ffffff");
                    customPicker.PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
                }
                else
                {
                    customPicker.EntryField.TextColor = Color.FromArgb("#000000");
                    customPicker.LabelFontColor = Color.FromArgb("#000000");
                    customPicker.FontColor = Color.FromArgb("#000000");
                    customPicker.PlaceholderLabel.TextColor = Color.FromArgb("#000000");
                }
            }
            else
            {
                // A disabled picker uses gray #AEAEAE in both themes, matching what
                // OnEnableChanged applies.
                if (Application.Current.RequestedTheme == AppTheme.Dark)
                {
                    customPicker.LabelFontColor = Color.FromArgb("#AEAEAE");
                    customPicker.EntryField.TextColor = Color.FromArgb("#AEAEAE");
                    customPicker.FontColor = Color.FromArgb("#AEAEAE");
                    customPicker.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
                }
                else
                {
                    customPicker.LabelFontColor = Color.FromArgb("#AEAEAE");
                    customPicker.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
                    customPicker.FontColor = Color.FromArgb("#AEAEAE");
                    customPicker.EntryField.TextColor = Color.FromArgb("#AEAEAE");
                }
            }
        }
        else
        {
            // Only SelectedItem is cleared here. EntryField text, placeholder and position keep
            // whatever they showed before.
            customPicker.SelectedItem = null;

        }

    }

    /// <summary>
    /// True when the helper entry belongs to this picker (its PickerType is the ClassId).
    /// </summary>
    public bool GetPickerName(FieldSeeker.Helpers.PickerHelper helper) => helper.PickerType == ClassId;

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set { SetValue(SelectedIndexProperty, value); }
    }

    /// <summary>
    /// Pushes a bound Text value straight into the entry field. Nothing is written back to Text
    /// when the field changes.
    /// </summary>
    private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CustomPicker customPicker = (CustomPicker)bindable;
        customPicker.EntryField.Text = (string)newValue;
    }
    /// <summary>
    /// Disabled: the grid gets a #DEDEDE background and all text turns gray in either theme.
    /// Enabled: the background becomes transparent and the text turns white or black according to
    /// the current theme.
    /// </summary>
    private static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        CustomPicker ctrl = (CustomPicker)bindable;

        ctrl.IsEnabled = (bool)newValue;
        if (ctrl.IsEnabled == false)
        {
            // The Color converts implicitly to a SolidColorBrush, which the Background property
            // requires.
            ctrl.Pickergrid.Background = (Brush)Color.FromArgb("#DEDEDE");
            if (Application.Current.RequestedTheme == AppTheme.Dark)
            {
                ctrl.LabelFontColor = Color.FromArgb("#AEAEAE");
                ctrl.FontColor = Color.FromArgb("#AEAEAE");
                ctrl.EntryField.TextColor = Color.FromArgb("#AEAEAE");
                ctrl.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
            }
            else
            {
                ctrl.LabelFontColor = Color.FromArgb("#AEAEAE");
                ctrl.FontColor = Color.FromArgb("#AEAEAE");
                ctrl.EntryField.TextColor = Color.FromArgb("#AEAEAE");
                ctrl.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");

            }
        }
        else
        {
            ctrl.Pickergrid.Background = (Brush)Colors.Transparent;
            if (Application.Current.RequestedTheme == AppTheme.Dark)
            {
                ctrl.EntryField.TextColor = Color.FromArgb("#FFFFFF");
                ctrl.LabelFontColor = Color.FromArgb("#FFFFFF");
                ctrl.FontColor = Color.FromArgb("#FFFFFF");
                ctrl.PlaceholderLabel.TextColor = Color.FromArgb("#FFFFFF");
            }
            else
            {
                
                ctrl.LabelFontColor = Color.FromArgb("#000000");
                ctrl.FontColor = Color.FromArgb("#000000");
                ctrl.EntryField.TextColor = Color.FromArgb("#000000");
                ctrl.PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            }
        }

    }

    /// <summary>
    /// Handles a tap on a list row: it updates the display for the chosen item, raises
    /// SelectionChanged, closes the list and clears the list's own selection.
    /// </summary>
    private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var collectionView = sender as CollectionView;
        int index = 0;
        if (collectionView?.SelectedItem == null)
        {
            return;
        }
        else
        {
            // Looks the item up by its string. With duplicate strings, the first match wins, so a
            // later duplicate reports the earlier index.
            index = Items.IndexOf(collectionView.SelectedItem.ToString());
            if (index < 0 )
            {
                return;
            }
            else if (index ==0)
            {
                PlaceholderLabel.IsVisible = false;
                EntryField.IsVisible = true;
                EntryField.TranslateTo(0, 0, 250);
                EntryField.Text = collectionView.SelectedItem.ToString();
                LabelFontColor = Color.FromArgb("#AEAEAE");
            }
            else
            {
                PlaceholderLabel.Text = Items[0].ToString();
                EntryField.Text = collectionView.SelectedItem.ToString();
                // When the index differs, this runs OnSelectedIndexChanged, which sets
                // TranslationY to 20 and applies colors. The animation to 15 and the colors set
                // below run afterwards and win. Picking the same index again does not fire that
                // callback.
                SelectedIndex = Items.IndexOf(collectionView.SelectedItem.ToString());
                EntryField.TranslateTo(0,15,250);
                LabelFontColor = Color.FromArgb("#AEAEAE");
                FontColor = Color.FromArgb("#AEAEAE");
                // Uses the theme captured at construction, not the current one.
                if (currentTheme == AppTheme.Dark)
                {
                    EntryField.TextColor = Color.FromArgb("#FFFFFF");
                }
                else
                {
                    EntryField.TextColor = Color.FromArgb("#000000");
                    LabelFontColor = Color.FromArgb("#000000");
                }

            }

            // Raised before the list hides and before its selection is cleared, so handlers still
            // see the chosen row.
            SelectionChanged?.Invoke(this, sender);
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                HideDropDown?.Invoke(this, sender);
            }
            HideDropDownList();
            // Clearing the selection lets the same row be picked again, because CollectionView
            // raises SelectionChanged only when the selection changes.
            collectionView.SelectedItem = null;
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // AppSetting.itm holds the inner grid that was tapped last, shared across pickers. Tapping
        // another picker first closes the list of the previously tapped one, found by its x:Name
        // "CollectionView"; a tap on the same picker opens or closes its own list below.
        if (AppSetting.itm != null && AppSetting.itm != sender)
        {
            var grid = AppSetting.itm as Grid;
            var c = grid?.Parent.FindByName("CollectionView") as CollectionView;
            c.IsVisible = false;
        }
        // Recorded before the disabled check, so tapping a disabled picker still closes another
        // picker's open list.
        AppSetting.itm = sender;
        if (Pickergrid.IsEnabled == false) return;
        if (CollectionView.IsVisible == false)
        {
            // When the floating label is hidden, for example after the heading was chosen, it is
            // shown with empty text and animated 10 units up to make room for the list.
            if (PlaceholderLabel.IsVisible == false)
            {
                PlaceholderLabel.Text = string.Empty;
                PlaceholderLabel.IsVisible = true;
                PlaceholderLabel.TranslateTo(0, -10, 250);
            }
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                ShowDropDown?.Invoke(this, sender);
            }
            DisplayDropDownList();
        }
        else
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                HideDropDown?.Invoke(this, sender);
            }
            HideDropDownList();
        }
    }

    /// <summary>
    /// On iOS, each row is given 40 units and the list is capped at four rows: 0 items gives 0, 3
    /// items give 120, and 7 items give 160. On other platforms, HeightRequest is not changed here.
    /// </summary>
    private void DisplayDropDownList() // show the drop down list when the picker is tapped.
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            var cnt = 40;
            switch (Items.Count)
            {
                case 0:
                    CollectionView.HeightRequest = 0;
                    break;
                case 1:
                    CollectionView.HeightRequest = cnt;
                    break;
                case 2:
                    CollectionView.HeightRequest = (2 * cnt);
                    break;
                case 3:
                    CollectionView.HeightRequest = (3 * cnt);
                    break;
                case 4:
                    CollectionView.HeightRequest = (4 * cnt);
                    break;
                default:
                    CollectionView.HeightRequest = (4 * cnt);
                    break;
            }

        }
        // ItemsSource is reassigned on each opening, so a replaced Items collection shows up the
        // next time the list opens.
        CollectionView.ItemsSource = Items;
        CollectionView.IsVisible = true;
    }

    /// <summary>
    /// Only hides the list; the text, selection and floating label stay as they are.
    /// </summary>
    private void HideDropDownList() // hide the drop down list.
    {
        CollectionView.IsVisible = false;
    }

}
