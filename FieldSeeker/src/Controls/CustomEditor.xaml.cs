/*
 * Wraps an Editor in a frame and adds a separate label that shows the placeholder text above the
 * input once it gains focus or holds text. Bindable properties carry the text, keyboard,
 * behaviors, colors, font sizes and an enabled flag. Text flows both ways: setting Text pushes the
 * value into the inner editor, and edits in the editor are copied back to Text and then raised
 * again through this view's own TextChanged event. The focus, unfocus and text-change handlers
 * move the placeholder between the editor's hint and the label. Colors are chosen from the app's
 * light or dark theme in the constructor and again whenever isEnabled changes.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace FieldSeeker.Controls;

public partial class CustomEditor : ContentView
{
    /// <summary>
    /// Two-way, so bindings receive user edits; OnTextChanged copies each new value into
    /// EditorField.
    /// </summary>
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(CustomEntryField), default(string), BindingMode.TwoWay, propertyChanged: OnTextChanged);

    public static readonly BindableProperty KeyboardTypeProperty =
        BindableProperty.Create(nameof(KeyboardType), typeof(Keyboard), typeof(CustomEditor), Keyboard.Default, BindingMode.TwoWay);

    /// <summary>
    /// The default list is created once, when this static field is initialised, so every instance
    /// that never assigns Behaviors reads that same list object.
    /// </summary>
    public static readonly BindableProperty BehaviorsProperty = BindableProperty.Create(nameof(Behaviors), typeof(List<Behavior<Editor>>), typeof(CustomEditor), new List<Behavior<Editor>>(), BindingMode.TwoWay);

    public static readonly BindableProperty EditorFontColorProperty = BindableProperty.Create(nameof(EditorFontColor), typeof(Color), typeof(CustomEditor), null, BindingMode.TwoWay, propertyChanged: OnEditorFontColorChanged);

    static void OnEditorFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Color EditorFontColor
    {
        get => (Color)GetValue(EditorFontColorProperty);
        set => SetValue(EditorFontColorProperty, value);
    }


    public static readonly BindableProperty EditorFontSizeProperty = BindableProperty.Create(nameof(EditorFontSize), typeof(float), typeof(CustomEditor), 0f, BindingMode.TwoWay, propertyChanged: OnEditorFontSizeChanged);

    static void OnEditorFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float EditorFontSize
    {
        get => (float)GetValue(EditorFontSizeProperty);
        set => SetValue(EditorFontSizeProperty, value);

    }

    /// <summary>
    /// Its change callback copies the value to the inherited IsEnabled and recolors the label, the
    /// editor text and the frame.
    /// </summary>
    public static readonly BindableProperty isEnabledProperty =
         BindableProperty.Create(nameof(isEnabled), typeof(bool), typeof(CustomEditor), true, BindingMode.TwoWay, propertyChanged: OnEnableChanged);

    public bool isEnabled
    {
        get => (bool)GetValue(isEnabledProperty);
        set => SetValue(isEnabledProperty, value);
    }

    public static readonly BindableProperty LabelFontColorProperty = BindableProperty.Create(nameof(LabelFontColor), typeof(Color), typeof(CustomEditor), null, BindingMode.TwoWay, propertyChanged: OnLabelFontColorChanged);

    static void OnLabelFontColorChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public Color LabelFontColor
    {
        get => (Color)GetValue(LabelFontColorProperty);
        set => SetValue(LabelFontColorProperty, value);
    }

    public static readonly BindableProperty LabelFontsizeProperty = BindableProperty.Create(nameof(LabelFontsize), typeof(float), typeof(CustomEditor), 0f, BindingMode.TwoWay, propertyChanged: OnLabelFontsizeChanged);

    static void OnLabelFontsizeChanged(BindableObject bindable, object oldValue, object newValue)
    {
    }

    public float LabelFontsize
    {
        get => (float)GetValue(LabelFontsizeProperty);
        set => SetValue(LabelFontsizeProperty, value);
    }

    /// <summary>
    /// Not bindable; it reads and writes the frame's border color directly.
    /// </summary>
    public Color BorderColor { get => Editorframe.BorderColor; set => Editorframe.BorderColor = value; }

    /// <summary>
    /// The setter writes both targets, so the same text appears as the editor's hint while the
    /// field is empty and unfocused, and as the label once it is raised.
    /// </summary>
    public string Placeholder
    {
        get => PlaceholderLabel.Text;
        set 
        {
            PlaceholderLabel.Text = value;
            EditorField.Placeholder = value;
        }
    }

    /// <summary>
    /// Raised after Text has been updated; the second argument is the inner Editor, not the event
    /// args.
    /// </summary>
    public event EventHandler<object> TextChanged;

    public CustomEditor()
    {
        // The named elements exist only after this call, so the handlers must be attached
        // afterwards.
        InitializeComponent();

        EditorField.Focused += EditorField_Focused;
        EditorField.Unfocused += EditorField_Unfocused;

        EditorField.TextChanged += Editor_TextChanged;

        // Both theme branches below replace this gray label color; only the font sizes of 12 stay
        // in effect.
        LabelFontColor = Color.FromArgb("#AEAEAE");
        LabelFontsize = 12;
        EditorFontSize = 12;

        // The theme is read only once here, so a later theme switch does not recolor the view
        // unless isEnabled changes.
        if (Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark)
        {
            EditorFontColor = Color.FromArgb("#ffffff");
            LabelFontColor = Color.FromArgb("#ffffff");
            PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
            EditorField.PlaceholderColor = Color.FromArgb("#ffffff");

        }
        else
        {
            EditorFontColor = Color.FromArgb("#000000");
            LabelFontColor = Color.FromArgb("#000000");
            PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            EditorField.PlaceholderColor = Color.FromArgb("#000000");
        }
    }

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
    public List<Behavior<Editor>> Behaviors
    {
        get => (List<Behavior<Editor>>)GetValue(BehaviorsProperty);
        set => SetValue(BehaviorsProperty, value);
    }

    /// <summary>
    /// For example, setting isEnabled to false under the dark theme turns the label, editor text
    /// and placeholder to #AEAEAE on a #DEDEDE frame, while under the light theme the editor text
    /// is black. Setting it to true gives a black frame with white text (dark) or a white frame
    /// with black text (light).
    /// </summary>
    public static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var label = (CustomEditor)bindable;

        label.IsEnabled = (bool)newValue;
        // Gives the frame the same gray in both themes; the enabled branch then replaces its
        // Background with black or white.
        label.Editorframe.SetAppThemeColor(BackgroundColorProperty, Color.FromArgb("#DEDEDE"), Color.FromArgb("#DEDEDE"));
        if (!label.IsEnabled)
        {
            label.LabelFontColor = Color.FromArgb("#AEAEAE");
            label.EditorFontColor = Color.FromArgb("#000000");
            label.Editorframe.BackgroundColor = Color.FromArgb("#DEDEDE");
            if (Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark)
            {
                label.LabelFontColor = Color.FromArgb("#AEAEAE");
                label.EditorFontColor = Color.FromArgb("#AEAEAE");
                label.PlaceholderLabel.TextColor = Color.FromArgb("#AEAEAE");
            }
        }
        else
        {
            // Sets a theme-bound color first; the explicit assignments in the branches below then
            // set EditorFontColor again.
            label.SetAppThemeColor(EditorFontColorProperty, Color.FromArgb("#000000"), Color.FromArgb("#ffffff"));
            label.Editorframe.Background = (Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark) ? Colors.Black : Colors.White;
            if (Microsoft.Maui.Controls.Application.Current.RequestedTheme == AppTheme.Dark)
            {
                label.LabelFontColor = Color.FromArgb("#ffffff");
                label.EditorFontColor = Color.FromArgb("#ffffff");
                label.PlaceholderLabel.TextColor = Color.FromArgb("#ffffff");
            }
            else
            {
                label.LabelFontColor = Color.FromArgb("#000000");
                label.EditorFontColor = Color.FromArgb("#000000");
                label.PlaceholderLabel.TextColor = Color.FromArgb("#000000");
            }
        }
    }

    private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var editor = (CustomEditor)bindable;
        // This raises Editor_TextChanged, which writes the same value back to Text. SetValue with
        // an unchanged value does not call this callback again, so the round trip stops there.
        editor.EditorField.Text = (string)newValue;
    }

    private void EditorField_Focused(object sender, FocusEventArgs e)
    {
        PlaceholderLabel.IsVisible = true;
        // Moves the label back to its origin over 250 ms. The editor hint is made transparent so
        // the placeholder does not show twice, and the editor shifts up 5 units.
        PlaceholderLabel.TranslateTo(0, 0, 250, Easing.Linear);
        EditorField.PlaceholderColor = Color.FromRgba(0, 0, 0, 0);
        EditorField.TranslateTo(0, -5, 250, Easing.Linear);

    }

    private void EditorField_Unfocused(object sender, FocusEventArgs e)
    {
        // Only an empty field goes back to showing its hint. The label is hidden and reset, and
        // the hint takes the label's current text color.
        if (string.IsNullOrEmpty(EditorField.Text))
        {
            PlaceholderLabel.IsVisible = false;
            PlaceholderLabel.TranslationY = 0;
            EditorField.PlaceholderColor = PlaceholderLabel.TextColor;
        }
    }
    private void Editor_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Covers text that arrives while the label is hidden, for example when Text is set from
        // code without focus. It runs the same raise as the focus handler.
        if (!PlaceholderLabel.IsVisible)
        {
            PlaceholderLabel.IsVisible = true;
            PlaceholderLabel.TranslateTo(0, 0, 250, Easing.Linear);
            EditorField.PlaceholderColor = Color.FromRgba(0, 0, 0, 0);
            EditorField.TranslateTo(0, -5, 250, Easing.Linear);
        }
        // The sender is always EditorField, since this handler is attached only there; its Text is
        // mirrored into the bindable Text before subscribers are notified.
        var editor = sender as Editor;
        Text = editor.Text;
        TextChanged?.Invoke(this, sender);
    }
}
