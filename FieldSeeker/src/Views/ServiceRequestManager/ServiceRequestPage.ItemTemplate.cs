/*
 * Builds the visual tree for one service request row and returns it typed as object; each call
 * creates new controls wired to this page's handlers. A header row holds a selection checkbox,
 * icon, title and a drop-down button, and a collapsible details section below it shows distance,
 * zone, city and date. Every control gets its values from whatever item becomes its binding
 * context, except the checkbox's visibility, which comes from the page's MultiSelectionSwitch.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class ServiceRequestPage : ContentPage
{
    internal object LoadDataTemplate()
    {
        // Binding CommandParameter to "." passes the whole bound item rather than one of its
        // properties. The gesture is attached to the parent stack further down, so taps anywhere
        // on the header or details trigger ListView_ItemSelected.
        var tapGesture = new TapGestureRecognizer { AutomationId = "ListView_ItemSelected" };
        tapGesture.Tapped += ListView_ItemSelected;
        tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

        var checkBox = new CheckBox
        {
            StyleId = "SrCheckBoxList",
            BackgroundColor = Colors.Transparent,
            Color = Colors.Grey,
            HorizontalOptions = LayoutOptions.Start
        };
        // CheckBox_CheckedChanged is raised whenever IsChecked changes, so it can also run when a
        // bound IsChecked value is applied, not only when the user taps the box.
        checkBox.SetBinding(CheckBox.IsCheckedProperty, "IsChecked");
        checkBox.CheckedChanged += CheckBox_CheckedChanged;
        // ClassId and AutomationId both carry the item's ObjcetID, so code that holds only this
        // control can tell which item it belongs to.
        checkBox.SetBinding(Element.ClassIdProperty, "ObjcetID");
        // The source is the page's switch rather than the item, so checkboxes on every row show or
        // hide together when multi-selection is toggled.
        checkBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsToggled", source: MultiSelectionSwitch));
        checkBox.SetBinding(Element.AutomationIdProperty, "ObjcetID");

        var listIcon = new Image
        {
            Aspect = Aspect.AspectFit,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30,
            HeightRequest = 30,
            Margin = new Thickness(0, 0, 10, 0)
        };
        listIcon.SetBinding(Image.SourceProperty, "ListIcon");
        listIcon.SetBinding(VisualElement.BackgroundColorProperty, "IconBackgroundColor");

        var titleLabel = new Label
        {
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 14,
            TextColor = Colors.Black,
            HorizontalOptions = LayoutOptions.Start,
            FontAttributes = FontAttributes.Bold
        };
        titleLabel.SetBinding(Element.ClassIdProperty, "ObjcetID");
        titleLabel.SetBinding(Label.TextProperty, "Title");
        titleLabel.SetBinding(Element.AutomationIdProperty, "ObjcetID");

        var dropDownButton = new ImageButton
        {
            BackgroundColor = Colors.Transparent,
            Source = ImageSource.FromFile("dropdown.png"),
            HeightRequest = 30,
            WidthRequest = 30,
            Margin = new Thickness(0, 0, 10, 0),
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        // Binding BindingContext to "." sets the button's context to the row item explicitly, so
        // DropDownButton_Clicked can read the item from the sender.
        dropDownButton.SetBinding(BindableObject.BindingContextProperty, ".");
        dropDownButton.Clicked += DropDownButton_Clicked;

        var topStack = new StackLayout
        {
            StyleId = "TopStackLyt",
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.Center,
            BackgroundColor = Colors.Transparent,
            Children = { checkBox, listIcon, titleLabel, dropDownButton }
        };
        // The header row also carries ObjcetID in its ClassId, matching the checkbox and title.
        topStack.SetBinding(Element.ClassIdProperty, "ObjcetID");

        // Four fixed 20-unit rows with 15 spacing and a padding of 1 on each side give a fixed
        // height of 4×20 + 3×15 + 2 = 127 units.
        var detailsGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(new GridLength(20)),
                new RowDefinition(new GridLength(20)),
                new RowDefinition(new GridLength(20)),
                new RowDefinition(new GridLength(20))
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            VerticalOptions = LayoutOptions.Center,
            RowSpacing = 15,
            Padding = new Thickness(1)
        };

        // Caption labels go in column 0 and are left-aligned; value labels from the helper below
        // go in column 1 and are right-aligned against the row's edge.
        Label CreateCaptionLabel(string text) => new Label
        {
            Text = text,
            FontSize = 12,
            TextColor = Colors.Black,
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };

        Label CreateValueLabel(string path)
        {
            var label = new Label
            {
                TextColor = Colors.Black,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        // Only the city value wraps; the other values keep the default line break mode.
        var requestCityLabel = CreateValueLabel("RequestCity");
        requestCityLabel.LineBreakMode = LineBreakMode.WordWrap;

        detailsGrid.Add(CreateCaptionLabel("Distance:"), 0, 0);
        detailsGrid.Add(CreateValueLabel("DistanceMiles"), 1, 0);
        detailsGrid.Add(CreateCaptionLabel("Zone:"), 0, 1);
        detailsGrid.Add(CreateValueLabel("ZONE"), 1, 1);
        detailsGrid.Add(CreateCaptionLabel("Request City:"), 0, 2);
        detailsGrid.Add(requestCityLabel, 1, 2);
        detailsGrid.Add(CreateCaptionLabel("Date and Time:"), 0, 3);
        detailsGrid.Add(CreateValueLabel("RecDateTime"), 1, 3);

        var bottomStack = new StackLayout
        {
            StyleId = "BottomStacklyt",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 10,
            Margin = new Thickness(0, 15, 0, 0),
            Children =
            {
                new BoxView
                {
                    // A one-unit light-gray line separates the header from the details.
                    HeightRequest = 1,
                    BackgroundColor = Colors.LightGray,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                },
                detailsGrid
            }
        };
        // Hiding the bottom stack collapses the divider and the whole details grid together,
        // leaving only the header row.
        bottomStack.SetBinding(VisualElement.IsVisibleProperty, "BottomVisible");

        var parentStack = new StackLayout
        {
            StyleId = "ParentStackLyt",
            Children = { topStack, bottomStack }
        };
        parentStack.GestureRecognizers.Add(tapGesture);

        // The 5-unit left margin inside an outer frame with zero padding leaves a 5-unit strip on
        // the left where the outer frame's bound FrameColor shows.
        var innerFrame = new Frame
        {
            Margin = new Thickness(5, 0, 0, 0),
            BackgroundColor = Colors.White,
            CornerRadius = 10,
            Content = parentStack
        };

        var frameStack = new Frame
        {
            StyleId = "FrameStack",
            CornerRadius = 10,
            Padding = new Thickness(0),
            Margin = new Thickness(5),
            Content = innerFrame
        };
        frameStack.SetBinding(VisualElement.BackgroundColorProperty, "FrameColor");

        // The frame is wrapped in a stack so that its 5-unit margin is kept inside the returned
        // root element.
        var result = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children = { frameStack }
        };
        return result;
    }
}
