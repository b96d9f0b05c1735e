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
        // Another code base's state on FieldScoutingController, which exists nowhere; the built copy keeps it on WebmapViewModel.
#if OTHER_CODEBASE_FORM
        /// <summary>
        /// Shared controller taken from the FieldSeekerController singleton. It is also the
        /// BindingContext, so the state set in these handlers drives the bound panel visibility and
        /// colors.
        /// </summary>
        private FieldScoutingController _controller;
        /// <summary>
        /// Tap stage for HandleGeoViewTapped. At 0, the next map tap identifies at the current
        /// location. At 1 or more, the next tap identifies the selected field and the stage returns
        /// to 0.
        /// </summary>
        private int _status = 0;
#endif

        /// <summary>
        /// Hidden player that never autoplays; the tap handlers play their sounds through it.
        /// </summary>
        private MediaElement mediaElement;
        private Frame ControlsFrame;
        private Frame PTAFrame;
        private Frame SubmitFrame;
        private Button CancelButton;
        private Button ApplyButton;

        // Another code base's constructor binding to FieldScoutingController, which exists nowhere; the built ones are in FieldScouting.xaml.cs and .ParameterlessConstructor.
#if OTHER_CODEBASE_FORM
        public FieldScouting()
        {
            InitializeComponent();
            // InitializeComponent runs first; the panel bindings it creates resolve once
            // BindingContext is set on the next line.
            _controller = FieldSeekerController.GetInstance().fieldScoutingController;
            BindingContext = _controller;
        }
#endif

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

        // Another code base's handlers on FieldScoutingController, which exists nowhere; the built tap and Apply/Cancel handlers are in FieldScouting.xaml.cs, map taps go through WebmapViewModel.
#if OTHER_CODEBASE_FORM
        /// <summary>
        /// Returns to the sample-type panel. It clears every mode flag and drops the current sample
        /// and polygon. Unlike the sample-type handlers, it neither submits a pending WetNoLarvae
        /// sample nor saves the water route. Geofencing restarts on the WetNoLarvae mosquitoes
        /// trigger.
        /// </summary>
        private async void Controls_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("Controls_Tapped: _controller is null.");
                return;
            }

            // Reset states
            _controller.LarvaeSampleState = false;
            _controller.DrySampleState = false;
            // 1 is the value for every mode except WetNoLarvae; only WetNoLarvae_Tapped sets 2.
            _controller.WetNoLarvaeSampleState = 1;
            _controller.PolygonSampleState = false;
            _controller.LarvaeSampleColor = Themes.Colors.InactiveFColor;

            // Ensure the location is not null before using it for AreaServiced
            if (FieldSeekerController.GetInstance().CurrentLocation != null)
            {
                _controller.AreaServiced = FieldSeekerDAO.GetArea(FieldSeekerController.GetInstance().CurrentLocation);
            }
            else
            {
                Debug.WriteLine("Controls_Tapped: CurrentLocation is null. Cannot get area.");
                // Without a location, the area becomes "Unknown" instead of keeping the value from
                // an earlier position.
                _controller.AreaServiced = "Unknown";
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;

            // The lagoon timer goes back to "0.5" on every mode change.
            _controller.WaterTimerLagoon = "0.5";

            _controller.FilterGeotriggers();
            // Not awaited, so the panel switch below does not wait for geofencing to start.
            _controller.StartGeofencingAsync(_controller.WetNoLarvaeSampleController.Mosquitoes.mosquitoesGeotrigger); // Start evaluating WetNoLarvae mosquitoes

            ControlsFrame.IsVisible = true;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = false;
        }

        /// <summary>
        /// Switches to larvae sampling. A pending WetNoLarvae sample is submitted first. Next, the
        /// previous sample's water route is saved and its events cleaned up. This must happen while
        /// CurrentScoutingSample still holds its global ID; only then is the sample cleared. This
        /// is the only mode that geofences on the current species trigger.
        /// </summary>
        private async void Larvae_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("Larvae_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            // If the user is currently doing a WetNotLarvae sample, then insert that sample into the database before switching modes
            if (FieldSeekerController.InsertWetNoLarvaeSamples)
            {
                _controller.SubmitWetNoLarvaeSample();
            }

            // The water route is saved only for a sample past its first iteration, i.e.
            // SampleIteration of 2 or more.
            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    // Finds the water route whose GLOBALID equals the sample's SampleGlobalID;
                    // only the first match is kept.
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("Larvae_Tapped: Water Routes Layer is null.");
                }

                // The list is empty when the layer is missing or nothing matched.
                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }

            // Cleared only after the cleanup above, which needs this sample's global ID.
            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;

            _controller.WaterTimerLagoon = "0.5";

            _controller.DrySampleState = false;
            _controller.WetNoLarvaeSampleState = 1;
            _controller.PolygonSampleState = false;
            _controller.LarvaeSampleState = true;
            _controller.DrySampleColor = Themes.Colors.InactiveFColor;
            _controller.LarvaeSampleColor = Themes.Colors.LarvaeOnColor;


            //Ensure the location is not null before using it for AreaServiced
            if (FieldSeekerController.GetInstance().CurrentLocation != null)
            {
                _controller.AreaServiced = FieldSeekerDAO.GetArea(FieldSeekerController.GetInstance().CurrentLocation);
            }
            else
            {
                Debug.WriteLine("Larvae_Tapped: CurrentLocation is null. Cannot get area.");
                _controller.AreaServiced = "Unknown";
            }

            // Receives null, because CurrentScoutingSample was cleared above.
            _controller.ResetSampleInfo(_controller.CurrentScoutingSample);
            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.CurrentSpecies.SampleSpecies.SampleSpeciesGeotrigger); // Evaluates the specific sample species mosquitoes

            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = true;
        }

        /// <summary>
        /// Switches to dry sampling, following the same submit, save, clear and reset order as
        /// larvae. The only difference is that mode flags and AreaServiced are set before the water
        /// route save. Geofencing uses the WetNoLarvae mosquitoes trigger.
        /// </summary>
        private async void Dry_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("Dry_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            if(FieldSeekerController.InsertWetNoLarvaeSamples){
                _controller.SubmitWetNoLarvaeSample();
            }

            _controller.LarvaeSampleState = false;
            _controller.DrySampleState = true;
            _controller.WetNoLarvaeSampleState = 1;
            _controller.PolygonSampleState = false;
            _controller.DrySampleColor = Themes.Colors.DryOnColor;
            _controller.LarvaeSampleColor = Themes.Colors.InactiveFColor;

            // Ensure the location is not null before using it for AreaServiced
            if (FieldSeekerController.GetInstance().CurrentLocation != null)
            {
                _controller.AreaServiced = FieldSeekerDAO.GetArea(FieldSeekerController.GetInstance().CurrentLocation);
            }
            else
            {
                Debug.WriteLine("Dry_Tapped: CurrentLocation is null. Cannot get area.");
                _controller.AreaServiced = "Unknown";
            }

            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("Dry_Tapped: Water Routes Layer is null.");
                }

                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }

            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;
            _controller.WaterTimerLagoon = "0.5";

            _controller.ResetSampleInfo(_controller.CurrentScoutingSample);
            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.WetNoLarvaeSampleController.Mosquitoes.mosquitoesGeotrigger);

            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = true;
            
        }
        /// <summary>
        /// Switches to wet-without-larvae sampling and is the only handler that sets
        /// WetNoLarvaeSampleState to 2. Because pending WetNoLarvae samples are submitted first,
        /// tapping it again while already in this mode submits the earlier sample.
        /// </summary>
        private async void WetNoLarvae_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("WetNoLarvae_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            if(FieldSeekerController.InsertWetNoLarvaeSamples){
                _controller.SubmitWetNoLarvaeSample();
            }

            _controller.LarvaeSampleState = false;
            _controller.DrySampleState = false;
            _controller.WetNoLarvaeSampleState = 2;
            _controller.PolygonSampleState = false;
            _controller.WetNoLarvaeSampleColor = Themes.Colors.WetNoLarvaeOnColor;
            _controller.DrySampleColor = Themes.Colors.InactiveFColor;
            _controller.LarvaeSampleColor = Themes.Colors.InactiveFColor;

            // Ensure the location is not null before using it for AreaServiced
            if (FieldSeekerController.GetInstance().CurrentLocation != null)
            {
                _controller.AreaServiced = FieldSeekerDAO.GetArea(FieldSeekerController.GetInstance().CurrentLocation);
            }
            else
            {
                Debug.WriteLine("WetNoLarvae_Tapped: CurrentLocation is null. Cannot get area.");
                _controller.AreaServiced = "Unknown";
            }

            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("WetNoLarvae_Tapped: Water Routes Layer is null.");
                }

                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }

            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;
            _controller.WaterTimerLagoon = "0.5";

            _controller.ResetSampleInfo(_controller.CurrentScoutingSample);
            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.WetNoLarvaeSampleController.Mosquitoes.mosquitoesGeotrigger);


            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = true;
        }

        /// <summary>
        /// Switches to polygon sampling with the same submit, save, clear and reset order as the
        /// dry handler.
        /// </summary>
        private async void Polygon_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("Polygon_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            if(FieldSeekerController.InsertWetNoLarvaeSamples){
                _controller.SubmitWetNoLarvaeSample();
            }

            _controller.LarvaeSampleState = false;
            _controller.DrySampleState = false;
            _controller.WetNoLarvaeSampleState = 1;
            _controller.PolygonSampleState = true;
            _controller.PolygonSampleColor = Themes.Colors.PolygonOnColor;
            _controller.DrySampleColor = Themes.Colors.InactiveFColor;
            _controller.LarvaeSampleColor = Themes.Colors.InactiveFColor;

            // Ensure the location is not null before using it for AreaServiced
            if (FieldSeekerController.GetInstance().CurrentLocation != null)
            {
                _controller.AreaServiced = FieldSeekerDAO.GetArea(FieldSeekerController.GetInstance().CurrentLocation);
            }
            else
            {
                Debug.WriteLine("Polygon_Tapped: CurrentLocation is null. Cannot get area.");
                _controller.AreaServiced = "Unknown";
            }

            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("Polygon_Tapped: Water Routes Layer is null.");
                }

                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }

            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;
            _controller.WaterTimerLagoon = "0.5";

            _controller.ResetSampleInfo(_controller.CurrentScoutingSample);
            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.WetNoLarvaeSampleController.Mosquitoes.mosquitoesGeotrigger);

            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = true;
        }

        /// <summary>
        /// Opens the PTA panel without touching the current sample or mode flags.
        /// ResetPTAController runs after geofencing has been pointed at the PTA mosquitoes trigger.
        /// </summary>
        private async void PTA_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("PTA_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = true;
            SubmitFrame.IsVisible = false;

            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.PTAController.Mosquitoes.mosquitoesGeotrigger); // Evaluate PTA mosquitoes
            _controller.ResetPTAController();
        }

        /// <summary>
        /// Back to the sample-type panel. Sample state is left as is; only geofencing returns to
        /// the WetNoLarvae trigger.
        /// </summary>
        private void PTAClose_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("PTAClose_Tapped: _controller is null.");
                return;
            }

            _controller.FilterGeotriggers();
            _controller.StartGeofencingAsync(_controller.WetNoLarvaeSampleController.Mosquitoes.mosquitoesGeotrigger); // Evaluates the WetNoLarvae mosquitoes

            ControlsFrame.IsVisible = true;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = false;
        }

        /// <summary>
        /// Hides every panel. It saves the water route like the mode handlers do, but starts no new
        /// geofencing after filtering.
        /// </summary>
        private async void ControlsClose_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("ControlsClose_Tapped: _controller is null.");
                return;
            }

            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("ControlsClose_Tapped: Water Routes Layer is null.");
                }

                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }
            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;

            _controller.FilterGeotriggers();

            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = false;
        }

        /// <summary>
        /// Stores the three cycle durations on the current water route record and redraws its water
        /// line. Input must be digits with an optional comma part, e.g. "12" or "12,5". Anything
        /// else, including blank or 0, sets the column to DBNull. Positive values are stored
        /// multiplied by CalculationConstants.ConvertToMinutes.
        /// </summary>
        private async void ApplyButton_Clicked(System.Object sender, EventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("ApplyButton_Clicked: _controller is null.");
                return;
            }

            string minutesLagoonText = _controller.LargeWaterValueLagoon ?? "";
            string minutesRunningText = _controller.LargeWaterValueRunning ?? "";
            string minutesStagnantText = _controller.LargeWaterValueStagnant ?? "";

            // Match.Value is empty when the whole text doesn't match, e.g. "12 min" gives "".
            // TryParse then fails and leaves 0.
            string minutesLagoon = Regex.Match(minutesLagoonText, @"^\d+(,\d*)?$").Value;
            string minutesRunning = Regex.Match(minutesRunningText, @"^\d+(,\d*)?$").Value;
            string minutesStagnant = Regex.Match(minutesStagnantText, @"^\d+(,\d*)?$").Value;

            // Nothing is stored unless there is a current sample with a WaterRoutesID attribute.
            if (_controller.CurrentScoutingSample == null || string.IsNullOrWhiteSpace(_controller.CurrentScoutingSample.GetAttributeValue($"{Layers.WaterRoutes}ID")?.ToString())) {
                Debug.WriteLine("ApplyButton_Clicked: Scouting sample or its WaterRoutesID is null/empty.");
                return;
            }

            ObservableCollection<Feature> features = new();

            if (FieldSeekerDAO.QueryGlobalId($"{Layers.WaterRoutes}ID", $"{_controller.CurrentScoutingSample.GetAttributeValue($"{Layers.WaterRoutes}ID")}") is Feature feature)
            {
                double.TryParse(minutesLagoon, out double lagoon);
                double.TryParse(minutesRunning, out double running);
                double.TryParse(minutesStagnant, out double stagnant);
                // For example, lagoon "3" stores 3 × ConvertToMinutes, while "0" or an empty match
                // stores DBNull.
                if (lagoon > 0)
                {
                    feature.SetAttributeValue(Columns.CyclesMinsLagoon, lagoon* CalculationConstants.ConvertToMinutes);
                }
                else
                {
                    feature.SetAttributeValue(Columns.CyclesMinsLagoon, DBNull.Value);
                }

                if (running > 0)
                {
                    feature.SetAttributeValue(Columns.CyclesMinsRunning, running* CalculationConstants.ConvertToMinutes);
                }
                else
                {
                    feature.SetAttributeValue(Columns.CyclesMinsRunning, DBNull.Value);
                }

                if (stagnant > 0)
                {
                    feature.SetAttributeValue(Columns.CyclesMinsStagnant, stagnant* CalculationConstants.ConvertToMinutes);
                }
                else
                {
                    feature.SetAttributeValue(Columns.CyclesMinsStagnant, DBNull.Value);
                }

                features.Add(feature);
                FieldSeekerDAO.UpdateFeatures(features);
            }

            // The point sample found by its PointSamplesPolygonID is updated in its own list,
            // whether or not the water route was found.
            if(FieldSeekerDAO.QueryGlobalId($"{Layers.PointSamples}PolygonID", $"{_controller.CurrentScoutingSample.GetAttributeValue($"{Layers.PointSamples}PolygonID")}") is Feature pointSampleFeature)
            {
                ObservableCollection<Feature>  pointSampleFeatures = new();
                pointSampleFeatures.Add(pointSampleFeature);

                FieldSeekerDAO.UpdateFeatures(pointSampleFeatures);
            }
            
            // features holds at most the one water route record, so the line is drawn only when
            // that record was found.
            Feature? lastFeature = features.LastOrDefault();

            //Draw Line
            if (lastFeature != null)
            {
                await ArcGISMapController.GetInstance().DrawWaterLines($"{lastFeature.GetAttributeValue($"{Layers.WaterRoutes}ID")}",
                            Layers.WaterLines);
            }
        }

        /// <summary>
        /// Only checks for a controller; nothing else happens on cancel.
        /// </summary>
        private void CancelButton_Clicked(System.Object sender, EventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("CancelButton_Clicked: _controller is null.");
                return;
            }
        }

        /// <summary>
        /// Works in two taps and reads the controller from BindingContext. The first tap, while the
        /// submit panel is hidden, shows that panel and sends MapDisplayMessage(false). The second
        /// tap submits FieldSelected. FinishScouting_Tapped later sends true.
        /// </summary>
        private async void Map_Tapped(System.Object sender, TappedEventArgs e)
        {
            if (BindingContext is FieldScoutingController controller)
            {
                if (mediaElement != null) // mediaElement is a field in this class
                {
                    mediaElement.Stop();
                }


                // If the submit frame visible is false, this is the first stage of selecting to submit a sample
                if (!SubmitFrame.IsVisible)
                {
                    ControlsFrame.IsVisible = false;
                    PTAFrame.IsVisible = false;
                    SubmitFrame.IsVisible = true;

                    // Emit message to stop location renderer
                    WeakReferenceMessenger.Default.Send(new MapDisplayMessage(false));
                }
                else
                {
                    var selectedFeature = controller.FieldSelected;

                    if (selectedFeature != null)
                    {
                        await controller.SubmitSampleAsync(selectedFeature);
                    }
                    else
                    {
                        Debug.WriteLine("Map_Tapped: controller.FieldSelected is null. Cannot submit sample.");
                    }
                }
            }
        }

        /// <summary>
        /// Ends scouting. It saves the water route of a sample past its first iteration, clears the
        /// sample and polygon, and filters geotriggers without starting a new one. It then restores
        /// the map display and hides every panel.
        /// </summary>
        private async void FinishScouting_Tapped(System.Object sender, TappedEventArgs e)
        {
            // Check for potential null _controller
            if (_controller == null)
            {
                Debug.WriteLine("FinishScouting_Tapped: _controller is null.");
                return;
            }

            if (mediaElement != null)
            {
                mediaElement.Stop();
            }

            if (_controller.CurrentScoutingSample != null && _controller.CurrentScoutingSample.SampleIteration > 1)
            {
                ObservableCollection<Feature> features = new();

                ArcGISFeatureLayer waterRoutesLayer = ArcGISMapController.GetInstance().GetFeatureLayer(Layers.WaterRoutes);
                if (waterRoutesLayer != null)
                {
                    IEnumerable<Feature> waterRouteFeature = ArcGISMapController.GetInstance().SearchLayer(waterRoutesLayer, $"{Columns.GLOBALID} = '{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}'");
                    if (waterRouteFeature.Any())
                    {
                        features.Add(waterRouteFeature.ToList()[0]);
                    }
                }
                else
                {
                    Debug.WriteLine("FinishScouting_Tapped: Water Routes Layer is null.");
                }

                FieldSeekerDAO.UpdateFeatures(features);
                
                //Clean up
                await _controller.CleanUpEvents($"{_controller.CurrentScoutingSample.GetAttributeValue(Columns.SampleGlobalID)}");
            }

            _controller.CurrentScoutingSample = null;
            _controller.CurrentScoutingPolygon = null;

            _controller.ResetSampleInfo(null); // No sample type to reset for

            _controller.FilterGeotriggers();

            // Pairs with the MapDisplayMessage(false) sent on the first Map_Tapped stage.
            WeakReferenceMessenger.Default.Send(new MapDisplayMessage(true));

 
            ControlsFrame.IsVisible = false;
            PTAFrame.IsVisible = false;
            SubmitFrame.IsVisible = false;
        }

        /// <summary>
        /// Handles the tapped event on the map view.
        /// </summary>
        public async void HandleGeoViewTapped()
        {
            // At stage 1 or more with no field selected, nothing happens and the stage is kept.
            if(_status >= 1){
                if (_controller.FieldSelected != null)
                {
                    Feature fieldFeature = _controller.FieldSelected;
                    // Reset before the call, so IdentifyFieldAsync receives 0 and the next tap
                    // starts from the location again.
                    _status = 0;
                    await _controller.IdentifyFieldAsync(_status, fieldFeature);
                }
            }else{
                // The stage advances only when the current location is a MapPoint; otherwise it
                // stays at 0.
                if (FieldSeekerController.GetInstance().CurrentLocation is MapPoint mapPoint)
                {
                    await _controller.IdentifyFieldAsync(_status, mapPoint);
                    // Incremented only after the identify call completes.
                    _status += 1;
                }
            }

            
        }
#endif
    }
}
