/*
 * Drives the main map page. It opens the page from the dashboard tile, taps features to open their
 * forms, edits a location, reads its History, deletes it, moves a storm drain, and switches the
 * map offline and back online. OpenMap waits for the map view the dashboard preloads, taps the
 * tile, and waits until every operational layer has loaded. TapOnMap centres the platform MapView
 * on a point at scale 2000 and raises a tap at that point's screen position. OpenOnMap then waits
 * for the location form the tap opens. Tests add their own rows with GUID-suffixed names at fixed
 * WGS84 coordinates and, in most cases, delete them in finally blocks.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Models;
using FieldSeeker.Views.ActivityHistory;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.CreateFeature;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.RecordActvity;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Tests
{
    // The main map: opened from the dashboard tile, a tap on a location opens its form; the Online/Offline switch. A location's edit, history, delete and move.
    [Collection("app")]
    public class MainMapTests
    {
        /// <summary>
        /// The AppHost argument is not kept; taking it ties the class to the fixture xUnit supplies
        /// for the "app" collection.
        /// </summary>
        public MainMapTests(AppHost host) { }

        [Fact]
        public async Task MainMapTileShowsTheWebMapAndATapOnALocationOpensItsForm()
        {
            await PhoneHost.Main;
            Drive.Tap(await Drive.Dashboard(), v => v.AutomationId == "Mainmap_Tapped");
            var page = await Drive.Page<WebmapView>();
            // Single fails if the page holds zero or several MapViews.
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(page).Single();
            // Waits until the Map is set, then checks the loaded web map's item title.
            Assert.Equal("FieldSeeker", (await Drive.Until(() => mapView.Map)).Item.Title);
            // The MAUI MapView's handler exposes the platform MapView, which has the
            // LocationToScreen and OnGeoViewTapped calls used below.
            var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
            // Longitude, latitude in WGS84, where the test expects the feature named below.
            var ditch = new MapPoint(-81.372, 28.566, SpatialReferences.Wgs84);
            // Centring at scale 2000 puts the feature on screen close enough for the tap to hit
            // it.
            await view.SetViewpointCenterAsync(ditch, 2000);
            view.OnGeoViewTapped(view.LocationToScreen(ditch));
            var form = await Drive.Page<AddNewLocation>();
            Assert.Equal("Lake Ivanhoe Ditch", form.ObjAttributesValueDictionary["NAME"]);
        }

        // The Main Map tile's page, once its layers have loaded.
        internal static async Task<WebmapView> OpenMap(DashboardView dashboard)
        {
            // The dashboard preloads the map; a finger reaches the tile after that page has hooked its map view.
            await Drive.Until(() => typeof(AppSetting).Assembly.GetType("FieldSeeker.Models.WebMapModel").GetProperty("WebMapView").GetValue(null));
            Drive.Tap(dashboard, v => v.AutomationId == "Mainmap_Tapped");
            var map = await Drive.Page<WebmapView>();
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(map).Single();
            // While Map is null, the ?. makes the comparison false. The wait also needs at least
            // one layer, so an empty list does not pass the All check.
            await Drive.Until(() => mapView.Map?.OperationalLayers.Count > 0 && mapView.Map.OperationalLayers.All(l => l.LoadStatus == Esri.ArcGISRuntime.LoadStatus.Loaded));
            return map;
        }

        // Signs in, opens the map and taps the feature at `at`; its form opens.
        static async Task<AddNewLocation> OpenOnMap(MapPoint at)
        {
            await TapOnMap(at);
            return await Drive.Page<AddNewLocation>();
        }

        // Signs in, opens the map and taps it at `at`.
        internal static async Task TapOnMap(MapPoint at)
        {
            // Starts from a fresh dashboard each time, so callers need not be on any particular
            // page.
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(await OpenMap(await Drive.Dashboard())).Single();
            var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
            await view.SetViewpointCenterAsync(at, 2000);
            view.OnGeoViewTapped(view.LocationToScreen(at));
        }

        static async Task<List<Feature>> Rows(string table, string where) =>
            (await (await Drive.Table(table)).QueryFeaturesAsync(new QueryParameters { WhereClause = where })).ToList();

        // A location opened from the map, edited and applied, is changed in its service table and keeps its place on the map.
        [Fact]
        public async Task AnEditedLocationIsStoredInItsTable()
        {
            await PhoneHost.Main;
            var urns = new MapPoint(-81.381, 28.552, SpatialReferences.Wgs84);
            var form = await OpenOnMap(urns);
            Ui.Tap(form, "Edit");
            var comments = "Edited " + Guid.NewGuid().ToString("N")[..6];
            var field = await Ui.WaitFor(() => Ui.All(form).FirstOrDefault(e => e.ClassId?.StartsWith("COMMENTS-") == true), "the COMMENTS field");
            // The Text is set through reflection, so any control found with that ClassId works as
            // long as it has a Text property.
            field.GetType().GetProperty("Text").SetValue(field, comments);
            // The form's handler is called directly, with a null sender.
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
            var table = await Drive.Table(AppSetting.Layers.PointLocation);
            // Geometry acts as a spatial filter: the row must carry the new comment and still
            // intersect the original point.
            await Ui.WaitUntil(async () => (await table.QueryFeaturesAsync(new QueryParameters { WhereClause = "COMMENTS = '" + comments + "'", Geometry = urns })).Any(), "the edited location at its place");
        }

        // History lists the site visit made on a location and opens it; Delete (the technician may delete) removes the location and its visit.
        [Fact]
        public async Task ALocationsHistoryOpensItsSiteVisitAndDeleteRemovesBoth()
        {
            await PhoneHost.Main;
            var name = "Visited pool " + Guid.NewGuid().ToString("N")[..6];
            var at = new MapPoint(-81.35, 28.58, SpatialReferences.Wgs84);
            var pool = await Drive.Add(await Drive.Table(AppSetting.Layers.PointLocation), new Dictionary<string, object> { ["NAME"] = name, ["HABITAT"] = "Ditch", ["ZONE"] = "Zone 1" }, at);
            // The query compares POINTLOCID with the pool's GlobalID in upper case inside braces,
            // wrapped in UPPER.
            var where = "POINTLOCID = UPPER('{" + pool.GetAttributeValue("GlobalID") + "}')";
            Ui.Tap(await Drive.Dashboard(), "RecordActivity");
            // Opens the Site Visit activity from the Record Activity list, then selects the new
            // pool in the site list by its title.
            await Ui.Call(await Ui.Page<RecordActivityList>(), "RecordActivityItem_Tapped", null, new TappedEventArgs("Site Visit"));
            var sites = (await Ui.Page<RecordActivityForm>()).FindByName<ListView>("RecordActivityListView");
            sites.SelectedItem = await Ui.WaitFor(() => (sites.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelper>)?.FirstOrDefault(s => s.Title == name), name + " in the site list");
            var visit = await Ui.Page<SiteVisitMosquitoInspection>();
            // Submitting is only attempted once the form's IsBusy flag is false.
            await Ui.WaitFor(() => !Ui.Field<bool>(visit.BindingContext, "IsBusy"), "the site visit form built");
            await Ui.Call(visit, "SubmitButton_Clicked", null, EventArgs.Empty);
            Feature inspection = null;
            // The lambda stores the found row in inspection, so the visit's GlobalID is available
            // once the wait ends.
            await Ui.WaitUntil(async () => (inspection = (await Rows("MosquitoInspection", where)).SingleOrDefault()) != null, "the site visit");
            // A sample taken on that visit (which had no treatment) is the visit's, so Delete takes it too.
            await Drive.Add(await Drive.Table("InspectionSample"), new Dictionary<string, object> { ["INSP_ID"] = inspection.GetAttributeValue("GlobalID"), ["SAMPLEID"] = name }, at);

            Ui.Tap(await OpenOnMap(at), "History");
            var list = Ui.Field<CollectionView>(await Ui.Page<ActivityHistoryList>(), "ActivityHistoryListView");
            var listed = await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelperGroupList>)?.SelectMany(g => g).ToList(), "the location's history");
            // Assert.Single returns the only history entry, and selecting it opens that visit's
            // form.
            list.SelectedItem = Assert.Single(listed);
            // Its title runs from the visit's start to its end.
            Assert.Equal(2, listed[0].Title.Split(" to ").Length);
            var opened = await Ui.Page<SiteVisitMosquitoInspection>();
            // The opened form must show the visit that was just recorded, matched by GlobalID.
            Assert.Equal(inspection.GetAttributeValue("GlobalID").ToString(), Ui.Field<Dictionary<string, object>>(opened, "ObjAttributesValueDictionary")["GlobalID"].ToString());

            // The host answers "Delete" to the app's confirm.
            Ui.Tap(await OpenOnMap(at), "Delete");
            // The sum of the three counts reaches 0 only when the location, its visit and the
            // sample are all gone.
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "'")).Count + (await Rows("MosquitoInspection", where)).Count + (await Rows("InspectionSample", "SAMPLEID = '" + name + "'")).Count == 0, "the location, its visit and the visit's sample deleted");
        }

        // A site visit opened from History, edited and submitted, keeps its habitat and its container, each in its own table.
        [Fact]
        public async Task ASiteVisitEditedFromHistoryKeepsItsHabitatAndContainer()
        {
            await PhoneHost.Main;
            var at = new MapPoint(-81.353, 28.582, SpatialReferences.Wgs84);
            var pool = await Drive.Add(await Drive.Table(AppSetting.Layers.PointLocation), new Dictionary<string, object> { ["NAME"] = "Edited visit " + Guid.NewGuid().ToString("N")[..6], ["ZONE"] = "Zone 1" }, at);
            var visit = await Drive.Add(await Drive.Table("MosquitoInspection"), new Dictionary<string, object> { ["POINTLOCID"] = pool.GetAttributeValue("GlobalID"), ["FIELDTECH"] = "tech a", ["STARTDATETIME"] = DateTimeOffset.Now.AddHours(-2), ["ENDDATETIME"] = DateTimeOffset.Now.AddHours(-1) });
            // SQL expression for the visit's GlobalID in braces and upper case, used to find its
            // related rows.
            var id = "UPPER('{" + visit.GetAttributeValue("GlobalID") + "}')";
            await Drive.Add(await Drive.Table("HabitatRelate"), new Dictionary<string, object> { ["FOREIGN_ID"] = visit.GetAttributeValue("GlobalID"), ["HABITATTYPE"] = "Ditch" }, at);
            await Drive.Add(await Drive.Table("ContainerRelate"), new Dictionary<string, object> { ["MOSQUITOINSPID"] = visit.GetAttributeValue("GlobalID"), ["CONTAINERTYPE"] = "Tire" }, at);
            Ui.Tap(await OpenOnMap(at), "History");
            var list = Ui.Field<CollectionView>(await Ui.Page<ActivityHistoryList>(), "ActivityHistoryListView");
            list.SelectedItem = Assert.Single(await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelperGroupList>)?.SelectMany(g => g).ToList(), "the location's history"));
            var opened = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(opened.BindingContext, "IsBusy"), "the site visit built");
            // Switches the opened visit to edit mode and submits it unchanged.
            await Ui.Call(opened, "EditButton_Clicked", null, null);
            await Ui.Call(opened, "SubmitButton_Clicked", null, EventArgs.Empty);
            // Waits until the visit page is no longer on top, which is taken as the submit having
            // finished.
            await Ui.WaitFor(() => Ui.Top != opened ? opened : null, "the edited visit stored");
            // Single requires exactly one related row in each table after the submit, each with
            // its original value.
            Assert.Equal("Tire", (await Rows("ContainerRelate", "MOSQUITOINSPID = " + id)).Single().GetAttributeValue("CONTAINERTYPE"));
            Assert.Equal("Ditch", (await Rows("HabitatRelate", "FOREIGN_ID = " + id)).Single().GetAttributeValue("HABITATTYPE"));
        }

        // A site visit that names its habitat, opened from History, builds its form once.
        [Fact]
        public async Task ASiteVisitWithAHabitatOpenedFromHistoryIsBuiltOnce()
        {
            await PhoneHost.Main;
            var at = new MapPoint(-81.361, 28.582, SpatialReferences.Wgs84);
            var pool = await Drive.Add(await Drive.Table(AppSetting.Layers.PointLocation), new Dictionary<string, object> { ["NAME"] = "Habitat visit " + Guid.NewGuid().ToString("N")[..6], ["ZONE"] = "Zone 1" }, at);
            await Drive.Add(await Drive.Table("MosquitoInspection"), new Dictionary<string, object> { ["POINTLOCID"] = pool.GetAttributeValue("GlobalID"), ["HABITAT"] = "Ditch", ["STARTDATETIME"] = DateTimeOffset.Now.AddHours(-2), ["ENDDATETIME"] = DateTimeOffset.Now.AddHours(-1) });
            Ui.Tap(await OpenOnMap(at), "History");
            var list = Ui.Field<CollectionView>(await Ui.Page<ActivityHistoryList>(), "ActivityHistoryListView");
            list.SelectedItem = Assert.Single(await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelperGroupList>)?.SelectMany(g => g).ToList(), "the location's history"));
            var opened = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(opened.BindingContext, "IsBusy"), "the site visit built");
            // The 500 ms pause leaves time for a second build to add controls before they are
            // counted.
            await Task.Delay(500);
            // Exactly one COMMENTS control shows the form was built once.
            Assert.Single(Ui.All(opened), e => e.ClassId?.StartsWith("COMMENTS-") == true);
        }

        // With two site visits on a location, History shows each visit's own technician.
        [Fact]
        public async Task EachSiteVisitInALocationsHistoryShowsItsOwnTechnician()
        {
            await PhoneHost.Main;
            var at = new MapPoint(-81.357, 28.589, SpatialReferences.Wgs84);
            var pool = await Drive.Add(await Drive.Table(AppSetting.Layers.PointLocation), new Dictionary<string, object> { ["NAME"] = "Twice visited " + Guid.NewGuid().ToString("N")[..6], ["HABITAT"] = "Ditch", ["ZONE"] = "Zone 1" }, at);
            var where = "POINTLOCID = UPPER('{" + pool.GetAttributeValue("GlobalID") + "}')";
            var visits = await Drive.Table("MosquitoInspection");
            // tech a's visit runs from 4 to 3 hours ago, and tech b's from 2 to 1 hour ago (start
            // is -hours-1, end is -hours).
            foreach (var (tech, hours) in new[] { ("tech a", 3), ("tech b", 1) })
            {
                await Drive.Add(visits, new Dictionary<string, object> { ["POINTLOCID"] = pool.GetAttributeValue("GlobalID"), ["FIELDTECH"] = tech, ["STARTDATETIME"] = DateTimeOffset.Now.AddHours(-hours - 1), ["ENDDATETIME"] = DateTimeOffset.Now.AddHours(-hours) });
            }
            try
            {
                Ui.Tap(await OpenOnMap(at), "History");
                var list = Ui.Field<CollectionView>(await Ui.Page<ActivityHistoryList>(), "ActivityHistoryListView");
                var listed = await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelperGroupList>)?.SelectMany(g => g).ToList(), "the location's history");
                // Sorting makes the check independent of the list's order.
                Assert.Equal(new[] { "tech a", "tech b" }, listed.Select(r => r.Technician).OrderBy(t => t));
            }
            finally
            {
                // Removes every visit on the pool, then the pool itself.
                await Drive.Delete(visits, await Rows("MosquitoInspection", where));
                await Drive.Delete(await Drive.Table(AppSetting.Layers.PointLocation), new[] { pool });
            }
        }

        // Move To of a storm drain (the technician may move drains) stores it where the finger puts it, with the zone it lands in.
        [Fact]
        public async Task AStormDrainMovedIntoAnotherZoneIsStoredThereWithThatZone()
        {
            await PhoneHost.Main;
            var sdid = "SD-" + Guid.NewGuid().ToString("N")[..4];
            var drains = await Drive.Table("StormDrain");
            // The drain starts in Zone 1 at this point, and the tap below lands on the same
            // coordinates.
            await Drive.Add(drains, new Dictionary<string, object> { ["SDID"] = sdid, ["Symbology"] = "Needs Treatment", ["ZONE"] = "Zone 1" }, new MapPoint(-81.345, 28.585, SpatialReferences.Wgs84));
            try
            {
                Ui.Tap(await OpenOnMap(new MapPoint(-81.345, 28.585, SpatialReferences.Wgs84)), "Move To");
                var map = await Ui.Page<WebmapView>();
                // The tap sets the new position for the drain being moved, and Apply confirms it.
                ActivityTests.TapMap(map, -81.25, 28.59);
                Drive.Press(map, "Apply");
                var there = new MapPoint(-81.25, 28.59, SpatialReferences.Wgs84);
                // The stored drain must carry Zone 2 and lie within 1e-7 of the target once
                // projected to WGS84, which measures distance in degrees.
                await Ui.WaitUntil(async () => (await Rows("StormDrain", "SDID = '" + sdid + "'")).Single() is var d && (string)d.GetAttributeValue("ZONE") == "Zone 2" && GeometryEngine.Distance(GeometryEngine.Project(d.Geometry, SpatialReferences.Wgs84), there) < 1e-7, "the drain in Zone 2");
            }
            finally
            {
                await Drive.Delete(drains, await Rows("StormDrain", "SDID = '" + sdid + "'"));
            }
        }

        // A storm drain's History titles each visit from its own fields, also one with no start time after one with.
        [Fact]
        public async Task AStormDrainsHistoryTitlesEachVisitOnItsOwn()
        {
            await PhoneHost.Main;
            var sdid = "SD-" + Guid.NewGuid().ToString("N")[..4];
            var at = new MapPoint(-81.342, 28.592, SpatialReferences.Wgs84);
            var drains = await Drive.Table("StormDrain");
            var drain = await Drive.Add(drains, new Dictionary<string, object> { ["SDID"] = sdid, ["Symbology"] = "Needs Treatment", ["ZONE"] = "Zone 1" }, at);
            // Visits refer to the drain through SDID holding its GlobalID, in braces and upper
            // case.
            var where = "SDID = UPPER('{" + drain.GetAttributeValue("GlobalID") + "}')";
            var visits = await Drive.Table("MosquitoInspection");
            await Drive.Add(visits, new Dictionary<string, object> { ["SDID"] = drain.GetAttributeValue("GlobalID"), ["FIELDTECH"] = "tech a", ["STARTDATETIME"] = DateTimeOffset.Now.AddHours(-4), ["ENDDATETIME"] = DateTimeOffset.Now.AddHours(-3) });
            // The second visit has no STARTDATETIME, so its title must be built from its own
            // fields alone.
            await Drive.Add(visits, new Dictionary<string, object> { ["SDID"] = drain.GetAttributeValue("GlobalID"), ["FIELDTECH"] = "tech b", ["ENDDATETIME"] = DateTimeOffset.Now.AddHours(-1) });
            try
            {
                Ui.Tap(await OpenOnMap(at), "History");
                var list = Ui.Field<CollectionView>(await Ui.Page<ActivityHistoryList>(), "ActivityHistoryListView");
                var listed = await Ui.WaitFor(() => (list.ItemsSource as IEnumerable<FieldSeeker.Helpers.FeatureAttributesHelperGroupList>)?.SelectMany(g => g).ToList(), "the drain's history");
                Assert.Equal(2, listed.Count);
                // Each entry's title must not contain the other visit's technician.
                Assert.All(listed, r => Assert.DoesNotContain(r.Technician == "tech a" ? "tech b" : "tech a", r.Title));
            }
            finally
            {
                await Drive.Delete(visits, await Rows("MosquitoInspection", where));
                await Drive.Delete(drains, new[] { drain });
            }
        }

        // With an area downloaded, the map's switch goes offline on the area's local copy; a point made offline stays there, and back online it is synced up.
        [Fact]
        public async Task OfflineTheMapEditsTheAreasCopyAndOnlineSyncsTheEditUp()
        {
            await PhoneHost.Main;
            // Downloads the Zone 1 area first; the finally block removes its folder afterwards.
            await MapToolTests.DownloadZone1(await Drive.Dashboard());
            var name = "Offline pool " + Guid.NewGuid().ToString("N")[..6];
            try
            {
                var map = await OpenMap((DashboardView)Drive.Nav.CurrentPage);
                var mapView = map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView");
                var toggle = Ui.All(map).OfType<Switch>().Single();
                // Switched off means offline.
                toggle.IsToggled = false;
                // Offline is confirmed by the status file reading "true,fieldtech" and by every
                // feature layer now using a local GeodatabaseFeatureTable.
                await Ui.WaitFor(() => Drive.Read("OfflineStatus.txt") == "true,fieldtech" && mapView.Map.OperationalLayers.OfType<Esri.ArcGISRuntime.Mapping.FeatureLayer>().All(l => l.FeatureTable is GeodatabaseFeatureTable), "the area's map offline");
                // A new point from the map's bottom menu.
                Ui.Tap(map, "CreateNewLocation");
                await Ui.Call(await Ui.Page<CreateNewRecords>(), "CreateLocationItem_Tapped", null, new TappedEventArgs("Point"));
                await Ui.Page<WebmapView>();
                // The pause lets the map enter point-placing mode before the tap.
                await Task.Delay(500);
                ActivityTests.TapMap(map, -81.36, 28.575);
                Ui.Tap(map, "Save");
                var form = await Ui.Page<AddNewLocation>();
                (await Ui.WaitFor(() => Ui.All(form).OfType<FieldSeeker.Controls.CustomEntryField>().FirstOrDefault(e => e.ClassId?.StartsWith("NAME") == true), "the NAME field")).Text = name;
                await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
                await Ui.Page<WebmapView>();
                Drive.Press(map, "Apply");
                // The point must appear in Zone 1's local geodatabase table.
                var local = await Common.GetGeoDatabaseTableName(AppSetting.Layers.PointLocation, "Zone 1");
                await Ui.WaitUntil(async () => (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "NAME = '" + name + "'" })).Any(), "the point in the area's copy");
                // Home, then Main Map again: the new map page shows it is offline, and one flip goes online.
                Drive.Tap(map, v => v.ClassId == "Home");
                map = await OpenMap(await Drive.Until(() => Drive.Nav.CurrentPage as DashboardView));
                toggle = Ui.All(map).OfType<Switch>().Single();
                // A fresh map page must start with the switch off and its label reading "Offline".
                Assert.Equal((false, "Offline"), (toggle.IsToggled, map.FindByName<Label>("OnlineToggleText").Text));
                // The service table must still lack the point while the app is offline.
                Assert.Empty(await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "'"));

                toggle.IsToggled = true;
                // Back online when the status file reads "false", AppSetting.IsOffline is false,
                // and the view model is no longer busy.
                await Ui.WaitFor(() => Drive.Read("OfflineStatus.txt") == "false" && !AppSetting.IsOffline && !((FieldSeeker.ViewModels.WebmapViewModel)map.BindingContext).IsBusy, "the map online again");
                // The point and the activity-log row written offline are synced up.
                await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "'")).Count == 1 && (await Rows("TimeCard", "ACTIVITY = 'OFFLINE'")).Any(), "the offline edits synced up");
            }
            finally
            {
                await Drive.Delete(await Drive.Table(AppSetting.Layers.PointLocation), await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "'"));
                // Deleting the downloaded area's folder means later tests start with no Zone 1
                // copy on disk.
                if (Directory.Exists(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"))) Directory.Delete(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"), true);
            }
        }
    }
}
