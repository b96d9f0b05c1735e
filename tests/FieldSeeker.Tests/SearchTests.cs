using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.Data;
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
    // Search: a standard search from the bottom menu, zooming the map to a result, saving a search and reading it back, and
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
            // The row's View Activity History opens the location's history under its name and centre.
            var list = results.FindByName<CollectionView>("SearchResultCollection");
            var found = ((IEnumerable<SearchResultInformation>)list.ItemsSource).Single();
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = found;
            row.Parent = list;
            lock (PhoneHost.Answers) PhoneHost.Answers.Enqueue("View Activity History");
            Drive.Tap(row, v => v is Image && v.GestureRecognizers.Count > 0);
            var history = await Ui.Page<FieldSeeker.Views.ActivityHistory.ActivityHistoryList>();
            Assert.Equal(found.LocationName, Ui.Field<Label>(history, "LblLocation").Text);
            var centre = (MapPoint)Ui.Field<Dictionary<string, object>>(history, "TempAttributesDictionary")["FeatureCenterPointGeometry"];
            Assert.Equal((found.FeatureGeometry.Extent.GetCenter().X, found.FeatureGeometry.Extent.GetCenter().Y), (centre.X, centre.Y));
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
        public async Task ASavedSearchIsListedRunExportedDeletedAndImported()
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

            // Run: the saved search lists its result; back returns to the saved searches.
            var before = list.ItemsSource;
            list.SelectedItem = entry;
            var rerun = await Ui.Page<SearchResultPage>();
            Assert.Equal("Cemetery Urns", ((IEnumerable<SearchResultInformation>)rerun.FindByName<CollectionView>("SearchResultCollection").ItemsSource).Single().LocationName);
            // Its results saved under a new name keep the search's query.
            rerun.FindByName<Entry>("EnteredName").Text = name + "b";
            await Ui.Call(rerun, "OnOKSaveButtonClicked", null, EventArgs.Empty);
            await Ui.WaitFor(() => File.ReadAllText(file).Contains(name + "b#" + entry.SearchQuery + "#"), "the results saved again with their query");
            Drive.Nav.SendBackButtonPressed();
            await Ui.WaitFor(() => Ui.Top == saved, "the saved searches again");
            string record = name + "#" + entry.SearchQuery + "#" + entry.FeaturelayerName;
            SaveSearchInformation Listed() => (list.ItemsSource as IEnumerable<SaveSearchInformation>)?.FirstOrDefault(s => s.DisplayName == name);
            // Export: the ticked search goes to the share sheet as a file.
            // Back on the page, the list is read again; the search is ticked in the new list.
            (await Ui.WaitFor(() => list.ItemsSource != before ? Listed() : null, "the saved searches read again")).IsSearchSelect = true;
            Drive.Press(saved, "Export");
            var shared = Path.Combine(PhoneHost.SharedFolder, "SaveSearch.txt");
            await Ui.WaitFor(() => File.Exists(shared) && File.ReadAllText(shared) == record, "the exported search");
            // Delete: a swipe on the row takes the search out of the list and the file.
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = Listed();
            row.Parent = list;
            ((SwipeView)row).RightItems.Single().OnInvoked();
            await Ui.WaitFor(() => Listed() == null, "the search deleted");
            Assert.DoesNotContain(record, File.ReadAllText(file));
            // Import: the exported file, picked, brings the search back.
            lock (PhoneHost.PickedFiles) PhoneHost.PickedFiles.Enqueue(shared);
            Drive.Press(saved, "Import");
            Assert.Equal(entry.SearchQuery, (await Ui.WaitFor(Listed, "the imported search")).SearchQuery);
            Assert.Contains(record, File.ReadAllText(file));
        }

        // From the Custom tab: the search source is chosen (a layer, or area types), "Add Expression" or "Add Set" opens the
        // expression page, each row gets NAME, an operator and a value (a set's rows all true), and Apply lists the names found.
        static async Task<IEnumerable<string>> CustomSearch(Func<CustomSearchPage, Task> choose, string add, params (string Operator, string Value)[] rows)
        {
            Ui.Tap(await Drive.Dashboard(), "Search");
            Ui.Tap(await Ui.Page<StandardSearchPage>(), "Custom");
            var custom = await Ui.Page<CustomSearchPage>();
            await choose(custom);
            // The chosen features are read behind the page's loader; Add Expression/Add Set do nothing while it shows.
            await Ui.WaitFor(() => !((CustomSearchViewModel)custom.BindingContext).IsBusy, "the chosen features");
            Drive.Press(custom, add);
            var set = await Ui.Page<AddSetExpressionPage>();
            // No platform draws the expression list here: its rows are made from the list's own template.
            var list = Ui.All(set).OfType<CollectionView>().Single();
            foreach (var (model, (op, value)) in ((IEnumerable<QueryModel>)list.ItemsSource).Zip(rows))
            {
                var row = (View)list.ItemTemplate.CreateContent();
                row.BindingContext = model;
                row.Parent = list;
                await Ui.Pick(row.FindByName<CustomPicker>("ExpressionPicker"), "NAME");
                await Ui.Pick(row.FindByName<CustomPicker>("StatusPicker"), op);
                row.FindByName<CustomEntryField>("StringValueEntry").Text = value;
            }
            if (rows.Length > 1)
            {
                Drive.All<Button>(Ui.All(set).OfType<BoolValueControl>().First(b => b.AutomationId == "AllAnycontrollerID")).First().SendClicked();
            }
            Drive.Press(set, "Ok");
            await Ui.WaitFor(() => Ui.Top == custom, "the custom search page again");
            Drive.Press(custom, "Apply");
            var results = await Ui.Page<SearchResultPage>();
            return ((IEnumerable<SearchResultInformation>)results.FindByName<CollectionView>("SearchResultCollection").ItemsSource).Select(r => r.LocationName).OrderBy(n => n);
        }

        [Fact]
        public async Task ACustomSearchListsExactlyTheMatchingFeatures()
        {
            await PhoneHost.Main;
            var token = Guid.NewGuid().ToString("N")[..6];
            var point = new MapPoint(-81.37, 28.55, SpatialReferences.Wgs84);
            var corners = new[] { point, new MapPoint(-81.36, 28.55, SpatialReferences.Wgs84), new MapPoint(-81.36, 28.56, SpatialReferences.Wgs84) };
            var line = new PolylineBuilder(SpatialReferences.Wgs84);
            var area = new PolygonBuilder(SpatialReferences.Wgs84);
            line.AddPoints(corners);
            area.AddPoints(corners);
            var seeds = new (string Layer, string Name, Geometry Shape)[]
            {
                (AppSetting.Layers.TrapLocation, "Trap A" + token, point), (AppSetting.Layers.TrapLocation, "Trap B" + token, point),
                (AppSetting.Layers.PointLocation, "Pond" + token, point), (AppSetting.Layers.LineLocation, "Ditch" + token, line.ToGeometry()),
                (AppSetting.Layers.PolygonLocation, "Marsh" + token, area.ToGeometry()),
            };
            var added = new List<(ServiceFeatureTable, Feature)>();
            try
            {
                foreach (var seed in seeds)
                {
                    var table = await Drive.Table(seed.Layer);
                    added.Add((table, await Drive.Add(table, new Dictionary<string, object> { ["NAME"] = seed.Name, ["ZONE"] = "Zone 1" }, seed.Shape)));
                }
                // LIKE ignores case and the token is hex, so the set excludes "Trap B", not a bare "B" the token may hold.
                Assert.Equal(new[] { "Trap A" + token }, await CustomSearch(custom => Ui.Pick(Ui.All(custom).OfType<CustomPicker>().Single(p => p.AutomationId == "SELECTLAYERID"),
                    AppSetting.Layers.TrapLocation), "Add Set", ("contains", token), ("does not contain", "Trap B")));
                // The area filter: the Point and Line types instead of a layer.
                Assert.Equal(new[] { "Ditch" + token, "Pond" + token }, await CustomSearch(async custom =>
                {
                    foreach (var type in new[] { "Point", "Line" })
                    {
                        Drive.Tap(Ui.All(custom).OfType<Frame>().Single(f => f.ClassId == type));
                        await Ui.WaitFor(() => !((CustomSearchViewModel)custom.BindingContext).IsBusy, type + " features");
                    }
                }, "Add Expression", ("contains", token)));
            }
            finally
            {
                foreach (var (table, feature) in added)
                {
                    await Drive.Delete(table, new[] { feature });
                }
            }
        }

        [Fact]
        public async Task ResultsArePagedByFiveHundred()
        {
            await PhoneHost.Main;
            var found = new ObservableCollection<SearchResultInformation>(Enumerable.Range(0, 1001).Select(i => new SearchResultInformation { Title = "r" + i, OBJECTID = i, FeatureGeometry = new MapPoint(-81.37 + i * 1e-5, 28.55, SpatialReferences.Wgs84) }));
            Assert.Equal(new[] { 500, 500, 1 }, SearchResultPage.SplitList(found.ToList()).Select(c => c.Count));
            Assert.Empty(SearchResultPage.SplitList(new List<SearchResultInformation>()));
            await Drive.Dashboard();
            await Application.Current.MainPage.Navigation.PushAsync(new SearchResultPage(found, "1=1"));
            var page = await Ui.Page<SearchResultPage>();
            Assert.Equal("(1-500)", page.FindByName<Label>("pageNumber").Text);
            Assert.Equal(500, ((IList<SearchResultInformation>)page.FindByName<CollectionView>("SearchResultCollection").ItemsSource).Count);
            Assert.Equal("1001 Results", page.SearchResultText);
            // On the second page, the menu of its second row zooms to that result, the 502nd.
            var list = page.FindByName<CollectionView>("SearchResultCollection");
            Ui.Tap(page, "Next");
            await Ui.WaitFor(() => ((IList<SearchResultInformation>)list.ItemsSource)[0].OBJECTID == 500, "the second page");
            // Back from another page, the list still shows the second page.
            await Drive.Nav.PushAsync(new ContentPage());
            await Drive.Nav.PopAsync();
            Assert.Equal(("(500-1000)", 500), (page.FindByName<Label>("pageNumber").Text, ((IList<SearchResultInformation>)list.ItemsSource)[0].OBJECTID));
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = ((IList<SearchResultInformation>)list.ItemsSource)[1];
            row.Parent = list;
            int zoomed = -1;
            page.GetZoomFeatureData += (s, e) => zoomed = e.OBJECTID;
            Drive.Tap(row, v => v is Image && v.GestureRecognizers.Count > 0);
            Assert.Equal(501, await Drive.Until(() => zoomed, 10));
        }
    }
}
