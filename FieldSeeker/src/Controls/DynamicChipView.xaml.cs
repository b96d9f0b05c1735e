/*
 * A chip control whose bindable text and enabled flag are pushed into named XAML elements by
 * static property-changed callbacks. ChipText is copied into chipLabel, and IsChipEnabled sets
 * chipFrame's opacity. The cancel label is exposed read-only through CancelLabel.
 */
namespace FieldSeeker.Controls;

using System;

using Microsoft.Maui;

public partial class DynamicChipView : ContentView
{
    /// <summary>
    /// The callback runs only when the value changes, so the empty default is never copied into
    /// chipLabel.
    /// </summary>
    public static readonly BindableProperty ChipTextProperty =
        BindableProperty.Create(nameof(ChipText), typeof(string), typeof(DynamicChipView), string.Empty,
        propertyChanged: OnChipTextChanged);
    public static readonly BindableProperty IsChipEnabledProperty =
        BindableProperty.Create(nameof(IsChipEnabled), typeof(bool), typeof(DynamicChipView), true,
        propertyChanged:OnIsChipEnabledChanged);

    public string ChipText
    {
        get => (string)GetValue(ChipTextProperty);
        set => SetValue(ChipTextProperty, value);

    }

    public bool IsChipEnabled
    {
        get =>(bool)GetValue(IsChipEnabledProperty);
        set=> SetValue(IsChipEnabledProperty, value);
    }

    public Label CancelLabel => cancelLabel;

    public DynamicChipView()
    {
        InitializeComponent();
    }

    private static void OnChipTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is DynamicChipView chipView)
        {
            chipView.chipLabel.Text = newValue as string;
        }
    }

    private static void OnIsChipEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if( bindable is DynamicChipView chipView)
        {
            bool isEnabled = (bool)newValue;
            // Enabled gives full opacity and disabled dims the frame to half; only its look
            // changes here.
            chipView.chipFrame.Opacity = isEnabled ? 1.0 : 0.5;
        }
    }

    void OnCancelTapped(object sender, EventArgs e)
    {
    }
}
