using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Search;
using FieldSeeker.Views.Webmap;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // J17 search: a standard search from the bottom menu, zooming the map to a result, saving a search and reading it back, and
    // result paging.
    [Collection("app")]
    public class SearchTests
    {
        public SearchTests(AppHost host) { }

        static async Task<StandardSearchPage> SearchFor(string text)
        {
            Ui.Tap(await Drive.Dashboard(), "Search");
            var search = await Ui.Page<StandardSearchPage>();
            var layers = search.FindByName<CustomPicker>("FeatureLayerPicker");
            await Ui.WaitFor(() => layers.Items.Contains(AppSetting.Layers.PointLocation), "the searchable layers");
            await Ui.Pick(layers, AppSetting.Layers.PointLocation);
            var name = await Ui.WaitFor(() => Ui.All(search).OfType<CustomEntryField>().FirstOrDefault(e => e.ClassId?.StartsWith("NAME-") == true), "the NAME field");
            name.Text = text;
            Drive.Press(search, "Search");
            return search;
        }

        static async Task<SearchResultPage> SearchPointsNamed(string text)
        {
            await SearchFor(text);
            return await Ui.Page<SearchResultPage>();
        }

        [Fact]
        public async Task StandardSearchFindsTheLocationByName()
        {
            await PhoneHost.Main;
            var results = await SearchPointsNamed("Ivanhoe");
            Assert.Equal("1 Result", results.SearchResultText);
        }

        [Fact]
        public async Task ZoomToLocationCentresTheMapOnTheResult()
        {
            await PhoneHost.Main;
            var results = await SearchPointsNamed("Ivanhoe");
            var list = results.FindByName<CollectionView>("SearchResultCollection");
            var found = ((IEnumerable<SearchResultInformation>)list.ItemsSource).Single();
            // No platform draws the list's rows: the row is made from its template inside the list, and its menu tapped
            // (the first choice of the sheet, Zoom to Location, is taken).
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = found;
            row.Parent = list;
            Drive.Tap(row, v => v is Image && v.GestureRecognizers.Count > 0);
            var target = (MapPoint)found.FeatureGeometry;
            await Ui.WaitFor(() => WebmapViewModel.WebMapView.GetCurrentViewpoint(ViewpointType.CenterAndScale)?.TargetGeometry is MapPoint centre
                && GeometryEngine.Distance(GeometryEngine.Project(centre, target.SpatialReference), target) < 1e-6, "the map centred on the result");
            // The search bar shown on the map ends the search and gives the layers back.
            var bar = (await Ui.Page<WebmapView>()).FindByName<Frame>("filterFrame");
            Assert.True(bar.IsVisible);
            Ui.Tap(bar, "Discard search");
            Assert.False(bar.IsVisible);
        }

        [Fact]
        public async Task AQuoteInTheSearchTextStaysInsideTheLiteral()
        {
            await PhoneHost.Main;
            var search = await SearchFor("Lake' OR '1'='1");
            await Task.Delay(2000);
            Assert.Same(search, Ui.Top);
            Assert.Equal("NAME LIKE '%Lake'' OR ''1''=''1%'", Ui.Field<string>(search.BindingContext, "StandardSearchQuery"));
        }

        [Fact]
        public async Task ASavedSearchIsListedOnTheSavedSearchesPage()
        {
            await PhoneHost.Main;
            var results = await SearchPointsNamed("Cemetery");
            var name = "Urns " + Guid.NewGuid().ToString("N")[..6];
            results.FindByName<Entry>("EnteredName").Text = name;
            await Ui.Call(results, "OnOKSaveButtonClicked", null, EventArgs.Empty);
            // The save handler runs on after the call returns (async void): wait for its write.
            var file = Path.Combine(PhoneHost.Home, "SaveSearch.txt");
            await Ui.WaitFor(() => File.Exists(file) && File.ReadAllText(file).Contains(name + "#"), "the saved search in SaveSearch.txt");
            Ui.Tap(await Drive.Dashboard(), "Search");
            Ui.Tap(await Ui.Page<StandardSearchPage>(), "Saved Searches");
            var saved = await Ui.Page<SavedSearchesPage>();
            var list = saved.FindByName<CollectionView>("SavedSearchListView");
            var entry = await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<SaveSearchInformation>)?.FirstOrDefault(s => s.DisplayName == name), "the saved search");
            Assert.Contains("Cemetery", entry.SearchQuery);
            Assert.Equal(AppSetting.Layers.PointLocation, entry.FeaturelayerName);
        }

        [Fact]
        public async Task ResultsArePagedByFiveHundred()
        {
            await PhoneHost.Main;
            var found = new ObservableCollection<SearchResultInformation>(Enumerable.Range(0, 1001).Select(i => new SearchResultInformation { Title = "r" + i }));
            Assert.Equal(new[] { 500, 500, 1 }, SearchResultPage.SplitList(found.ToList()).Select(c => c.Count));
            Assert.Empty(SearchResultPage.SplitList(new List<SearchResultInformation>()));
            await Drive.Dashboard();
            await Application.Current.MainPage.Navigation.PushAsync(new SearchResultPage(found, "1=1"));
            var page = await Ui.Page<SearchResultPage>();
            Assert.Equal("(1-500)", page.FindByName<Label>("pageNumber").Text);
            Assert.Equal(500, ((IList<SearchResultInformation>)page.FindByName<CollectionView>("SearchResultCollection").ItemsSource).Count);
            Assert.Equal("1001 Results", page.SearchResultText);
        }
    }
}
