/*
 * Wraps a MAUI TimePicker, created in code and placed in a layout declared in XAML, behind
 * bindable properties. Setting Time pushes the value into the inner picker through TimeChanged.
 * When the user picks a time, TimePick_PropertyChanged writes it back to Time, and the echo stops
 * because a bindable property raises its change callback only when the value differs. The
 * isEnabled property switches the picker on or off and restyles the text and frame colours.
 */
using System.CodeDom.Compiler;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Graphics.Platform;

namespace FieldSeeker.Controls;

public partial class CustomTimePick : ContentView
{
    public readonly TimePicker _timePicker;
    public static readonly BindableProperty DateProperty = BindableProperty.Create("Time", typeof(TimeSpan), typeof(CustomDatePick), default(TimeSpan), BindingMode.TwoWay, null, TimeChanged);
    public static readonly BindableProperty isEnabledProperty = BindableProperty.Create("isEnabled", typeof(bool), typeof(CustomTimePicker), true, BindingMode.OneWay, null, OnEnableChanged);
    public static readonly BindableProperty TimePickerFontColorProperty =
              BindableProperty.Create(nameof(TimePickerFontColor), typeof(Color), typeof(CustomTimePick), null, BindingMode.OneWay, propertyChanged: TimePickerFontColorChanged);

    public event EventHandler<object> OnTimePropertyChanged;
    public CustomTimePick()
    {

        InitializeComponent();
        // InitializeComponent must run first, because TimeStackLayout is created by the XAML and
        // is null before that.
        _timePicker = new TimePicker();
        TimeStackLayout.Add(_timePicker);
        _timePicker.PropertyChanged += TimePick_PropertyChanged;
    }

    /// <summary>
    /// Uses a soft cast and a type test, so any other bindable or a non-TimeSpan value is ignored
    /// instead of throwing.
    /// </summary>
    private static void TimeChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var timePick = bindable as CustomTimePick;
        if (timePick is not null)
            if (newValue is TimeSpan)
            {
                var time = (TimeSpan)newValue;
                timePick._timePicker.Time = time;
            }
    }

    public bool isEnabled
    {
        get { return (bool)GetValue(isEnabledProperty); }
        set { SetValue(isEnabledProperty, value); }
    }

    public string FormatValue
    {
        get { return _timePicker.Format; }
        set { _timePicker.Format = value; }
    }
    public TimeSpan Time
    {
        get { return (TimeSpan)GetValue(DateProperty); }
        set { SetValue(DateProperty, value); }
    }

    public string PlaceholdervValue
    {
        get { return PlaceholderLabel.Text; }
        set { PlaceholderLabel.Text = value; }
    }

    static void TimePickerFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Color TimePickerFontColor
    {
        get { return (Color)GetValue(TimePickerFontColorProperty); }
        set { SetValue(TimePickerFontColorProperty, value); }
    }

    /// <summary>
    /// Reacts to every property change on the inner picker, but copies the value only when the time
    /// itself changed.
    /// </summary>
    private void TimePick_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == TimePicker.TimeProperty.PropertyName)
        {
            // Time is read through .Value, so a null time on the picker throws
            // InvalidOperationException here.
            Time = _timePicker.Time.Value;
        }

        // Raised for every picker property change, not only time changes, and passes the original
        // PropertyChangedEventArgs as the payload.
        OnTimePropertyChanged?.Invoke(this, e);
    }


    static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
         // A hard cast, unlike TimeChanged, so this throws if the property is set on any other
         // type.
         var CustomTimePicker = (CustomTimePick)bindable;
        CustomTimePicker._timePicker.IsEnabled = (bool)newValue;
        CustomTimePicker.IsEnabled = (bool)newValue;
        CustomTimePicker.TimeFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#DEDEDE"), Color.FromArgb("#DEDEDE"));

        if (!CustomTimePicker.IsEnabled)
        {
            CustomTimePicker.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
            CustomTimePicker._timePicker.TextColor = Color.FromArgb("#AEAEAE");
            CustomTimePicker.TimeFrame.Background = Color.FromArgb("#DEDEDE");
        }
        else
        {
            CustomTimePicker._timePicker.SetAppThemeColor(TimePicker.TextColorProperty, Color.FromArgb("#000000"), Color.FromArgb("#ffffff"));
            // The background is picked from the theme at this moment, so it does not follow a
            // later theme switch. The text colour set just above does follow theme switches.
            CustomTimePicker.TimeFrame.Background = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;

        }


    }
}
