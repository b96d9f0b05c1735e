/*
 * Shows a label whose text follows a bindable property, pushed to the label by a change callback.
 */
namespace FieldSeeker.Controls;

public partial class ActivityLoader : ContentView
{
    /// <summary>
    /// Fires only when the value actually changes, so the default never reaches the label this way.
    /// </summary>
    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue) =>
        ((ActivityLoader)bindable).LoaderLabel.Text = (string)newValue;

    public string LoaderText
    {
        get { return (string)GetValue(LoaderTextProperty); }
        set { SetValue(LoaderTextProperty, value); }
    }
    public static readonly BindableProperty LoaderTextProperty =
        BindableProperty.Create(
            nameof(LoaderText), typeof(string), typeof(ActivityLoader),
            "Processing...", BindingMode.OneWay, null, OnTextChanged);

    public ActivityLoader()
    {
        InitializeComponent();
        // Matches the property's default, which the callback never delivers.
        LoaderLabel.Text = "Processing...";
    }
}
