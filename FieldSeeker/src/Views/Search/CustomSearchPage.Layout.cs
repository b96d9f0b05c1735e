using CommunityToolkit.Mvvm.Messaging;
using FieldSeeker.Controls;
using FieldSeeker.ViewModels;
using Esri.ArcGISRuntime.Mapping;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.Search;

/// <summary>
/// Page for search query builder
/// Calls relevant commands to filter based on user query.
/// </summary>
public partial class CustomSearchPage : ContentPage
{
    private Grid searchScreenGrid;
    private CustomPicker layerPicker;
    private StackLayout layerTypeSelect;
    private Button AddExpression;
    private Button AddSet;
    private StackLayout BoolController;
    private BoolValueControl AllAnycontroller;
    private CollectionView AddExpressionsSetData;
    private Button CustomSearchCancelButton;
    private Button CustomSearchApplyButton;

    // Another form of the parameterless constructor; the built one is in CustomSearchPage.xaml.cs.
#if OTHER_CODEBASE_FORM
    public CustomSearchPage() { InitializeComponent(); }
#endif


    public CustomSearchPage(CreateQueryVM CreateQueryVM, Layer? selectedLayer, List<Layer> layersList)
    {
        InitializeComponent();
        // Not awaited, so the constructor returns at once and the temp store is cleared about 500
        // ms later on a background thread.
        Task.Run(async () =>
        {
            await Task.Delay(500);
            StoreController.clearTempStore();
        });


        BindingContext = CreateQueryVM; // Context is the Create query settings, so all the bindings are handled by the VM
        // The picker lists the given layers under its "Select Layer" caption, with the given layer chosen.
        layerPicker.Items = new ObservableCollection<string>(layersList.Select(x => x.Name).Prepend("Select Layer"));
        layerPicker.SelectedIndex = layerPicker.Items.IndexOf(selectedLayer?.Name);
    }

    /// <summary>
    /// The loader is added after the grid so it covers the whole page while IsBusy is true; all
    /// binding paths resolve against the BindingContext.
    /// </summary>
    private void InitializeComponent()
    {
        var rootLayout = new AbsoluteLayout();

        this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            GetStaticResource<Color>("LightBackground"),
            GetStaticResource<Color>("DarkBackground"));
        NavigationPage.SetHasBackButton(this, false);
        Title = "Search";
        HideSoftInputOnTapped = true;
        NavigationPage.SetBackButtonTitle(this, "");

        var appBar = new CustomAppBar();
        appBar.SetBinding(CustomAppBar.TitleLableContentProperty, "TitleLableContent");
        appBar.SetBinding(CustomAppBar.IsIconVisibleProperty, "IsIconVisible");
        appBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, "IsActionButtonVisible");
        NavigationPage.SetTitleView(this, appBar);

        searchScreenGrid = new Grid
        {
            StyleId = "searchScreenGrid",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(searchScreenGrid, new Rect(1d, 1d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(searchScreenGrid, AbsoluteLayoutFlags.All);
        searchScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        searchScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        searchScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        searchScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        searchScreenGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        searchScreenGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        // Layer selection and expression controls
        var queryLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(10d, 20d, 10d, 0d)
        };
        AbsoluteLayout.SetLayoutBounds(queryLayout, new Rect(1d, 1d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(queryLayout, AbsoluteLayoutFlags.All);
        Grid.SetRow(queryLayout, 1);
        Grid.SetColumn(queryLayout, 0);

        layerPicker = new CustomPicker
        {
            StyleId = "layerPicker",
            AutomationId = "SELECTLAYERID"
        };
        layerPicker.SetValue(CustomPicker.PlaceholderProperty, "Select Layer");
        layerPicker.SetValue(CustomPicker.LabelFontsizeProperty, 12f);
        layerPicker.SetBinding(CustomPicker.isEnabledProperty, "LayerEnable");
        layerPicker.SetValue(CustomPicker.EntryFontSizeProperty, 14f);
        layerPicker.LabelFontColor = GetStaticResource<Color>("SecondaryGrey");
        layerPicker.SetAppThemeColor(CustomPicker.FontColorProperty,
            GetStaticResource<Color>("PrimaryBlack"),
            GetStaticResource<Color>("PrimaryWhite"));
        layerPicker.SelectionChanged += LayerPicker_SelectionChanged;
        queryLayout.Children.Add(layerPicker);

        layerTypeSelect = new StackLayout { StyleId = "layerTypeSelect" };
        queryLayout.Children.Add(layerTypeSelect);

        var addButtonsGrid = new Grid();
        addButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        addButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        AddExpression = new Button
        {
            StyleId = "AddExpression",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            AutomationId = "AddExpressionID",
            Text = "Add Expression",
            BorderWidth = 1d,
            CornerRadius = 5,
            TextColor = GetStaticResource<Color>("DarkRed"),
            BorderColor = GetStaticResource<Color>("DarkRed"),
            Margin = new Thickness(0d, 0d, 10d, 0d)
        };
        AddExpression.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        AddExpression.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            GetStaticResource<Color>("LightBackground"),
            GetStaticResource<Color>("DarkBackground"));
        AddExpression.SetBinding(Button.CommandProperty, "GoToAddExpressionCommand");
        Grid.SetColumn(AddExpression, 0);
        addButtonsGrid.Children.Add(AddExpression);

        AddSet = new Button
        {
            StyleId = "AddSet",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Add Set",
            CornerRadius = 5,
            AutomationId = "AddSetID",
            BorderWidth = 1d,
            TextColor = GetStaticResource<Color>("DarkRed"),
            BorderColor = GetStaticResource<Color>("DarkRed"),
            Margin = new Thickness(10d, 0d, 0d, 0d)
        };
        AddSet.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        AddSet.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            GetStaticResource<Color>("LightBackground"),
            GetStaticResource<Color>("DarkBackground"));
        AddSet.SetBinding(Button.CommandProperty, "GoToAddSetCommand");
        Grid.SetColumn(AddSet, 1);
        addButtonsGrid.Children.Add(AddSet);

        queryLayout.Children.Add(addButtonsGrid);

        BoolController = new StackLayout
        {
            StyleId = "BoolController",
            AutomationId = "BoolControllerID"
        };
        BoolController.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");

        AllAnycontroller = new BoolValueControl
        {
            StyleId = "AllAnycontroller",
            AutomationId = "AllAnycontrollerID",
            Margin = new Thickness(0d, 10d, 0d, 0d)
        };
        AllAnycontroller.EventClicked += AllAnycontroller_EventClicked;
        AllAnycontroller.SetValue(BoolValueControl.LabelTextProperty, "Below Expression in this set are true");
        AllAnycontroller.SetValue(BoolValueControl.ShowBoolTextOnOptionProperty, false);
        BoolController.Children.Add(AllAnycontroller);

        queryLayout.Children.Add(BoolController);
        searchScreenGrid.Children.Add(queryLayout);

        // Expressions and sets
        AddExpressionsSetData = new CollectionView
        {
            StyleId = "AddExpressionsSetData",
            Margin = new Thickness(10d),
            ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                VerticalItemSpacing = 15d
            },
            ItemTemplate = new DataTemplate(LoadDataTemplate)
        };
        Grid.SetRow(AddExpressionsSetData, 2);
        searchScreenGrid.Children.Add(AddExpressionsSetData);

        // Cancel / Apply
        var actionGrid = new Grid
        {
            Padding = new Thickness(15d),
            AutomationId = "IsCancelSearchGridForCustomVisibleID"
        };
        Grid.SetRow(actionGrid, 3);
        actionGrid.SetBinding(VisualElement.IsVisibleProperty, "IsCancelSearchGridForCustomVisible");
        actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        CustomSearchCancelButton = new Button
        {
            StyleId = "CustomSearchCancelButton",
            AutomationId = "CustomSearchCancelButtonID",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Cancel",
            BorderWidth = 1d,
            Margin = new Thickness(0d, 0d, 10d, 0d)
        };
        CustomSearchCancelButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        CustomSearchCancelButton.SetBinding(Button.CommandProperty, "CustomSearchCancelCommand");
        CustomSearchCancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CustomSearchCancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CustomSearchCancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(CustomSearchCancelButton, 0);
        actionGrid.Children.Add(CustomSearchCancelButton);

        CustomSearchApplyButton = new Button
        {
            StyleId = "CustomSearchApplyButton",
            AutomationId = "CustomSearchApplyButtonID",
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Apply",
            BorderWidth = 1d,
            Margin = new Thickness(10d, 0d, 0d, 0d)
        };
        CustomSearchApplyButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        CustomSearchApplyButton.SetBinding(Button.CommandProperty, "CustomSearchApplyCommand");
        CustomSearchApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        CustomSearchApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CustomSearchApplyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(CustomSearchApplyButton, 1);
        actionGrid.Children.Add(CustomSearchApplyButton);

        searchScreenGrid.Children.Add(actionGrid);
        rootLayout.Children.Add(searchScreenGrid);

        // Busy indicator
        var loader = new ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(loader, new Rect(0d, 0d, 1d, 1d));
        AbsoluteLayout.SetLayoutFlags(loader, AbsoluteLayoutFlags.All);
        loader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
        rootLayout.Children.Add(loader);

        Content = rootLayout;
    }

    /// <summary>
    /// Returns default, which is null for Color, when there is no current application, the key is
    /// absent or the value is another type.
    /// </summary>
    private static T GetStaticResource<T>(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value) && value is T typed)
            return typed;
        return default!;
    }

    // Empty repeats of the handlers in CustomSearchPage.xaml.cs.
#if OTHER_CODEBASE_FORM
    private void LayerPicker_SelectionChanged(object sender, object parameter)
    {
    }
    private void AllAnycontroller_EventClicked(object sender, object e)
    {
    }
#endif
}
