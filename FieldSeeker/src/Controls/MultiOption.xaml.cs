/*
 * Shows a header and, under it, a list of tappable chip frames, one per coded value; tapping a
 * chip swaps it between a pale fill with red text and a red fill with white text, then raises
 * MultiOptionSelect with the tapped frame. The parameterized constructor builds the chips and
 * starts the ones found in SelectedOptions in the red state. Tapping the header shows or hides the
 * list. IsMultioptionListEnabled greys the header and detaches or reattaches a tap handler, and
 * ViewChip set to true forces the list visible. A chip's selected state is kept only in its
 * background colour, and taps never change SelectedOptions.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Views;
using Layout = Microsoft.Maui.Controls.Layout;
using LayoutOptions = Microsoft.Maui.Controls.LayoutOptions;

namespace FieldSeeker.Controls;

public partial class MultiOption : ContentView
{
    /// <summary>
    /// Raised from OnFlexLayoutTapped with the tapped Frame as the argument, after any colour
    /// toggle, so subscribers can read the frame's ClassId and BackgroundColor.
    /// </summary>
    public event EventHandler<object> MultiOptionSelect;
    /// <summary>
    /// After the constructor this holds only the frame built by the last loop pass, which is the
    /// one frame OnEnableChanged adds or removes a gesture on.
    /// </summary>
    private Frame? ObjFrame;
    private Label? objLabel;
    private TapGestureRecognizer? tapGesture;
    /// <summary>
    /// Set true at the end of the constructor even when no chips were built, so the build guard
    /// passes once per instance.
    /// </summary>
    public bool isLoaded = false;
    public List<string>? CodedValues { get; set; }
    public List<string>? SelectedOptions { get; set; }

    public Color BgColor { get; set; } = Color.FromArgb("#FFE5E7");
    public Color Txtcolor { get; set; } = Color.FromArgb("D2121F");

    public MultiOption()
    {
        InitializeComponent();
    }

    public bool IsMultioptionListEnabled
    {
        get { return (bool)GetValue(isEnabledProperty); }
        set { SetValue(isEnabledProperty, value); }
    }

    public bool ViewChip
    {
        get { return (bool)GetValue(ViewChipProperty); }
        set { SetValue(ViewChipProperty, value); }
    }

    public MultiOption(string _Header, List<string> _CodedValues, List<string>? SelectedOptions = null)
    {
        InitializeComponent();
        LabelHeader.Text = _Header;
        LabelHeader.TextColor = (Application.Current.RequestedTheme == AppTheme.Dark) ? Color.FromArgb("#FFFFFF") : Color.FromArgb("#000000");
        CodedValues = _CodedValues;
        this.SelectedOptions = SelectedOptions;
        // With a null or empty list no chips are added, but the header is still set.
        if (!isLoaded && CodedValues != null && CodedValues.Count > 0)
        {
            foreach (var codedvalue in CodedValues)
            {
                // Reset on every pass so the red state of one selected value does not carry over
                // to the next value.
                BgColor = Color.FromArgb("#FFE5E7");
                Txtcolor = Color.FromArgb("#D2121F");
                if (SelectedOptions != null && SelectedOptions.Contains(codedvalue))
                {
                    BgColor = Color.FromArgb("#D2121F");
                    Txtcolor = Colors.White;
                }
                var objLabeltemp = new Label{Text = codedvalue,TextColor = Txtcolor };
                var image = new Image {Source = ImageSource.FromFile("dropdown_icon.png")};
                image.HeightRequest = 20;
                var stackLayout = new HorizontalStackLayout { Spacing = 3, HorizontalOptions = LayoutOptions.Start };
                stackLayout.Add(objLabeltemp);
                // ClassId carries the coded value, so a handler of MultiOptionSelect can tell
                // which option the frame stands for.
                ObjFrame = new Frame {ClassId=codedvalue,CornerRadius = 10,
                                        Padding=new Thickness(10),BackgroundColor= BgColor,
                                        BorderColor=Colors.Transparent,
                                        Content=stackLayout};
                MultioptionList.Add(ObjFrame);
                // Each chip gets its own recognizer, but the field keeps only the latest one.
                tapGesture = new TapGestureRecognizer();
                ObjFrame.GestureRecognizers.Add(tapGesture);
                tapGesture.Tapped += OnFlexLayoutTapped;
            }
        }
        isLoaded = true;
    }
    /// <summary>
    /// Toggles only while the list is enabled; the exception handler keeps a bad sender or layout
    /// from reaching the UI thread.
    /// </summary>
    private void OnFlexLayoutTapped(object? sender, EventArgs e)
    {
        try
        {
            if (IsMultioptionListEnabled)
            {
                Frame item = (Frame)sender;
                var lblobj = (item.Content as HorizontalStackLayout);
                foreach (var child in lblobj.Children)
                {
                    // Matches on the runtime type name, so a subclass of Label is skipped; when
                    // several labels match, the last one is recoloured.
                    if (child.GetType().Name == "Label") { objLabel = (Label)child; }
                }
                // Example: a pale chip (#FFE5E7) turns red (#D2121F) with white text, and any
                // other fill, including red, goes back to pale with red text.
                if ((item.BackgroundColor).Equals(Color.FromArgb("FFE5E7")))
                {
                    item.BackgroundColor = Color.FromArgb("D2121F");
                    objLabel.TextColor = Colors.White;
                }
                else
                {
                    item.BackgroundColor = Color.FromArgb("FFE5E7");
                    objLabel.TextColor = Color.FromArgb("D2121F");
                }
            }
            // Runs outside the enabled check, so the event fires for every tap that reaches this
            // handler.
            MultiOptionSelect?.Invoke(this, sender);
        }
        catch (Exception ex)
        {
            Console.WriteLine(" Exception occurred  in " + ex.ToString());
        }
    }

    /// <summary>
    /// Only true shows the list; false leaves its visibility as it was.
    /// </summary>
    private static void OnViewChipChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var multioptionObj = (MultiOption)bindable;

        if ((bool)newValue)
        {
            multioptionObj.MultioptionList.IsVisible = true;
        }
    }

    /// <summary>
    /// Defaults to true, so chips respond to taps until the property is set to false.
    /// </summary>
    public static readonly BindableProperty isEnabledProperty =
    BindableProperty.Create(nameof(IsMultioptionListEnabled),  // Property name
                            typeof(bool),              // Property type
                            typeof(MultiOption),       // Owner type
                            defaultValue: true,        // Default value
                            BindingMode.TwoWay,        // Binding mode
                            propertyChanged: OnEnableChanged // Property changed callback
                            );

    public static readonly BindableProperty ViewChipProperty =
    BindableProperty.Create(nameof(ViewChip),  // Property name
                            typeof(bool),              // Property type
                            typeof(MultiOption),       // Owner type
                            defaultValue: false,        // Default value
                            BindingMode.TwoWay,        // Binding mode
                            propertyChanged: OnViewChipChanged // Property changed callback
                            );

    private void HeaderFrame_Tapped(object sender, EventArgs e)
    {
        // Ignored while disabled, so a hidden list cannot be opened and an open one cannot be
        // closed.
        if (IsMultioptionListEnabled) { MultioptionList.IsVisible = !MultioptionList.IsVisible; }
    }

    /// <summary>
    /// Mirrors the value onto the view's IsEnabled and restyles the header for the disabled or
    /// themed state.
    /// </summary>
    private static void OnEnableChanged(BindableObject bindable, object oldValue, object newValue)
    {
        try
        {
            var multioptionObj = (MultiOption)bindable;
            multioptionObj.IsEnabled = (bool)newValue;
            if (!multioptionObj.IsEnabled)
            {
                multioptionObj.HeaderFrame.BackgroundColor = Color.FromArgb("#DEDEDE");
                multioptionObj.LabelHeader.TextColor = Color.FromArgb("#AEAEAE");
                multioptionObj.MultioptionList.IsEnabled = false;
                // Writing the same value back inside its own callback does not raise the callback
                // again, since the value is unchanged.
                multioptionObj.IsMultioptionListEnabled = false;
                // With the parameterless constructor ObjFrame and tapGesture are null, so this
                // line throws and is caught below after the colours have already changed.
                multioptionObj.ObjFrame.GestureRecognizers.Remove(multioptionObj.tapGesture);
                multioptionObj.tapGesture.Tapped -= multioptionObj.OnFlexLayoutTapped;
            }
            else
            {
                multioptionObj.SetAppThemeColor(CustomEntryField.EntryFontColorProperty, Color.FromArgb("#000000"), Color.FromArgb("#ffffff"));
                multioptionObj.LabelHeader.TextColor = (Application.Current.RequestedTheme == AppTheme.Dark) ? Color.FromArgb("#FFFFFF") : Color.FromArgb("#000000");
                // The header fill follows the app theme that is current at this moment: black in
                // dark mode, white otherwise.
                multioptionObj.HeaderFrame.BackgroundColor = (Application.Current.RequestedTheme == AppTheme.Dark) ? Colors.Black: Colors.White;
                multioptionObj.MultioptionList.IsEnabled = true;
                multioptionObj.IsMultioptionListEnabled = true;
                multioptionObj.ObjFrame.GestureRecognizers.Add(multioptionObj.tapGesture);
                multioptionObj.tapGesture.Tapped += multioptionObj.OnFlexLayoutTapped;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(" Exception occurred  in " + ex.ToString());
        }

    }
}
