/*
 * A reusable MAUI input view that wraps an Entry in a bordered frame and shows a floating label
 * above it while the field has focus or holds text. The bindable Text property and the inner Entry
 * are kept in step in both directions: typing copies the text out to Text, and setting Text writes
 * it back into the Entry. When the keyboard is Numeric, OnTextChanged also checks the value. The
 * focus handlers and the entry's text-changed handler switch between the inline placeholder and
 * the floating label. isEnabled drives the view's enabled state and its theme colours.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Shapes;
using System.Text.RegularExpressions;

namespace FieldSeeker.Controls;
[System.Diagnostics.CodeAnalysis.SuppressMessage("Performance", "CA1822:Mark members as static", Justification = "Binding Context")]
public partial class CustomEntryField : ContentView
{
    /// <summary>
    /// Font sizes start at 12, and colours are picked once from the theme active at construction.
    /// Later theme switches do not change them here; only OnEnableChanged recolours.
    /// </summary>
    public CustomEntryField()
	{
		InitializeComponent();

        // The focus handlers are hooked up in code here, so the floating-label behaviour works for
        // every instance.
        EntryField.Focused += EntryField_Focused;
        EntryField.Unfocused += EntryField_Unfocused;

        LabelFontsize = 12f;
        EntryFontSize = 12f;

        if (Application.Current.RequestedTheme == AppTheme.Dark)
        {
            EntryFontColor = Color.FromArgb("#ffffff");
            LabelFontColor = Color.FromArgb("#ffffff");
            // The label and the inline placeholder get the same colour, so the unfocused handler
            // can later restore the placeholder from PlaceholderLabel.TextColor.
            PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
            EntryField.PlaceholderColor = Color.FromArgb("#ffffff");
        }
        else
        {
            EntryFontColor = Color.FromArgb("#000000");
            LabelFontColor = Color.FromArgb("#000000");
            PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            EntryField.PlaceholderColor = Color.FromArgb("#000000");
        }
    }

    /// <summary>
    /// The binding mode is two-way, so text typed into the inner Entry flows back to the bound
    /// source through EntryField_TextChanged.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create
        (nameof(Text), typeof(string), typeof(CustomEntryField), default(string), BindingMode.TwoWay, propertyChanged: OnTextChanged);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    /// <summary>
    /// The default is 100 characters unless a value is bound or set.
    /// </summary>
    public static readonly BindableProperty MaxlengthProperty = BindableProperty.Create
       (nameof(Maxlength), typeof(int), typeof(CustomEntryField), 100, BindingMode.TwoWay);

    public int Maxlength
    {
        get { return (int)GetValue(MaxlengthProperty); }
        set { SetValue(MaxlengthProperty, value); }
    }

    /// <summary>
    /// This is a plain pass-through to the inner Entry, not a bindable property. OnTextChanged
    /// reads EntryField.Keyboard directly to decide whether to validate.
    /// </summary>
    public Microsoft.Maui.Keyboard KeyboardType
    {
        get { return EntryField.Keyboard; }
        set { EntryField.Keyboard = value; }
    }

    /// <summary>
    /// defaultValueCreator gives each instance its own new list, so no single default list is
    /// shared across controls.
    /// </summary>
    public static readonly BindableProperty BehaviorsProperty = BindableProperty.Create
        (nameof(Behaviors), typeof(List<Behavior<Entry>>), typeof(CustomEntryField), null, BindingMode.TwoWay, defaultValueCreator: bindable => new List<Behavior<Entry>>());

    public List<Behavior<Entry>> Behaviors
    {
        get => (List<Behavior<Entry>>)GetValue(BehaviorsProperty);
        set => SetValue(BehaviorsProperty, value);
    }

    public static readonly BindableProperty EntryFontColorProperty = BindableProperty.Create
       (nameof(EntryFontColor), typeof(Color), typeof(CustomEntryField), default(Color), BindingMode.TwoWay, propertyChanged: OnEntryFontColorChanged);

    static void OnEntryFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Color EntryFontColor
    {
        get => (Color)GetValue(EntryFontColorProperty);
        set => SetValue(EntryFontColorProperty, value);
    }

    public static readonly BindableProperty EntryFontSizeProperty = BindableProperty.Create
    (nameof(EntryFontSize), typeof(float), typeof(CustomEntryField), default(float), BindingMode.TwoWay, propertyChanged: OnEntryFontSizeChanged);

    static void OnEntryFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float EntryFontSize
    {
        get { return (float)GetValue(EntryFontSizeProperty); }
        set { SetValue(EntryFontSizeProperty, value); }
    }

    public static readonly BindableProperty isEnabledProperty = BindableProperty.Create
(nameof(isEnabled), typeof(bool), typeof(CustomEntryField), true, BindingMode.TwoWay, propertyChanged: OnEnableChanged);

    public bool isEnabled
    {
        get => (bool)GetValue(isEnabledProperty);
        set => SetValue(isEnabledProperty, value);
    }

    public static readonly BindableProperty LabelFontColorProperty = BindableProperty.Create
     (nameof(LabelFontColor), typeof(Color), typeof(CustomEntryField), default(Color), BindingMode.TwoWay, propertyChanged: OnLabelFontColorChanged);

    static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Color LabelFontColor
    {
        get => (Color)GetValue(LabelFontColorProperty);
        set => SetValue(LabelFontColorProperty, value);
    }

    public static readonly BindableProperty LabelFontsizeProperty = BindableProperty.Create
  (nameof(LabelFontsize), typeof(float), typeof(CustomEntryField), default(float), BindingMode.TwoWay, propertyChanged: OnLabelFontsizeChanged);

    static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float LabelFontsize
    {
        get => (float)GetValue(LabelFontsizeProperty);
        set => SetValue(LabelFontsizeProperty, value);
    }

    /// <summary>
    /// This forwards to the named frame and is not bindable, so it can be set but not data-bound.
    /// </summary>
    public Color BorderColor { get => Entryframe.BorderColor; set => Entryframe.BorderColor = value; }

    public string Placeholder
    {
        get => PlaceholderLabel.Text;
        // The same text goes to both the floating label and the Entry's placeholder, so it reads
        // the same whichever one is visible.
        set
        {
            PlaceholderLabel.Text = value;
            EntryField.Placeholder = value;
        }
    }

    /// <summary>
    /// This runs only when Text actually changes value. It pushes the new string into the Entry
    /// before validating it.
    /// </summary>
    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var CustomEntryField = (CustomEntryField)bindable;
        CustomEntryField.EntryField.Text = (string)newValue;
        // Validation runs only for a Numeric keyboard and a non-empty value. The pattern needs one
        // or more digits, an optional single dot, then optional digits. For example, "12", "12."
        // and "12.5" pass, while ".5", "-3" and "1.2.3" fail.
        if (CustomEntryField.EntryField.Keyboard == Keyboard.Numeric)
        {
            if (!string.IsNullOrEmpty(CustomEntryField.EntryField.Text))
            {
                if (!Regex.IsMatch(CustomEntryField.EntryField.Text, @"^\d+\.?\d*$"))
                {
                    // The alert is not awaited, so the field is cleared straight away while the
                    // dialog is still showing.
                    Application.Current.MainPage.DisplayAlert("Alert", "Please Enter Numeric or decimal values.", "OK");
                    CustomEntryField.EntryField.Text = string.Empty;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// This is raised at the end of EntryField_TextChanged, with the inner Entry passed as the
    /// event argument.
    /// </summary>
    public event EventHandler<object> TextChanged;

    /// <summary>
    /// On focus, the floating label takes over from the placeholder. It slides to its resting place
    /// over 250 ms, while the Entry moves up 5 units to make room. Neither animation is awaited.
    /// </summary>
    void EntryField_Focused(object sender, FocusEventArgs e)
    {
        // Show the placeholder label and hide the placeholder text
        PlaceholderLabel.IsVisible = true;
        PlaceholderLabel.TranslateTo(0, 0, 250, Easing.Linear);
        // A fully transparent placeholder stops its text from overlapping the floating label.
        EntryField.PlaceholderColor = Color.FromRgba(0, 0, 0, 0);
        EntryField.TranslateTo(0, -5, 250, Easing.Linear);
    }

    void EntryField_Unfocused(object sender, FocusEventArgs e)
    {
        // Hide the placeholder label and show the placeholder text if the entry is empty
        if (string.IsNullOrEmpty(EntryField.Text))
        {
            PlaceholderLabel.IsVisible = false;
            PlaceholderLabel.TranslationY = 0;
            EntryField.PlaceholderColor = PlaceholderLabel.TextColor;
        }
    }

    void EntryField_TextChanged(object sender, TextChangedEventArgs e)
    {
        // If the placeholder label was hidden when typing, show it again
        if (!PlaceholderLabel.IsVisible)
        {
            PlaceholderLabel.IsVisible = true;
            PlaceholderLabel.TranslateTo(0, 0, 250, Easing.Linear);
            EntryField.PlaceholderColor = Color.FromRgba(0, 0, 0, 0);
            EntryField.TranslateTo(0, -5, 250, Easing.Linear);

            LabelFontColor = Color.FromArgb("#AEAEAE");
        }

        Entry Entry = sender as Entry;
        // Assigning Text re-enters OnTextChanged when the value differs. That writes the same
        // string back to the Entry and runs the numeric check on every keystroke.
        Text = Entry.Text;

        TextChanged?.Invoke(this, sender);
    }

    /// <summary>
    /// The callback reads the new flag and pushes it into the view's own IsEnabled before choosing
    /// colours. A theme-based frame background is set first, and the direct BackgroundColor
    /// assignments in each branch then apply on top of it.
    /// </summary>
    static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var entryFrame = (CustomEntryField)bindable;
        entryFrame.IsEnabled = (bool)newValue;
        entryFrame.Entryframe.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            Color.FromArgb("#DEDEDE"),
            Color.FromArgb("#DEDEDE"));

        // When disabled, the label is grey and the frame light grey. In the dark theme the entry
        // text and placeholder are greyed as well.
        if (entryFrame.IsEnabled == false)
        {
            entryFrame.LabelFontColor = Color.FromArgb("#AEAEAE");
            entryFrame.EntryFontColor = Color.FromArgb("#000000");
            entryFrame.Entryframe.BackgroundColor = Color.FromArgb("#DEDEDE");
            if (Application.Current.RequestedTheme == AppTheme.Dark)
            {
                entryFrame.LabelFontColor = Color.FromArgb("#AEAEAE");
                entryFrame.EntryFontColor = Color.FromArgb("#AEAEAE");
                entryFrame.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
                entryFrame.EntryField.TextColor = Color.FromArgb("#AEAEAE");
            }
        }
        else
        {
          
            // When enabled, the entry font colour is tied to the theme: black for light and white
            // for dark. The frame background then follows the theme active right now.
            entryFrame.SetAppThemeColor(EntryFontColorProperty,
           Color.FromArgb("#000000"),
            Color.FromArgb("#ffffff"));
            entryFrame.Entryframe.BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.Black : Colors.White;
            
            // The theme's foreground colours are set again explicitly, replacing the greys applied
            // while the field was disabled.
            if (Application.Current.RequestedTheme == AppTheme.Dark)
            {
                entryFrame.LabelFontColor = Color.FromArgb("#ffffff");
                entryFrame.EntryFontColor = Color.FromArgb("#ffffff");
                entryFrame.PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
                entryFrame.EntryField.TextColor = Color.FromArgb("#ffffff");
            }
            else
            {
                entryFrame.LabelFontColor = Color.FromArgb("#000000");
                entryFrame.EntryFontColor = Color.FromArgb("#000000");
                entryFrame.PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            }
            
        }
    }

    

}
