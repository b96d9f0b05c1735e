/*
 * Builds a product treatment form in code: a scrolling column of pickers and numeric entries, with
 * two product rows that start hidden, above Cancel and Submit buttons, all inside an absolute
 * layout that also holds a hidden loader.
 */
using FieldSeeker.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.StormDrain;

public partial class StormDrainTreatment : ContentView
{
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid;
    private Label LblAlert, LblStormDrain;
    private StackLayout TreatmentStack;
    private CustomPicker ProductPicker, UnitPicker;
    private CustomEntryField TxtQuantity, TxtTreatArea, FirstProductQuantity, SecondProductQuantity, FirstProduct, SecondProduct;
    private Button CancelButton, ApplyButton;
    private ActivityLoader Loader;

    /// <summary>
    /// Loader is added last so its full-size overlay covers the form.
    /// </summary>
    private void InitializeComponent()
    {
        BackgroundColor = Colors.Transparent;

        mainAbsoluteLayout = new AbsoluteLayout();

        var container = new StackLayout
        {
            WidthRequest = 400,
            HeightRequest = 300,
            Opacity = 1
        };
        AbsoluteLayout.SetLayoutBounds(container, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(container, AbsoluteLayoutFlags.All);
        container.SetAppThemeColor(
            VisualElement.BackgroundColorProperty,
            (Color)Application.Current!.Resources["LightBackground"],
            (Color)Application.Current!.Resources["Gray900"]);

        var titleLabel = new Label
        {
            FontSize = 18,
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Text = "Product Treatment",
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Start,
            Margin = new Thickness(5)
        };
        titleLabel.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
        container.Children.Add(titleLabel);

        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(5),
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            }
        };

        var formStack = new StackLayout();
        Grid.SetRow(formStack, 0);

        var scrollView = new ScrollView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };

        var outerStack = new StackLayout
        {
            Orientation = StackOrientation.Vertical,
            VerticalOptions = LayoutOptions.StartAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Margin = new Thickness(5)
        };

        var fieldStack = new StackLayout
        {
            BackgroundColor = Colors.Transparent,
            Padding = new Thickness(10, 5, 10, 0),
            Orientation = StackOrientation.Vertical
        };

        LblAlert = new Label
        {
            AutomationId = "LblAlert",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Colors.Red,
            IsVisible = false,
            Padding = new Thickness(10)
        };
        fieldStack.Children.Add(LblAlert);

        LblStormDrain = new Label
        {
            AutomationId = "LblStormDrain",
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold,
            IsVisible = false
        };
        LblStormDrain.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
        fieldStack.Children.Add(LblStormDrain);

        ProductPicker = new CustomPicker
        {
            AutomationId = "ProductPicker",
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        ProductPicker.SetValue(CustomPicker.PlaceholderProperty, "Product *");
        ProductPicker.SelectionChanged += OnProductPickerSelectedIndexChanged;
        ProductPicker.WindowWidth = 300;
        fieldStack.Children.Add(ProductPicker);

        FirstProduct = new CustomEntryField
        {
            AutomationId = "FirstProduct",
            Placeholder = "FirstProduct *"
        };
        FirstProduct.SetValue(CustomEntryField.isEnabledProperty, false);
        FirstProduct.IsVisible = false;
        FirstProduct.HorizontalOptions = LayoutOptions.FillAndExpand;
        fieldStack.Children.Add(FirstProduct);

        FirstProductQuantity = new CustomEntryField
        {
            AutomationId = "FirstProductQuantity",
            Placeholder = "Quantity *",
            IsVisible = false,
            KeyboardType = Keyboard.Numeric,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        fieldStack.Children.Add(FirstProductQuantity);

        TxtQuantity = new CustomEntryField
        {
            AutomationId = "TxtQuantity",
            Placeholder = "Quantity *",
            KeyboardType = Keyboard.Numeric,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        fieldStack.Children.Add(TxtQuantity);

        SecondProduct = new CustomEntryField
        {
            AutomationId = "SecondProduct",
            Placeholder = "SecondProduct *"
        };
        SecondProduct.SetValue(CustomEntryField.isEnabledProperty, false);
        SecondProduct.IsVisible = false;
        SecondProduct.HorizontalOptions = LayoutOptions.FillAndExpand;
        fieldStack.Children.Add(SecondProduct);

        SecondProductQuantity = new CustomEntryField
        {
            AutomationId = "SecondProductQuantity",
            Placeholder = "Quantity *",
            IsVisible = false,
            KeyboardType = Keyboard.Numeric,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        fieldStack.Children.Add(SecondProductQuantity);

        TxtTreatArea = new CustomEntryField
        {
            AutomationId = "TxtTreatArea",
            Placeholder = "Treat Area *",
            KeyboardType = Keyboard.Numeric,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        fieldStack.Children.Add(TxtTreatArea);

        UnitPicker = new CustomPicker
        {
            AutomationId = "UnitPicker",
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        UnitPicker.SelectionChanged += OnUnitPickerSelectedIndexChanged;
        UnitPicker.SetValue(CustomPicker.PlaceholderProperty, "Unit");
        fieldStack.Children.Add(UnitPicker);

        TreatmentStack = new StackLayout
        {
            AutomationId = "TreatmentStack",
            Orientation = StackOrientation.Vertical
        };
        fieldStack.Children.Add(TreatmentStack);

        outerStack.Children.Add(fieldStack);
        scrollView.Content = outerStack;
        formStack.Children.Add(scrollView);
        MainFormGrid.Children.Add(formStack);

        var buttonGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            }
        };
        Grid.SetRow(buttonGrid, 1);

        CancelButton = new Button();
        CancelButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        CancelButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        CancelButton.Text = "Cancel";
        CancelButton.BorderWidth = 1;
        CancelButton.Clicked += CancelButton_Clicked;
        CancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
        CancelButton.Margin = new Thickness(0, 0, 10, 0);
        Grid.SetColumn(CancelButton, 0);
        buttonGrid.Children.Add(CancelButton);

        ApplyButton = new Button();
        ApplyButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        ApplyButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        ApplyButton.Text = "Submit";
        ApplyButton.BorderWidth = 1;
        ApplyButton.Margin = new Thickness(10, 0, 0, 0);
        ApplyButton.Clicked += SubmitButton_Clicked;
        ApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        ApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        ApplyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(ApplyButton, 1);
        buttonGrid.Children.Add(ApplyButton);

        MainFormGrid.Children.Add(buttonGrid);
        container.Children.Add(MainFormGrid);
        mainAbsoluteLayout.Children.Add(container);

        Loader = new ActivityLoader();
        Loader.SetValue(ActivityLoader.LoaderTextProperty, "Fetching product, please wait...");
        Loader.IsVisible = false;
        AbsoluteLayout.SetLayoutBounds(Loader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(Loader, AbsoluteLayoutFlags.All);
        Loader.HorizontalOptions = LayoutOptions.FillAndExpand;
        Loader.VerticalOptions = LayoutOptions.FillAndExpand;
        mainAbsoluteLayout.Children.Add(Loader);

        Content = mainAbsoluteLayout;
    }
}
