using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.ServiceRequestManager;

public partial class PendingServiceRequests : ContentPage
{
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid;
    private Frame NavigationFrame;
    private StackLayout MainFormStackLayout;
    /// <summary>
    /// Starts hidden, so the request details show only once something sets IsVisible.
    /// </summary>
    private StackLayout Servereqinfo;
    private Label lblLocation;
    private Label lblStatus;
    private Label lblZone;
    private Label lblReqCity;
    private Label lblDateTime;
    private StackLayout ExpanderVisibility;
    private Expander dynamicFloater;
    private Image expanderImage;
    private HorizontalStackLayout HistoryFrameVisibility;
    private HorizontalStackLayout AttachmentFrameVisibility;
    private Label CountBtn;
    private HorizontalStackLayout FieldNotesVisibility;
    private Grid SubmitGrid;
    private Button RejectButton;
    private Button AcceptButton;

    // A repeat of the parameterless constructor in PendingServiceRequests.xaml.cs.
#if OTHER_CODEBASE_FORM
    public PendingServiceRequests()
    {
        InitializeComponent();
    }
#endif

    /// <summary>
    /// Builds the whole page in code. The loader is added after the form, so it draws on top and
    /// covers it whenever the bound IsBusy is true.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetAppThemeColor(BackgroundColorProperty,
            (Color)Application.Current.Resources["LightBackground"],
            (Color)Application.Current.Resources["Gray900"]);
        Title = "PendingServiceRequests";
        HideSoftInputOnTapped = true;

        // Directions button
        var navigationTap = new TapGestureRecognizer { AutomationId = "NavigationFrame_Tapped" };
        navigationTap.Tapped += NavigationFrame_Tapped;

        var directionImage = new Image
        {
            Source = ImageSource.FromFile("direction_disabled.png"),
            HeightRequest = 20,
            WidthRequest = 20
        };
        Grid.SetRow(directionImage, 0);

        var directionLayout = new HorizontalStackLayout { Spacing = 5 };
        directionLayout.Children.Add(directionImage);
        directionLayout.Children.Add(new Label { Text = "Directions", TextColor = Colors.Green });

        NavigationFrame = new Frame
        {
            CornerRadius = 2,
            BorderColor = Colors.Green,
            HorizontalOptions = LayoutOptions.Start,
            Margin = new Thickness(10),
            Padding = new Thickness(5),
            Content = directionLayout
        };
        Grid.SetRow(NavigationFrame, 0);
        NavigationFrame.GestureRecognizers.Add(navigationTap);

        // Request details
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

        var detailsGrid = new Grid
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

        Label CreateCaption(string text, int row)
        {
            var caption = new Label
            {
                Text = text,
                Opacity = 0.8,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(caption, 0);
            Grid.SetRow(caption, row);
            return caption;
        }

        Label CreateValue(int row)
        {
            var value = new Label
            {
                Opacity = 0.8,
                FontSize = 12,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(value, 1);
            Grid.SetRow(value, row);
            return value;
        }

        lblStatus = CreateValue(0);
        lblZone = CreateValue(1);
        lblReqCity = CreateValue(2);
        lblReqCity.LineBreakMode = LineBreakMode.WordWrap;
        lblDateTime = CreateValue(3);

        detailsGrid.Children.Add(CreateCaption("Status:", 0));
        detailsGrid.Children.Add(lblStatus);
        detailsGrid.Children.Add(CreateCaption("Zone:", 1));
        detailsGrid.Children.Add(lblZone);
        detailsGrid.Children.Add(CreateCaption("Request City:", 2));
        detailsGrid.Children.Add(lblReqCity);
        detailsGrid.Children.Add(CreateCaption("Date and Time:", 3));
        detailsGrid.Children.Add(lblDateTime);

        Servereqinfo = new StackLayout
        {
            IsVisible = false,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 10,
            Padding = new Thickness(10, 0)
        };
        Servereqinfo.Children.Add(lblLocation);
        Servereqinfo.Children.Add(separator);
        Servereqinfo.Children.Add(detailsGrid);

        MainFormStackLayout = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            Spacing = 3,
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(5)
        };
        MainFormStackLayout.Children.Add(Servereqinfo);

        var scrollView = new ScrollView { Content = MainFormStackLayout };
        Grid.SetRow(scrollView, 1);

        // Floating menu header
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

        // History
        var historyCaption = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "History" }
        };

        var historyTap = new TapGestureRecognizer { AutomationId = "HistoryButton_Clicked" };
        historyTap.Tapped += HistoryButton_Clicked;

        var historyImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        historyImage.SetAppTheme<ImageSource>(Image.SourceProperty, "larvae.png", "larvae.png");

        var historyButton = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = historyImage
        };
        historyButton.GestureRecognizers.Add(historyTap);

        var historyButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        historyButtonGrid.Children.Add(historyButton);

        HistoryFrameVisibility = new HorizontalStackLayout();
        HistoryFrameVisibility.Children.Add(historyCaption);
        HistoryFrameVisibility.Children.Add(historyButtonGrid);

        // Attachments
        var attachmentsCaption = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Attachments" }
        };

        var attachmentTap = new TapGestureRecognizer { AutomationId = "AddAttachment_Tapped" };
        attachmentTap.Tapped += AddAttachment_Tapped;

        var attachmentImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        attachmentImage.SetAppTheme<ImageSource>(Image.SourceProperty, "add_attach.png", "add_attach.png");

        var attachmentButton = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = attachmentImage
        };
        Grid.SetRow(attachmentButton, 0);
        attachmentButton.GestureRecognizers.Add(attachmentTap);

        CountBtn = new Label
        {
            TextColor = Colors.White,
            Text = "0",
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };

        var countBadge = new Frame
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
        Grid.SetRow(countBadge, 0);

        var attachmentButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        attachmentButtonGrid.Children.Add(attachmentButton);
        attachmentButtonGrid.Children.Add(countBadge);

        AttachmentFrameVisibility = new HorizontalStackLayout();
        AttachmentFrameVisibility.Children.Add(attachmentsCaption);
        AttachmentFrameVisibility.Children.Add(attachmentButtonGrid);

        // Field notes
        var fieldNotesCaption = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Request Field Notes", FontSize = 13 }
        };

        var fieldNotesTap = new TapGestureRecognizer { AutomationId = "RequestFieldNotes_Clicked" };
        fieldNotesTap.Tapped += RequestFieldNotes_Clicked;

        var fieldNotesImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        fieldNotesImage.SetAppTheme<ImageSource>(Image.SourceProperty, "edit.png", "edit.png");

        var fieldNotesButton = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50,
            Content = fieldNotesImage
        };
        fieldNotesButton.GestureRecognizers.Add(fieldNotesTap);

        var fieldNotesButtonGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        fieldNotesButtonGrid.Children.Add(fieldNotesButton);

        FieldNotesVisibility = new HorizontalStackLayout { AutomationId = "FieldNotesVisibility" };
        FieldNotesVisibility.Children.Add(fieldNotesCaption);
        FieldNotesVisibility.Children.Add(fieldNotesButtonGrid);

        var expanderContent = new VerticalStackLayout
        {
            Spacing = 0,
            Margin = new Thickness(0),
            Padding = new Thickness(0)
        };
        expanderContent.Children.Add(HistoryFrameVisibility);
        expanderContent.Children.Add(AttachmentFrameVisibility);
        expanderContent.Children.Add(FieldNotesVisibility);

        dynamicFloater = new Expander
        {
            AutomationId = "dynamicFloater",
            Direction = ExpandDirection.Up,
            IsExpanded = false,
            Header = expanderHeader,
            Content = expanderContent
        };
        AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0, 2, 1, 1));
        dynamicFloater.ExpandedChanged += dynamicFloater_ExpandedChanged;

        ExpanderVisibility = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(15)
        };
        Grid.SetRow(ExpanderVisibility, 1);
        ExpanderVisibility.Children.Add(dynamicFloater);

        // Accept / reject
        RejectButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Reject",
            AutomationId = "RejectButton",
            BorderWidth = 1,
            Margin = new Thickness(0, 0, 10, 0)
        };
        RejectButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        RejectButton.Clicked += RejectButton_Clicked;
        RejectButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        RejectButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        RejectButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(RejectButton, 0);

        AcceptButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Accept",
            AutomationId = "AcceptButton",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0)
        };
        AcceptButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        AcceptButton.Clicked += AcceptButton_Clicked;
        AcceptButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        AcceptButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        AcceptButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(AcceptButton, 1);

        SubmitGrid = new Grid
        {
            Padding = new Thickness(15),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(SubmitGrid, 2);
        SubmitGrid.Children.Add(RejectButton);
        SubmitGrid.Children.Add(AcceptButton);

        // Main form
        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };
        MainFormGrid.Children.Add(NavigationFrame);
        MainFormGrid.Children.Add(scrollView);
        MainFormGrid.Children.Add(ExpanderVisibility);
        MainFormGrid.Children.Add(SubmitGrid);

        var formContainer = new StackLayout();
        AbsoluteLayout.SetLayoutBounds(formContainer, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(formContainer, AbsoluteLayoutFlags.All);
        formContainer.Children.Add(MainFormGrid);

        var activityLoader = new ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
        activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

        mainAbsoluteLayout = new AbsoluteLayout();
        mainAbsoluteLayout.Children.Add(formContainer);
        mainAbsoluteLayout.Children.Add(activityLoader);

        Content = mainAbsoluteLayout;
    }
}
