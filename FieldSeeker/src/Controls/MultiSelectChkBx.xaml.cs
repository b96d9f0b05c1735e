/*
 * A labelled checkbox view that stores its checked state in a bindable flag and raises
 * CheckChanged, carrying the inner checkbox, whenever that box toggles.
 */
namespace FieldSeeker.Controls;

public partial class MultiSelectChkBx : ContentView
{
    public static readonly BindableProperty LabelTextProperty =
        BindableProperty.Create(nameof(LabelText), typeof(string), typeof(MultiSelectChkBx));

    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    public static readonly BindableProperty isCheckValueProperty =
        BindableProperty.Create(nameof(isCheckValue), typeof(bool), typeof(MultiSelectChkBx));

    public bool isCheckValue
    {
        get => (bool)GetValue(isCheckValueProperty);
        set => SetValue(isCheckValueProperty, value);
    }

    public MultiSelectChkBx(string lbltext)
    {
        InitializeComponent();
        LabelText = lbltext;
        LblValue.Text = LabelText;
    }

    public event EventHandler<object>? CheckChanged;

    private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        // Flips the flag on every change instead of reading e.Value, so it matches the box only
        // while both start equal.
        isCheckValue = !isCheckValue;
        // This control is the event sender; the inner checkbox is the argument.
        CheckChanged?.Invoke(this, sender);
    }
}
