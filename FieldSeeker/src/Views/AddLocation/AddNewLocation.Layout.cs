using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using FieldSeeker.ViewModels;
using Microsoft.Maui.Layouts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FieldSeeker.Views.AddLocation;

public partial class AddNewLocation : ContentPage
{
    AddLocationViewModel viewModel;
    HomeMapViewModel homeMapViewModel;
    EnterLocationViewModel locationViewModel;
    CaptureMediaPopup captureMediaPopup;
    SnackBar resultBar;

    AbsoluteLayout mainAbsoluteLayout;
    Grid MainFormGrid;
    Frame NavigationFrame;
    StackLayout MainFormStackLayout;
    StackLayout ExpanderVisibility;
    Expander dynamicFloater;
    Image expanderImage;
    HorizontalStackLayout ActivityFrameVisibility;
    HorizontalStackLayout HistoryFrameVisibility;
    HorizontalStackLayout MoveToFrameVisibility;
    HorizontalStackLayout AttachmentFrameVisibility;
    Label CountBtn;
    HorizontalStackLayout EditFormFrameVisibility;
    HorizontalStackLayout DeleteFrameVisibility;
    Grid SubmitGrid;
    Button CancelButton;
    Button ApplyButton;

    public AddNewLocation(AddLocationViewModel viewModel, HomeMapViewModel homeMapViewModel, EnterLocationViewModel locationViewModel, CaptureMediaPopup captureMediaPopup, SnackBar resultBar)
	{
        InitializeComponent();
        this.viewModel = viewModel;
        this.homeMapViewModel = homeMapViewModel;
        this.locationViewModel = locationViewModel;
        this.captureMediaPopup = captureMediaPopup;
        this.resultBar = resultBar;
    }

    /// <summary>
    /// The page is built in code. NavigationFrame sits in row 0, and the scroll view and floating
    /// menu share the star-sized row 1, so the menu overlays the form. The submit buttons are in
    /// row 2. The loader is added last to the AbsoluteLayout so it draws above everything while
    /// IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetAppThemeColor(BackgroundColorProperty, GetResourceColor("LightBackground"), GetResourceColor("Gray900"));
        NavigationPage.SetHasBackButton(this, false);
        this.SetBinding(TitleProperty, new Binding("AddNewLocationTitle", BindingMode.TwoWay));
        HideSoftInputOnTapped = true;

        var appBar = new CustomAppBar();
        appBar.SetBinding(CustomAppBar.TitleLableContentProperty, new Binding("TitleLableContent"));
        appBar.SetBinding(CustomAppBar.IsIconVisibleProperty, new Binding("IsIconVisible"));
        appBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, new Binding("IsActionButtonVisible"));
        NavigationPage.SetTitleView(this, appBar);

        // Directions frame
        var directionImage = new Image
        {
            Source = ImageSource.FromFile("direction_disabled.png"),
            HeightRequest = 20,
            WidthRequest = 20
        };
        NavigationFrame = new Frame
        {
            CornerRadius = 2,
            BorderColor = Colors.Green,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(10),
            IsVisible = false,
            Padding = new Thickness(5),
            Content = new HorizontalStackLayout
            {
                Spacing = 5,
                Children =
                {
                    directionImage,
                    new Label { Text = "Directions", TextColor = Colors.Green }
                }
            }
        };
        var navigationTap = new TapGestureRecognizer();
        navigationTap.Tapped += NavigationFrame_Tapped;
        NavigationFrame.GestureRecognizers.Add(navigationTap);
        Grid.SetRow(NavigationFrame, 0);

        // Form
        MainFormStackLayout = new StackLayout
        {
            Spacing = 3,
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(5, 5, 5, 5)
        };
        var formScrollView = new ScrollView { Content = MainFormStackLayout };
        Grid.SetRow(formScrollView, 1);

        // Floating action menu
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
        expanderHeader.SetAppThemeColor(BackgroundColorProperty, Colors.Black, Colors.White);

        ActivityFrameVisibility = CreateActionRow("Activity", "activity.png", ActivityButton_Clicked);
        HistoryFrameVisibility = CreateActionRow("History", "larvae.png", HistoryButton_Clicked);
        MoveToFrameVisibility = CreateActionRow("Move To", "activity.png", MoveToButton_Clicked);
        AttachmentFrameVisibility = CreateAttachmentRow();
        EditFormFrameVisibility = CreateActionRow("Edit", "edit.png", EditButton_Clicked);
        DeleteFrameVisibility = CreateActionRow("Delete", "delete.png", DeleteButton_Clicked);

        dynamicFloater = new Expander
        {
            Direction = ExpandDirection.Up,
            IsExpanded = false,
            Header = expanderHeader,
            Content = new VerticalStackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Children =
                {
                    ActivityFrameVisibility,
                    HistoryFrameVisibility,
                    MoveToFrameVisibility,
                    AttachmentFrameVisibility,
                    EditFormFrameVisibility,
                    DeleteFrameVisibility
                }
            }
        };
        AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0, 2, 1, 1));
        dynamicFloater.ExpandedChanged += dynamicFloater_ExpandedChanged;

        ExpanderVisibility = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(15),
            Children = { dynamicFloater }
        };
        Grid.SetRow(ExpanderVisibility, 1);

        // Submit buttons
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
        CancelButton.SetAppThemeColor(BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(CancelButton, 0);

        ApplyButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Apply",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0)
        };
        ApplyButton.SetDynamicResource(StyleProperty, "CommonButton2");
        ApplyButton.Clicked += ApplyButton_Clicked;
        ApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        ApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        ApplyButton.SetAppThemeColor(BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(ApplyButton, 1);

        SubmitGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            },
            Children = { CancelButton, ApplyButton }
        };
        Grid.SetRow(SubmitGrid, 2);

        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = GridLength.Auto }
            },
            Children = { NavigationFrame, formScrollView, ExpanderVisibility, SubmitGrid }
        };

        var mainStackLayout = new StackLayout { Children = { MainFormGrid } };
        AbsoluteLayout.SetLayoutBounds(mainStackLayout, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(mainStackLayout, AbsoluteLayoutFlags.All);

        var activityLoader = new ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
        activityLoader.SetBinding(IsVisibleProperty, new Binding("IsBusy"));

        mainAbsoluteLayout = new AbsoluteLayout
        {
            Children = { mainStackLayout, activityLoader }
        };

        Content = mainAbsoluteLayout;
    }

    /// <summary>
    /// This returns null when there is no application, the key is missing, or the value is not a
    /// Color.
    /// </summary>
    private static Color GetResourceColor(string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            return value as Color;
        }
        return null;
    }

    private static Frame CreateIconFrame(string icon, EventHandler<TappedEventArgs> tapped)
    {
        var iconImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        // The same icon is used for both light and dark themes.
        iconImage.SetAppTheme<ImageSource>(Image.SourceProperty, icon, icon);

        var iconFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = iconImage
        };
        var tap = new TapGestureRecognizer();
        tap.Tapped += tapped;
        iconFrame.GestureRecognizers.Add(tap);
        return iconFrame;
    }

    /// <summary>
    /// Attachment rows pass false so the title keeps its 150 width and leaves room for the count
    /// badge.
    /// </summary>
    private static Frame CreateTitleFrame(string title, bool fillHorizontally)
    {
        var titleFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = title }
        };
        if (fillHorizontally)
        {
            titleFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
        return titleFrame;
    }

    private static HorizontalStackLayout CreateActionRow(string title, string icon, EventHandler<TappedEventArgs> tapped)
    {
        var row = new HorizontalStackLayout();
        row.Children.Add(CreateTitleFrame(title, true));
        row.Children.Add(new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Children = { CreateIconFrame(icon, tapped) }
        });
        return row;
    }

    private HorizontalStackLayout CreateAttachmentRow()
    {
        CountBtn = new Label
        {
            TextColor = Colors.White,
            Text = "0",
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        var countFrame = new Frame
        {
            BackgroundColor = Colors.Black,
            Margin = new Thickness(30, 0, 0, 0),
            HeightRequest = 30,
            WidthRequest = 30,
            CornerRadius = 15,
            BorderColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Start,
            Padding = new Thickness(0),
            Content = CountBtn
        };

        var row = new HorizontalStackLayout();
        row.Children.Add(CreateTitleFrame("Attachments", false));
        row.Children.Add(new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Children = { CreateIconFrame("add_attach.png", AddAttachment_Tapped), countFrame }
        });
        return row;
    }

    // Another code base's panel and edit handlers, on a view model and services that exist nowhere (GlobalSettings, locationViewModel, AttemptAndFetchService); the built page has its own (.FieldEvents, .BackEditDelete, .Menus, .ActivityAndMedia).
#if OTHER_CODEBASE_FORM
    /// <summary>
    /// This does nothing unless a location is selected. Active navigation is stopped first, and the
    /// geometry and feature are passed keyed by their property names.
    /// </summary>
    private void NavigationFrame_Tapped(object sender, TappedEventArgs e)
    {
        if (viewModel.IsLocationSelected)
        {
            if (GlobalSettings.NavigationStatus == true)
            {
                homeMapViewModel.Navigation_Commannd.Execute(false);
            }
            var extras = new Dictionary<string, object>()
            {
                { nameof(viewModel.SelectedGeometry),viewModel.SelectedGeometry},
                { nameof(viewModel.SelectedFeature),viewModel.SelectedFeature},

            };
            Shell.Current.GoToAsync($"//{nameof(HomeMapPage)}", extras);
        }
    }

    /// <summary>
    /// Each panel button shows its own row and hides the other two. Activity and History also clear
    /// SelectedFeature first.
    /// </summary>
    private void MoveToButton_Clicked(object sender, TappedEventArgs e)
    {
        MoveToFrameVisibility.IsVisible = true;
        ActivityFrameVisibility.IsVisible = false;
        HistoryFrameVisibility.IsVisible = false;
    }

    private void ActivityButton_Clicked(object sender, TappedEventArgs e)
    {
        viewModel.SelectedFeature = null;
        ActivityFrameVisibility.IsVisible = true;
        HistoryFrameVisibility.IsVisible = false;
        MoveToFrameVisibility.IsVisible = false;
    }

    private void HistoryButton_Clicked(object sender, TappedEventArgs e)
    {
        viewModel.SelectedFeature = null;
        HistoryFrameVisibility.IsVisible = true;
        MoveToFrameVisibility.IsVisible = false;
        ActivityFrameVisibility.IsVisible = false;
    }

    /// <summary>
    /// The local variable shadows the image field and holds the Expander that raised the event, so
    /// the 1.2 scale and the -5,-5 offset move the whole menu, header and rows together, and are
    /// undone when it collapses.
    /// </summary>
    private void dynamicFloater_ExpandedChanged(object sender, CommunityToolkit.Maui.Core.ExpandedChangedEventArgs e)
    {
        var expanderImage = sender as Expander;

        if (expanderImage is not null)
        {
            if (expanderImage.IsExpanded)
            {
                expanderImage.Scale = 1.2;
                expanderImage.TranslationX = -5;
                expanderImage.TranslationY = -5;
            }
            else
            {
                expanderImage.Scale = 1.0;
                expanderImage.TranslationX = 0;
                expanderImage.TranslationY = 0;
            }
        }
    }

    private async void AddAttachment_Tapped(object sender, TappedEventArgs e)
    {
        // The count is read from GlobalSettings after the popup closes. A false result then
        // discards the captured images through DeleteImages.
        var result = await captureMediaPopup.ShowPopupAsync(resultBar);
        CountBtn.Text = GlobalSettings.SavedLocationImages.Count().ToString();
        if (!result)
        {
            await viewModel.DeleteImages();
        }
    }

    private void CancelButton_Clicked(object sender, EventArgs e)
    {
            // Unlike Directions, Cancel does not check whether a location is selected. In project
            // mode it jumps to the map root; otherwise it pops one level. Both routes carry the
            // same parameters.
            if (GlobalSettings.NavigationStatus == true)
            {
                homeMapViewModel.Navigation_Commannd.Execute(false);
            }
            var extras = new Dictionary<string, object>()
            {
                { nameof(viewModel.SelectedGeometry),viewModel.SelectedGeometry},
                { nameof(viewModel.SelectedFeature),viewModel.SelectedFeature},

            };
            if (GlobalSettings.IsProject)
                Shell.Current.GoToAsync($"//{nameof(HomeMapPage)}", extras);
            else
                Shell.Current.GoToAsync($"..", extras);
    }

    private async void EditButton_Clicked(object sender, TappedEventArgs e)
    {
        if (viewModel.IsLocationSelected)
        {
            locationViewModel.IsEnterLocation = false;
            locationViewModel.IsRouteStatus = false;

            // The completion source goes to the result bar before the work starts, so the bar can
            // stay pending and then pick its success or failure text once SetResult passes the
            // outcome.
            var responseStatus = new TaskCompletionSource<bool>();

            resultBar.DisplayResultBar("Attachments & Inspection form", responseStatus, $"Edit operation", "sucessfully updated", 3, $"updation failed, while updating ", $"Cancelling updation");

            var result = await viewModel.InitateAddLocationRecord(locationViewModel);

            responseStatus.SetResult(result);
        }
    }

    private async void CancelUpdatation()
    {
        // IsSubmitting is reset only when ClosePopup reports true.
        var result = await locationViewModel.PopUpPage.ClosePopup();
        if (result)
        {
            viewModel.IsSubmitting = false;
        }
    }

    private async void DeleteButton_Clicked(object sender, TappedEventArgs e)
    {
        if (viewModel.IsLocationSelected)
        {
            // Delete and Apply also clear IsRefresh, but Edit leaves it as it was.
            locationViewModel.IsEnterLocation = false;
            locationViewModel.IsRouteStatus = false;
            locationViewModel.IsRefresh = false;
            var responseStatus = new TaskCompletionSource<bool>();

            resultBar.DisplayResultBar("Attachments & Inspection form", responseStatus, $"Delete operation", "sucessfully deleted", 3, $"deletion failed, while deleting ", $"Cancelling updation");

            // Delete passes DeleteFeature directly and uses the same token-renewal fallback as
            // Apply.
            var result = await AttemptAndFetchService.ExecuteWithRetryAndFallback(viewModel.DeleteFeature,async () => { await locationViewModel.RenewToken(); });

            responseStatus.SetResult(result);
        }

    }

    private async void ApplyButton_Clicked(object sender, EventArgs e)
    {
        if (viewModel.IsLocationSelected)
        {
            locationViewModel.IsEnterLocation = false;
            locationViewModel.IsRouteStatus = false;
            locationViewModel.IsRefresh = false;

            // The record call is wrapped in a lambda because AddRecord needs the location view
            // model, and the second delegate renews the token as the fallback. A message is shown
            // only when the result is true, with no completion source; a false result shows
            // nothing.
            var result = await AttemptAndFetchService.ExecuteWithRetryAndFallback(() => viewModel.AddRecord(locationViewModel), async () => { await locationViewModel.RenewToken(); });
            if (result)
            {
                resultBar.DisplayResultBar("Attachments & Inspection form", null, $"", "sucessfully added", 3, $"save failed, while saving ", $"Cancelling save");
            }
        }
    }
#endif
}
