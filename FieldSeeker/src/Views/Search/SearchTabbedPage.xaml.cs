/*
 * Hosts three search tabs (saved, standard, custom) that all share the map passed in. Each tab is
 * wrapped in its own NavigationPage. The page opens on the requested tab, and on leaving or on a
 * back press it writes the current tab's index to a shared static.
 */
using Esri.ArcGISRuntime.Mapping;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Views.Search;

public partial class SearchTabbedPage : TabbedPage
{
    private Map objmap;
    public int SelectedTabItemIndex { get; set; }

    public SearchTabbedPage(Map map, int selectedIndex)
    {
        InitializeComponent();
        objmap = map;
        NavigationPage.SetHasBackButton(this, false);

        // Initialize tabs
        var savedSearchesPage = new NavigationPage(new SavedSearchesPage(objmap)) { Title = "Saved Searches" };
        var standardSearchPage = new NavigationPage(new StandardSearchPage(objmap)) { Title = "Standard" };
        var customSearchPage = new NavigationPage(new CustomSearchPage(objmap)) { Title = "Custom" };

        Children.Add(savedSearchesPage);
        Children.Add(standardSearchPage);
        Children.Add(customSearchPage);

        SelectedTabItemIndex = selectedIndex;
        // An out-of-range index such as -1 or 3 leaves the default first tab selected, though
        // SelectedTabItemIndex still keeps the raw value.
        if (selectedIndex >= 0 && selectedIndex < Children.Count)
            CurrentPage = Children[selectedIndex];
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // The index is stored in a static so it outlives this page instance.
        FieldSeekerMAUI.Helpers.Common.SelectedSearchMTabItemIndex = SearchTabbedPage.GetIndex(CurrentPage);
    }

    protected override bool OnBackButtonPressed()
    {
        base.OnBackButtonPressed();
        FieldSeekerMAUI.Helpers.Common.SelectedSearchMTabItemIndex = SearchTabbedPage.GetIndex(CurrentPage);
        // Returning false lets the back navigation go ahead, and the base result is ignored.
        return false;
    }
}
