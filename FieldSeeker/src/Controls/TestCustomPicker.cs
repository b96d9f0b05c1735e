/*
 * Implements a drop-down picker view whose settings are bindable properties, and whose layout
 * comes from named elements wired up by InitializeComponent. Some property-changed callbacks copy
 * new values onto those elements: Text goes into the entry field, and isEnabled changes the
 * control's enabled state and the grid background. A tap on the control toggles the CollectionView
 * that lists Items. Opening the list re-reads Items and, on iOS only, sizes the list by how many
 * string items there are. SelectedIndex is turned into SelectedItem by position in Items, with
 * out-of-range indexes clearing the selection.
 */
#pragma warning disable
namespace FieldSeeker.Controls
{
    using System;
    using System.Linq;
    using System.Collections;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Devices;
    using Microsoft.Maui.Graphics;
    using FieldSeeker.Enums;

    public partial class TestCustomPicker : ContentView
    {
        public TestCustomPicker()
        {
            // Must run before any named element is touched, because those fields are filled in
            // here and the next line already uses CollectionView.
            this.InitializeComponent();

            // Bind the CollectionView to the Items property
            this.CollectionView.ItemsSource = this.Items;
        }

        /// <summary>
        /// Text is pushed one way into EntryField by OnTextChanged; this class has no code that
        /// copies the entry's text back into Text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(
            "Text",
            typeof(string),
            typeof(TestCustomPicker),
            defaultValue: null,
            propertyChanged: OnTextChanged
        );

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Separate from the inherited IsEnabled. OnEnableChanged copies this value onto IsEnabled
        /// and updates the grid background to match.
        /// </summary>
        public static readonly BindableProperty isEnabledProperty = BindableProperty.Create(
            "isEnabled",
            typeof(bool),
            typeof(TestCustomPicker),
            defaultValue: true,
            propertyChanged: OnEnableChanged
        );

        public bool isEnabled
        {
            get => (bool)GetValue(isEnabledProperty);
            set => SetValue(isEnabledProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(
            "Placeholder",
            typeof(string),
            typeof(TestCustomPicker)
        );

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(
            "LabelText",
            typeof(string),
            typeof(TestCustomPicker)
        );

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public static readonly BindableProperty LabelFontColorProperty = BindableProperty.Create(
            propertyName: "LabelFontColor",
            returnType: typeof(Microsoft.Maui.Graphics.Color),
            declaringType: typeof(TestCustomPicker),
            defaultValue: default(Microsoft.Maui.Graphics.Color),
            propertyChanged: OnLabelFontColorChanged
        );

        private static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue) { }

        public Microsoft.Maui.Graphics.Color LabelFontColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(LabelFontColorProperty);
            set => SetValue(LabelFontColorProperty, value);
        }

        public static readonly BindableProperty FontColorProperty = BindableProperty.Create(
            propertyName: "FontColor",
            returnType: typeof(Microsoft.Maui.Graphics.Color),
            declaringType: typeof(TestCustomPicker),
            defaultValue: default(Microsoft.Maui.Graphics.Color),
            propertyChanged: OnFontColorChanged
        );

        private static void OnFontColorChanged(BindableObject bindable, object oldValue, object newValue) { }

        public Microsoft.Maui.Graphics.Color FontColor
        {
            get => (Microsoft.Maui.Graphics.Color)GetValue(FontColorProperty);
            set => SetValue(FontColorProperty, value);
        }

        public static readonly BindableProperty LabelFontsizeProperty = BindableProperty.Create(
            propertyName: "LabelFontsize",
            returnType: typeof(float),
            declaringType: typeof(TestCustomPicker),
            defaultValue: default(float),
            propertyChanged: OnLabelFontsizeChanged
        );

        private static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue) { }

        public float LabelFontsize
        {
            get => (float)GetValue(LabelFontsizeProperty);
            set => SetValue(LabelFontsizeProperty, value);
        }

        public static readonly BindableProperty EntryFontSizeProperty = BindableProperty.Create(
            propertyName: "EntryFontSize",
            returnType: typeof(float),
            declaringType: typeof(TestCustomPicker),
            defaultValue: default(float),
            propertyChanged: OnEntryFontSizeChanged
        );

        private static void OnEntryFontSizeChanged(BindableObject bindable, object oldValue, object newValue) { }

        public float EntryFontSize
        {
            get => (float)GetValue(EntryFontSizeProperty);
            set => SetValue(EntryFontSizeProperty, value);
        }

        /// <summary>
        /// The default is an empty string sequence rather than null, so Items can be enumerated
        /// without a null check before a caller sets it.
        /// </summary>
        public static readonly BindableProperty ItemsProperty = BindableProperty.Create(
            "Items",
            typeof(IEnumerable),
            typeof(TestCustomPicker),
            defaultValue: Enumerable.Empty<string>(),
            propertyChanged: OnItemsChanged
        );
        public IEnumerable Items
        {
            get => (IEnumerable)GetValue(ItemsProperty);
            set => SetValue(ItemsProperty, value);
        }

        public static void OnItemsChanged(BindableObject bindable, object oldValue, object newValue) { }

        /// <summary>
        /// Nothing in this class reads or writes this flag. Whether the list is open is decided by
        /// CollectionView.IsVisible.
        /// </summary>
        public static readonly BindableProperty IsDropDownVisibleProperty = BindableProperty.Create(
            propertyName: "IsDropDownVisible",
            returnType: typeof(bool),
            declaringType: typeof(CustomPicker),
            defaultValue: false
        );

        public bool IsDropDownVisible
        {
            get => (bool)GetValue(IsDropDownVisibleProperty);
            set => SetValue(IsDropDownVisibleProperty, value);
        }

        public static readonly BindableProperty DropDownIconProperty = BindableProperty.Create(
            propertyName: "DropDownIcon",
            returnType: typeof(ImageSource),
            declaringType: typeof(CustomPicker),
            defaultValue: ImageSource.FromFile("dropdown_icon.png"),
            propertyChanged: OnDropDownIconChanged
        );

        public static void OnDropDownIconChanged(BindableObject bindable, object oldValue, object newValue) { }

        public ImageSource DropDownIcon
        {
            get => (ImageSource)GetValue(DropDownIconProperty);
            set => SetValue(DropDownIconProperty, value);
        }

        public static readonly BindableProperty selectionModeProperty = BindableProperty.Create(
            propertyName: "selectionMode",
            returnType: typeof(PickerSelectionMode),
            declaringType: typeof(CustomPicker),
            defaultValue: PickerSelectionMode.Single
        );

        public PickerSelectionMode selectionMode
        {
            get => (PickerSelectionMode)GetValue(selectionModeProperty);
            set => SetValue(selectionModeProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            propertyName: "SelectedItem",
            returnType: typeof(string),
            declaringType: typeof(CustomPicker),
            defaultValue: null,
            propertyChanged: OnSelectedItemChanged
        );

        public string SelectedItem
        {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// A value of -1 means no selection. OnSelectedIndexChanged turns any index outside the
        /// item range into a null SelectedItem.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            propertyName: "SelectedIndex",
            returnType: typeof(int),
            declaringType: typeof(CustomPicker),
            defaultValue: -1,
            propertyChanged: OnSelectedIndexChanged
        );

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// No code in this class raises this event.
        /// </summary>
        public event EventHandler<object> SelectionChanged;

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TestCustomPicker picker = (TestCustomPicker)bindable;
            // The cast works for null, so clearing Text also clears the entry field.
            picker.EntryField.Text = (string)newValue;
        }

        private static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TestCustomPicker picker = (TestCustomPicker)bindable;
            // This sets the inherited VisualElement.IsEnabled, not the isEnabled bindable
            // property, so it does not call this handler again.
            picker.IsEnabled = (bool)newValue;

            // Optional: Update the appearance based on whether it's enabled or not
            if (!picker.IsEnabled)
            {
                // The disabled look is a fixed opaque grey. Re-enabling the control switches to a
                // transparent background rather than restoring an earlier colour.
                picker.Pickergrid.BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#595959");
            }
            else
            {
                picker.Pickergrid.Background = Colors.Transparent;
            }
        }

        private static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TestCustomPicker picker = (TestCustomPicker)bindable;
            picker.SelectedItem = (string)newValue;
        }

        private static void OnSelectedIndexChanged(BindableObject bindable, object oldValue, object newValue)
        {
            TestCustomPicker picker = (TestCustomPicker)bindable;
            picker.SelectedIndex = (int)newValue;

            // Cast<object> counts every item, whatever its type, and Count plus ElementAt each
            // enumerate the sequence. For example, with Items = "A","B","C", an index of 1 gives
            // "B", while an index of 3 or -1 sets SelectedItem to null.
            if (picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Cast<object>().Count())
                picker.SelectedItem = picker.Items.Cast<object>().ElementAt(picker.SelectedIndex)?.ToString();
            else picker.SelectedItem = null;
        }

        private void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e) { }


        private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
        {
            // A tap does nothing while the grid reports that it is disabled, so the list can
            // neither open nor close.
            if (!this.Pickergrid.IsEnabled) { return; }
            // The list's visibility is the only open/closed state, so each tap flips between
            // showing and hiding it.
            if (!this.CollectionView.IsVisible)
            {
                // The placeholder label is cleared, shown and moved only the first time it becomes
                // visible. Later taps leave it where it is.
                if (!this.PlaceholderLabel.IsVisible)
                {
                    this.PlaceholderLabel.Text = string.Empty;
                    this.PlaceholderLabel.IsVisible = true;
                    // Slides the label 10 units up over 250 ms. The returned task is not awaited,
                    // so the list opens while the animation is still running.
                    this.PlaceholderLabel.TranslateTo(0, -10, 250);
                }
                this.DisplayDropDownList();
            }
            else
            {
                this.HideDropDownList();
            }
        }

        private void DisplayDropDownList()
        {
            // Only iOS gets an explicit height. On other platforms HeightRequest is left as it was
            // and the list sizes itself.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                int labelHeight = 40; 
                // OfType<string> counts only string items, so a list holding other item types can
                // be given a smaller height than it needs.
                switch (Items.OfType<string>().Count())
                {
                    case 0:
                        this.CollectionView.HeightRequest = 0;
                        break;
                    case 1:
                        this.CollectionView.HeightRequest = labelHeight;
                        break;
                    case 2:
                        this.CollectionView.HeightRequest = 2 * labelHeight;
                        break;
                    case 3:
                        this.CollectionView.HeightRequest = 3 * labelHeight;
                        break;
                    default:
                        // The height is capped at four rows of 40, which is 160. For example, 2
                        // items give 80 and 7 items give 160, with the extra rows reached by
                        // scrolling.
                        this.CollectionView.HeightRequest = 4 * labelHeight;
                        break;
                }
            }

            // Reassigning ItemsSource each time the list opens picks up an Items value set after
            // construction. The constructor only bound the default empty sequence.
            this.CollectionView.ItemsSource = this.Items;
            this.CollectionView.IsVisible = true;
        }

        private void HideDropDownList()
        {
            // Only hides the list. The placeholder label stays shown and moved, and no selection
            // is changed.
            this.CollectionView.IsVisible = false;
        }
    }
}
