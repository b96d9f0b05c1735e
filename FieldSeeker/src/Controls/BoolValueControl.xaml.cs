/*
 * Shows a two-button choice where the left button stands for true and the right for false.
 * Bindable properties push state in: IsToggled paints one side as selected, DisableControl
 * switches both buttons, LeftEnabled and RightEnabled switch the whole view, and
 * ShowBoolTextOnOption relabels the buttons. A click repaints the chosen side and reports the
 * value through EventClicked. Each visual-state method gives both buttons theme-dependent colours
 * and reapplies the "SelectedButton" style from application resources, so that resource must exist
 * before the constructor runs.
 */
namespace FieldSeeker.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BoolValueControl : ContentView
{
    /// <summary>
    /// When this becomes true, the callback overwrites both button captions with "True" and
    /// "False"; setting it back to false leaves the captions unchanged.
    /// </summary>
    public static readonly BindableProperty ShowBoolTextOnOptionProperty = BindableProperty.Create(nameof(ShowBoolTextOnOption), typeof(bool), typeof(BoolValueControl), false, BindingMode.TwoWay, propertyChanged: ShowBoolTextOnOptionPropertyChanged);

    public bool ShowBoolTextOnOption
    {
        get => (bool)GetValue(ShowBoolTextOnOptionProperty);
        set => SetValue(ShowBoolTextOnOptionProperty, value);
    }

    /// <summary>
    /// The lambda casts the bindable back to this control, so an instance method can serve as the
    /// static callback. A binding change from false to true therefore paints the left button as
    /// selected.
    /// </summary>
    public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(BoolValueControl), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((BoolValueControl)b).SelectedTrueBoolOptionPropertychaged(b, o, n));

    public bool IsToggled
    {
        get
        {
            return (bool)GetValue(IsToggledProperty);
        }
        // Assignments through this property repaint the buttons, before the value is stored.
        // A binding writes through SetValue and repaints through the property-changed callback.
        set
        {
            SelectedTrueBoolOptionPropertychaged(this, null, value);
            SetValue(IsToggledProperty, value);
        }
    }

    /// <summary>
    /// Unlike LeftEnabled and RightEnabled, this flag switches only the two buttons and leaves the
    /// control itself enabled.
    /// </summary>
    public static readonly BindableProperty DisableControlProperty = BindableProperty.Create(nameof(DisableControl), typeof(bool), typeof(BoolValueControl), false, BindingMode.TwoWay, propertyChanged: DisablePropertyChanged);
    public bool DisableControl
    {
        get => (bool)GetValue(DisableControlProperty);
        set => SetValue(DisableControlProperty, value);
    }

    /// <summary>
    /// Both enable properties share OnEnableChanged, so whichever changed last decides IsEnabled
    /// for the whole control. For example, LeftEnabled = false followed by RightEnabled = true
    /// leaves it enabled.
    /// </summary>
    public static readonly BindableProperty isLeftEnabledProperty = BindableProperty.Create("LeftEnabled", typeof(bool), typeof(BoolValueControl), true, BindingMode.OneWay, propertyChanged: OnEnableChanged);

    public bool LeftEnabled
    {
        get => (bool)GetValue(isLeftEnabledProperty);
        set => SetValue(isLeftEnabledProperty, value);
    }

    public static readonly BindableProperty isRightEnabledProperty = BindableProperty.Create("RightEnabled", typeof(bool), typeof(BoolValueControl), true, BindingMode.OneWay, propertyChanged: OnEnableChanged);

    public bool RightEnabled
    {
        get => (bool)GetValue(isRightEnabledProperty);
        set => SetValue(isRightEnabledProperty, value);
    }

    public static readonly BindableProperty LabelTextProperty = BindableProperty.Create("LabelText", typeof(string), typeof(BoolValueControl), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTextChanged);

    public string LabelText
    {
        get { return (string)GetValue(LabelTextProperty); }
        set { SetValue(LabelTextProperty, value); }
    }

    /// <summary>
    /// These are the default captions. ShowBoolTextOnOption writes straight to the buttons' Text
    /// and does not go through these properties.
    /// </summary>
    public static readonly BindableProperty LeftBtnTextTextProperty = BindableProperty.Create("LeftBtnText", typeof(string), typeof(BoolValueControl), "Yes", defaultBindingMode: BindingMode.OneWay);

    public string LeftBtnText
    {
        get { return (string)GetValue(LeftBtnTextTextProperty); }
        set { SetValue(LeftBtnTextTextProperty, value); }
    }

    public static readonly BindableProperty RightBtnTextTextProperty = BindableProperty.Create("RightBtnText", typeof(string), typeof(BoolValueControl), "No", defaultBindingMode: BindingMode.OneWay);

    public string RightBtnText
    {
        get { return (string)GetValue(RightBtnTextTextProperty); }
        set { SetValue(RightBtnTextTextProperty, value); }
    }



    public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create("SelectedItem", typeof(string), typeof(BoolValueControl), null, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnTextChanged);

    public string SelectedItem
    {
        get { return (string)GetValue(SelectedItemProperty); }
        set { SetValue(SelectedItemProperty, value); }
    }

    /// <summary>
    /// The event is raised with a boxed bool: true for the left button and false for the right.
    /// </summary>
    public event EventHandler<object> EventClicked;

    private static void ShowBoolTextOnOptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (BoolValueControl)bindable;
        if (ctl.ShowBoolTextOnOption)
        {
            ctl.LeftBtn.Text = "True";
            ctl.RightBtn.Text = "False";
        }
    }

    private static void DisablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var ctl = (BoolValueControl)bindable;
        if (ctl.DisableControl)
        {
            ctl.LeftBtn.IsEnabled = false;
            ctl.RightBtn.IsEnabled = false;
        }
        else
        {
            ctl.LeftBtn.IsEnabled = true;
            ctl.RightBtn.IsEnabled = true;
        }
    }

    /// <summary>
    /// Convert.ToBoolean maps null to false, so a null or false value selects the right button. A
    /// value that cannot be converted lands in the catch and shows an alert instead of propagating.
    /// </summary>
    private void SelectedTrueBoolOptionPropertychaged(BindableObject bindable, object oldValue, object newValue)
    {
        try
        {
            if (Convert.ToBoolean(newValue))
            {
                LeftBtnSelectedVisualState();
                return;
            }
            RightBtnSelectedVisualState();
            return;
        }
        catch (Exception ex)
        {
            // DisplayAlert is not awaited, so the method returns while the alert is still showing.
            Application.Current.MainPage.DisplayAlert("ERROR", "SelectedTrueBoolOptionPropertychaged", "OK");
        }
    }

    private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        BoolValueControl bd = (BoolValueControl)bindable;

    }

    public BoolValueControl()
    {
        // InitializeComponent has to run first because it creates LeftBtn and RightBtn, which
        // DefaultSelectionState uses.
        InitializeComponent();
        // At start neither button is highlighted. The property-changed callback does not fire for
        // IsToggled's default of false, so the right side is painted as selected only once
        // IsToggled is set or a button is clicked.
        DefaultSelectionState();
    }

    public void LeftBtnSelectedVisualState()
    {

        // SetAppThemeColor takes the light-theme colour first and then the dark one. In light
        // theme the selected button turns black with white text, the reverse of the unselected
        // WhiteSmoke with black text; in dark theme the two pairs swap.
        LeftBtn.SetAppThemeColor(BackgroundProperty, Colors.Black, Colors.WhiteSmoke);
        LeftBtn.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);

        RightBtn.SetAppThemeColor(BackgroundProperty, Colors.WhiteSmoke, Colors.Black);
        RightBtn.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);


        // THE BELOW LINE IS FOR DYNAMIC UPDATE OF THE STYLE OF BUTTON
        LeftBtn.Style = (Style)Application.Current.Resources["SelectedButton"];
        RightBtn.Style = (Style)Application.Current.Resources["SelectedButton"];
    }

    public void DefaultSelectionState()
    {

        // THE BELOW LINE IS FOR DYNAMIC UPDATE OF THE STYLE OF BUTTON
        LeftBtn.Style = (Style)Application.Current.Resources["SelectedButton"];
        RightBtn.Style = (Style)Application.Current.Resources["SelectedButton"];


        // Both buttons get the same pair of colours that the other two state methods give to the
        // side that is not chosen.
        LeftBtn.SetAppThemeColor(BackgroundProperty, Colors.WhiteSmoke, Colors.Black);
        LeftBtn.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);

        RightBtn.SetAppThemeColor(BackgroundProperty, Colors.WhiteSmoke, Colors.Black);
        RightBtn.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
    }

    public void RightBtnSelectedVisualState()
    {

        RightBtn.SetAppThemeColor(BackgroundProperty, Colors.Black, Colors.WhiteSmoke);
        RightBtn.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);


        LeftBtn.SetAppThemeColor(BackgroundProperty, Colors.WhiteSmoke, Colors.Black);
        LeftBtn.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);

        LeftBtn.Style = (Style)Application.Current.Resources["SelectedButton"];
        RightBtn.Style = (Style)Application.Current.Resources["SelectedButton"];
    }

    /// <summary>
    /// The click repaints the buttons and raises the event but does not write IsToggled. A two-way
    /// binding on IsToggled sees the choice only if an EventClicked subscriber sets it.
    /// </summary>
    private void Leftbtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            LeftBtnSelectedVisualState();
            EventClicked?.Invoke(this, true);
        }
        catch (Exception ex)
        {
            Application.Current.MainPage.DisplayAlert("error", "LEFTBTNCLICKED", "OK");
        }

    }

    /// <summary>
    /// This mirrors Leftbtn_Clicked, with the right-side painting and false as the event value.
    /// </summary>
    private void Rightbtn_Clicked(object sender, EventArgs e)
    {
        try
        {
            RightBtnSelectedVisualState();
            EventClicked?.Invoke(this, false);
        }
        catch (Exception ex)
        {
            Application.Current.MainPage.DisplayAlert("ERROR", "RIGHTBTNCLICKED", "OK");
        }

    }
    static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is BoolValueControl control)
        {
            // Disabling the control here also blocks input to both buttons, whatever
            // DisableControl holds.
            control.IsEnabled = (bool)newValue;

            if (!control.IsEnabled)
            {
                // Only the right button is greyed here. The next call to any visual-state method
                // assigns its background again.
                control.RightBtn.Background = Color.FromArgb("#DFDEE1");
            }
        }
    }

}
