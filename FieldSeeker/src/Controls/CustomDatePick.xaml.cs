/*
 * Wraps an inner DatePicker (DatePick) with a placeholder label and a frame (Dateframe) to make a
 * reusable date field. Plain properties pass values straight through to the inner picker and
 * label, while bindable properties hold the enable state and a font color. When the inner picker
 * reports a selection, the control raises OnDateSelect with itself as sender. Changing isEnabled
 * restyles the frame, label and picker text for the enabled or disabled look.
 */
namespace FieldSeeker.Controls;

public partial class CustomDatePick : ContentView
{

    /// <summary>
    /// Registered under the name "DateValue", but the DateValue property below reads and writes the
    /// inner picker directly, not this bindable value.
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(
                                                                                                                                              propertyName: "DateValue",
                                                                                                                                              returnType: typeof(DateTime),
                                                                                                                                              declaringType: typeof(CustomDatePick),
                                                                                                                                              defaultValue: new DateTime(),
                                                                                                                                              propertyChanged: DateChanged
                                                                                                                                              );

    /// <summary>
    /// Raised with this control as sender and the inner picker's DateChangedEventArgs as the event
    /// object.
    /// </summary>
    public event EventHandler<object> OnDateSelect;

    /// <summary>
    /// Defaults to true, and the callback runs only when the value changes, so no restyling happens
    /// until isEnabled is first set to a different value.
    /// </summary>
    public static readonly BindableProperty isEnabledProperty = BindableProperty.Create(
                                                                                                                                        propertyName: "isEnabled",
                                                                                                                                        returnType: typeof(bool),
                                                                                                                                        declaringType: typeof(CustomDatePick),
                                                                                                                                        defaultValue: true,
                                                                                                                                        propertyChanged: OnEnableChanged
                                                                                                                                        );
    public bool isEnabled
    {
        set => SetValue( isEnabledProperty, value );
        get => (bool)GetValue( isEnabledProperty );
    }

    private static void DateChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public static readonly BindableProperty DatePickerFontColorProperty = BindableProperty.Create(
                                                                                                                                                  propertyName: "DatePickerFontColor",
                                                                                                                                                  returnType: typeof(Color),
                                                                                                                                                  declaringType: typeof(CustomDatePick),
                                                                                                                                                  defaultValue: null,
                                                                                                                                                  propertyChanged: DatePickerFontColorChanged
                                                                                                                                                  );

    private static void DatePickerFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {

    }

    public Color DatePickerFontColor
    {
        set => SetValue( DatePickerFontColorProperty, value );
        get => (Color)GetValue( DatePickerFontColorProperty );
    }

    /// <summary>
    /// Passes the format string straight to the inner picker, so the inner picker's formatting
    /// rules apply.
    /// </summary>
    public string FormatValue
    {
        get => DatePick.Format;
          
        set => DatePick.Format = value;
    }

    public DateTime MinimumDateValue
    {
        // The inner MinimumDate is nullable, so reading this throws if the picker holds no minimum
        // date.
        get => DatePick.MinimumDate.Value;
        set => DatePick.MinimumDate = value;
    }

    public DateTime DateValue
    {
        // Reading this throws if the inner picker's Date is null.
        get => DatePick.Date.Value;
        set => DatePick.Date = value;
    }

    /// <summary>
    /// Backs the placeholder text shown by PlaceholderLabel.
    /// </summary>
    public string PlaceholdervValue
    {
        get => PlaceholderLabel.Text;
        set => PlaceholderLabel.Text = value;
    }

    public CustomDatePick()
    {
        InitializeComponent();
    }

    private void DatePick_DateSelected(object sender, DateChangedEventArgs e)
    {
        // Re-raises the inner picker's selection so consumers subscribe to this control rather
        // than to DatePick.
        OnDateSelect?.Invoke(this, e);
    }

    private static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // The cast holds because this property is declared on CustomDatePick.
        var control = (CustomDatePick)bindable;
        control.DatePick.IsEnabled = (bool)newValue;
        // Sets the base VisualElement.IsEnabled too, which is separate from the lowercase
        // isEnabled bindable property; the branch below reads this freshly set value.
        control.IsEnabled = (bool)newValue;
        // Gives the frame the same gray background in both light and dark themes, whatever the new
        // state.
        control.Dateframe.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#DEDEDE"), Color.FromArgb("#DEDEDE"));

        
        if(!control.IsEnabled)
        {
            // Disabled look: gray placeholder, gray date text and a gray frame.
            control.PlaceholderLabel.TextColor= Color.FromArgb("#AEAEAE");
            control.DatePick.TextColor = Color.FromArgb("#AEAEAE");
            control.Dateframe.Background = Color.FromArgb("#DEDEDE");
        }
        else
        {
            // Enabled text follows the app theme: black in light mode, white in dark mode.
            control.DatePick.SetAppThemeColor(DatePicker.TextColorProperty, Color.FromArgb( "#000000" ), Color.FromArgb( "#ffffff" ));
            // Picks the frame background once from the theme active at this moment. Unlike
            // SetAppThemeColor, it does not change if the theme switches later.
            control.Dateframe.Background = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;
            
        }
    }


}
