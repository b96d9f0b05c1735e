/*
 * Wraps a button in a reusable view that exposes font size and label colour as bindable properties
 * and reports each click through its own Tapped event. The constructor points the view's content
 * at the control itself, so the inner template reads these properties directly.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;

namespace FieldSeeker.Controls;

public partial class AttachmentButton : ContentView, INotifyPropertyChanged
{
    #region EventHandler
    /// <summary>
    /// Declared on this class and kept apart from the base class's PropertyChanged;
    /// OnPropertyChanged raises both.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raised with this control as sender and the click's EventArgs as the object argument.
    /// </summary>
    public event EventHandler<object> Tapped;

    /// <summary>
    /// The base call keeps the bindable-property system notified, and the second line tells
    /// subscribers to this class's own event about the same property name.
    /// </summary>
    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #region Bindable properties
    /// <summary>
    /// No default value is passed to any of these three properties.
    /// </summary>
    public static readonly BindableProperty LabelFontSizeProperty =
           BindableProperty.Create(nameof(LabelFontSize), typeof(float), typeof(AttachmentButton));

    public static readonly BindableProperty LabelFontColorProperty =
    BindableProperty.Create(nameof(LabelFontColor), typeof(Color), typeof(AttachmentButton));

    public static readonly BindableProperty EntryFontSizeProperty =
    BindableProperty.Create(nameof(EntryFontSize), typeof(float), typeof(AttachmentButton));
    #endregion

    #region Properties
    public float LabelFontSize
    {
        get => (float)GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    public Color LabelFontColor
    {
        get => (Color)GetValue(LabelFontColorProperty);
        set => SetValue(LabelFontColorProperty, value);
    }

    public float EntryFontSize
    {
        get => (float)GetValue(EntryFontSizeProperty);
        set => SetValue(EntryFontSizeProperty, value);
    }
    #endregion

    public AttachmentButton()
	{
		// Must run before the next step so that Content holds the XAML-built tree.
		InitializeComponent();
        // The control binds its own template to its own bindable properties. Any binding a page
        // puts on this control still resolves against the page's view model.
        Content.BindingContext = this;

    }

    /// <summary>
    /// Forwards the inner button's click, so handlers get the AttachmentButton as sender rather
    /// than the button inside it.
    /// </summary>
    private void Button_Clicked(object sender, EventArgs e)
    {
        Tapped?.Invoke(this, e);
    }
}
