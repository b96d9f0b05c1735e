/*
 * Wraps an Entry (TimeEntry) and a floating label (PlaceholderLabel), both built by
 * InitializeComponent, behind bindable properties. Text syncs in both directions: setting Text
 * copies it into the entry through OnTextChanged, and typing in the entry writes Text back and
 * raises this control's TextChanged event. The loop ends because writing an unchanged value to a
 * BindableProperty does not fire its propertyChanged callback. Focus and the first text change
 * animate the label and entry into a floated layout; losing focus with empty text resets the
 * label.
 */
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls.Shapes;

namespace FieldSeeker.Controls;

public partial class CustomTimePicker : ContentView
{
    /// <summary>
    /// Two-way by default, so a bound view-model receives what the user types. OnTextChanged pushes
    /// each new value into TimeEntry.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(CustomTimePicker),
            defaultValue: default(string),
            propertyChanged: OnTextChanged,
            defaultBindingMode: BindingMode.TwoWay);

    public static readonly BindableProperty KeyboardTypeProperty =
    BindableProperty.Create(
        nameof(KeyboardType),
        typeof(Keyboard),
        typeof(CustomTimePicker),
        Microsoft.Maui.Keyboard.Default,
        BindingMode.TwoWay           
        );

    /// <summary>
    /// The defaultValueCreator gives each instance its own list, so controls never share one
    /// mutable default list.
    /// </summary>
    public static readonly BindableProperty BehaviorsProperty =
        BindableProperty.Create(
            nameof(Behaviors),
            typeof(List<Behavior<Entry>>),
            typeof(CustomTimePicker),
            null,
            BindingMode.TwoWay,
            defaultValueCreator: bindable => new List<Behavior<Entry>>()
        );

    public CustomTimePicker()
    {
        // Handlers are attached after InitializeComponent because TimeEntry only exists once the
        // XAML is loaded.
        InitializeComponent();
        TimeEntry.Focused += EntryField_Focused;
        TimeEntry.Unfocused += EntryField_Unfocused;
        TimeEntry.TextChanged += EntryField_TextChanged;
    }

    /// <summary>
    /// Raised after every entry text change, with the inner Entry as the argument rather than the
    /// TextChangedEventArgs.
    /// </summary>
    public event EventHandler<object> TextChanged;

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Keyboard KeyboardType
    {
        get => (Keyboard)GetValue(KeyboardTypeProperty);
        set => SetValue(KeyboardTypeProperty, value);
    }

    public List<Behavior<Entry>> Behaviors
    {
        get => (List<Behavior<Entry>>)GetValue(BehaviorsProperty);
        set => SetValue(BehaviorsProperty, value);
    }

    public static readonly BindableProperty EntryFontColorProperty =
    BindableProperty.Create(
        nameof(EntryFontColor),
        typeof(Microsoft.Maui.Graphics.Color),
        typeof(CustomTimePicker),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnEntryFontColorChanged);

    private static void OnEntryFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {                      
    }

    public Microsoft.Maui.Graphics.Color EntryFontColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(EntryFontColorProperty);

        set => SetValue(EntryFontColorProperty, value);        
    }


    /// <summary>
    /// The default is cast to float because BindableProperty.Create needs the default to match the
    /// declared float type; a double literal would be rejected.
    /// </summary>
    public static readonly BindableProperty EntryFontSizeProperty =
        BindableProperty.Create(
            nameof(EntryFontSize),
            typeof(float),
            typeof(CustomTimePicker),
            defaultValue: (float)0.0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnEntryFontSizeChanged);

    private static void OnEntryFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float EntryFontSize
    {
        get => (float)GetValue(EntryFontSizeProperty);

        set => SetValue(EntryFontSizeProperty, value);
    }

    public static readonly BindableProperty isEnabledProperty =
       BindableProperty.Create(
           nameof(isEnabled),
           typeof(bool),
           typeof(CustomTimePicker),
           defaultValue: true,
           defaultBindingMode: BindingMode.TwoWay);

    public bool isEnabled
    {
        get => (bool)GetValue(isEnabledProperty);
        set => SetValue(isEnabledProperty, value);
    }

    public static readonly BindableProperty LabelFontColorProperty =
    BindableProperty.Create(
        nameof(LabelFontColor),
        typeof(Microsoft.Maui.Graphics.Color),
        typeof(CustomTimePicker),
        defaultValue: null,
        defaultBindingMode: BindingMode.TwoWay,
        propertyChanged: OnLabelFontColorChanged);

    private static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Microsoft.Maui.Graphics.Color LabelFontColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(LabelFontColorProperty);

        set => SetValue(LabelFontColorProperty, value);
    }

    public static readonly BindableProperty LabelFontsizeProperty =
        BindableProperty.Create(
            nameof(LabelFontsize),
            typeof(float),
            typeof(CustomTimePicker),
            defaultValue: (float)0.0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnLabelFontsizeChanged);

    private static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float LabelFontsize
    {
        get => (float)GetValue(LabelFontsizeProperty);

        set => SetValue(LabelFontsizeProperty, value);
    }

    /// <summary>
    /// Not a bindable property, so it cannot be data-bound. The value lives on PlaceholderLabel,
    /// and the getter reads it from there.
    /// </summary>
    public string Placeholder
    {
        get => PlaceholderLabel.Text;

        set
        {
            PlaceholderLabel.Text = value; // Set the label's text
            TimeEntry.Placeholder = value; // Set the entry's placeholder            
        }
    }

    private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var customEntry = (CustomTimePicker)bindable;
        // If newValue equals the entry's current text, the entry raises no TextChanged, which
        // stops the Text/entry round trip.
        customEntry.TimeEntry.Text = (string)newValue;
    }

    private void EntryField_Focused(object sender, FocusEventArgs e)
    {
        TimeEntry.IsEnabled = false;
        // Both animations run for 250 ms: the label returns to its resting offset and the entry
        // moves up 5 units.
        PlaceholderLabel.TranslateTo(0, 0, 250);

        TimeEntry.TranslateTo(0, -5, 250);
    }

    private void EntryField_Unfocused(object sender, FocusEventArgs e)
    {
        // Only an empty entry resets, restoring the placeholder colour that EntryField_TextChanged
        // made transparent. Non-empty text keeps the floated layout.
        if (string.IsNullOrEmpty(TimeEntry.Text))
        {
            PlaceholderLabel.TranslationY = 0;
            TimeEntry.PlaceholderColor = PlaceholderLabel.TextColor;

        }
    }

    private void EntryField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The float-up setup runs only while the label is hidden. Nothing here hides it again, so
        // later text changes skip this block.
        if (!PlaceholderLabel.IsVisible)
        {
            PlaceholderLabel.IsVisible = true;

            PlaceholderLabel.TranslateTo(0, 0, 250);

            // Alpha 0 makes the entry's own placeholder invisible, so it does not duplicate the
            // now-visible label.
            TimeEntry.PlaceholderColor = Microsoft.Maui.Graphics.Color.FromRgba(0, 0, 0, 0);
            TimeEntry.TranslateTo(0, -5, 250);                        
        }

        var entry = sender as Entry;
        // Copies the typed text into the bindable Text property, which updates any two-way
        // binding.
        Text = entry.Text;
        TextChanged?.Invoke(this, sender);
    }
    private void OnCustomDateSelected(object sender, DateChangedEventArgs e)
    {
        var datePicker = sender as DatePicker;
        // Formats as a two-digit day, two-digit month and four-digit year joined by hyphens. A
        // null Date gives null text. Setting the entry's text also runs EntryField_TextChanged,
        // which updates Text.
        TimeEntry.Text = datePicker.Date?.ToString("dd-MM-yyyy");
        TimeEntry.IsEnabled = false;
    }
}
