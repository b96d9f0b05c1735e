using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using FieldSeeker.ValidationBehavior;
using FieldSeeker.Controls;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.Search;

public partial class AddSetExpressionPage : ContentPage
{
    private StackLayout BoolController;
    private BoolValueControl AllAnycontroller;
    private CollectionView AddSetExpressionData;
    private Button AddExpressionCancelButton;
    private Button AddExpressionOkButton;
    private Calender singleCalender = new(), doubleCalender = new();
    private Entry StringValueEntry, IntValueEntry;
    private CustomPicker TimeValue;
    private Label ExpressionText;

    private AddExpressionData AddSetExpressionViewModel = new();
    private ObservableCollection<AddExpressionData> ExpressionItems { get; set; }
    public AddSetExpressionPage( string addSetOrExpressionTitle, string listItemData)
    {
        InitializeComponent();
        AddSetExpressionViewModel.AddSetExpressionTitleContent = addSetOrExpressionTitle;
        this.Title = AddSetExpressionViewModel.AddSetExpressionTitleContent;
        AddSetExpressionViewModel.ParcelEditExpressionInstance = listItemData;
        AddSetExpressionViewModel.SetExpressionsValues();
        BindingContext = AddSetExpressionViewModel;
        ExpressionItems = AddSetExpressionViewModel.CollectionItem;
        // Must follow InitializeComponent, which creates the CollectionView this method fills.
        OnExpressionCollection();
    }

    private void InitializeComponent()
    {
        this.SetAppThemeColor(BackgroundColorProperty,
            (Color)Application.Current!.Resources["LightBackground"],
            (Color)Application.Current.Resources["DarkBackground"]);
        NavigationPage.SetBackButtonTitle(this, "");
        HideSoftInputOnTapped = true;

        var appBar = new CustomAppBar();
        appBar.SetBinding(CustomAppBar.TitleLableContentProperty, "TitleLableContent");
        appBar.SetBinding(CustomAppBar.IsIconVisibleProperty, "IsIconVisible");
        appBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, "IsActionButtonVisible");
        NavigationPage.SetTitleView(this, appBar);

        var toolbarItem = new ToolbarItem
        {
            Order = ToolbarItemOrder.Primary,
            Priority = 0,
        };
        toolbarItem.SetBinding(MenuItem.IconImageSourceProperty, "Toolbaritem");
        toolbarItem.SetBinding(MenuItem.CommandProperty, "AddNewSetCommand");
        ToolbarItems.Add(toolbarItem);

        var mainGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Padding = new Thickness(10),
            VerticalOptions = LayoutOptions.FillAndExpand,
        };
        AbsoluteLayout.SetLayoutBounds(mainGrid, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        BoolController = new StackLayout
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 10,
        };
        Grid.SetRow(BoolController, 0);
        Grid.SetColumn(BoolController, 0);
        BoolController.SetBinding(IsVisibleProperty, "BoolControllerVisible");

        AllAnycontroller = new BoolValueControl
        {
            AutomationId = "AllAnycontrollerID",
            Margin = new Thickness(10, 10, 10, 0),
        };
        AllAnycontroller.EventClicked += AllAnycontroller_EventClicked;
        AllAnycontroller.SetValue(BoolValueControl.LabelTextProperty, "Below Expressions in this set are true");
        AllAnycontroller.SetValue(BoolValueControl.ShowBoolTextOnOptionProperty, false);
        BoolController.Children.Add(AllAnycontroller);
        mainGrid.Children.Add(BoolController);

        AddSetExpressionData = new CollectionView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            ItemTemplate = new DataTemplate(LoadExpressionItemTemplate),
        };
        Grid.SetRow(AddSetExpressionData, 1);
        Grid.SetColumn(AddSetExpressionData, 0);
        AddSetExpressionData.SetBinding(ItemsView.ItemsSourceProperty, "CollectionItem");
        mainGrid.Children.Add(AddSetExpressionData);

        var buttonGrid = new Grid
        {
            Padding = new Thickness(15),
            VerticalOptions = LayoutOptions.EndAndExpand,
        };
        Grid.SetRow(buttonGrid, 2);
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        AddExpressionCancelButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            AutomationId = "AddExpressionCancelButtonID",
            Text = "Cancel",
            BorderWidth = 1,
            Margin = new Thickness(0, 0, 10, 0),
        };
        AddExpressionCancelButton.SetDynamicResource(StyleProperty, "CommonButton2");
        AddExpressionCancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        AddExpressionCancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        AddExpressionCancelButton.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(AddExpressionCancelButton, 0);
        AddExpressionCancelButton.Clicked += OnCancelButtonClicked;
        buttonGrid.Children.Add(AddExpressionCancelButton);

        AddExpressionOkButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Ok",
            AutomationId = "OnOkButtonClickedID",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0),
        };
        AddExpressionOkButton.SetDynamicResource(StyleProperty, "CommonButton2");
        AddExpressionOkButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        AddExpressionOkButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        AddExpressionOkButton.SetAppThemeColor(BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(AddExpressionOkButton, 1);
        AddExpressionOkButton.Clicked += OnOkButtonClicked;
        buttonGrid.Children.Add(AddExpressionOkButton);

        mainGrid.Children.Add(buttonGrid);

        var rootLayout = new AbsoluteLayout();
        rootLayout.Children.Add(mainGrid);
        Content = rootLayout;
    }

    public void OnExpressionCollection() 
    {
        // Stays empty when there is no validation controller, so the rule rebuild below is
        // skipped.
        IReadOnlyList<Validation> validationControllerList = new List<Validation>();
        if (AddSetExpressionViewModel.validationController != null)
        {
            validationControllerList = AddSetExpressionViewModel.validationController.GetValidationsForProperty("SetName");
        }

        // Only items not in edit mode and whose SetName has no error are listed, as copies;
        // CollectionItem itself is left unchanged.
        ObservableCollection<AddExpressionData> tempList = [];
        foreach (var item in AddSetExpressionViewModel.CollectionItem)
        {
            AddExpressionData changeitem = new()
            {
                Id = item.Id,
                FeatureId = item.FeatureId,
                GUID = item.GUID,
                IsInEditMode = item.IsInEditMode,
                SetName = item.SetName,
                xmlData = item.xmlData,
                Appearance = item.Appearance,
                ShowActionButtons = item.ShowActionButtons,
                IsNormalMode = item.IsNormalMode,
                IsEditMode = item.IsEditMode,
                ErrorMessages = item.ErrorMessages,
                IsError = item.IsError,
                Color = item.Color,
                AddNewExpressionCommand = item.AddNewExpressionCommand,
                Toolbaritem = item.Toolbaritem,
                TitleLableContent = item.TitleLableContent,
                IsIconVisible = item.IsIconVisible,
                IsActionButtonVisible = item.IsActionButtonVisible,
                BoolControllerVisible = item.BoolControllerVisible,
                Maplayername = item.Maplayername,
                Fieldname1 = item.Fieldname1,
                Operator = item.Operator,
                Fieldname2 = item.Fieldname2,
                AndOr = item.AndOr,
                AddSetExpressionTitleContent = item.AddSetExpressionTitleContent,
            };

            //avoid the duplicate expression in expression list for iOS
            if (item.IsInEditMode.Equals("false", StringComparison.OrdinalIgnoreCase) && item.SetName.IsError == false)
            {
                // Keeps the first item for each Id; later items with the same Id are dropped.
                if (tempList.FirstOrDefault(x => x.Id == item.Id) is null)
                {
                    tempList.Add(changeitem);
                }
            }
        }

        // Rules are rebuilt only when SetName has validations and no listed item has the current
        // SetName value.
        if (validationControllerList.Any() 
            && !(CheckDuplicationExpression(tempList))
            )
        {
            AddSetExpressionViewModel.RenewValidationController();
            AddSetExpressionViewModel.InitValidationRules();
        }
        // Replaces the CollectionItem binding source with the filtered list.
        AddSetExpressionData.ItemsSource = tempList;
    }

    /// <summary>
    /// True if any listed item has the same SetName value as the view model; an empty list gives
    /// false.
    /// </summary>
    bool CheckDuplicationExpression(ObservableCollection<AddExpressionData> tempList)
    {
        foreach (var item in tempList) 
        {
            if (item.SetName.Value == AddSetExpressionViewModel.SetName.Value)
                return true;
        }
        return false;
    }

    // Another code base's handlers, on a PopupService that exists nowhere; the built ones are in AddSetExpressionPage.xaml.cs.
#if OTHER_CODEBASE_FORM
    /// <summary>
    /// Recomputes the set values and rebinds the all/any section to the same view model.
    /// </summary>
    public void AllAnycontroller_EventClicked(object? sender, object e)
    {
        AddSetExpressionViewModel.SetExpressionsValues();
        if (BoolController is not null)
            BoolController.BindingContext = AddSetExpressionViewModel;
    }

    
    public void OnCancelButtonClicked(object? sender, EventArgs e)
    {
        _ = PopupService.Current.PopAsync();
    }

    /// <summary>
    /// Does the same as Cancel: closes the popup without awaiting it.
    /// </summary>
    public void OnOkButtonClicked(object? sender, EventArgs e)
    {
        _ = PopupService.Current.PopAsync();
    }
#endif
}
