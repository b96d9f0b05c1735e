/*
 * Builds, in code, the whole visual tree of a page for adding a location. A three-row grid holds a
 * hidden Directions link, a scrollable form stack, a floating upward-opening expander menu and
 * Cancel/Apply buttons. The expander shares the form's row, so the menu sits over the form's lower
 * right. The grid sits under a busy overlay inside an absolute layout. The title binds two-way to
 * AddNewNonFieldSeekerLocationCurrentTitle, and the overlay binds to IsBusy and LoaderLabelText,
 * so these resolve against the page's binding context.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.AddLocation;

public sealed partial class AddNewNonFieldseekerLocation : ContentPage
{
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
    /// <summary>
    /// These fields are assigned in InitializeComponent, which the constructor calls, so they are
    /// null before it runs.
    /// </summary>
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid;
    private Frame NavigationFrame;
    private StackLayout MainFormStackLayout;
    private StackLayout ExpanderVisibility;
    private Expander dynamicFloater;
    private Image expanderImage;
    private HorizontalStackLayout ActivityFrameVisibility;
    private HorizontalStackLayout HistoryFrameVisibility;
    private HorizontalStackLayout MoveToFrameVisibility;
    private HorizontalStackLayout AttachmentFrameVisibility;
    private Label CountBtn;
    private HorizontalStackLayout EditFormFrameVisibility;
    private HorizontalStackLayout DeleteFrameVisibility;
    private Button CancelButton;
    private Button ApplyButton;
    private ActivityLoader loader;

    public AddNewNonFieldseekerLocation()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The loader is added to the absolute layout after the form container, so it draws on top of
    /// the form and covers it while IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetAppThemeColor(BackgroundColorProperty,
            (Color)Application.Current!.Resources["LightBackground"],
            (Color)Application.Current!.Resources["Gray900"]);
        NavigationPage.SetHasBackButton(this, false);
        SetBinding(TitleProperty, new Binding("AddNewNonFieldSeekerLocationCurrentTitle", BindingMode.TwoWay));
        HideSoftInputOnTapped = true;

        // Directions link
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
                    new Image
                    {
                        Source = ImageSource.FromFile("direction_disabled.png"),
                        HeightRequest = 20,
                        WidthRequest = 20
                    },
                    new Label { Text = "Directions", TextColor = Colors.Green }
                }
            }
        };
        var navigationTap = new TapGestureRecognizer();
        navigationTap.Tapped += NavigationFrame_Tapped;
        NavigationFrame.GestureRecognizers.Add(navigationTap);
        Grid.SetRow(NavigationFrame, 0);

        // Form body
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
        expanderImage.SetAppTheme<FileImageSource>(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");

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
        AttachmentFrameVisibility = new HorizontalStackLayout
        {
            Children =
            {
                CreateCaptionFrame("Attachments", false),
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Children =
                    {
                        CreateIconFrame("add_attach.png", AddAttachment_Tapped),
                        countFrame
                    }
                }
            }
        };

        EditFormFrameVisibility = CreateActionRow("Edit", "edit.png", EditButton_Clicked);
        DeleteFrameVisibility = CreateActionRow("Delete", "delete.png", DeleteButton_Clicked);

        dynamicFloater = new Expander
        {
            Direction = ExpandDirection.Up,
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
        dynamicFloater.IsExpanded = false;

        ExpanderVisibility = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(15),
            Children = { dynamicFloater }
        };
        Grid.SetRow(ExpanderVisibility, 1);

        // Cancel / Apply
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

        var buttonGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            },
            Children = { CancelButton, ApplyButton }
        };
        Grid.SetRow(buttonGrid, 2);

        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            },
            Children = { NavigationFrame, formScrollView, ExpanderVisibility, buttonGrid }
        };

        var formContainer = new StackLayout { Children = { MainFormGrid } };
        AbsoluteLayout.SetLayoutBounds(formContainer, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(formContainer, AbsoluteLayoutFlags.All);

        // Busy overlay
        loader = new ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(loader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(loader, AbsoluteLayoutFlags.All);
        loader.SetBinding(IsVisibleProperty, "IsBusy");
        loader.SetBinding(ActivityLoader.LoaderTextProperty, "LoaderLabelText");

        mainAbsoluteLayout = new AbsoluteLayout { Children = { formContainer, loader } };

        Content = mainAbsoluteLayout;
    }

    /// <summary>
    /// The caption frame fills the row, and the tap handler is attached only to the round icon
    /// frame beside it.
    /// </summary>
    private static HorizontalStackLayout CreateActionRow(string caption, string icon, EventHandler<TappedEventArgs> tapped)
    {
        return new HorizontalStackLayout
        {
            Children =
            {
                CreateCaptionFrame(caption, true),
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { CreateIconFrame(icon, tapped) }
                }
            }
        };
    }

    private static Frame CreateCaptionFrame(string caption, bool fillAndExpand)
    {
        var frame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = caption }
        };
        // Only the Attachments row passes false here, which leaves space for its count badge.
        if (fillAndExpand)
        {
            frame.HorizontalOptions = LayoutOptions.FillAndExpand;
        }
        return frame;
    }

    private static Frame CreateIconFrame(string icon, EventHandler<TappedEventArgs> tapped)
    {
        var frame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = new Image
            {
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                Source = icon,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            }
        };
        // Each call creates its own recognizer, so every icon gets only the handler passed in.
        var tap = new TapGestureRecognizer();
        tap.Tapped += tapped;
        frame.GestureRecognizers.Add(tap);
        return frame;
    }
}
