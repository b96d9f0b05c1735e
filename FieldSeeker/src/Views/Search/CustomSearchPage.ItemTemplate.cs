/*
 * Builds, in code, the layout for one search entry: a bordered frame that shows the entry's
 * Expression, Status and SearchValue beside caption labels, above a two-column row of Delete and
 * Edit buttons. The labels read their text from the binding context the frame receives. Each
 * button passes that whole context as its CommandParameter, so the page's click handlers can tell
 * which entry was pressed. Colours and the button style come from application resources looked up
 * by key, and the current app theme picks the light or dark variant.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace FieldSeeker.Views.Search;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CustomSearchPage : ContentPage
{ 
    /// <summary>
    /// Each call builds a new view tree, so every entry gets its own controls and handler
    /// subscriptions. The return type is object, but the value is always the Frame built below.
    /// </summary>
    private object LoadDataTemplate()
    {
        // EndAndExpand pushes each value label to the right end of its horizontal row, across from
        // its Start-aligned caption.
        var expressionLabel = new Label()
        {
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        // The string path is resolved against whatever binding context the frame inherits. If that
        // context has no such property, the binding fails without throwing and the label stays
        // empty.
        expressionLabel.SetBinding(Label.TextProperty, "Expression");

        var statusLabel = new Label()
        {
            HorizontalOptions = LayoutOptions.EndAndExpand,
        };
        statusLabel.SetBinding(Label.TextProperty, "Status");

        var valueLabel = new Label()
        {
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        valueLabel.SetBinding(Label.TextProperty, "SearchValue");

        // Delete uses the DarkRed resource in both themes, unlike Edit below. The resource indexer
        // throws KeyNotFoundException if a key is missing from the application resources.
        var deleteBtn = new Button()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Delete",
            AutomationId = "DeleteButtonID",
            BorderWidth = 1,
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10),
            TextColor = (Color)Application.Current.Resources["DarkRed"],
            BorderColor = (Color)Application.Current.Resources["DarkRed"],
            CornerRadius = 5,
            ImageSource = ImageSource.FromFile("small_delete_button.png"),
        };
        // As a dynamic resource, the style is re-applied if CommonButton2 is replaced at run time.
        // Colours set directly on this button are local values and take precedence over the
        // style's setters.
        deleteBtn.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        deleteBtn.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            (Color)Application.Current.Resources["LightBackground"],
            (Color)Application.Current.Resources["DarkBackground"]);
        // The handler is attached to each button as it is built, and the "." binding gives it the
        // bound entry object itself as CommandParameter.
        deleteBtn.Clicked += DeleteButton_Clicked;
        deleteBtn.SetBinding(Button.CommandParameterProperty, ".");
        // Column 0 of the two equal star columns defined below, so Delete sits on the left and
        // Edit on the right. Each takes half of the row's width after the 20-unit column spacing.
        Grid.SetColumn(deleteBtn, 0);

        var editBtn = new Button()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Edit",
            AutomationId = "EditButtonID",
            BorderWidth = 1,
            CornerRadius = 5,
            ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 10),
        };
        editBtn.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        editBtn.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            (Color)Application.Current.Resources["LightBackground"],
            (Color)Application.Current.Resources["DarkBackground"]);
        editBtn.Clicked += EditButton_Clicked;
        editBtn.SetBinding(Button.CommandParameterProperty, ".");
        // Edit switches its text and border between black in the light theme and white in the dark
        // theme, while Delete keeps one red look.
        editBtn.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        editBtn.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(editBtn, 1);
        // The icon file is chosen per theme, matching the black or white text set above.
        editBtn.SetAppTheme<ImageSource>(Button.ImageSourceProperty,
            ImageSource.FromFile("small_edit_button_light.png"),
            ImageSource.FromFile("small_edit_button_dark.png"));

        // Margin (0, 10) leaves 10 units above and below each frame and none at the sides. Padding
        // 10 insets the content on all four sides.
        var frame = new Frame()
        {
            BorderColor = Colors.DarkGrey,
            HasShadow = false,
            CornerRadius = 5,
            Margin = new Thickness(0, 10),
            Padding = new Thickness(10),
            Content = new StackLayout()
            {
                Spacing = 10,
                Children =
                {
                    new StackLayout()
                    {
                        // The horizontal orientation keeps each caption and its bound value on a
                        // single line.
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label()
                            {
                                Text = "Expression:",
                                HorizontalOptions = LayoutOptions.Start,
                            },
                            expressionLabel,
                        }
                    },
                    new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label()
                            {
                                Text = "Status:",
                                HorizontalOptions = LayoutOptions.Start,
                            },
                            statusLabel,
                        }
                    },
                    new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label()
                            {
                                Text = "Value:",
                                HorizontalOptions = LayoutOptions.Start,
                            },
                            valueLabel,
                        }
                    },
                    new Grid()
                    {
                        ColumnSpacing = 20,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition() { Width = GridLength.Star },
                            new ColumnDefinition() { Width = GridLength.Star },
                        },
                        Children =
                        {
                            deleteBtn,
                            editBtn,
                        }
                    },
                }
            }
        };
        // The frame background uses the same light/dark resource pair as both buttons, so the
        // button faces match the card behind them.
        frame.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            (Color)Application.Current.Resources["LightBackground"],
            (Color)Application.Current.Resources["DarkBackground"]);
        return frame;
    }

}
