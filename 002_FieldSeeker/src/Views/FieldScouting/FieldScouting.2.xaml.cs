using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using System.Diagnostics;

using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Mvvm.Messaging;
using Esri.ArcGISRuntime.Tasks.Geoprocessing;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.RegularExpressions;
using CommunityToolkit.Maui.Views;
using FieldSeeker.Helpers;
using Plugin.Firebase.CloudMessaging;
using Microsoft.Maui.Layouts;
using GraphicsColors = Microsoft.Maui.Graphics.Colors;

namespace FieldSeeker.Views.FieldScouting
{

    public partial class FieldScouting : ContentView
    {
        /// <summary>
        /// Hidden player that never autoplays; the tap handlers play their sounds through it.
        /// </summary>
        private MediaElement mediaElement;
        private Frame ControlsFrame;
        private Frame PTAFrame;
        private Frame SubmitFrame;
        private Button CancelButton;
        private Button ApplyButton;

        /// <summary>
        /// Builds the view in code as a full-size overlay: bounds (0,0,1,1) with all-proportional
        /// flags fill the parent. It holds the player and three stacked panels: sample controls,
        /// PTA options, and Apply/Cancel. Each handler leaves at most one panel visible.
        /// </summary>
        private void InitializeComponent()
        {
            AbsoluteLayout.SetLayoutBounds(this, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);

            var rootLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            mediaElement = new MediaElement
            {
                AutomationId = "mediaElementID",
                ShouldAutoPlay = false,
                IsVisible = false
            };
            rootLayout.Children.Add(mediaElement);

            // Sample type controls
            ControlsFrame = CreatePanelFrame("ControlFrameVisibility");

            var controlsGrid = new Grid { RowSpacing = 20 };
            controlsGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            controlsGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            controlsGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            controlsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            controlsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            controlsGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

            controlsGrid.Add(CreateTitleLabel(3));
            controlsGrid.Add(CreateCloseLabel(3, ControlsClose_Tapped, "ControlsClose_Tapped"));

            var darkRed = Application.Current?.Resources["DarkRed"] as Color;
            controlsGrid.Add(CreateScoutingOption(1, 0, "larvae", "Larvae", Larvae_Tapped, "Larvae_Tapped", darkRed));
            controlsGrid.Add(CreateScoutingOption(1, 1, "dry", "Dry", Dry_Tapped, "Dry_Tapped", Color.FromArgb("#EAA222")));
            controlsGrid.Add(CreateScoutingOption(1, 2, "wetnolarvae", "Wet No Larvae", WetNoLarvae_Tapped, null, GraphicsColors.Blue));
            controlsGrid.Add(CreateScoutingOption(2, 0, "map", "Map", Map_Tapped, "Map_Tapped"));
            controlsGrid.Add(CreateScoutingOption(2, 1, "delete", "Delete", Delete_Tapped, "Delete_Tapped"));
            controlsGrid.Add(CreateScoutingOption(2, 2, "finish", "Finish", Finish_Tapped, "Finish_Tapped"));

            ControlsFrame.Content = controlsGrid;
            rootLayout.Children.Add(ControlsFrame);

            // PTA controls
            PTAFrame = CreatePanelFrame("PTAFrameVisibility");

            var ptaGrid = new Grid { RowSpacing = 20 };
            ptaGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            ptaGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            ptaGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ptaGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ptaGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            ptaGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

            ptaGrid.Add(CreateTitleLabel(4));
            ptaGrid.Add(CreateCloseLabel(4, PTAClose_Tapped, "PTAClose_Tapped"));

            ptaGrid.Add(CreateScoutingOption(1, 0, "controls", "Controls", Controls_Tapped, "Controls_Tapped"));
            ptaGrid.Add(CreateScoutingOption(1, 1, "pta", "PTA", PTA_Tapped, "PTA_Tapped"));
            ptaGrid.Add(CreateScoutingOption(1, 2, "polygon", "Polygon", Polygon_Tapped, "Polygon_Tapped"));
            ptaGrid.Add(CreateScoutingOption(1, 3, "finish", "Finish", FinishScouting_Tapped, "FinishScouting_Tapped"));

            PTAFrame.Content = ptaGrid;
            rootLayout.Children.Add(PTAFrame);

            // Submit / cancel
            SubmitFrame = CreatePanelFrame("SubmitFrameVisibility");

            var submitGrid = new Grid();
            submitGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            submitGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

            CancelButton = new Button
            {
                AutomationId = "CancelButtonid12",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Cancel",
                BorderWidth = 1,
                Margin = new Thickness(0, 0, 10, 0)
            };
            CancelButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
            CancelButton.Clicked += CancelButton_Clicked;
            CancelButton.SetAppThemeColor(Button.TextColorProperty, GraphicsColors.Black, GraphicsColors.White);
            CancelButton.SetAppThemeColor(Button.BorderColorProperty, GraphicsColors.Black, GraphicsColors.White);
            CancelButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, GraphicsColors.White, GraphicsColors.Black);
            Grid.SetColumn(CancelButton, 0);
            submitGrid.Add(CancelButton);

            ApplyButton = new Button
            {
                AutomationId = "ApplyButton123ID",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = "Apply",
                BorderWidth = 1,
                Margin = new Thickness(10, 0, 0, 0)
            };
            ApplyButton.SetDynamicResource(VisualElement.StyleProperty, "CommonButton2");
            ApplyButton.Clicked += ApplyButton_Clicked;
            ApplyButton.SetAppThemeColor(Button.TextColorProperty, GraphicsColors.White, GraphicsColors.Black);
            ApplyButton.SetAppThemeColor(Button.BorderColorProperty, GraphicsColors.Black, GraphicsColors.White);
            ApplyButton.SetAppThemeColor(VisualElement.BackgroundColorProperty, GraphicsColors.Black, GraphicsColors.White);
            Grid.SetColumn(ApplyButton, 1);
            submitGrid.Add(ApplyButton);

            SubmitFrame.Content = submitGrid;
            rootLayout.Children.Add(SubmitFrame);

            Content = rootLayout;
        }

        /// <summary>
        /// IsVisible is bound TwoWay to the named controller property, so the handlers' direct
        /// IsVisible assignments also update the controller.
        /// </summary>
        private static Frame CreatePanelFrame(string visibilityPath)
        {
            var frame = new Frame
            {
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, GraphicsColors.White, GraphicsColors.Black);
            frame.SetBinding(VisualElement.IsVisibleProperty, visibilityPath, BindingMode.TwoWay);
            return frame;
        }

        /// <summary>
        /// Title in row 0 spanning every column: 3 in the controls grid, 4 in the PTA grid.
        /// </summary>
        private static Label CreateTitleLabel(int columnSpan)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Field Scouting"
            };
            label.SetAppThemeColor(Label.TextColorProperty, GraphicsColors.Black, GraphicsColors.White);
            Grid.SetRow(label, 0);
            Grid.SetColumnSpan(label, columnSpan);
            return label;
        }

        /// <summary>
        /// The "X" shares row 0 and the title's span, and is pushed to the end of that row.
        /// </summary>
        private static Label CreateCloseLabel(int columnSpan, EventHandler<TappedEventArgs> tapped, string automationId)
        {
            var label = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = "X"
            };
            label.SetAppThemeColor(Label.TextColorProperty, GraphicsColors.Black, GraphicsColors.White);

            var tap = new TapGestureRecognizer { AutomationId = automationId };
            tap.Tapped += tapped;
            label.GestureRecognizers.Add(tap);

            Grid.SetRow(label, 0);
            Grid.SetColumnSpan(label, columnSpan);
            return label;
        }

        /// <summary>
        /// One round, tappable icon with a caption, placed at (row, column). The icon name selects
        /// themed images, e.g. "dry" loads dry_light.png or dry_dark.png. A null background keeps
        /// the color from the Circularframestyle style. A null automationId leaves the recognizer's
        /// id unset.
        /// </summary>
        private static VerticalStackLayout CreateScoutingOption(int row, int column, string icon, string text, EventHandler<TappedEventArgs> tapped, string? automationId, Color? background = null)
        {
            var frame = new Frame();
            frame.SetDynamicResource(VisualElement.StyleProperty, "Circularframestyle");
            if (background != null)
            {
                frame.BackgroundColor = background;
            }

            var tap = new TapGestureRecognizer();
            if (automationId != null)
            {
                tap.AutomationId = automationId;
            }
            tap.Tapped += tapped;
            frame.GestureRecognizers.Add(tap);

            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 30,
                WidthRequest = 30
            };
            image.SetAppTheme<ImageSource>(Image.SourceProperty, $"{icon}_light.png", $"{icon}_dark.png");
            frame.Content = image;

            var label = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = text
            };
            label.SetAppThemeColor(Label.TextColorProperty, GraphicsColors.Black, GraphicsColors.White);

            var stack = new VerticalStackLayout { frame, label };
            Grid.SetRow(stack, row);
            Grid.SetColumn(stack, column);
            return stack;
        }
    }
}
