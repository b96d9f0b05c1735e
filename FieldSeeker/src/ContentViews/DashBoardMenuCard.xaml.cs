/*
 * A dashboard tile exposing label text, icon and background colour as bindable properties, each
 * with a wrapper over GetValue and SetValue so bindings, styles and direct assignment share one
 * stored value. A tap gesture handler forwards taps to the public OnItemTapped event.
 */
namespace FieldSeeker.ContentViews;

public partial class DashBoardMenuCard : ContentView 
{
    public static readonly BindableProperty LabelTextProperty =
          BindableProperty.Create(
              "LabelText", typeof(string),
              typeof(DashBoardMenuCard), default(string));
    
	/// <summary>
	/// The default icon is created once when the class loads and is shared by every card that never
	/// sets IconSource.
	/// </summary>
	public static readonly BindableProperty IconSourceProperty =
          BindableProperty.Create(
              "IconSource", typeof(ImageSource),
              typeof(DashBoardMenuCard),  ImageSource.FromFile("enterprise_picker.png"));

    public string LabelText
    {
        set
        {
            SetValue(LabelTextProperty, value);
        }
        get
        {
            return (string)GetValue(LabelTextProperty);

        }
    }

    public ImageSource IconSource
    {
        set
        {
            SetValue(IconSourceProperty, value);
        }
        get
        {
            return (ImageSource)GetValue(IconSourceProperty);
        }
    }

    /// <summary>
    /// Cards that set no colour get a white background.
    /// </summary>
    public static readonly BindableProperty FrameBackgroundColorProperty =
          BindableProperty.Create(
              "FrameBackgroundColor", typeof(Color),
              typeof(DashBoardMenuCard), Colors.White);

    public Color FrameBackgroundColor
    {
        set
        {
            SetValue(FrameBackgroundColorProperty, value);
        }
        get
        {
            return (Color)GetValue(FrameBackgroundColorProperty);
        }
    }

    public event EventHandler<object> OnItemTapped;

    public DashBoardMenuCard()
	{
		InitializeComponent();
	}

    /// <summary>
    /// The gesture's sender, the tapped element, is passed on as the event argument, while the card
    /// itself becomes the event's sender.
    /// </summary>
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The null-conditional call makes a tap with no subscribers a no-op instead of throwing.
        OnItemTapped?.Invoke(this, sender);
    }
}
