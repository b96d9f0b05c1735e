// Stand-in for CommunityToolkit.Maui: an Expander that shows or hides its content under (or above) a header.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views
{
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(IView), typeof(Expander), null, propertyChanged: (b, o, n) => ((Expander)b).header.Content = n as View);
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).OnIsExpandedChanged());
        public static readonly BindableProperty DirectionProperty = BindableProperty.Create(nameof(Direction), typeof(ExpandDirection), typeof(Expander), ExpandDirection.Down, propertyChanged: (b, o, n) => ((Expander)b).Arrange());

        private readonly ContentView header = new ContentView();
        private readonly ContentPresenter body = new ContentPresenter { IsVisible = false };
        private readonly VerticalStackLayout layout = new VerticalStackLayout();

        public event EventHandler<ExpandedChangedEventArgs> ExpandedChanged;

        public Expander()
        {
            var tap = new TapGestureRecognizer();
            // A header tap only flips IsExpanded here; the toolkit's Expander also runs its
            // Command, which this stub lacks.
            tap.Tapped += (s, e) => IsExpanded = !IsExpanded;
            header.GestureRecognizers.Add(tap);
            Arrange();
            ControlTemplate = new ControlTemplate(() => layout);
        }

        public IView Header
        {
            get => (IView)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ExpandDirection Direction
        {
            get => (ExpandDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        private void Arrange()
        {
            layout.Children.Clear();
            layout.Children.Add(Direction == ExpandDirection.Up ? body : header);
            layout.Children.Add(Direction == ExpandDirection.Up ? header : body);
        }

        private void OnIsExpandedChanged()
        {
            body.IsVisible = IsExpanded;
            ExpandedChanged?.Invoke(this, new ExpandedChangedEventArgs(IsExpanded));
        }
    }
}
