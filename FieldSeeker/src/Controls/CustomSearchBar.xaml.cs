/*
 * Wraps a search control from the XAML layout in a reusable view. Its text, placeholder and
 * colours pass straight through to that inner control. Its completion and text-change
 * notifications are re-raised as this view's own events, with the view as sender, so consumers
 * never touch the inner control.
 */
using Microsoft.Maui.Controls;

namespace FieldSeeker.Controls;

public partial class CustomSearchBar : ContentView
{
    /// <summary>
    /// Raised when entry in the inner control is completed; handlers receive this view as sender.
    /// </summary>
    public event EventHandler<EventArgs> SearchButtonPressed;
    public event EventHandler<TextChangedEventArgs> TextChanged;

    public CustomSearchBar()
    {
        InitializeComponent();

        // Attach event handler for the Completed event
        SearchBarControl.Completed += OnEntryCompleted;

        // Initialize properties based on app theme
        if (Application.Current.RequestedTheme == AppTheme.Dark)
            EntryFontColor = Colors.White;
        else
            EntryFontColor = Colors.Black;
    }

    private void OnEntryCompleted(object sender, EventArgs e)
    {
        OnSearchButtonPressed(sender, e);
    }

    private void OnSearchButtonPressed(object sender, EventArgs e)
    {
        // Raise event when search button is pressed
        SearchButtonPressed?.Invoke(this, e);
    }

    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Raise event when text is changed
        TextChanged?.Invoke(this, e);
    }
    public string Placeholder
    {
        get => SearchBarControl.Placeholder;
        set => SearchBarControl.Placeholder = value;
    }

    public string Text
    {
        get => SearchBarControl.Text;
        set => SearchBarControl.Text = value;
    }

    /// <summary>
    /// Reads and writes the inner control's background, not this view's own, so only the search
    /// field is coloured.
    /// </summary>
    public Color BackgroundColor
    {
        get => SearchBarControl.BackgroundColor;
        set => SearchBarControl.BackgroundColor = value;
    }

    public Color PlaceholderColor
    {
        get => SearchBarControl.PlaceholderColor;
        set => SearchBarControl.PlaceholderColor = value;
    }

    public Color TextColor
    {
        get => SearchBarControl.TextColor;
        set => SearchBarControl.TextColor = value;
    }

    public static readonly BindableProperty EntryFontColorProperty =
        BindableProperty.Create(nameof(EntryFontColor), typeof(Microsoft.Maui.Graphics.Color), typeof(CustomEntryField), defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnEntryFontColorChanged);

    private static void OnEntryFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {

    }

    /// <summary>
    /// Held in the bindable-property store, two-way by default, rather than passed in code to the
    /// inner control.
    /// </summary>
    public Microsoft.Maui.Graphics.Color EntryFontColor
    {
        get { return (Microsoft.Maui.Graphics.Color)GetValue(EntryFontColorProperty); }
        set { SetValue(EntryFontColorProperty, value); }
    }
}
