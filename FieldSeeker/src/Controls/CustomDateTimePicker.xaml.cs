/*
 * A date and optional time picker shows a placeholder frame until tapped, then swaps in the inner
 * date and time pickers. Inner picker events are forwarded as the OnDateSelect,
 * OnTimePropertyChanged and OnFrameTapped events. The isEnabled bindable property greys out or
 * re-themes both pickers and their frames. It also clears or sets IsDatePickerFocused, which
 * decides whether date selections are forwarded.
 */
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Controls;

public partial class CustomDateTimePicker : ContentView
{
    /// <summary>
    /// The property is registered as "DateValue", but the DateValue CLR property below reads and
    /// writes the inner DatePick directly rather than going through GetValue.
    /// </summary>
    public static readonly BindableProperty DateProperty = BindableProperty.Create(
        "DateValue",
        typeof(DateTime),
        typeof(CustomDateTimePicker),
        default(DateTime),
        BindingMode.TwoWay,
        propertyChanged: DateChanged);

    /// <summary>
    /// Changing this runs OnEnableChanged, which restyles the inner controls as well as enabling or
    /// disabling DateTimeGrid.
    /// </summary>
    public static readonly BindableProperty isEnabledProperty = BindableProperty.Create(
       "isEnabled",
       typeof(bool),
       typeof(CustomDateTimePicker),
       true,
       BindingMode.TwoWay,
       propertyChanged: OnEnableChanged);


    public static readonly BindableProperty DatePickerFontColorProperty = BindableProperty.Create(
        "DatePickerFontColor",
        typeof(Microsoft.Maui.Graphics.Color),
        typeof(CustomDateTimePicker),
        null,
        BindingMode.TwoWay,
        propertyChanged: DatePickerFontColorChanged);



    /// <summary>
    /// Set true only by the time picker's focus handler, and never set back to false in this class.
    /// </summary>
    public bool IsTimePickerFocused;

    /// <summary>
    /// Starts true, so date selections are forwarded before the picker is ever focused;
    /// OnEnableChanged sets it false on disable and true on enable.
    /// </summary>
    public bool IsDatePickerFocused = true;

    /// <summary>
    /// When ShowtimeFrame is false, the time frame keeps whatever visibility the XAML gives it.
    /// </summary>
    public CustomDateTimePicker(bool ShowtimeFrame = false)
    {
        InitializeComponent();
        if (ShowtimeFrame)
        {
            TimeFrame.IsVisible = true;
        }
    }

    public event EventHandler<object> OnFrameTapped;

    public event EventHandler<object> OnDateSelect;

    public event EventHandler<object> OnTimePropertyChanged;

    public bool isEnabled
    {
        get => (bool)GetValue(isEnabledProperty);
        set => SetValue(isEnabledProperty, value);
    }

    private static void DateChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    private static void DatePickerFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Microsoft.Maui.Graphics.Color DatePickerFontColor
    {
        get => (Microsoft.Maui.Graphics.Color)GetValue(DatePickerFontColorProperty);
        set => SetValue(DatePickerFontColorProperty, value);
    }

    public string FormatValue
    {
        get => DatePick.Format;
        set
        {
            DatePick.Format = value;
        }
    }

    public DateTime MinimumDateValue
    {
        // Nullable.Value throws InvalidOperationException if the inner picker has no minimum date.
        get => DatePick.MinimumDate.Value;
        set
        {
            DatePick.MinimumDate = value;
        }
    }

    public DateTime DateValue
    {
        // Nullable.Value throws if the inner picker's Date is null; the same holds for TimeValue
        // below.
        get => DatePick.Date.Value;
        set
        {
            DatePick.Date = value;
        }
    }

    public TimeSpan TimeValue
    {
        get => TimePick.Time.Value;
        set
        {
            TimePick.Time = value;
        }
    }

    public string PlaceholdervValue
    {
        get => PlaceholderLabel.Text;
        set
        {
            // A null value is ignored, and both labels keep their previous text.
            if (value != null)
            {
                PlaceholderLabel.Text = value;
                // The date label gets the placeholder too, so the placeholder text shows there
                // until a date is shown.
                DateLabel.Text = value;
            }
        }
    }


    public bool IsDateTimeGridVisible
    {
        get => DateTimeGrid.IsVisible;
        set => DateTimeGrid.IsVisible = value;
    }

    public bool IsDateLabelFrameVisible
    {
        get => DateLabelFrame.IsVisible;
        set => DateLabelFrame.IsVisible = value;
    }

    public bool IsTimeFrameVisible
    {
        get => TimeFrame.IsVisible;
        set => TimeFrame.IsVisible = value;
    }



    private void DatePick_DateSelected(object sender, DateChangedEventArgs e)
    {
        // A selection is forwarded only while IsDatePickerFocused is true. It is false after the
        // control is disabled, until it is re-enabled or the date picker gets focus.
        if (IsDatePickerFocused)
        {
            var args = e;
            OnDateSelect?.Invoke(this, args);
        }
    }

    private void TimePick_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        var datePicker = (TimePicker)sender;
        // TimeValue is written back only for changes to the Time property after the time picker
        // has had focus.
        if (IsTimePickerFocused && e.PropertyName == TimePicker.TimeProperty.PropertyName)
        {
            TimeValue = datePicker.Time.Value;
        }

        // This event fires for every property change on the time picker, not only for Time
        // changes.
        OnTimePropertyChanged?.Invoke(this, e);

    }

    private static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var view = (CustomDateTimePicker)bindable;
        view.DateTimeGrid.IsEnabled = (bool)newValue;

        // Both frames get the same fixed hex colour for light and dark themes. The branches below
        // then override their Background.
        view.Dateframe.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#DEDEDE"), Color.FromArgb("#DEDEDE"));

        view.TimeFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#DEDEDE"), Color.FromArgb("#DEDEDE"));

        if ((bool)newValue == false)
        {
            view.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
            view.DatePick.TextColor = Color.FromArgb("#AEAEAE");
            view.Dateframe.Background = Color.FromArgb("#DEDEDE");
            view.DateLabelFrame.Background = Color.FromArgb("#DEDEDE");
            view.IsDatePickerFocused = false;

            view.TimePick.TextColor = Color.FromArgb("#AEAEAE");
            view.TimeFrame.Background = Color.FromArgb("#DEDEDE");
        }
        else
        {

            view.DatePick.SetAppThemeColor(DatePicker.TextColorProperty, Color.FromArgb("#000000"), Color.FromArgb("#ffffff"));
            // The colour is chosen from the theme at the time this runs and does not follow later
            // theme changes, unlike the text colours set through SetAppThemeColor.
            view.Dateframe.Background = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;
            view.DateLabelFrame.Background = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;
            view.IsDatePickerFocused = true;

            view.TimePick.SetAppThemeColor(Microsoft.Maui.Controls.TimePicker.TextColorProperty, Color.FromArgb("#000000"), Color.FromArgb("#ffffff"));
            view.TimeFrame.Background = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;

            // In dark theme, the placeholder colour is left as it was, including a colour set by
            // an earlier disable.
            if (Application.Current.RequestedTheme != AppTheme.Dark)
            {
                view.PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            }
        }
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The tap swaps the label frame for the picker grid only when DateLabelFrame is enabled.
        // OnFrameTapped fires either way, with the current DateValue.
        if (DateLabelFrame.IsEnabled)
        {
            IsDateTimeGridVisible = true;
            IsDateLabelFrameVisible = false;
        }
        OnFrameTapped?.Invoke(this, this.DateValue);
    }

    private void OnTimePickerFocused(object sender, FocusEventArgs e)
    {
        IsTimePickerFocused = true;
    }

    private void OnDatePickerFocused(object sender, FocusEventArgs e)
    {
        IsDatePickerFocused = true;
    }
}
