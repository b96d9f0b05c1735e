/*
 * Builds the row template for a MAUI list of activity items. Each row is a ViewCell with a
 * horizontal stack holding a 20x20 icon and a title label, both bound to properties of the row's
 * item. The DataTemplate factory runs once per cell, so each row gets its own image and label.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityForm : ContentPage
{
    private static DataTemplate CreateActivityListItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var image = new Image
            {
                Aspect = Aspect.AspectFill,
                HeightRequest = 20,
                WidthRequest = 20,
                AutomationId = "RecordActivityListViewImage",
                Margin = new Thickness(0, 0, 10, 0)
            };
            image.SetBinding(Image.SourceProperty, new Binding("ListIcon"));

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.Start
            };
            // The "{0}" format turns any Title value into its string form.
            label.SetBinding(Label.TextProperty, new Binding("Title", stringFormat: "{0}"));
            // AutomationId and ClassId both take the item's OBJECTID, so each row's label can be
            // found by that value.
            label.SetBinding(Element.AutomationIdProperty, new Binding("OBJECTID"));
            // The label uses black text in the light theme and white in the dark theme.
            label.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
            label.SetBinding(Element.ClassIdProperty, new Binding("OBJECTID"));

            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(12),
                Margin = new Thickness(0, 0),
                Children =
                {
                    image,
                    label
                }
            };

            return new ViewCell
            {
                View = stackLayout
            };
        });
    }
}
