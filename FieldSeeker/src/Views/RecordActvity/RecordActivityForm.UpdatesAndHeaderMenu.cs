/*
 * Handles the save callbacks from child edit pages and builds the header strip at the top of the
 * record list. Each update handler pops the current page off the navigation stack. It then
 * re-raises the received field dictionary through one of this page's own save events, with this
 * page as sender. AddHeaderMenu reads _newLocationType and picks one of three layouts. The
 * location types get a themed 3×3 grid with a single Point entry in the center. The site-visit
 * list gets Point, Polygon and Line entries across the middle row. Sample and treatment lists lose
 * the first row definition of ListViewGrid. Any exception while building the header goes to App
 * Center Crashes instead of propagating.
 */
namespace FieldSeeker.Views.RecordActvity;
using FieldSeeker.Enums;
using FieldSeeker.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;

public partial class RecordActivityForm : ContentPage
{
    /// <summary>
    /// Called when a sample edit page saves, with e holding the edited values keyed by field name.
    /// PopAsync is not awaited, so the save event fires while the pop is still running. Invoke is
    /// called directly rather than through ?., so OnSampleUpdatedSave must have a subscriber by the
    /// time this runs.
    /// </summary>
    private void OnSampleUpdate(object sender, Dictionary<string, object> e)
    {
        Navigation.PopAsync();
        OnSampleUpdatedSave.Invoke(this, e);
    }

    /// <summary>
    /// Works like OnSampleUpdate for treatments: it leaves the edit page, then forwards e unchanged
    /// through OnTreatmentUpdatedSave.
    /// </summary>
    private void OnTreatmentUpdate(object sender, Dictionary<string, object> e)
    {
        Navigation.PopAsync();
        OnTreatmentUpdatedSave.Invoke(this, e);
    }

    /// <summary>
    /// Works like OnSampleUpdate for larva counts, forwarding e through OnLarvaCountUpdatedSave.
    /// </summary>
    private void OnLarvaUpdate(object sender, Dictionary<string, object> e)
    {
        Navigation.PopAsync();
        OnLarvaCountUpdatedSave.Invoke(this, e);
    }

    /// <summary>
    /// Only _newLocationType decides what gets built, and any type not named in the branches adds
    /// nothing. Both grid-building branches put their header at cell (0,0) of ListViewGrid.
    /// </summary>
    private void AddHeaderMenu()
    {
        try
        {
            // These four location types share one header that offers only the Point geometry.
            if (_newLocationType == NewLocationType.LandingCountLocation ||
                      _newLocationType == NewLocationType.SampleLocation ||
                      _newLocationType == NewLocationType.TrapLocation ||
                      _newLocationType == NewLocationType.RodentInspection)
            {

                // The background color is read from the current theme once, at build time. A later
                // theme switch does not recolor it. Three equal star rows and three equal star
                // columns split the area into nine equal cells.
                var locationGrid = new Grid
                {

                    BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Color.FromArgb("#1F1F1F") : Color.FromArgb("#EDEDED"),
                    Padding = new Microsoft.Maui.Thickness(30, 0, 30, 0),
                    RowDefinitions =
                {
                    new RowDefinition {Height=new GridLength(1,GridUnitType.Star) },
                    new RowDefinition {Height=new GridLength(1,GridUnitType.Star) },
                     new RowDefinition {Height=new GridLength(1,GridUnitType.Star) }
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star) },
                    new ColumnDefinition {Width=new GridLength(1,GridUnitType.Star) }
                }
                };

                // Grid.Add takes the column before the row, so (1, 1) is the center cell of the
                // 3×3 grid.
                locationGrid.Add(new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Orientation = StackOrientation.Horizontal,
                        Children ={

                        new Image
                        {
                             Aspect = Aspect.AspectFit,
                             ClassId = "Point",
                             AutomationId="Point",
                             Source=ImageSource.FromFile("pt.png"),
                             HorizontalOptions = LayoutOptions.Center,
                             VerticalOptions = LayoutOptions.Center,
                             HeightRequest = 20,
                             WidthRequest = 20,

                        },new Label
                        {
                            Text = "Point",
                            AutomationId="Point",
                            FontSize=12,
                            HorizontalOptions = LayoutOptions.Center,
                            VerticalOptions = LayoutOptions.Center,
                            TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black,
                            Padding = new Microsoft.Maui.Thickness(10, 0, 0, 0)
                        }
                    }
                    }, 1, 1);

                // Placing the header at column 0, row 0 puts it in the first row of ListViewGrid
                // above the list content.
                ListViewGrid.Add(locationGrid, 0, 0);

                var tapGestureRecognizerGrp = new TapGestureRecognizer();

                tapGestureRecognizerGrp.Tapped += (sender, events) =>
                {
                    var imgGrp = (Image)sender;

                    if (SiteVisitActivityList.SitiVisitAllList != null)
                    {
                    }

                };

            }
            else if (_newLocationType == NewLocationType.SiteVisitList)
            {
                // The ClassId "RecentAddedToolGrid" tags this header so the loop below can test
                // for it.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    Padding = new Microsoft.Maui.Thickness(30, 0, 30, 0),
                    BackgroundColor = Application.Current.RequestedTheme == AppTheme.Dark ? Color.FromArgb("#1F1F1F") : Color.FromArgb("#EDEDED"),

                    ClassId = "RecentAddedToolGrid",
                    RowDefinitions =
                    {
                         new RowDefinition {Height=new GridLength(1,GridUnitType.Star)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Star)},
                        new RowDefinition {Height=new GridLength(1,GridUnitType.Star)}
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                         new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                          new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                    }
                };
                // When the ClassId test matches, the child at the current index is removed and the
                // loop breaks. At most one child is removed per call.
                for (int i = 0; i < ListViewGrid.Children.Count; i++)
                {
                    if (ListViewGrid.ClassId == "RecentAddedToolGrid")
                    {
                        ListViewGrid.Children.RemoveAt(i);
                        break;
                    }
                }

                Image ptImage;
                Image lineImage;
                Image polygonImage;

                // Each geometry icon is a 20×20 image with a 5-unit margin. ClassId and
                // AutomationId both carry the geometry name.
                ptImage = new Image
                {
                    ClassId = "Point",
                    AutomationId = "Point",
                    Source = ImageSource.FromFile("pt.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Margin = 5,
                };

                lineImage = new Image
                {
                    ClassId = "Line",
                    AutomationId = "Line",
                    Source = ImageSource.FromFile("line.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Margin = 5,
                };

                polygonImage = new Image
                {
                    ClassId = "Polygon",
                    AutomationId = "Polygon",
                    Source = ImageSource.FromFile("nameicon.png"),
                    HorizontalOptions = LayoutOptions.Center,
                    HeightRequest = 20,
                    WidthRequest = 20,
                    Margin = 5,
                };

                // Label color is also fixed from the theme when the label is created: white on
                // dark, black otherwise.
                var pointLabel = new Label
                {
                    Text = "Point",
                    AutomationId = "Point",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black
                };

                var lineLabel = new Label
                {
                    Text = "Line",
                    AutomationId = "Line",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black
                };

                var polygonLabel = new Label
                {
                    Text = "Polygon",
                    AutomationId = "Polygon",
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Center,
                    TextColor = Application.Current.RequestedTheme == AppTheme.Dark ? Colors.White : Colors.Black
                };

                // Grid.Add takes (column, row). The three entries all sit in row 1, in columns 0,
                // 1 and 2, so the middle row reads Point, Polygon, Line from left to right.
                grid.Add(new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        ptImage,
                        pointLabel
                    }
                }, 0, 1);

                grid.Add(new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        polygonImage,
                        polygonLabel
                    }
                }, 1, 1);

                grid.Add(new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        lineImage,
                        lineLabel
                    }
                }, 2, 1);

                // Same placement as the location header: first row and first column of
                // ListViewGrid.
                ListViewGrid.Add(grid, 0, 0);
            }
            else if (_newLocationType == NewLocationType.SiteVisitSampleList || _newLocationType == NewLocationType.SiteVisitTreatmentList)
            {
                // The count check matters because RemoveAt(0) on an empty RowDefinitions
                // collection throws ArgumentOutOfRangeException. Removing the first definition
                // moves the later rows up by one.
                if (ListViewGrid.RowDefinitions.Count > 0)
                {
                    ListViewGrid.RowDefinitions.RemoveAt(0);
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged and then swallowed. The page keeps whatever part of the header
            // was added before the failure.
            Crashes.TrackError(ex);
        }
    }

    private void OnAddClicked(object sender, EventArgs e)
    {
        // Forwards the add button's click to OnAddIconClicked; the sender and event args are not
        // passed on.
        OnAddIconClicked();
    }
}
