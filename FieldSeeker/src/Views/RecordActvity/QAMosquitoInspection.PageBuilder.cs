using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Controls;
using MauiPopup.Views;
using System.Numerics;

namespace FieldSeeker.Views.RecordActvity
{
    public partial class QAMosquitoInspection : ContentPage
    {
        /// <summary>
        /// Set only by InitializeParam; zero until that method is called.
        /// </summary>
        double ParentPageHeight;
        double ParentPageWidth;
        double ControlWidth;

        /// <summary>
        /// Counts of the two record types; DynamicExpander hides Delete while either is zero.
        /// </summary>
        private int ProductObservationCount = 0;
        private int LarvaeCount = 0;

        private AbsoluteLayout mainAbsoluteLayout;
        private Grid MainFormGrid;
        private StackLayout MainFormStackLayout;
        private Expander dynamicFloater;
        private Image expanderImage;
        private HorizontalStackLayout EditFrameVisibility;
        private HorizontalStackLayout DeleteFrameVisibility;
        private Label LblProductObservationCount;
        private Label LblLarvaeCount;
        private Button CancelButton;
        private Button ApplyButton;

        public QAMosquitoInspection()
        {
            InitializeComponent();

           
        }

        #region Layout

        /// <summary>
        /// Builds the whole page in code. The loader is added after the form so it is drawn above
        /// it.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetAppThemeColor(VisualElement.BackgroundColorProperty,
                (Color)Application.Current!.Resources["LightBackground"],
                (Color)Application.Current!.Resources["Gray900"]);
            Title = "QAMosquitoInspection";
            HideSoftInputOnTapped = true;
            NavigationPage.SetHasBackButton(this, false);

            var appBar = new CustomAppBar();
            appBar.SetBinding(CustomAppBar.TitleLableContentProperty, "TitleLableContent");
            appBar.SetBinding(CustomAppBar.IsIconVisibleProperty, "IsIconVisible");
            appBar.SetBinding(CustomAppBar.IsActionButtonVisibleProperty, "IsActionButtonVisible");
            NavigationPage.SetTitleView(this, appBar);

            MainFormStackLayout = new StackLayout
            {
                Spacing = 3,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5)
            };

            var scrollView = new ScrollView { Content = MainFormStackLayout };
            Grid.SetRow(scrollView, 0);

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

            LblProductObservationCount = CreateCountLabel();
            LblLarvaeCount = CreateCountLabel();

            EditFrameVisibility = CreateOptionRow("Edit", "edit.png", EditOption_Tapped, null);
            DeleteFrameVisibility = CreateOptionRow("Delete", "delete.png", DeleteOption_Tapped, null);
            var productObservationRow = CreateOptionRow("Product Observation", "add_sample.png", ProductObservation_Tapped, LblProductObservationCount);
            var larvaeCountRow = CreateOptionRow("Larvae Count", "add_treatment.png", LarvaeCount_Tapped, LblLarvaeCount);

            var expanderContent = new VerticalStackLayout
            {
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };
            expanderContent.Children.Add(EditFrameVisibility);
            expanderContent.Children.Add(DeleteFrameVisibility);
            expanderContent.Children.Add(productObservationRow);
            expanderContent.Children.Add(larvaeCountRow);

            dynamicFloater = new Expander
            {
                Direction = ExpandDirection.Up,
                IsExpanded = false,
                Header = expanderHeader,
                Content = expanderContent
            };
            AbsoluteLayout.SetLayoutBounds(dynamicFloater, new Rect(0, 2, 1, 1));

            var floaterStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(15)
            };
            floaterStackLayout.Children.Add(dynamicFloater);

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

            var buttonGrid = new Grid { Padding = new Thickness(15) };
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(buttonGrid, 1);
            buttonGrid.Children.Add(CancelButton);
            buttonGrid.Children.Add(ApplyButton);

            MainFormGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            MainFormGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            MainFormGrid.Children.Add(scrollView);
            MainFormGrid.Children.Add(floaterStackLayout);
            MainFormGrid.Children.Add(buttonGrid);

            var formStackLayout = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(formStackLayout, new Rect(1, 1, 1, 1));
            AbsoluteLayout.SetLayoutFlags(formStackLayout, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
            formStackLayout.Children.Add(MainFormGrid);

            var activityLoader = new ActivityLoader
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(activityLoader, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(activityLoader, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
            activityLoader.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            mainAbsoluteLayout = new AbsoluteLayout();
            mainAbsoluteLayout.Children.Add(formStackLayout);
            mainAbsoluteLayout.Children.Add(activityLoader);

            Content = mainAbsoluteLayout;
        }

        /// <summary>
        /// Every badge starts at "0".
        /// </summary>
        private static Label CreateCountLabel()
        {
            return new Label
            {
                Text = "0",
                TextColor = Colors.White,
                BackgroundColor = Colors.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }

        /// <summary>
        /// Only the round button frame takes taps; the text frame beside it does not. A count badge
        /// is added only when countLabel is not null.
        /// </summary>
        private static HorizontalStackLayout CreateOptionRow(string text, string imageSource, EventHandler<TappedEventArgs> tapped, Label? countLabel)
        {
            var labelFrame = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 150,
                BorderColor = Colors.Transparent,
                BackgroundColor = Colors.Black,
                Content = new Label { TextColor = Colors.White, Text = text }
            };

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
                Content = new Image
                {
                    HeightRequest = 25,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = imageSource,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25
                }
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += tapped;
            buttonFrame.GestureRecognizers.Add(tapGesture);

            var buttonGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            buttonGrid.Children.Add(buttonFrame);

            if (countLabel != null)
            {
                // The badge shares the button's grid cell; the 30 left margin shifts it over the
                // 50-wide button so it overlaps the button's upper edge.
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
                    Content = countLabel
                };
                Grid.SetRow(countFrame, 0);
                buttonGrid.Children.Add(countFrame);
            }

            var row = new HorizontalStackLayout();
            row.Children.Add(labelFrame);
            row.Children.Add(buttonGrid);
            return row;
        }

        #endregion

        #region execution logic

        // Another code base's Cancel/Submit, on a repository that exists nowhere (App.WebRepo, MosquitoInspection); the built ones are in .PrefillAndButtons.
#if OTHER_CODEBASE_FORM
        /// <summary>
        /// ".." pops one level back to the previous screen, with animation.
        /// </summary>
        private void CancelButton_Clicked(object sender, EventArgs e)
        {
            Microsoft.Maui.Controls.Shell.Current.GoToAsync("..", true);
        }

        private async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The finally block clears this even when the save throws.
                IsBusy = true;

                // Every part is created empty before the save, so none of them is null when it is
                // passed on.
                var rmi = new MosquitoInspection { P1 = new(), P2 = new(), S1 = new(), S2 = new(), L1 = new(), L2 = new(), L3 = new(), L4 = new(), D1 = new() };

               

                await App.WebRepo.SaveRecordAsync(rmi, 2);

                // An absolute route reached only after the save returns. A failed save stays on
                // this page and shows the exception message.
                Microsoft.Maui.Controls.Shell.Current.GoToAsync("//MapPage", true);


            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");

            }
            finally
            {
                IsBusy = false;
            }


        }
#endif

        #endregion

        #region Helper Method

        #region Dynamic expander with product observation

        private void DynamicExpander()
        {

            // Delete is hidden when either count is zero or below, not only when both are.
            if (ProductObservationCount <= 0)
            {
                DeleteFrameVisibility.IsVisible = false;

            }

            if (LarvaeCount <= 0)
            {
                DeleteFrameVisibility.IsVisible = false;
            }


          

            dynamicFloater.IsExpanded = false;

        }

        // Another code base's option handlers, routing to pages that exist nowhere; the built ones are in QAMosquitoInspection.cs.
#if OTHER_CODEBASE_FORM
        private void EditOption_Tapped(object? sender, TappedEventArgs e)
        {
            // Passes this page under "DynamicDHis" so the edit page can reach back to it.
            Dictionary<string, object> keyValuePairs = new()
            {
                { "DynamicDHis", this }
            };

            // There is nothing to edit while both counts are zero, so no navigation happens.
            if (ProductObservationCount <= 0 && LarvaeCount <= 0)
            {
                return;
            }

            Microsoft.Maui.Controls.Shell.Current.GoToAsync(nameof(EditMosquitoInspetion), true, keyValuePairs);
        }

        private async void DeleteOption_Tapped(object? sender, TappedEventArgs e)
        {

            // Nothing is cleared unless the user answers "yes".
            bool answer = await DisplayAlert("Warning !", "Do you want to delete ?", "yes", "no");

            if (!answer)
            {
                return;
            }

            ProductObservationCount = 0;
            LarvaeCount = 0;

            EditFrameVisibility.IsVisible = false;
            DeleteFrameVisibility.IsVisible = false;
            dynamicFloater.IsExpanded = false;

        }

        private void ProductObservation_Tapped(object? sender, TappedEventArgs e)
        {
          

            // The template name picks the record form, and this page is passed so that form can
            // reach back.
            Dictionary<string, object> keyValuePairs = new()
            {
                { "RecordTemplates", nameof(MosquitoProd1) },
                { "MosquitoInspection", this }
            };

            Microsoft.Maui.Controls.Shell.Current.GoToAsync(nameof(RecordTemplatePage), true, keyValuePairs);
        }

        private void LarvaeCount_Tapped(object? sender, TappedEventArgs e)
        {

            Dictionary<string, object> keyValuePairs = new()
            {
                { "RecordTemplates", nameof(MosquitoLarva1) },
                { "MosquitoInspection", this }
            };

            Microsoft.Maui.Controls.Shell.Current.GoToAsync(nameof(RecordTemplatePage), true, keyValuePairs);
        }
#endif
        #endregion

        /// <summary>
        /// Sizes the page from the parent. For example, height 800 and width 400 give a form grid
        /// of 640 × 384, a stack width of 368, and ControlWidth equal to half of controlWidth.
        /// </summary>
        public void InitializeParam(double parentPageHeight, double parentPageWidth, double controlWidth)
        {
            ParentPageHeight = parentPageHeight;
            ParentPageWidth = parentPageWidth;
            ControlWidth =  controlWidth * .5;

            dynamicFloater.Direction = ExpandDirection.Up;

            mainAbsoluteLayout.HeightRequest = this.ParentPageHeight;
            mainAbsoluteLayout.WidthRequest = this.ParentPageWidth;


            MainFormGrid.HeightRequest = this.ParentPageHeight - 160;
            MainFormGrid.WidthRequest = this.ParentPageWidth * .96;

            MainFormStackLayout.WidthRequest = this.ParentPageWidth * .92;

        }

        #endregion
    }
}
