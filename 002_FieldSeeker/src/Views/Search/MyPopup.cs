using Mopups.Pages;

namespace FieldSeeker.Popup
{
    /// <summary>
    /// Popup over the set-expression page for the chosen expression; CloseEvent asks the page to close it.
    /// </summary>
    public class MyPopup : PopupPage
    {
        public event EventHandler CloseEvent;

        public MyPopup(object bindingContext, int index)
        {
            BindingContext = bindingContext;
            var label = new Label();
            label.SetBinding(Label.TextProperty, "ExpressionSelectedLabelText");
            var close = new Button { Text = "Close" };
            close.Clicked += (s, e) => CloseEvent?.Invoke(this, EventArgs.Empty);
            Content = new VerticalStackLayout { Padding = 20, Spacing = 10, Children = { label, close } };
        }
    }

    /// <summary>
    /// Backdrop around a popup: a tap on it raises TapEvent; Children holds the popup it wraps.
    /// </summary>
    public class BackPopup : PopupPage
    {
        public event EventHandler TapEvent;

        public List<Page> Children { get; } = new List<Page>();

        public BackPopup(ContentPage popup)
        {
            Children.Add(popup);
            BindingContext = popup.BindingContext;
            View content = popup.Content;
            popup.Content = null;
            var backdrop = new Grid { Children = { content } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => TapEvent?.Invoke(this, EventArgs.Empty);
            backdrop.GestureRecognizers.Add(tap);
            Content = backdrop;
        }
    }
}
