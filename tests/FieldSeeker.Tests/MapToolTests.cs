using System.Reflection;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.LayerManage;
using FieldSeeker.Views.ManageOffline;
using FieldSeeker.Views.Webmap;
using FieldSeekerHost;
using FieldSeekerMAUI.Helpers;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Tests
{
    // Measure, layer manager, offline areas (and its enterprise download), and the geodetic length/area and unit look-up rules they rest on.
    [Collection("app")]
    public class MapToolTests
    {
        public MapToolTests(AppHost host) { }

        // A line of 0.01 degree of longitude along 28.54 N is about 978 m; a 0.004 degree square there about 42.8 acres.
        static MapPoint P(double x, double y) => new MapPoint(x, y, SpatialReferences.Wgs84);
        static readonly MapPoint[] Line = { P(-81.39, 28.54), P(-81.38, 28.54) };
        static readonly MapPoint[] Square = { P(-81.365, 28.53), P(-81.361, 28.53), P(-81.361, 28.534), P(-81.365, 28.534) };

        [Theory]
        [InlineData("Line")]
        [InlineData("Polygon")]
        public async Task MeasuringShowsTheLineLengthOrPolygonArea(string kind)
        {
            await PhoneHost.Main;
            var dashboard = await Drive.Dashboard();
            PhoneHost.Answers.Enqueue(kind);
            Ui.Tap(dashboard, "Measure_Tapped");
            var map = await Ui.Page<WebmapView>();
            var model = (WebmapViewModel)map.BindingContext;
            var sketch = map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").SketchEditor;
            await Ui.WaitFor(() => sketch.CompleteCommand.CanExecute(null) || sketch.CancelCommand.CanExecute(null), "the sketch");
            // A tenth of the square's side: about 0.428 acres, shown in sq ft.
            foreach (var point in kind == "Line" ? Line : Square.Select(p => P(-81.365 + (p.X + 81.365) / 10, 28.53 + (p.Y - 28.53) / 10)))
            {
                // The finger on the map: no platform view draws it here, so the tap goes to the sketch as the map view hands it on.
                // A finger taps at a pace the label keeps up with (the area label awaits a unit look-up): the next tap comes
                // once the label shows this one.
                model.MeasurementValue = null;
                typeof(SketchEditor).GetMethod("AddVertex", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sketch, new object[] { point });
                await Ui.WaitFor(() => model.MeasurementValue, "the measurement label");
            }
            var shown = model.MeasurementValue.Split(' ', 2);
            var value = Convert.ToDouble(shown[0]);
            if (kind == "Line")
            {
                Assert.InRange(value * (shown[1] == "Feet" ? 0.3048 : shown[1] == "Miles" ? 1609.344 : 1), 970, 985);
            }
            else
            {
                Assert.Equal("Sq. Feet", shown[1]);
                Assert.InRange(value, 0.420 * 43560, 0.436 * 43560);
            }
        }

        [Fact]
        public async Task GeodeticLengthAreaAndUnitLookUp()
        {
            await PhoneHost.Main;
            var builder = new PolylineBuilder(SpatialReferences.Wgs84);
            builder.AddPoints(Line);
            Assert.InRange(Common.GetLineLengthByGeom(builder.ToGeometry()), 0.603, 0.612);
            var ring = new PolygonBuilder(SpatialReferences.Wgs84);
            ring.AddPoints(Square);
            Assert.InRange(Common.GetPolygonAreaByGeom(ring.ToGeometry()), 42.0, 43.6);
            Assert.Equal(0, Common.GetLineLengthByGeom(null));
            await Drive.Dashboard();
            Assert.Equal(43560, await Common.MeasurementConvertion("Area", "acre", "sq ft", "Imperial"));
            Assert.Equal(0, await Common.MeasurementConvertion("Area", "acre' OR '1'='1", "sq ft", "Imperial"));
        }

        [Fact]
        public async Task EveryLayerHasASwitchThatHidesItOnTheMap()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "LayerManager_Tapped");
            Ui.Tap(await Ui.Page<BaseLayerPage>(), "Layers");
            var page = await Ui.Page<LayersPage>();
            var layers = ((LayerManagerViewModel)page.BindingContext).MainMap.OperationalLayers.Where(l => l.ShowInLegend).Select(l => l.Name).OrderBy(n => n).ToList();
            var switches = await Ui.WaitFor(() => Ui.All(page).OfType<Switch>().Select(s => s.ClassId).ToList() is var ids && ids.Count == layers.Count ? ids : null, "a switch for every layer");
            Assert.Equal(layers, switches);
            // Listed after LineLocation, whose symbology sub-list comes first.
            var toggle = Ui.All(page).OfType<Switch>().Single(s => s.ClassId == AppSetting.Layers.TrapLocation);
            var layer = await Common.GetFeatureLayerByName(toggle.ClassId);
            try
            {
                toggle.IsToggled = false;
                Assert.False(layer.IsVisible);
            }
            finally
            {
                toggle.IsToggled = true;
            }
            Assert.True(layer.IsVisible);

            // With ServiceRequest hidden, its statuses come unchecked; checking one shows that status, it does not hide it.
            var requests = Ui.All(page).OfType<Switch>().Single(s => s.ClassId == "ServiceRequest");
            var requestLayer = await Common.GetFeatureLayerByName(requests.ClassId);
            var filter = requestLayer.DefinitionExpression;
            requests.IsToggled = false;
            try
            {
                Ui.Tap(page, "Layers");
                var again = await Ui.WaitFor(() => Ui.Top is LayersPage p && p != page ? p : null, "the layers page again");
                var open = await Ui.WaitFor(() => Ui.All(again).OfType<CheckBox>().FirstOrDefault(c => ((Layout)c.Parent).Children.OfType<Label>().Any(l => l.Text == "Open")), "the Open status");
                Assert.False(open.IsChecked);
                open.IsChecked = true;
                await Ui.WaitFor(() => requestLayer.DefinitionExpression != filter ? requestLayer.DefinitionExpression : null, "the status filter");
                Assert.DoesNotContain("'Open'", requestLayer.DefinitionExpression);
            }
            finally
            {
                ServiceStatusItemModel.ServiceStatusList.ForEach(s => s.visible = true);
                requestLayer.DefinitionExpression = filter;
                requests.IsToggled = true;
            }
        }

        [Fact]
        public async Task FromTheMapABasemapIsChosenAndLegendsShowTheRenderersClasses()
        {
            await PhoneHost.Main;
            Drive.Tap(await Drive.Dashboard(), v => v.AutomationId == "Mainmap_Tapped");
            var map = await Ui.Page<WebmapView>();
            await Ui.Call(map, "LayerManager_Tapped", null, null);
            var basemaps = (await Ui.Page<BaseLayerPage>()).FindByName<CollectionView>("BaseMapCollectionView");
            var listed = await Ui.WaitFor(() => basemaps.ItemsSource?.Cast<BaseMapSelectorModel>().ToList(), "the basemaps");
            Assert.Equal(new[] { "Streets", "Imagery", "Topographic" }, listed.Select(b => b.BaseMapName));
            await Ui.Call(Ui.Top, "BaseLayer_Tapped", null, new TappedEventArgs(listed[1]));
            await Drive.Answer("OK");
            await Ui.Page<WebmapView>();
            Assert.Equal("Imagery", map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").Map.Basemap.Item.Title);

            await Ui.Call(map, "LayerManager_Tapped", null, null);
            Ui.Tap(await Ui.Page<BaseLayerPage>(), "Legends");
            var legends = await Ui.Page<LegendPageNew>();
            string[] statuses = { "Open", "Assigned", "Accepted", "FieldRectified", "Rejected", "Closed", "Unverified", "Transfer" };
            await Ui.WaitFor(() => statuses.All(s => Ui.All(legends).OfType<Label>().Any(l => l.Text == s)), "the ServiceRequest renderer's classes");
            legends.SendBackButtonPressed();
            Assert.Same(map, Ui.Top);
        }

        static readonly string Folder = Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area");

        // Downloads the Zone 1 area from Manage Offline (after first trying `existing`, an area already on the phone, when given); the app offers to sync the new area, reports the sync and goes to the dashboard.
        internal static async Task DownloadZone1(DashboardView dashboard, string existing = null)
        {
            Ui.Tap(dashboard, "ManageOffline_Tapped");
            Drive.Press(await Ui.Page<ManageOfflineMapArea>(), "Download Data");
            var download = await Ui.Page<DownloadOfflineMap>();
            var zone = await Ui.WaitFor(() => Ui.All(download).OfType<CheckBox>().FirstOrDefault(c => c.ClassId == "Zone 1"), "the Zone 1 area");
            if (existing != null)
            {
                var first = Ui.All(download).OfType<CheckBox>().First(c => c.ClassId == existing);
                first.IsChecked = true;
                ((DownloadOfflineMapViewModel)download.BindingContext).DownloadOfflineMapCommand.Execute(null);
                Assert.Contains(existing + " Already Exists.", await Drive.PopupText());
                await Drive.Answer("OK");
                first.IsChecked = false;
            }
            zone.IsChecked = true;
            await Download(download);
        }

        // Starts the download page's download of the checked areas, confirms it, takes the offered sync and waits for the dashboard.
        static async Task Download(DownloadOfflineMap download)
        {
            ((DownloadOfflineMapViewModel)download.BindingContext).DownloadOfflineMapCommand.Execute(null);
            await Drive.Answer("Confirm");
            await Drive.Answer("OK");
            await Ui.WaitFor(() => Drive.Nav.Navigation.NavigationStack.Count == 1 && Drive.Nav.CurrentPage is DashboardView, "the dashboard alone", 180);
        }

        // Opens Manage Offline and makes Zone 1's row from the list's own template, as the list does: no platform draws the rows here.
        static async Task<(ManageOfflineMapArea, CollectionView, View)> Zone1Row()
        {
            Ui.Tap(Drive.Nav.CurrentPage, "ManageOffline_Tapped");
            var manage = await Ui.Page<ManageOfflineMapArea>();
            var list = manage.FindByName<CollectionView>("ManageOfflineCollection");
            var row = (View)list.ItemTemplate.CreateContent();
            row.BindingContext = await Ui.WaitFor(() => list.ItemsSource?.OfType<OfflineInformation>().FirstOrDefault(x => x.ZoneName == "Zone 1"), "Zone 1 in the list");
            row.Parent = list;
            return (manage, list, row);
        }

        // Downloads the Zone 1 area, opens the main map and switches it offline, onto the area's copy.
        internal static async Task<(WebmapView, Esri.ArcGISRuntime.Maui.MapView)> OfflineZone1Map(DashboardView dashboard)
        {
            await DownloadZone1(dashboard);
            await Drive.Until(() => typeof(AppSetting).Assembly.GetType("FieldSeeker.Models.WebMapModel").GetProperty("WebMapView").GetValue(null));
            Drive.Tap(Drive.Nav.CurrentPage, v => v.AutomationId == "Mainmap_Tapped");
            var map = await Ui.Page<WebmapView>();
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(map).Single();
            Ui.All(map).OfType<Switch>().Single().IsToggled = false;
            await Ui.WaitFor(() => AppSetting.IsOffline && mapView.Map.OperationalLayers.OfType<Esri.ArcGISRuntime.Mapping.FeatureLayer>().All(l => l.FeatureTable is GeodatabaseFeatureTable), "the area's map offline");
            return (map, mapView);
        }

        [Fact]
        public async Task ADownloadedAreaIsListedSetAsDefaultSyncedUpAndDeleted()
        {
            await PhoneHost.Main;
            var requests = await Drive.Table(AppSetting.Layers.ServiceRequest);
            var outside = await Drive.Add(requests, new() { ["REQDESCR"] = "in Zone 2 " + Guid.NewGuid() }, P(-81.25, 28.59));
            // A partial folder left by a download that stopped is replaced by the new download.
            Directory.CreateDirectory(Path.Combine(Folder, "p13"));
            File.WriteAllText(Path.Combine(Folder, "p13", "partial.geodatabase"), "");
            // A second area, Zone 2, is already on the phone: trying it first still leaves Zone 1, downloaded next, the default map.
            var zone2 = Path.Combine(FileSystem.AppDataDirectory, "Zone 2_Area");
            Directory.CreateDirectory(zone2);
            foreach (var file in new[] { "data.geodatabase", "package.info", "basemap.tpk", "map.mmap" }) File.WriteAllText(Path.Combine(zone2, file), "");
            await DownloadZone1(await Drive.Dashboard(), "Zone 2");
            Directory.Delete(zone2, true);
            Assert.Equal("Zone 1", Preferences.Get("defaultMap", null));
            Assert.False(File.Exists(Path.Combine(Folder, "p13", "partial.geodatabase")));
            // Updating the area keeps the entry of another area whose name holds this one's.
            Drive.Write("MapArea.txt", "North Zone 1:North Zone 1_Area," + Drive.Read("MapArea.txt"));
            var (_, _, updateRow) = await Zone1Row();
            Drive.Tap(Ui.All(updateRow).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == "updated.png"));
            var update = await Ui.Page<DownloadOfflineMap>();
            await Ui.WaitFor(() => Ui.All(update).OfType<CheckBox>().FirstOrDefault(c => c.IsChecked), "Zone 1 checked to update");
            await Download(update);
            Assert.Equal("North Zone 1:North Zone 1_Area,Zone 1:Zone 1_Area", Drive.Read("MapArea.txt"));
            // An edit made offline, in the area's local copy.
            var local = await Geodatabase.OpenAsync(await Common.GetCorrectDatabasePathFromLocal(AppSetting.Layers.ServiceRequest, Folder));
            string note = "offline " + Guid.NewGuid();
            var table = local.GetGeodatabaseFeatureTable(AppSetting.Layers.ServiceRequest);
            // The copy holds the area's seeded request, not the one outside it.
            Assert.Equal(new[] { "Biting during the day" }, (await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "REQDESCR IN ('Biting during the day', '" + outside.GetAttributeValue("REQDESCR") + "')" })).Select(f => f.GetAttributeValue("REQDESCR")));
            await Drive.Delete(requests, new[] { outside });
            await table.AddFeatureAsync(table.CreateFeature(new Dictionary<string, object> { ["REQDESCR"] = note, ["STATUS"] = "Open" }, null));
            // Two folders of downloads that stopped part way, each holding only some of a package's files, are not listed, in whatever order they are read.
            var partials = new[] { "Part 1_Area", "Part 2_Area" }.Select(f => Path.Combine(FileSystem.AppDataDirectory, f)).ToArray();
            Directory.CreateDirectory(partials[0]);
            File.WriteAllText(Path.Combine(partials[0], "data.geodatabase"), "");
            Directory.CreateDirectory(partials[1]);
            foreach (var file in new[] { "package.info", "basemap.tpk", "map.mmap" }) File.WriteAllText(Path.Combine(partials[1], file), "");

            var (manage, list, row) = await Zone1Row();
            var model = (DownloadOfflineMapViewModel)manage.BindingContext;
            Assert.DoesNotContain(list.ItemsSource.OfType<OfflineInformation>(), x => x.ZoneName.StartsWith("Part"));
            foreach (var partial in partials) Directory.Delete(partial, true);
            // Each tap here ends in the app's busy loader; the next tap waits for it to go.
            async Task Tap(View view)
            {
                Drive.Tap(view);
                await Ui.WaitFor(() => !model.IsBusy, "the loader to go");
            }
            // The download made the area the default; a tap clears that and the next sets it again.
            var setDefault = Ui.All(row).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == "defaultmap.png");
            await Tap(setDefault);
            Assert.Equal("", Preferences.Get("defaultMap", null));
            await Tap(setDefault);
            Assert.Equal("Zone 1", Preferences.Get("defaultMap", null));
            await Tap(Ui.All(row).OfType<Label>().First(l => l.Text == "Upward Sync"));
            var sent = await (await Drive.Table(AppSetting.Layers.ServiceRequest)).QueryFeaturesAsync(new QueryParameters { WhereClause = "REQDESCR = '" + note + "'" });
            Assert.Single(sent);
            Assert.False(local.HasLocalEdits());
            // Delete asks only to confirm: a second question (about unsynced edits) would be cancelled here.
            lock (PhoneHost.Answers) { PhoneHost.Answers.Enqueue("Delete"); PhoneHost.Answers.Enqueue("Cancel"); }
            Drive.Press(row, "Delete");
            await Ui.WaitFor(() => !Directory.Exists(Folder), "the area folder removed");
            await Ui.WaitFor(() => !model.IsBusy, "the list again");
            Assert.Equal("North Zone 1:North Zone 1_Area", Drive.Read("MapArea.txt"));
        }

        [Fact]
        public async Task AnEnterpriseSignInDownloadsTheAreaFromItsPortal()
        {
            await PhoneHost.Main;
            const string portal = "https://localhost/portal/sharing/rest";
            // The enterprise settings as the settings page saves them.
            Drive.Write("MapConfiguration.txt", "RedirectedURL|fieldseeker-app://auth,AppClientID|client-1,Client Secret|secret-1,Portal URL|" + portal);
            Preferences.Set("EnterpriseloginVisibility", true);
            try
            {
                await DownloadZone1(await Drive.Dashboard("EnterpriseLogin"));
                Assert.Equal(portal, LoggedUser.ServiceUri);
                // The enterprise branch generates the map over the area, titled as the portal's web map.
                Assert.Contains("FieldSeeker (Central)", File.ReadAllText(Path.Combine(Folder, "package.info")));
                Assert.Contains("Zone 1", await Common.GetOfflineAreaList());
            }
            finally
            {
                Drive.Write("MapConfiguration.txt", null);
                Preferences.Set("EnterpriseloginVisibility", false);
                AppSetting.EnterPriseLogin = false;
                if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            }
        }
    }
}
