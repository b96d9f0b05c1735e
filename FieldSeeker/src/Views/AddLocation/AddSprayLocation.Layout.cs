/*
 * Builds the spray-location page in code: a full-page AbsoluteLayout holds a two-row grid, with
 * the scrolling form in row 0 and the Cancel/Apply row in row 1, plus a loader that sits on top of
 * everything. The expander holder has no row set, so it lands in row 0 over the form. The loader's
 * visibility and text are bound to IsBusy and LoaderLabelText. Picker, entry, tap and button
 * events are wired to handlers defined elsewhere in the partial class. Zone, Zone2, spray miles
 * and quantity entries start disabled through isEnabledProperty.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.AddLocation;

public partial class AddSprayLocation : ContentPage
{
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid, SubmitGrid;
    /// <summary>
    /// StartDate, EndDateLabel, EndDate, Treatment and Barrier stacks get only ids and their place
    /// in the form order here and are left empty.
    /// </summary>
    private StackLayout MainFormStackLayout, StartDateStackLayout, EndDateLabelStackLayout, EndDateStackLayout, TreatmentLayout, BarrierLayout, ExpanderVisibility;
    private CustomEntryField TxtZone, TxtZone2, TxtProduct, TxtTotalFogHours, TxtTotalSprayMiles, TxtFlowRate, TxtTreatmentLength, TxtQty, TxtQtyUnit, TxtTreatedAcres, TxtTreatedHectares;
    private CustomPicker EquipmentPicker, ProductPicker, TreatLengthUnitPicker, QuantityUnitPicker;
    private Expander dynamicFloater;
    private Image expanderImage;
    /// <summary>
    /// Each pairs a black text frame with a round 50-unit icon frame whose tap gesture raises the
    /// edit or delete handler; both sit inside the expander's content.
    /// </summary>
    private HorizontalStackLayout EditFormFrameVisibility, DeleteFrameVisibility;
    private Button CancelButton, ApplyButton;
    private ActivityLoader loader;
    private CheckBox ChkReQCReInspection = new CheckBox();

    /// <summary>
    /// Every field listed in the attribute counts as non-null once this returns, so each must be
    /// assigned here. The loader is added last so that it covers the whole form when shown.
    /// </summary>
    [MemberNotNull("mainAbsoluteLayout", "MainFormGrid", "MainFormStackLayout", "StartDateStackLayout",
        "EndDateLabelStackLayout", "EndDateStackLayout", "TxtZone", "TxtZone2", "EquipmentPicker",
        "ProductPicker", "TxtProduct", "TxtTotalFogHours", "TxtTotalSprayMiles", "TxtFlowRate",
        "TxtTreatmentLength", "TreatLengthUnitPicker", "TxtQty", "QuantityUnitPicker", "TxtQtyUnit",
        "TxtTreatedAcres", "TxtTreatedHectares", "TreatmentLayout", "BarrierLayout", "ExpanderVisibility",
        "dynamicFloater", "expanderImage", "EditFormFrameVisibility", "DeleteFrameVisibility",
        "SubmitGrid", "CancelButton", "ApplyButton", "loader")]
    private void InitializeComponent()
    {
        mainAbsoluteLayout = new AbsoluteLayout();
        MainFormGrid = new Grid();
        MainFormStackLayout = new StackLayout();
        StartDateStackLayout = new StackLayout();
        EndDateLabelStackLayout = new StackLayout();
        EndDateStackLayout = new StackLayout();
        TxtZone = new CustomEntryField();
        TxtZone2 = new CustomEntryField();
        EquipmentPicker = new CustomPicker();
        ProductPicker = new CustomPicker();
        TxtProduct = new CustomEntryField();
        TxtTotalFogHours = new CustomEntryField();
        TxtTotalSprayMiles = new CustomEntryField();
        TxtFlowRate = new CustomEntryField();
        TxtTreatmentLength = new CustomEntryField();
        TreatLengthUnitPicker = new CustomPicker();
        TxtQty = new CustomEntryField();
        QuantityUnitPicker = new CustomPicker();
        TxtQtyUnit = new CustomEntryField();
        TxtTreatedAcres = new CustomEntryField();
        TxtTreatedHectares = new CustomEntryField();
        TreatmentLayout = new StackLayout();
        BarrierLayout = new StackLayout();
        ExpanderVisibility = new StackLayout();
        dynamicFloater = new Expander();
        expanderImage = new Image();
        EditFormFrameVisibility = new HorizontalStackLayout();
        DeleteFrameVisibility = new HorizontalStackLayout();
        SubmitGrid = new Grid();
        CancelButton = new Button();
        ApplyButton = new Button();
        loader = new ActivityLoader();

        // Page
        Title = "AddSprayLocation";
        this.SetAppTheme<object>(BackgroundColorProperty,
            Application.Current!.Resources["LightBackground"],
            Application.Current.Resources["Gray900"]);
        NavigationPage.SetHasBackButton(this, false);
        HideSoftInputOnTapped = true;

        var pageStackLayout = new StackLayout();
        AbsoluteLayout.SetLayoutBounds(pageStackLayout, new Rect(1d, 1d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(pageStackLayout, AbsoluteLayoutFlags.All);

        // Main form grid
        MainFormGrid.VerticalOptions = LayoutOptions.FillAndExpand;
        MainFormGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
        MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        var formScrollView = new ScrollView();
        Grid.SetRow(formScrollView, 0);

        MainFormStackLayout.Spacing = 3d;
        MainFormStackLayout.Orientation = StackOrientation.Vertical;
        MainFormStackLayout.Padding = new Thickness(5d, 5d, 5d, 5d);

        StartDateStackLayout.ClassId = "StartDateTime";
        StartDateStackLayout.AutomationId = "StartDate";
        MainFormStackLayout.Children.Add(StartDateStackLayout);

        EndDateLabelStackLayout.ClassId = "EndDateLabel-Stack";
        EndDateLabelStackLayout.AutomationId = "EndDateLabel-StacSek";
        MainFormStackLayout.Children.Add(EndDateLabelStackLayout);

        EndDateStackLayout.ClassId = "ENDDATETIME-Stack";
        MainFormStackLayout.Children.Add(EndDateStackLayout);

        TxtZone.ClassId = "ZONE-Text";
        TxtZone.AutomationId = "ZONE-Text";
        TxtZone.Placeholder = "Zone";
        TxtZone.SetValue(CustomEntryField.isEnabledProperty, false);
        MainFormStackLayout.Children.Add(TxtZone);

        TxtZone2.ClassId = "ZONE2-Text";
        TxtZone2.AutomationId = "ZONE2-Text";
        TxtZone2.Placeholder = "Zone2";
        TxtZone2.SetValue(CustomEntryField.isEnabledProperty, false);
        MainFormStackLayout.Children.Add(TxtZone2);

        EquipmentPicker.SelectionChanged += ObjPicker_SelectedIndexChanged;
        EquipmentPicker.ClassId = "EQUIPTYPE-Text";
        EquipmentPicker.AutomationId = "EQUIPTYPE-Text";
        EquipmentPicker.SetValue(CustomPicker.PlaceholderProperty, "Select Equipment Type *");
        MainFormStackLayout.Children.Add(EquipmentPicker);

        ProductPicker.ClassId = "PRODUCT-Text";
        ProductPicker.AutomationId = "PRODUCT-Text";
        ProductPicker.SetValue(CustomPicker.PlaceholderProperty, "Select Product *");
        MainFormStackLayout.Children.Add(ProductPicker);

        TxtProduct.IsVisible = false;
        TxtProduct.ClassId = "Product-Text";
        TxtProduct.AutomationId = "Product-Text";
        MainFormStackLayout.Children.Add(TxtProduct);

        TxtTotalFogHours.ClassId = "TREATMENTHOURS-Text";
        TxtTotalFogHours.AutomationId = "TREATMENTHOURS-Text";
        TxtTotalFogHours.Placeholder = "Total Fog Hours  *";
        TxtTotalFogHours.KeyboardType = Keyboard.Numeric;
        MainFormStackLayout.Children.Add(TxtTotalFogHours);

        TxtTotalSprayMiles.TextChanged += ObjEntry_TextChanged;
        TxtTotalSprayMiles.ClassId = "TREATMENTLENGTH-Text";
        TxtTotalSprayMiles.SetValue(CustomEntryField.isEnabledProperty, false);
        TxtTotalSprayMiles.AutomationId = "TREATMENTLENGTH-Text";
        TxtTotalSprayMiles.KeyboardType = Keyboard.Numeric;
        MainFormStackLayout.Children.Add(TxtTotalSprayMiles);

        TxtFlowRate.TextChanged += ObjEntry_TextChanged;
        TxtFlowRate.ClassId = "FlowRate-Text";
        TxtFlowRate.AutomationId = "FlowRate-Text";
        TxtFlowRate.Placeholder = "Flow Rate *";
        TxtFlowRate.KeyboardType = Keyboard.Numeric;
        MainFormStackLayout.Children.Add(TxtFlowRate);

        TxtTreatmentLength.TextChanged += ObjEntry_TextChanged;
        TxtTreatmentLength.ClassId = "TREATMENTLENGTH-Text";
        TxtTreatmentLength.AutomationId = "TREATMENTLENGTH-Text";
        TxtTreatmentLength.Placeholder = "Treatment Length *";
        TxtTreatmentLength.KeyboardType = Keyboard.Numeric;
        MainFormStackLayout.Children.Add(TxtTreatmentLength);

        TreatLengthUnitPicker.ClassId = "TREATMENTLENGTHUNITS-Text";
        TreatLengthUnitPicker.AutomationId = "TREATMENTLENGTHUNITS-Text";
        TreatLengthUnitPicker.SetValue(CustomPicker.PlaceholderProperty, "Select Treatment Length Units *");
        MainFormStackLayout.Children.Add(TreatLengthUnitPicker);

        TxtQty.TextChanged += ObjEntry_TextChanged;
        TxtQty.ClassId = "QTY-Text";
        TxtQty.AutomationId = "QTY-Text";
        TxtQty.Placeholder = "Quantity *";
        TxtQty.KeyboardType = Keyboard.Numeric;
        TxtQty.SetValue(CustomEntryField.isEnabledProperty, false);
        MainFormStackLayout.Children.Add(TxtQty);

        QuantityUnitPicker.SelectionChanged += QuantityUnitPickerChanged;
        QuantityUnitPicker.ClassId = "QTYUNIT-Text";
        QuantityUnitPicker.AutomationId = "QuantityUnit-Text";
        QuantityUnitPicker.SetValue(CustomPicker.PlaceholderProperty, "Select Quantity unit *");
        MainFormStackLayout.Children.Add(QuantityUnitPicker);

        TxtQtyUnit.ClassId = "QTYUNIT-Text";
        TxtQtyUnit.AutomationId = "QTYUNIT-Text";
        MainFormStackLayout.Children.Add(TxtQtyUnit);

        TxtTreatedAcres.TextChanged += ObjEntry_TextChanged;
        TxtTreatedAcres.IsVisible = true;
        TxtTreatedAcres.ClassId = "TREATACRES-Text";
        TxtTreatedAcres.AutomationId = "TREATACRES-Text";
        TxtTreatedAcres.Placeholder = "Treated Acres *";
        TxtTreatedAcres.KeyboardType = Keyboard.Numeric;
        MainFormStackLayout.Children.Add(TxtTreatedAcres);

        TxtTreatedHectares.TextChanged += ObjEntry_TextChanged;
        TxtTreatedHectares.IsVisible = true;
        TxtTreatedHectares.ClassId = "TREATHECTARES-Text";
        TxtTreatedHectares.AutomationId = "TREATHECTARES-Text";
        TxtTreatedHectares.Placeholder = "Treated Hectares *";
        MainFormStackLayout.Children.Add(TxtTreatedHectares);

        TreatmentLayout.ClassId = "Treatment";
        MainFormStackLayout.Children.Add(TreatmentLayout);

        BarrierLayout.ClassId = "Barrier";
        MainFormStackLayout.Children.Add(BarrierLayout);

        formScrollView.Content = MainFormStackLayout;
        MainFormGrid.Children.Add(formScrollView);

        // Floating expander with edit and delete actions
        ExpanderVisibility.VerticalOptions = LayoutOptions.EndAndExpand;
        ExpanderVisibility.HorizontalOptions = LayoutOptions.EndAndExpand;
        ExpanderVisibility.Margin = new Thickness(15d);

        AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0d, 2d, 1d, 1d));
        dynamicFloater.Direction = ExpandDirection.Up;
        dynamicFloater.ExpandedChanged += dynamicFloater_ExpandedChanged;
        dynamicFloater.IsExpanded = false;

        var expanderHeaderFrame = new Frame
        {
            Margin = new Thickness(0d, 5d),
            Padding = new Thickness(0d),
            BorderColor = Colors.Transparent,
            CornerRadius = 30f,
            HeightRequest = 60d,
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 60d
        };
        expanderHeaderFrame.SetAppThemeColor(BackgroundColorProperty, Colors.Black, Colors.White);

        expanderImage.BackgroundColor = Colors.Transparent;
        expanderImage.HeightRequest = 30d;
        expanderImage.HorizontalOptions = LayoutOptions.Center;
        expanderImage.SetAppTheme<ImageSource>(Image.SourceProperty,
            ImageSource.FromFile("expander_plus.png"),
            ImageSource.FromFile("expander_plus_dark.png"));
        expanderImage.VerticalOptions = LayoutOptions.Center;
        expanderImage.WidthRequest = 30d;
        expanderHeaderFrame.Content = expanderImage;
        dynamicFloater.Header = expanderHeaderFrame;

        var expanderContent = new VerticalStackLayout
        {
            Spacing = 0d,
            Margin = new Thickness(0d),
            Padding = new Thickness(0d)
        };

        var editLabelFrame = new Frame
        {
            Padding = new Thickness(0d),
            Margin = new Thickness(10d),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150d,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Edit" }
        };
        EditFormFrameVisibility.Children.Add(editLabelFrame);

        var editButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        var editButtonFrame = new Frame
        {
            Margin = new Thickness(0d, 5d),
            Padding = new Thickness(0d),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25f,
            HeightRequest = 50d,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50d
        };
        var editTap = new TapGestureRecognizer();
        editTap.Tapped += EditButton_Clicked;
        editButtonFrame.GestureRecognizers.Add(editTap);
        var editImage = new Image
        {
            HeightRequest = 25d,
            HorizontalOptions = LayoutOptions.Center
        };
        editImage.SetAppTheme<ImageSource>(Image.SourceProperty,
            ImageSource.FromFile("edit.png"),
            ImageSource.FromFile("edit.png"));
        editImage.VerticalOptions = LayoutOptions.Center;
        editImage.WidthRequest = 25d;
        editButtonFrame.Content = editImage;
        editButtonGrid.Children.Add(editButtonFrame);
        EditFormFrameVisibility.Children.Add(editButtonGrid);
        expanderContent.Children.Add(EditFormFrameVisibility);

        var deleteLabelFrame = new Frame
        {
            Padding = new Thickness(0d),
            Margin = new Thickness(10d),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150d,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Delete" }
        };
        DeleteFrameVisibility.Children.Add(deleteLabelFrame);

        var deleteButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        var deleteButtonFrame = new Frame
        {
            Margin = new Thickness(0d, 5d),
            Padding = new Thickness(0d),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25f,
            HeightRequest = 50d,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50d
        };
        var deleteTap = new TapGestureRecognizer();
        deleteTap.Tapped += DeleteButton_Clicked;
        deleteButtonFrame.GestureRecognizers.Add(deleteTap);
        var deleteImage = new Image
        {
            HeightRequest = 25d,
            HorizontalOptions = LayoutOptions.Center
        };
        deleteImage.SetAppTheme<ImageSource>(Image.SourceProperty,
            ImageSource.FromFile("delete.png"),
            ImageSource.FromFile("delete.png"));
        deleteImage.VerticalOptions = LayoutOptions.Center;
        deleteImage.WidthRequest = 25d;
        deleteButtonFrame.Content = deleteImage;
        deleteButtonGrid.Children.Add(deleteButtonFrame);
        DeleteFrameVisibility.Children.Add(deleteButtonGrid);
        expanderContent.Children.Add(DeleteFrameVisibility);

        dynamicFloater.Content = expanderContent;
        ExpanderVisibility.Children.Add(dynamicFloater);
        MainFormGrid.Children.Add(ExpanderVisibility);

        // Submit buttons
        Grid.SetRow(SubmitGrid, 1);
        SubmitGrid.Padding = new Thickness(15d);
        SubmitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        SubmitGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        CancelButton.SetDynamicResource(StyleProperty, "CommonButton2");
        CancelButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        CancelButton.Text = "Cancel";
        CancelButton.BorderWidth = 1d;
        CancelButton.Clicked += CancelButton_Clicked;
        CancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);
        CancelButton.Margin = new Thickness(0d, 0d, 10d, 0d);
        Grid.SetColumn(CancelButton, 0);
        SubmitGrid.Children.Add(CancelButton);

        ApplyButton.SetDynamicResource(StyleProperty, "CommonButton2");
        ApplyButton.HorizontalOptions = LayoutOptions.FillAndExpand;
        ApplyButton.Text = "Apply";
        ApplyButton.BorderWidth = 1d;
        ApplyButton.Margin = new Thickness(10d, 0d, 0d, 0d);
        ApplyButton.Clicked += ApplyButton_Clicked;
        ApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        ApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        ApplyButton.SetAppThemeColor(BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(ApplyButton, 1);
        SubmitGrid.Children.Add(ApplyButton);

        MainFormGrid.Children.Add(SubmitGrid);
        pageStackLayout.Children.Add(MainFormGrid);
        mainAbsoluteLayout.Children.Add(pageStackLayout);

        // Busy indicator
        AbsoluteLayout.SetLayoutBounds(loader, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(loader, AbsoluteLayoutFlags.All);
        loader.HorizontalOptions = LayoutOptions.FillAndExpand;
        loader.SetBinding(IsVisibleProperty, "IsBusy");
        loader.SetBinding(ActivityLoader.LoaderTextProperty, "LoaderLabelText");
        loader.VerticalOptions = LayoutOptions.FillAndExpand;
        mainAbsoluteLayout.Children.Add(loader);

        Content = mainAbsoluteLayout;
    }
}
