/*
 * Implements a date field made of an entry, a floating placeholder label and a date picker, with
 * bindable properties for the host page. Text flows both ways. Setting the Text property writes
 * the entry's text, and any change to the entry's text runs its TextChanged handler, which writes
 * Text back and raises this control's TextChanged event. A date chosen in the picker is formatted
 * into the entry, so picked dates travel out along the same path. Focus and text changes animate
 * the label and the entry, and hide the entry's own placeholder once text appears.
 */
namespace FieldSeeker.Controls;

public partial class CustomDatePicker : ContentView
{
    /// <summary>
    /// Raised after Text is updated from the entry; the second argument is the entry that changed,
    /// not the new text.
    /// </summary>
    public event EventHandler<object> TextChanged;
    public static readonly BindableProperty DatePickerisVisibleProperty =
        BindableProperty.Create("DatePickerIsVisible", typeof(bool), typeof(CustomDatePicker), default(bool),
            BindingMode.TwoWay);
    public bool DatePickerIsVisible { get { return (bool)GetValue(DatePickerisVisibleProperty); } set { SetValue(DatePickerisVisibleProperty, value); } }

    /// <summary>
    /// Two-way, so a bound source receives text that comes from the entry; OnTextChanged pushes
    /// each new value into the entry.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create("Text", typeof(string), typeof(CustomDatePicker), null,
            BindingMode.TwoWay, propertyChanged: OnTextChanged);
    public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    public static readonly BindableProperty KeyboardTypeProperty =
        BindableProperty.Create("KeyboardType", typeof(Keyboard), typeof(CustomDatePicker), Keyboard.Default,
            BindingMode.TwoWay);
    public Keyboard KeyboardType { get { return (Keyboard)GetValue(KeyboardTypeProperty); } set { SetValue(KeyboardTypeProperty, value); } }

    public static readonly BindableProperty BehaviorsProperty =
        BindableProperty.Create("Behaviors", typeof(List<Behavior<Entry>>), typeof(CustomDatePicker), new List<Behavior<Entry>>(),
            BindingMode.TwoWay);
    public List<Behavior<Entry>> Behaviors { get { return (List<Behavior<Entry>>)GetValue(BehaviorsProperty); } set { SetValue(BehaviorsProperty, value); } }
    public static readonly BindableProperty EntryFontColorProperty =
        BindableProperty.Create("EntryFontColor", typeof(Color), typeof(CustomDatePicker), null,
            BindingMode.TwoWay, propertyChanged: OnEntryFontColorChanged);
    static void OnEntryFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public Color EntryFontColor { get { return (Color)GetValue(EntryFontColorProperty); } set { SetValue(EntryFontColorProperty, value); } }
    public static readonly BindableProperty EntryFontSizeProperty =
        BindableProperty.Create("EntryFontSize", typeof(float), typeof(CustomDatePicker), default(float),
            BindingMode.TwoWay, propertyChanged: OnEntryFontSizeChanged);
    static void OnEntryFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public float EntryFontSize { get { return (float)GetValue(EntryFontSizeProperty); } set { SetValue(EntryFontSizeProperty, value); } }
    public static readonly BindableProperty isEnabledProperty =
        BindableProperty.Create("isEnabled", typeof(bool), typeof(CustomDatePicker), true,
            BindingMode.TwoWay);
    public bool isEnabled { get { return (bool)GetValue(isEnabledProperty); } set { SetValue(isEnabledProperty, value); } }
    public static readonly BindableProperty LabelFontColorProperty =
        BindableProperty.Create("LabelFontColor", typeof(Color), typeof(CustomDatePicker), null,
            BindingMode.TwoWay, propertyChanged: OnLabelFontColorChanged);
    static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public Color LabelFontColor { get { return (Color)GetValue(LabelFontColorProperty); } set { SetValue(LabelFontColorProperty, value); } }

    public static readonly BindableProperty LabelFontsizeProperty =
        BindableProperty.Create("LabelFontsize", typeof(float), typeof(CustomDatePicker), default(float),
            BindingMode.TwoWay, propertyChanged: OnLabelFontsizeChanged);
    static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }
    public float LabelFontsize { get { return (float)GetValue(LabelFontsizeProperty); } set { SetValue(LabelFontsizeProperty, value); } }
    /// <summary>
    /// Not bindable and stores nothing itself: the getter reads the label, and the setter writes
    /// the same text to both the label and the entry's placeholder.
    /// </summary>
    public string Placeholder
    {
        get => PlaceholderLabel.Text;
        set
        {
            PlaceholderLabel.Text = value;
            DateEntry.Placeholder = value;
        }
    }
    /// <summary>
    /// Runs only when Text really changes. Writing the entry raises its TextChanged, which sets
    /// Text to the same value, so the round trip stops there.
    /// </summary>
    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        ((CustomDatePicker)bindable).DateEntry.Text = (string)newValue;
    }

    public event EventHandler<Object> DateSelected;
    public CustomDatePicker()
    {
        // The named children are created here, so handlers can only be attached after this call.
        InitializeComponent();
        DateEntry.Focused += EntryField_Focused;
        DateEntry.Unfocused += EntryField_Unfocused;
        DateEntry.TextChanged += EntryField_TextChanged;
        DatePick.DateSelected += OnCustomDateSelected;
    }

    private void EntryField_Focused(object sender, FocusEventArgs e)
    {
        // Disabling the entry on focus stops direct text input, leaving the date picker to supply
        // the text.
        DateEntry.IsEnabled = false;
        // Animations take 250 ms and are not awaited: the label moves to its resting offset and
        // the entry rises by 5 units.
        PlaceholderLabel.TranslateTo(0,0, 250); 
        DateEntry.TranslateTo(0, -5, 250);
    }

    private void EntryField_Unfocused(object sender, FocusEventArgs e)
    {
        // With no text, the label snaps back without animation and the entry's placeholder takes
        // the label's color again, undoing the transparent color set in EntryField_TextChanged.
        if (String.IsNullOrEmpty(DateEntry.Text))
        {
            PlaceholderLabel.TranslationY = 0;
            DateEntry.PlaceholderColor = PlaceholderLabel.TextColor;
        }
    }
    private void EntryField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The reveal runs once; after the label is shown, later text changes skip this block.
        if (PlaceholderLabel.IsVisible != true)
        {
            PlaceholderLabel.IsVisible = true;
            PlaceholderLabel.TranslateTo(0, 0, 250); 
            // A fully transparent color hides the entry's own placeholder so it does not overlap
            // the label.
            DateEntry.PlaceholderColor = Color.FromRgba(0, 0, 0, 0);
            DateEntry.TranslateTo(0, -5, 250);
        }
        Entry entry = sender as Entry;
        // The sender is the entry this handler is attached to; its text is copied back into the
        // bindable Text.
        Text = entry.Text;
        TextChanged?.Invoke(this, sender);
    }

    void OnCustomDateSelected(object sender, DateChangedEventArgs e)
    {
        DatePicker selectedDate = sender as DatePicker;
        // The format gives a two-digit day and month and a four-digit year, separated by hyphens;
        // a null Date sets the text to null. Setting the text then flows through
        // EntryField_TextChanged to Text and the TextChanged event.
        DateEntry.Text = selectedDate.Date?.ToString("dd-MM-yyyy");
        // Disables the entry again, as focusing does, so the picked value cannot be edited by
        // hand.
        DateEntry.IsEnabled = false;
    }
}
