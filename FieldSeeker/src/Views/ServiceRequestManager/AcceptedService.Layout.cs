/*
 * Builds the accepted-service page in code: a three-row grid with Change Location and Directions
 * actions on top, a scrolling form in the middle and Cancel and Rectify buttons below. All of it
 * sits in an absolute layout under a full-page loader. A floating expander opens upward with round
 * History, Attachments, Activity and field-notes buttons. Controls are kept in fields so the rest
 * of the class can reach them; the form code fills the info labels, reveals the info block and
 * disables the form stack.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using LayoutOptions = Microsoft.Maui.Controls.LayoutOptions;
using TextAlignment = Microsoft.Maui.TextAlignment;
namespace FieldSeeker.Views.ServiceRequestManager;

public partial class AcceptedService : ContentPage
{
    AbsoluteLayout mainAbsoluteLayout;
    Grid MainFormGrid;
    Frame ChglocationFrame;
    Frame NavigationFrame;
    StackLayout MainFormStackLayout;
    /// <summary>
    /// Starts hidden.
    /// </summary>
    StackLayout Servereqinfo;
    Label lblLocation;
    Label lblStatus;
    Label lblZone;
    Label lblReqCity;
    Label lblDateTime;
    /// <summary>
    /// Wraps the floating expander and pins it bottom-right with a 15-unit margin. It shares grid
    /// row 1 with the scrolling form and is added after it, so it floats above the form.
    /// </summary>
    StackLayout ExpanderVisibility;
    Expander dynamicFloater;
    Image expanderImage;
    HorizontalStackLayout HistoryFrameVisibility;
    HorizontalStackLayout AttachmentFrameVisibility;
    /// <summary>
    /// Holds the attachment count text, starting at "0", shown in a 30-unit black circle offset
    /// over the attachment button.
    /// </summary>
    Label CountBtn;
    HorizontalStackLayout SitiVisitVisibility;
    HorizontalStackLayout FieldNotesVisibility;
    Grid SubmitGrid;
    Button CancelButton;
    Button RectifyButton;

    /// <summary>
    /// The loader is added to the absolute layout after the form so it draws on top, and it shows
    /// while the binding context's IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
            (Color)Application.Current.Resources["LightBackground"],
            (Color)Application.Current.Resources["Gray900"]);
        HideSoftInputOnTapped = true;

        #region Top actions
        ChglocationFrame = new Frame
        {
            CornerRadius = 2,
            BorderColor = Colors.Red,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(10),
            Padding = new Thickness(5),
            Content = new HorizontalStackLayout
            {
                Spacing = 5,
                Children =
                {
                    new Image { Source = ImageSource.FromFile("routing.png"), HeightRequest = 20, WidthRequest = 20 },
                    new Label { Text = "Change Location", TextColor = Colors.Red }
                }
            }
        };
        var changeLocationTap = new TapGestureRecognizer();
        changeLocationTap.Tapped += ChglocationFrame_Tapped;
        ChglocationFrame.GestureRecognizers.Add(changeLocationTap);

        NavigationFrame = new Frame
        {
            CornerRadius = 2,
            BorderColor = Colors.Green,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(10),
            Padding = new Thickness(5),
            Content = new HorizontalStackLayout
            {
                Spacing = 5,
                Children =
                {
                    new Image { Source = ImageSource.FromFile("direction_disabled.png"), HeightRequest = 20, WidthRequest = 20 },
                    new Label { Text = "Directions", TextColor = Colors.Green }
                }
            }
        };
        var navigationTap = new TapGestureRecognizer();
        navigationTap.Tapped += NavigationFrame_Tapped;
        NavigationFrame.GestureRecognizers.Add(navigationTap);

        var topActions = new HorizontalStackLayout
        {
            Children = { ChglocationFrame, NavigationFrame }
        };
        Grid.SetRow(topActions, 0);
        #endregion

        #region Service request info
        lblLocation = new Label
        {
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            FontAttributes = FontAttributes.Bold
        };

        var separator = new BoxView
        {
            HeightRequest = 1,
            BackgroundColor = Colors.LightGray,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };

        var infoGrid = new Grid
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
            RowSpacing = 15
        };

        lblStatus = new Label
        {
            FontSize = 12,
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalOptions = LayoutOptions.Center
        };
        lblZone = new Label
        {
            FontSize = 12,
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalOptions = LayoutOptions.Center
        };
        lblReqCity = new Label
        {
            Opacity = 0.8,
            LineBreakMode = LineBreakMode.WordWrap,
            FontSize = 12,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalOptions = LayoutOptions.Center
        };
        lblDateTime = new Label
        {
            FontSize = 12,
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.End,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalOptions = LayoutOptions.Center
        };

        infoGrid.Add(CreateCaptionLabel("Status:"), 0, 0);
        infoGrid.Add(lblStatus, 1, 0);
        infoGrid.Add(CreateCaptionLabel("Zone:"), 0, 1);
        infoGrid.Add(lblZone, 1, 1);
        infoGrid.Add(CreateCaptionLabel("Request City:"), 0, 2);
        infoGrid.Add(lblReqCity, 1, 2);
        infoGrid.Add(CreateCaptionLabel("Date and Time:"), 0, 3);
        infoGrid.Add(lblDateTime, 1, 3);

        Servereqinfo = new StackLayout
        {
            IsVisible = false,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 10,
            Padding = new Thickness(10, 0),
            Children = { lblLocation, separator, infoGrid }
        };

        MainFormStackLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 3,
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(5),
            Children = { Servereqinfo }
        };

        var formScroll = new ScrollView { Content = MainFormStackLayout };
        Grid.SetRow(formScroll, 1);
        #endregion

        #region Floating menu
        var expanderHeader = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BorderColor = Colors.Transparent,
            CornerRadius = 30,
            HeightRequest = 60,
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 60
        };
        expanderHeader.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);

        expanderImage = new Image
        {
            BackgroundColor = Colors.Transparent,
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30
        };
        expanderImage.SetAppTheme<ImageSource>(Image.SourceProperty, "expander_plus.png", "expander_plus_dark.png");
        expanderHeader.Content = expanderImage;

        // History
        var historyButton = CreateRoundButton("larvae.png", HistoryButton_Clicked);
        HistoryFrameVisibility = new HorizontalStackLayout
        {
            Children =
            {
                new Frame
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 150,
                    BorderColor = Colors.Transparent,
                    BackgroundColor = Colors.Black,
                    Content = new Label { TextColor = Colors.White, Text = "History" }
                },
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { historyButton }
                }
            }
        };

        // Attachments
        var attachmentButton = CreateRoundButton("add_attach.png", AddAttachment_Tapped);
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
                new Frame
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(10),
                    WidthRequest = 150,
                    BorderColor = Colors.Transparent,
                    BackgroundColor = Colors.Black,
                    Content = new Label { TextColor = Colors.White, Text = "Attachments" }
                },
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Children = { attachmentButton, countFrame }
                }
            }
        };

        // Activity
        var activityButton = CreateRoundButton("activity.png", Activity_Clicked);
        SitiVisitVisibility = new HorizontalStackLayout
        {
            Children =
            {
                new Frame
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 150,
                    BorderColor = Colors.Transparent,
                    BackgroundColor = Colors.Black,
                    Content = new Label { TextColor = Colors.White, Text = "Activity" }
                },
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { activityButton }
                }
            }
        };

        // Field notes
        var fieldNotesButton = CreateRoundButton("edit.png", RequestFieldNotes_Clicked);
        ((Element)fieldNotesButton.GestureRecognizers[0]).AutomationId = "RequestFieldNotes_Clicked";
        FieldNotesVisibility = new HorizontalStackLayout
        {
            AutomationId = "FieldNotesVisibility",
            Children =
            {
                new Frame
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(10),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 150,
                    BorderColor = Colors.Transparent,
                    BackgroundColor = Colors.Black,
                    Content = new Label { TextColor = Colors.White, Text = "Request Field Notes", FontSize = 13 }
                },
                new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { fieldNotesButton }
                }
            }
        };

        var floaterList = new VerticalStackLayout
        {
            Spacing = 0,
            Margin = new Thickness(0),
            Padding = new Thickness(0),
            Children = { HistoryFrameVisibility, AttachmentFrameVisibility, SitiVisitVisibility, FieldNotesVisibility }
        };

        dynamicFloater = new Expander
        {
            Direction = ExpandDirection.Up,
            IsExpanded = false,
            Header = expanderHeader,
            Content = floaterList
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
        #endregion

        #region Submit buttons
        CancelButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Cancel",
            BorderWidth = 1,
            Margin = new Thickness(0, 0, 10, 0)
        };
        CancelButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        CancelButton.Clicked += Cancel_Clicked;
        CancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);

        RectifyButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Rectify",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0)
        };
        RectifyButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        RectifyButton.Clicked += CloseButton_Clicked;
        RectifyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        RectifyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        RectifyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);

        SubmitGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        SubmitGrid.Add(CancelButton, 0, 0);
        SubmitGrid.Add(RectifyButton, 1, 0);
        Grid.SetRow(SubmitGrid, 2);
        #endregion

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
            Children = { topActions, formScroll, ExpanderVisibility, SubmitGrid }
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
        activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

        mainAbsoluteLayout = new AbsoluteLayout
        {
            Children = { mainStackLayout, activityLoader }
        };

        Content = mainAbsoluteLayout;
    }

    /// <summary>
    /// Builds a left-aligned caption for the info grid's left column, matching the value labels'
    /// 12-point size and 0.8 opacity.
    /// </summary>
    private static Label CreateCaptionLabel(string text)
    {
        return new Label
        {
            Text = text,
            FontSize = 12,
            Opacity = 0.8,
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center
        };
    }

    private static Frame CreateRoundButton(string imageFile, EventHandler<TappedEventArgs> tapped)
    {
        var buttonImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        // The same file serves both light and dark themes.
        buttonImage.SetAppTheme<ImageSource>(Image.SourceProperty, imageFile, imageFile);

        // A corner radius of 25 is half the 50 by 50 size, which makes the frame a circle.
        var buttonFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = buttonImage
        };
        // The field-notes button sets an AutomationId on GestureRecognizers[0], so this tap
        // recognizer must stay the first one added to the frame.
        var tapGesture = new TapGestureRecognizer();
        tapGesture.Tapped += tapped;
        buttonFrame.GestureRecognizers.Add(tapGesture);
        return buttonFrame;
    }
}
