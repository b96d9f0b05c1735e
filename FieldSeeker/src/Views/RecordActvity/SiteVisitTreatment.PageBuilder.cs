using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Animations;
using Newtonsoft.Json.Linq;
using Esri.ArcGISRuntime.Portal;
#if ANDROID
using AndroidX.AppCompat.App;
using Android.OS;
#endif

namespace FieldSeeker.Views.RecordActvity;

public partial class SiteVisitTreatment : ContentPage
{
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid;
    private StackLayout MainFormStackLayout;
    private Expander dynamicFloater;
    private Image expanderImage;
    private HorizontalStackLayout DeleteFrameVisibility;
    private Button CancelButton;
    private Button ApplyButton;

    public SiteVisitTreatment()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        this.SetAppTheme<object>(BackgroundColorProperty, Application.Current.Resources["LightBackground"], Application.Current.Resources["DarkBackground"]);
        NavigationPage.SetHasBackButton(this, false);
        HideSoftInputOnTapped = true;
        Title = "SiteVisitTreatment";

        MainFormStackLayout = new StackLayout
        {
            AutomationId = "MainFormStackLayout",
            Spacing = 3,
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(5, 5, 5, 5)
        };

        expanderImage = new Image
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30
        };
        expanderImage.SetAppTheme<ImageSource>(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");

        var expanderHeader = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BorderColor = Colors.Transparent,
            CornerRadius = 30,
            HeightRequest = 60,
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 60,
            Content = expanderImage
        };
        expanderHeader.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);

        var deleteLabelFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label
            {
                TextColor = Colors.White,
                Text = "Delete"
            }
        };

        var deleteImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        deleteImage.SetAppTheme<ImageSource>(Image.SourceProperty, "delete.png", "delete.png");

        var deleteTap = new TapGestureRecognizer();
        deleteTap.Tapped += DeleteButton_Clicked;

        var deleteButtonFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = deleteImage
        };
        deleteButtonFrame.GestureRecognizers.Add(deleteTap);

        var deleteButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        deleteButtonGrid.Children.Add(deleteButtonFrame);

        DeleteFrameVisibility = new HorizontalStackLayout
        {
            IsVisible = false
        };
        DeleteFrameVisibility.Children.Add(deleteLabelFrame);
        DeleteFrameVisibility.Children.Add(deleteButtonGrid);

        var floaterContent = new VerticalStackLayout
        {
            Spacing = 0,
            Margin = new Thickness(0),
            Padding = new Thickness(0)
        };
        floaterContent.Children.Add(DeleteFrameVisibility);

        dynamicFloater = new Expander
        {
            Direction = ExpandDirection.Up,
            IsVisible = false,
            IsExpanded = false,
            Header = expanderHeader,
            Content = floaterContent
        };
        AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0, 2, 1, 1));

        var floaterLayout = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(15)
        };
        floaterLayout.Children.Add(dynamicFloater);

        CancelButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Cancel",
            BorderWidth = 1,
            Margin = new Thickness(0, 0, 10, 0)
        };
        CancelButton.SetDynamicResource(StyleProperty, "CommonButton2");
        CancelButton.Clicked += CancelButton_Clicked;
        CancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(CancelButton, 0);

        ApplyButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Submit",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0)
        };
        ApplyButton.SetDynamicResource(StyleProperty, "CommonButton2");
        ApplyButton.Clicked += SubmitButton_Clicked;
        ApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        ApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        ApplyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(ApplyButton, 1);

        var buttonGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(buttonGrid, 1);
        buttonGrid.Children.Add(CancelButton);
        buttonGrid.Children.Add(ApplyButton);

        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        MainFormGrid.Children.Add(new ScrollView { Content = MainFormStackLayout });
        MainFormGrid.Children.Add(floaterLayout);
        MainFormGrid.Children.Add(buttonGrid);

        var formLayout = new StackLayout();
        AbsoluteLayout.SetLayoutBounds(formLayout, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(formLayout, AbsoluteLayoutFlags.All);
        formLayout.Children.Add(MainFormGrid);

        var activityLoader = new FieldSeeker.Controls.ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
        activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

        mainAbsoluteLayout = new AbsoluteLayout();
        mainAbsoluteLayout.Children.Add(formLayout);
        mainAbsoluteLayout.Children.Add(activityLoader);

        Content = mainAbsoluteLayout;
    }

    // Another code base's Delete/Cancel/Submit, on a view model that exists nowhere (SiteVisitTreatmentViewModel, MapViewModel); the built ones are in .ButtonAndDateHandlers.
#if OTHER_CODEBASE_FORM
    public void DeleteButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            var viewModel = BindingContext as SiteVisitTreatmentViewModel;
            ViewModels.MapViewModel.presentDialog = false;
            viewModel?.DeleteCommand.Execute(null);
        }
        catch (Exception ex)
        {
            FieldSeeker.AppCenter.Crashes.TrackError(ex, new Dictionary<string, string> {
        { "Page", "SiteVisitTreatment" },
        { "Method", "DeleteButton_Clicked" }
    });
        }
    }

    public async void CancelButton_Clicked(object sender, EventArgs e)
    {
        bool answer = await DisplayAlert("Cancel", "Do you want to cancel your input?", "Yes", "No");
        if (answer)
        {
            ViewModels.MapViewModel.presentDialog = false;
            await NavigateToPreviousPageAsync();
        }
    }

    public async void SubmitButton_Clicked(object sender, EventArgs e)
    {
        try
        {

            var viewModel = BindingContext as SiteVisitTreatmentViewModel;
            ViewModels.MapViewModel.presentDialog = false;
            if (viewModel?.SubmitCommand != null && viewModel.SubmitCommand.CanExecute(null))
            {
                await viewModel.SubmitCommand.ExecuteAsync(null);
                var resultSub = await LogDictionary(viewModel.editResults.First().Values);
                Microsoft.Maui.Controls.Application.Current.MainPage = new NavigationPage(new MapMenu());
                await (Application.Current.MainPage as NavigationPage).Navigation.PopToRootAsync();
            }
        }
        catch (Exception ex)
        {
            FieldSeeker.AppCenter.Crashes.TrackError(ex, new Dictionary<string, string> {
        { "Page", "SiteVisitTreatment" },
        { "Method", "SubmitButton_Clicked" }
    });
        }
    }
#endif

}
