/*
 * Builds three bottom or top bars for the map screen and inserts each into a grid the caller
 * supplies, at column 0 of the requested row. Two bars pair a Cancel button with a Treatment
 * button, and one is a three-tab search selector. Each method first stores any view model it is
 * given in the class-level webMapViewModel. Every handler reads that field only when a tap or
 * click fires, so a later call that passes a different view model also redirects the handlers of
 * bars built earlier. Exceptions are reported to App Center and swallowed, so callers always get a
 * grid reference back.
 */
using FieldSeeker.ViewModels;
using Microsoft.AppCenter.Crashes;

namespace FieldSeekerMAUI.Helpers
{
    public partial class Common
    {
        /// <summary>
        /// Adds the single-item treatment bar to bottomGrid and returns bottomGrid itself, not a
        /// copy. Cancel calls StopClicked and Treatment calls TreatmentStromDrain with "Treatment".
        /// If bottomGrid is null, gridTop becomes null and the Add call throws; the catch reports
        /// it and null is returned.
        /// </summary>
        public static Grid AddStormDrainTreatmentBottomMenu(Microsoft.Maui.Controls.Grid bottomGrid, int GridRowNumber, WebmapViewModel webmapViewModel = null)
        {
            // The fresh grid is returned only if an exception happens before the assignment of
            // bottomGrid below.
            Grid gridTop = new Microsoft.Maui.Controls.Grid();
            try
            {
                // A null argument keeps whatever view model an earlier call stored, so the first
                // call must supply one or the handlers below dereference null.
                if (webmapViewModel != null)
                    webMapViewModel = webmapViewModel;

                gridTop = bottomGrid;

                Grid grid = new Grid();
                grid.SetAppThemeColor(Grid.BackgroundColorProperty, Colors.White, Colors.Black);
                // One recognizer is shared by both buttons on Android, and its handler tells them
                // apart by the sender's ClassId.
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

                // Two star-sized columns with no width set, so Cancel and Treatment each take half
                // the bar.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var cancelButton = new Microsoft.Maui.Controls.Button
                {
                    Text = "Cancel",
                    BorderWidth = 1,
                    ClassId = "Cancel",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular",
                };

                // SetAppThemeColor takes the light value then the dark value. Cancel is dark text
                // on a light fill in light theme and the reverse in dark theme, the inverse of the
                // Treatment button.
                cancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
                cancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
                cancelButton.SetAppThemeColor(Microsoft.Maui.Controls.Button.BackgroundColorProperty, Colors.White, Colors.Black);
                // Cancel gets the recognizer on every platform, but the Tapped handler is attached
                // only on Android, so elsewhere this recognizer triggers nothing.
                cancelButton.GestureRecognizers.Add(tapGestureRecognizer);

                var TreatmentButton = new Microsoft.Maui.Controls.Button
                {
                    Text = "Treatment",
                    BorderWidth = 1,
                    ClassId = "Treatment",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular",
                };

                TreatmentButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
                TreatmentButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
                TreatmentButton.SetAppThemeColor(Microsoft.Maui.Controls.Button.BackgroundColorProperty, Colors.Black, Colors.White);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    TreatmentButton.GestureRecognizers.Add(tapGestureRecognizer);
                }

                grid.Add(cancelButton, 0, 0);
                grid.Add(TreatmentButton, 1, 0);


                // EndAndExpand pushes the framed bar to the bottom of its row. The group menu uses
                // the same ClassId for its frame.
                Frame frame = new Microsoft.Maui.Controls.Frame
                {
                    ClassId = "TreatmentFrame",
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                };
                frame.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BackgroundColorProperty, Colors.White, Colors.Black);
                frame.Content = grid;
                // Only the column and row are given, so the frame spans one cell of the caller's
                // grid. The caller must already have a row at GridRowNumber for the placement to
                // land where expected.
                gridTop.Add(frame, 0, GridRowNumber);

                // Android routes both buttons through the tap recognizer, while iOS and WinUI use
                // Clicked events below. Platforms other than these three get no handlers from this
                // method.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    tapGestureRecognizer.Tapped += async (sender, events) =>
                    {
                        Microsoft.Maui.Controls.Button clickedButton = new Microsoft.Maui.Controls.Button();
                        string classId = string.Empty;
                        // The runtime type name must equal "Button" exactly. Any other sender,
                        // including a Button subclass, leaves classId empty, so the switch matches
                        // no case and nothing happens.
                        if (sender.GetType().Name == "Button") { classId = ((Microsoft.Maui.Controls.Button)sender).ClassId; }

                        switch (classId)
                        {
                            case "Cancel":
                                webMapViewModel.StopClicked();
                                break;
                            case "Treatment":
                                webMapViewModel.TreatmentStromDrain(classId);
                                break;
                        }
                    };
                }
                // Here the Cancel and Treatment handlers are separate, so no ClassId switch is
                // needed for Cancel.
                if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    cancelButton.Clicked += (sender, e) =>
                    {
                        webMapViewModel.StopClicked();
                    };

                    TreatmentButton.Clicked += (sender, e) =>
                    {
                        Microsoft.Maui.Controls.Button clickedButton = new Microsoft.Maui.Controls.Button();
                        string classId = string.Empty;
                        // The Treatment handler still reads ClassId, so the view model receives
                        // "Treatment" just as on Android.
                        if (sender.GetType().Name == "Button") { classId = ((Microsoft.Maui.Controls.Button)sender).ClassId; }
                        webMapViewModel.TreatmentStromDrain(classId);
                    };
                }
            }
            catch (Exception ex)
            { Crashes.TrackError(ex); }
            // This is the caller's grid with the frame added. If the Add threw, the frame is
            // missing and the error is only tracked.
            return gridTop;
        }

        /// <summary>
        /// Builds the same bar as AddStormDrainTreatmentBottomMenu, but the right button's ClassId
        /// is "TreatmentGroup" and it calls GroupTreatmentStromDrain. The visible text stays
        /// "Treatment", so only the ClassId tells the two bars apart.
        /// </summary>
        public static Grid AddStormDrainTreatmentGroupBottomMenu(Microsoft.Maui.Controls.Grid bottomGrid, int GridRowNumber, WebmapViewModel webmapViewModel = null)
        {
            Grid gridTop = new Microsoft.Maui.Controls.Grid();
            try
            {
                // As in the single-item bar, a null argument keeps the previously stored view
                // model.
                if (webmapViewModel != null)
                    webMapViewModel = webmapViewModel;

                gridTop = bottomGrid;

                Grid grid = new Grid();
                grid.SetAppThemeColor(Grid.BackgroundColorProperty, Colors.White, Colors.Black);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                var cancelButton = new Microsoft.Maui.Controls.Button
                {
                    Text = "Cancel",
                    BorderWidth = 1,
                    ClassId = "Cancel",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular",
                };

                cancelButton.SetAppThemeColor(Button.TextColorProperty, Colors.Black, Colors.White);
                cancelButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
                cancelButton.SetAppThemeColor(Microsoft.Maui.Controls.Button.BackgroundColorProperty, Colors.White, Colors.Black);
                // On iOS and WinUI this recognizer has no Tapped handler, so Cancel there relies
                // only on its Clicked event.
                cancelButton.GestureRecognizers.Add(tapGestureRecognizer);

                var TreatmentButton = new Microsoft.Maui.Controls.Button
                {
                    Text = "Treatment",
                    BorderWidth = 1,
                    ClassId = "TreatmentGroup",
                    Margin = new Thickness(10, 0, 10, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = 16,
                    FontFamily = "PoppinsRegular",
                };

                TreatmentButton.SetAppThemeColor(Button.TextColorProperty, Colors.White, Colors.Black);
                TreatmentButton.SetAppThemeColor(Button.BorderColorProperty, Colors.Black, Colors.White);
                TreatmentButton.SetAppThemeColor(Microsoft.Maui.Controls.Button.BackgroundColorProperty, Colors.Black, Colors.White);
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    TreatmentButton.GestureRecognizers.Add(tapGestureRecognizer);
                }

                grid.Add(cancelButton, 0, 0);
                grid.Add(TreatmentButton, 1, 0);


                Frame frame = new Microsoft.Maui.Controls.Frame
                {
                    ClassId = "TreatmentFrame",
                    CornerRadius = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                };
                frame.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BackgroundColorProperty, Colors.White, Colors.Black);
                frame.Content = grid;
                // The frame is added to the caller's grid before the handlers are attached. That
                // order is harmless, because subscriptions made later still fire on subsequent
                // taps.
                gridTop.Add(frame, 0, GridRowNumber);

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    tapGestureRecognizer.Tapped += async (sender, events) =>
                    {
                        Microsoft.Maui.Controls.Button clickedButton = new Microsoft.Maui.Controls.Button();
                        string classId = string.Empty;
                        if (sender.GetType().Name == "Button") { classId = ((Microsoft.Maui.Controls.Button)sender).ClassId; }

                        switch (classId)
                        {
                            case "Cancel":
                                webMapViewModel.StopClicked();
                                break;
                            // The matched ClassId is forwarded unchanged, so the view model
                            // receives "TreatmentGroup".
                            case "TreatmentGroup":
                                webMapViewModel.GroupTreatmentStromDrain(classId);
                                break;
                        }
                    };
                }
                if (DeviceInfo.Platform == DevicePlatform.iOS || DeviceInfo.Platform == DevicePlatform.WinUI)
                {
                    cancelButton.Clicked += (sender, e) =>
                    {
                        webMapViewModel.StopClicked();
                    };

                    TreatmentButton.Clicked += (sender, e) =>
                    {
                        Microsoft.Maui.Controls.Button clickedButton = new Microsoft.Maui.Controls.Button();
                        string classId = string.Empty;
                        // An empty classId is passed through if the sender's type name is not
                        // exactly "Button".
                        if (sender.GetType().Name == "Button") { classId = ((Microsoft.Maui.Controls.Button)sender).ClassId; }
                        webMapViewModel.GroupTreatmentStromDrain(classId);
                    };
                }
            }
            catch (Exception ex)
            { Crashes.TrackError(ex); }
            return gridTop;
        }

        /// <summary>
        /// Adds a three-tab selector (Standard, Custom, Saved Searches) to TopSearchGrid at the
        /// given row and returns TopSearchGrid. The menu argument chooses which tab is drawn as
        /// selected.
        /// </summary>
        public static Grid AddTopSearchMenu(Microsoft.Maui.Controls.Grid TopSearchGrid, string menu, int GridRowNumber, WebmapViewModel webmapViewModel = null)
        {
            Grid gridTop = new Microsoft.Maui.Controls.Grid();
            try
            {
                if (webmapViewModel != null)
                    webMapViewModel = webmapViewModel;

                gridTop = TopSearchGrid;
                Grid grid = new Grid();
                grid.SetAppThemeColor(Grid.BackgroundColorProperty, Colors.White, Colors.Black);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // The rows are a 40-unit row of tab labels, a 2-unit row of per-tab underline
                // bars, and a 1-unit row for a grey divider. The three star columns give each tab
                // a third of the width.
                grid.ColumnSpacing = 10;
                grid.Padding = new Thickness(10, 0, 10, 0);
                grid.RowDefinitions.Add(new RowDefinition { Height = 40 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 2 });
                grid.RowDefinitions.Add(new RowDefinition { Height = 1 });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());



                // This is the divider under all the tabs. It goes in row 2 and is spanned across
                // the three columns below.
                var checkBoxView = new BoxView
                {
                    Color = Colors.LightGrey,
                    Opacity = 0.5,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                grid.SetColumnSpan(checkBoxView, 3);

                // The underlines take the background colour in both themes, so they are invisible
                // until the switch below turns the selected tab's bar red.
                var colorView = new BoxView
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                colorView.SetAppThemeColor(BoxView.ColorProperty, Colors.White, Colors.Black);

                var colorView1 = new BoxView
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                colorView1.SetAppThemeColor(BoxView.ColorProperty, Colors.White, Colors.Black);

                var colorView2 = new BoxView
                {
                    HeightRequest = 2,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Fill
                };
                colorView2.SetAppThemeColor(BoxView.ColorProperty, Colors.White, Colors.Black);

                // Every tab starts at half opacity. The selected one is raised to full opacity
                // below.
                var standardtext = new Label
                {
                    Opacity = 0.5,
                    Text = "Standard",
                    ClassId = "Standard",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                standardtext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);

                var subnamestext = new Label
                {
                    Opacity = 0.5,
                    Text = "Custom",
                    ClassId = "Custom",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                subnamestext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);

                var projectnametext = new Label
                {
                    Opacity = 0.5,
                    Text = "Saved Searches",
                    ClassId = "Saved Searches",
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                projectnametext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);


                // All three labels share one recognizer, and the handler identifies the tapped
                // label by its ClassId.
                standardtext.GestureRecognizers.Add(tapGestureRecognizer);
                subnamestext.GestureRecognizers.Add(tapGestureRecognizer);
                projectnametext.GestureRecognizers.Add(tapGestureRecognizer);

                // For example, menu "Custom" makes the Custom label fully opaque and turns
                // colorView1, its underline in column 1, red in both themes. Any value other than
                // the three listed highlights no tab.
                switch (menu)
                {
                    case "Standard":
                        standardtext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        standardtext.Opacity = 1;
                        colorView.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break;
                    case "Custom":
                        subnamestext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        subnamestext.Opacity = 1;
                        colorView1.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break;
                    case "Saved Searches":
                        projectnametext.SetAppThemeColor(Label.TextColorProperty, Colors.Black, Colors.White);
                        projectnametext.Opacity = 1;
                        colorView2.SetAppThemeColor(BoxView.ColorProperty, Colors.Red, Colors.Red);
                        break;
                }
                grid.Add(standardtext, 0, 0);
                grid.Add(subnamestext, 1, 0);
                grid.Add(projectnametext, 2, 0);
                // Row and column are passed as column first, then row, so the divider goes to
                // column 0, row 2. Its span of 3 stretches it under every tab.
                grid.Add(checkBoxView, 0, 2);
                grid.Add(colorView, 0, 1);
                grid.Add(colorView1, 1, 1);
                grid.Add(colorView2, 2, 1);

                // The grid is added without a frame, directly into the caller's row.
                gridTop.Add(grid, 0, GridRowNumber);

                // Unlike the button bars, this handler is attached on every platform.
                tapGestureRecognizer.Tapped += async (sender, events) =>
                {
                    Microsoft.Maui.Controls.Label clickedLabel = new Microsoft.Maui.Controls.Label();
                    string classId = string.Empty;
                    // A sender whose type name is not exactly "Label" yields an empty classId,
                    // which is still passed to GetSearchResult.
                    if (sender.GetType().Name == "Label") { classId = ((Microsoft.Maui.Controls.Label)sender).ClassId; }

                    // The label's ClassId equals its text, so the view model receives "Standard",
                    // "Custom" or "Saved Searches". The highlight drawn here does not change on
                    // tap; it reflects only the menu argument given when the bar was built.
                    webMapViewModel.GetSearchResult(classId, true);
                };
            }
            catch (Exception ex)
            { Crashes.TrackError(ex); }
            // The same TopSearchGrid instance is returned, or a fresh empty grid if the failure
            // came before it was assigned.
            return gridTop;
        }
    }
}
