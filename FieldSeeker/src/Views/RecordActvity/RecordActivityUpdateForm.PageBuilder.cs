using CommunityToolkit.Maui.Behaviors;
using FieldSeeker.Controls;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Models;
using Esri.ArcGISRuntime.Data;
using Microsoft.Maui.ApplicationModel;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Layouts;

namespace FieldSeeker.Views.RecordActvity;

public partial class RecordActivityUpdateForm : ContentPage
{
    private AbsoluteLayout mainAbsoluteLayout;
    private Grid MainFormGrid;
    private StackLayout MainFormStackLayout;
    private Expander dynamicFloater;
    private Image expanderImage;
    private HorizontalStackLayout EditFrameVisibility;
    private HorizontalStackLayout DeleteFrameVisibility;
    private HorizontalStackLayout AttachmentFrameVisibility;
    private Label CountBtn;
    private Button CancelButton;
    private Button ApplyButton;

    public RecordActivityUpdateForm(ViewModels.RecordActivityUpdateFormViewModel recordActivityFormVwiewmodel)
    {
        InitializeComponent();
        this.BindingContext = recordActivityFormVwiewmodel;
    
    }

    /// <summary>
    /// The loader is added last to the absolute layout, so it covers the whole form while IsBusy is
    /// true.
    /// </summary>
    private void InitializeComponent()
    {
        this.SetAppTheme<object>(BackgroundColorProperty,
            Application.Current.Resources["LightBackground"],
            Application.Current.Resources["Gray900"]);
        this.SetBinding(ContentPage.TitleProperty, new Binding("RecordActivityFormCurrentTitle", BindingMode.TwoWay));
        this.SetValue(NavigationPage.HasBackButtonProperty, false);
        this.SetValue(ContentPage.HideSoftInputOnTappedProperty, true);
        CustomAppBar customAppBar = new CustomAppBar();
        customAppBar.SetBinding(CustomAppBar.TitleLableContentProperty, new Binding("TitleLableContent"));
        customAppBar.SetBinding(CustomAppBar.IsIconVisibleProperty, new Binding("IsIconVisible"));
        customAppBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, new Binding("IsActionButtonVisible"));
        SetValue(NavigationPage.TitleViewProperty, customAppBar);

        mainAbsoluteLayout = new AbsoluteLayout();

        StackLayout outerStack = new StackLayout();
        AbsoluteLayout.SetLayoutBounds(outerStack, new Rect(1, 1, 1, 1));
        AbsoluteLayout.SetLayoutFlags(outerStack, AbsoluteLayoutFlags.All);

        MainFormGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        ScrollView formScrollView = new ScrollView();
        Grid.SetRow(formScrollView, 0);
        MainFormStackLayout = new StackLayout
        {
            Spacing = 3,
            Orientation = StackOrientation.Vertical,
            Padding = new Thickness(5, 5, 5, 5)
        };
        formScrollView.Content = MainFormStackLayout;
        MainFormGrid.Children.Add(formScrollView);

        StackLayout floaterStack = new StackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand,
            Margin = new Thickness(15)
        };

        dynamicFloater = new Expander
        {
            Direction = ExpandDirection.Up,
            IsExpanded = false
        };
        AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0, 2, 1, 1));

        Frame expanderHeader = new Frame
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
        dynamicFloater.Header = expanderHeader;

        VerticalStackLayout optionsStack = new VerticalStackLayout
        {
            Spacing = 0,
            Margin = new Thickness(0),
            Padding = new Thickness(0)
        };

        EditFrameVisibility = new HorizontalStackLayout();
        Frame editLabelFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Edit" }
        };
        EditFrameVisibility.Children.Add(editLabelFrame);
        Grid editIconGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Frame editIconFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50
        };
        TapGestureRecognizer editTap = new TapGestureRecognizer();
        editTap.Tapped += EditOption_Tapped;
        editIconFrame.GestureRecognizers.Add(editTap);
        Image editImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        editImage.SetAppTheme<ImageSource>(Image.SourceProperty, "edit.png", "edit.png");
        editIconFrame.Content = editImage;
        editIconGrid.Children.Add(editIconFrame);
        EditFrameVisibility.Children.Add(editIconGrid);
        optionsStack.Children.Add(EditFrameVisibility);

        DeleteFrameVisibility = new HorizontalStackLayout();
        Frame deleteLabelFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Delete" }
        };
        DeleteFrameVisibility.Children.Add(deleteLabelFrame);
        Grid deleteIconGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        Frame deleteIconFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50
        };
        TapGestureRecognizer deleteTap = new TapGestureRecognizer();
        deleteTap.Tapped += DeleteOption_Tapped;
        deleteIconFrame.GestureRecognizers.Add(deleteTap);
        Image deleteImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        deleteImage.SetAppTheme<ImageSource>(Image.SourceProperty, "delete.png", "delete.png");
        deleteIconFrame.Content = deleteImage;
        deleteIconGrid.Children.Add(deleteIconFrame);
        DeleteFrameVisibility.Children.Add(deleteIconGrid);
        optionsStack.Children.Add(DeleteFrameVisibility);

        AttachmentFrameVisibility = new HorizontalStackLayout();
        Frame attachmentLabelFrame = new Frame
        {
            Padding = new Thickness(0),
            Margin = new Thickness(10),
            WidthRequest = 150,
            BorderColor = Colors.Transparent,
            BackgroundColor = Colors.Black,
            Content = new Label { TextColor = Colors.White, Text = "Attachments" }
        };
        AttachmentFrameVisibility.Children.Add(attachmentLabelFrame);
        Grid attachmentIconGrid = new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.EndAndExpand
        };
        Frame attachmentIconFrame = new Frame
        {
            Margin = new Thickness(0, 5),
            Padding = new Thickness(0),
            BackgroundColor = Colors.White,
            BorderColor = Colors.Transparent,
            CornerRadius = 25,
            HeightRequest = 50,
            VerticalOptions = LayoutOptions.EndAndExpand,
            WidthRequest = 50
        };
        Grid.SetRow(attachmentIconFrame, 0);
        TapGestureRecognizer attachmentTap = new TapGestureRecognizer();
        attachmentTap.Tapped += AttachmentOption_Tapped;
        attachmentIconFrame.GestureRecognizers.Add(attachmentTap);
        Image attachmentImage = new Image
        {
            HeightRequest = 25,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 25
        };
        attachmentImage.SetAppTheme<ImageSource>(Image.SourceProperty, "add_attach.png", "add_attach.png");
        attachmentIconFrame.Content = attachmentImage;
        attachmentIconGrid.Children.Add(attachmentIconFrame);
        Frame countFrame = new Frame
        {
            BackgroundColor = Colors.Black,
            Margin = new Thickness(30, 0, 0, 0),
            HeightRequest = 30,
            WidthRequest = 30,
            CornerRadius = 15,
            BorderColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Start,
            Padding = new Thickness(0)
        };
        Grid.SetRow(countFrame, 0);
        CountBtn = new Label
        {
            TextColor = Colors.White,
            Text = "0",
            BackgroundColor = Colors.Transparent,
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        countFrame.Content = CountBtn;
        attachmentIconGrid.Children.Add(countFrame);
        AttachmentFrameVisibility.Children.Add(attachmentIconGrid);
        optionsStack.Children.Add(AttachmentFrameVisibility);

        dynamicFloater.Content = optionsStack;
        floaterStack.Children.Add(dynamicFloater);
        MainFormGrid.Children.Add(floaterStack);

        Grid buttonGrid = new Grid
        {
            Padding = new Thickness(15)
        };
        Grid.SetRow(buttonGrid, 1);
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

        CancelButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Cancel",
            BorderWidth = 1,
            Margin = new Thickness(0, 0, 10, 0)
        };
        CancelButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        CancelButton.Clicked += CancelButton_Clicked;
        CancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        CancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
        Grid.SetColumn(CancelButton, 0);
        buttonGrid.Children.Add(CancelButton);

        ApplyButton = new Button
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Text = "Submit",
            BorderWidth = 1,
            Margin = new Thickness(10, 0, 0, 0)
        };
        ApplyButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
        ApplyButton.Clicked += SubmitButton_Clicked;
        ApplyButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
        ApplyButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
        ApplyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.Black, Colors.White);
        Grid.SetColumn(ApplyButton, 1);
        buttonGrid.Children.Add(ApplyButton);

        MainFormGrid.Children.Add(buttonGrid);
        outerStack.Children.Add(MainFormGrid);
        mainAbsoluteLayout.Children.Add(outerStack);

        ActivityLoader activityLoader = new ActivityLoader
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
        AbsoluteLayout.SetLayoutFlags(activityLoader, AbsoluteLayoutFlags.All);
        activityLoader.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
        mainAbsoluteLayout.Children.Add(activityLoader);

        Content = mainAbsoluteLayout;
    }

    // Another code base's option and Cancel/Submit handlers, on a view model that exists nowhere (RecordActivityUpdateFormVwiewmodel); the built ones are in .InputAndButtonHandlers and .InventoryAndOptions.
#if OTHER_CODEBASE_FORM
    void EditOption_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        // Showing only this row marks Edit as the action Submit runs. The Delete and Attachments
        // handlers follow the same pattern.
        EditFrameVisibility.IsVisible = true;
        DeleteFrameVisibility.IsVisible = false;
        AttachmentFrameVisibility.IsVisible = false;
        // Collapse the menu and show the plus icon again once a choice is made.
        dynamicFloater.IsExpanded = false;
        expanderImage.Source = "expander_plus.png";
    }

    void DeleteOption_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        EditFrameVisibility.IsVisible = false;
        DeleteFrameVisibility.IsVisible = true;
        AttachmentFrameVisibility.IsVisible = false;
        dynamicFloater.IsExpanded = false;
        expanderImage.Source = "expander_plus.png";
    }

    void AttachmentOption_Tapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        EditFrameVisibility.IsVisible = false;
        DeleteFrameVisibility.IsVisible = false;
        AttachmentFrameVisibility.IsVisible = true;
        dynamicFloater.IsExpanded = false;
        expanderImage.Source = "expander_plus.png";
    }

    void CancelButton_Clicked(System.Object sender, System.EventArgs e)
    {
        Shell.Current.GoToAsync("..");
    }

    async void SubmitButton_Clicked(System.Object sender, System.EventArgs e)
    {
        RecordActivityUpdateFormVwiewmodel recordActivityFormVwiewmodel = BindingContext as RecordActivityUpdateFormVwiewmodel;
        try
        {
            // The option rows' visibility is the selected action: a branch runs only when exactly
            // one row is visible. All three rows start visible, so Submit does nothing until an
            // option is tapped.
            if (EditFrameVisibility.IsVisible == true && DeleteFrameVisibility.IsVisible == false && AttachmentFrameVisibility.IsVisible == false)
            {
               
                if (recordActivityFormVwiewmodel != null)
                {
                    await recordActivityFormVwiewmodel.UpdateRecord();
                }
            }
            else if (EditFrameVisibility.IsVisible == false && DeleteFrameVisibility.IsVisible == true && AttachmentFrameVisibility.IsVisible == false)
            {
               
                if (recordActivityFormVwiewmodel != null)
                {
                    await recordActivityFormVwiewmodel.DeleteRecord();
                }
            }
            else if (EditFrameVisibility.IsVisible == false && DeleteFrameVisibility.IsVisible == false && AttachmentFrameVisibility.IsVisible == true)
            {
                if (recordActivityFormVwiewmodel != null)
                {
                    await recordActivityFormVwiewmodel.CreateAttachment();
                }

            }
        }
        catch(Exception ex)
        {
           // An exception from the chosen action is shown as an alert instead of escaping this
           // async void handler.
           await recordActivityFormVwiewmodel.ShowAlert("Error", ex.Message, "Ok");
        }
       
    }
#endif
}
