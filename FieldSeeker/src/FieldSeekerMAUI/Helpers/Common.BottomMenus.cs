/*
 * Builds two kinds of bottom bar into a row of a grid that the caller supplies. AddBottomMenu
 * makes a strip of five navigation icons and highlights the one named by the menu argument. One
 * shared tap handler then routes each tap to a page by the tapped image's ClassId.
 * AddSubmitBottomMenu makes a Cancel/Apply bar whose buttons call into a WebmapViewModel. Both
 * methods store an optional view model in the shared static field, and the handlers read that
 * field when tapped, not when built. If construction throws, the error goes to App Center and
 * whatever grid was assigned so far is returned.
 */
using FieldSeeker.ViewModels;
using FieldSeeker.Views.CreateFeature;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.RecordActvity;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeeker.Views.Webmap;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Shared by both methods and by every menu they have built. It is only overwritten when a
        /// non-null model is passed, so the most recent non-null model wins. Handlers read it at
        /// tap time, so a later call with a different model also redirects the Search, Cancel and
        /// Apply actions of menus built earlier.
        /// </summary>
        public static WebmapViewModel webMapViewModel;

        /// <summary>
        /// Generates the bottom menu UI
        /// </summary>
        /// <param name="bottomGrid"></param>
        /// <param name="menu"></param>
        /// <param name="GridRowNumber"></param>
        public static Grid AddBottomMenu(Grid bottomGrid, string menu, int GridRowNumber, WebmapViewModel webmapViewModel = null)
        {
            // This 60-high grid is returned only if an exception is thrown before the caller's
            // grid is assigned below. After that assignment the caller's own grid instance is
            // returned, with the menu added to it.
            var bottomMenuGrid = new Grid() { HeightRequest = 60 };
            try
            {
                // Callers that omit the model keep the one stored by an earlier call instead of
                // clearing it.
                if (webmapViewModel != null)
                {
                    webMapViewModel = webmapViewModel;
                }
                bottomMenuGrid = bottomGrid;
                // Row 0 (height 1) holds the divider and row 1 (height 70) holds the icons. The
                // five default, equal-width columns hold Home, Search, CreateNewLocation,
                // RecordActivity and ServiceRequest, in that order.
                Grid grid = new Grid()
                {
                    ColumnSpacing = 10,
                    Padding = new Thickness(10, 0, 10, 0),
                    RowDefinitions =
                    {
                        new RowDefinition() { Height = 1 },
                        new RowDefinition() { Height = 70 }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { },
                        new ColumnDefinition { },
                        new ColumnDefinition { },
                        new ColumnDefinition { },
                        new ColumnDefinition { }
                    }
                };
                grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);

                var boxview = new BoxView()
                {
                    Color = Colors.Gray,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };

                // The divider spans all five columns so the gray line runs across the full width
                // of the bar.
                grid.SetColumnSpan(boxview, 5);

                // A single recognizer serves all five images. The Tapped handler tells them apart
                // only by the sender's ClassId, so each ClassId must match a case in that
                // handler's switch.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                var image_Home = new Image
                {
                    Source = "home_menu.png",
                    Opacity = 0.5,
                    ClassId = "Home",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                // The light/dark pair set here supersedes the Source given in the initializer. The
                // same pattern repeats for each icon below.
                image_Home.SetAppTheme(Image.SourceProperty, "menu_home.png", "menu_home_dark.png");

                var image_Search = new Image
                {
                    Source = "search_menu.png",
                    Opacity = 0.5,
                    ClassId = "Search",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                image_Search.SetAppTheme(Image.SourceProperty, "menu_search.png", "menu_search_dark.png");

                var image_CNL = new Image
                {
                    Source = "cnl_menu.png",
                    Opacity = 0.5,
                    ClassId = "CreateNewLocation",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                image_CNL.SetAppTheme(Image.SourceProperty, "menu_cnl.png", "menu_cnl_dark.png");

                var image_RA = new Image
                {
                    Source = "ra_menu.png",
                    Opacity = 0.5,
                    ClassId = "RecordActivity",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                image_RA.SetAppTheme(Image.SourceProperty, "menu_ra.png", "menu_ra_dark.png");

                var image_SR = new Image
                {
                    Source = "sr_menu.png",
                    Opacity = 0.5,
                    ClassId = "ServiceRequest",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 30,
                    WidthRequest = 30
                };
                image_SR.SetAppTheme(Image.SourceProperty, "menu_sr.png", "menu_sr_dark.png");

                image_Home.GestureRecognizers.Add(tapGestureRecognizer);
                image_Search.GestureRecognizers.Add(tapGestureRecognizer);
                image_CNL.GestureRecognizers.Add(tapGestureRecognizer);
                image_RA.GestureRecognizers.Add(tapGestureRecognizer);
                image_SR.GestureRecognizers.Add(tapGestureRecognizer);

                #region "Selection images"
                // The selected icon gets its "selected" artwork, full opacity and double size (30
                // to 60). Any value that matches no ClassId, including null, leaves all five icons
                // dimmed at 0.5. Every selected icon except Home is also disabled, so tapping the
                // current page does nothing. Tapping Home while on Home still rebuilds the
                // dashboard.
                switch (menu)
                {
                    case "Home":
                        image_Home.SetAppTheme(Image.SourceProperty, "menu_home_selected.png", "menu_home_selected_dark.png");

                        image_Home.Opacity = 1;
                        image_Home.HeightRequest = 60;
                        image_Home.WidthRequest = 60;
                        break;
                    case "Search":
                        image_Search.SetAppTheme(Image.SourceProperty, "menu_search_selected.png", "menu_search_selected_dark.png");

                        image_Search.Opacity = 1;
                        image_Search.HeightRequest = 60;
                        image_Search.WidthRequest = 60;
                        image_Search.IsEnabled = false;
                        break;
                    case "CreateNewLocation":
                        image_CNL.SetAppTheme(Image.SourceProperty, "menu_cnl_selected.png", "menu_cnl_selected_dark.png");

                        image_CNL.Opacity = 1;
                        image_CNL.HeightRequest = 60;
                        image_CNL.WidthRequest = 60;
                        image_CNL.IsEnabled = false;
                        break;
                    case "RecordActivity":
                        image_RA.SetAppTheme(Image.SourceProperty, "menu_ra_selected.png", "menu_ra_selected_dark.png");

                        image_RA.Opacity = 1;
                        image_RA.HeightRequest = 60;
                        image_RA.WidthRequest = 60;
                        image_RA.IsEnabled = false;
                        break;
                    case "ServiceRequest":
                        image_SR.SetAppTheme(Image.SourceProperty, "menu_sr_selected.png", "menu_sr_selected_dark.png");

                        image_SR.Opacity = 1;
                        image_SR.HeightRequest = 60;
                        image_SR.WidthRequest = 60;
                        image_SR.IsEnabled = false;
                        break;
                }
                #endregion

                // Grid.Add takes the column before the row. The divider sits at column 0, row 0,
                // and the span set above stretches it across the bar.
                grid.Add(boxview, 0, 0);
                grid.Add(image_Home, 0, 1);
                grid.Add(image_Search, 1, 1);
                grid.Add(image_CNL, 2, 1);
                grid.Add(image_RA, 3, 1);
                grid.Add(image_SR, 4, 1);

                // The whole bar goes into column 0 of the requested row, so the caller's grid must
                // already define that row.
                bottomMenuGrid.Add(grid, 0, GridRowNumber);



                // Taps fire long after this method has returned, so exceptions thrown in this
                // handler are not caught by the surrounding try/catch.
                tapGestureRecognizer.Tapped += async (sender, events) =>
                {
                    Image ImageObject = new Image();
                    string webMapType = string.Empty;
                    // The exact runtime type name is compared, so a sender that is a subclass of
                    // Image leaves webMapType empty and no case runs.
                    if (sender.GetType().Name == "Image")
                    {
                        webMapType = (sender as Image).ClassId;
                    }
                    switch (webMapType)
                    {
                        case "Home":
                            // Home replaces the whole MainPage with a new NavigationPage rooted at
                            // a dashboard, discarding the current navigation stack instead of
                            // pushing onto it.
                            Application.Current.MainPage = new NavigationPage(new DashboardView(true));
                            break;
                        case "Search":
                            // Only the top of the stack is checked here. A new map page is pushed
                            // unless one is already showing, and then a standard search runs on
                            // the stored view model rather than on the newly created page.
                            if (Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault() is not WebmapView)
                            {
                                App.ShowProcessingUI = true;
                                await Application.Current.MainPage.Navigation.PushAsync(new WebmapView());
                            }
                            webMapViewModel.GetSearchResult("Standard", false);
                            break;
                        case "CreateNewLocation":
                            // This page is pushed unconditionally, with no map page beneath it.
                            await Application.Current.MainPage.Navigation.PushAsync(new CreateNewRecords());
                            break;
                        case "RecordActivity":
                            // Unlike Search, this checks the whole stack for a map page. For
                            // example, [Dashboard] becomes [Dashboard, WebmapView,
                            // RecordActivityList], while [Dashboard, WebmapView, X] becomes
                            // [Dashboard, WebmapView, X, RecordActivityList].
                            if (!Application.Current.MainPage.Navigation.NavigationStack.Any(p => p is WebmapView))
                            {
                                App.ShowProcessingUI = true;
                                await Application.Current.MainPage.Navigation.PushAsync(new WebmapView());
                            }
                            await Application.Current.MainPage.Navigation.PushAsync(new RecordActivityList());
                            break;
                        case "ServiceRequest":
                            // Same rule as RecordActivity: push a map page first only when none
                            // exists anywhere in the stack, then push the service request page on
                            // top of it.
                            if (!Application.Current.MainPage.Navigation.NavigationStack.Any(p => p is WebmapView))
                            {
                                App.ShowProcessingUI = true;
                                await Application.Current.MainPage.Navigation.PushAsync(new WebmapView());
                            }
                            await Application.Current.MainPage.Navigation.PushAsync(new ServiceRequestPage(null, ""));
                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                // Errors raised while building the bar are reported to App Center Crashes and then
                // swallowed. The method still returns a grid, which may lack some or all of the
                // menu.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return bottomMenuGrid;
        }

        /// <summary>
        /// Generates the Submit Bottom Menu UI
        /// </summary>
        /// <param name="bottomGrid"></param>
        /// <param name="GridRowNumber"></param>
        public static Grid AddSubmitBottomMenu(Grid bottomGrid, int GridRowNumber, WebmapViewModel webmapViewModel = null)
        {
            // As in AddBottomMenu, this empty grid is returned only if an exception occurs before
            // the caller's grid replaces it.
            Grid bottomMenuGrid = new Grid();
            try
            {
                if (webmapViewModel != null)
                {
                    webMapViewModel = webmapViewModel;
                }
                bottomMenuGrid = bottomGrid;
                // Two equal columns, with Cancel on the left and Apply on the right.
                Grid grid = new Grid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { },
                        new ColumnDefinition { }
                    }
                };
                grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);

                Button cancelBtn = new Button()
                {
                    Text = "Cancel",
                    ClassId = "Cancel",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderWidth = 1,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular"
                };
                // Cancel is outlined in the page colors, while Apply below uses the inverse colors
                // to appear filled. Both swap with the app theme.
                cancelBtn.SetAppTheme(Button.TextColorProperty, Colors.Black, Colors.White);
                cancelBtn.SetAppTheme(Button.BorderColorProperty, Colors.Black, Colors.White);
                cancelBtn.SetAppTheme(Button.BackgroundColorProperty, Colors.White, Colors.Black);

                Button applyBtn = new Button()
                {
                    Text = "Apply",
                    ClassId = "Apply",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BorderWidth = 1,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular"
                };
                applyBtn.SetAppTheme(Button.TextColorProperty, Colors.White, Colors.Black);
                applyBtn.SetAppTheme(Button.BorderColorProperty, Colors.Black, Colors.White);
                applyBtn.SetAppTheme(Button.BackgroundColorProperty, Colors.Black, Colors.White);


                grid.Add(cancelBtn, 0, 0);
                grid.Add(applyBtn, 1, 0);

                // The frame gives the button row rounded corners. EndAndExpand pushes it to the
                // bottom of the cell it is placed in.
                Frame outlineFrame = new Frame
                {
                    ClassId = "ApplyFrame",
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Content = grid
                };
                outlineFrame.SetAppTheme(Frame.BackgroundColorProperty, Colors.White, Colors.Black);
                // The bar is placed in column 0 of the caller's requested row, like the navigation
                // menu.
                bottomMenuGrid.Add(outlineFrame, 0, GridRowNumber);

                // Both button handlers use whichever view model the static field holds at click
                // time, not necessarily the one passed to this call.
                cancelBtn.Clicked += (sender, e) =>
                {
                    webMapViewModel.CancelClicked();
                };

                applyBtn.Clicked += (sender, e) =>
                {
                    webMapViewModel.ApplyClicked();
                };
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }
            return bottomMenuGrid;
        }
    }
}
