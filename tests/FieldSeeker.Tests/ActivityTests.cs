using System.Reflection;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using FieldSeeker.Controls;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.CreateFeature;
using FieldSeeker.Views.RecordActvity;
using FieldSeeker.Views.Webmap;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // New location, site visit, QA, other activity records, storm drain, spray, field scouting:
    // each from the bottom menu or dashboard, through the app's own lists and forms, to what the job stores.
    [Collection("app")]
    public class ActivityTests
    {
        public ActivityTests(AppHost host) { }

        static async Task<List<Feature>> Rows(string table, string where = "1=1") =>
            (await (await Drive.Table(table)).QueryFeaturesAsync(new QueryParameters { WhereClause = where })).ToList();

        // The finger on the map: no platform draws it here, so the tap goes to the sketch as the map view hands it on (in the map's spatial reference).
        internal static void TapMap(WebmapView map, double x, double y)
        {
            var view = map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView");
            typeof(SketchEditor).GetMethod("AddVertex", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view.SketchEditor, new object[] { GeometryEngine.Project(new MapPoint(x, y, SpatialReferences.Wgs84), view.Map.SpatialReference) });
        }

        static async Task<RecordActivityList> RecordActivity()
        {
            Ui.Tap(await Drive.Dashboard(), "RecordActivity");
            return await Ui.Page<RecordActivityList>();
        }

        // Chooses an activity, then the location the form lists first (or the one titled `title`), as the user taps them.
        static async Task<Page> Open(string activity, string title = null)
        {
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs(activity));
            var form = await Ui.Page<RecordActivityForm>();
            var list = form.FindByName<ListView>("RecordActivityListView");
            var first = await Ui.WaitFor(() => list.ItemsSource?.Cast<object>().FirstOrDefault(o => title == null || Ui.Field<string>(o, "Title") == title), "a location for " + activity);
            list.SelectedItem = first;
            var page = await Ui.WaitFor(() => Ui.Top != form ? Ui.Top : null, "the " + activity + " form");
            // A user fills the form once it is built (the busy indicator is gone).
            await Ui.WaitFor(() => !Ui.Field<bool>(page.BindingContext, "IsBusy"), "the " + activity + " form built");
            return page;
        }

        // Create New Location of the given kind, from the dashboard; the map waits for its vertices.
        static async Task<WebmapView> NewLocationMap(string kind)
        {
            Ui.Tap(await Drive.Dashboard(), "CreateNewLocation");
            await Ui.Call(await Ui.Page<CreateNewRecords>(), "CreateLocationItem_Tapped", null, new TappedEventArgs(kind));
            var map = await Ui.Page<WebmapView>();
            await Task.Delay(500);
            return map;
        }

        // A point tapped on the Create New Location map, with one form field typed. The Save floater opens the form; its Apply
        // fills the submit model, the map's Apply stores it.
        static async Task StoreNewPoint(double x, double y, string field, string text)
        {
            var map = await NewLocationMap("Point");
            TapMap(map, x, y);
            Ui.Tap(map, "Save");
            var form = await Built(await Ui.Page<AddNewLocation>(), field);
            var input = Ui.All(form).First(e => e.ClassId?.StartsWith(field) == true);
            input.GetType().GetProperty("Text").SetValue(input, text);
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<WebmapView>();
            Drive.Press(map, "Apply");
        }

        [Fact]
        public async Task ANewPointLocationIsStored()
        {
            await PhoneHost.Main;
            var name = "Test pool " + Guid.NewGuid().ToString("N")[..6];
            await StoreNewPoint(-81.37, 28.55, "NAME-", name);
            // Its symbology defaults to the ACTION code and its inspection interval to the config's.
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "' AND ZONE = 'Zone 1' AND SYMBOLOGY = 'ACTION' AND LARVINSPECTINTERVAL = 7")).Count == 1, "the new location in its zone");
        }

        // A location may be left without a name: Apply still takes it and the map's Apply stores it.
        [Fact]
        public async Task ANewPointLocationWithoutANameIsStored()
        {
            await PhoneHost.Main;
            var comments = "Unnamed " + Guid.NewGuid().ToString("N")[..6];
            await StoreNewPoint(-81.368, 28.553, "COMMENTS-", comments);
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "COMMENTS = '" + comments + "' AND NAME IS NULL")).Count == 1, "the unnamed location");
            // The other tests take the first location of a list, which an unnamed one would head.
            await Drive.Delete(await Drive.Table(AppSetting.Layers.PointLocation), await Rows(AppSetting.Layers.PointLocation, "COMMENTS = '" + comments + "'"));
        }

        [Fact]
        public async Task ANewLineLocationStoresItsDrawnLength()
        {
            await PhoneHost.Main;
            var map = await NewLocationMap("Line");
            var vertices = new[] { new MapPoint(-81.372, 28.548, SpatialReferences.Wgs84), new MapPoint(-81.370, 28.550, SpatialReferences.Wgs84), new MapPoint(-81.367, 28.551, SpatialReferences.Wgs84) };
            foreach (var v in vertices) TapMap(map, v.X, v.Y);
            Ui.Tap(map, "Save");
            // In US units the form shows the drawn length in feet and asks for the width in feet (the metre boxes are hidden).
            var form = await Built(await Ui.Page<AddNewLocation>(), "NAME");
            var name = "Test ditch " + Guid.NewGuid().ToString("N")[..6];
            Input<CustomEntryField>(form, "NAME").Text = name;
            Input<CustomEntryField>(form, "WIDTH_FT").Text = "6";
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<WebmapView>();
            Drive.Press(map, "Apply");
            var where = "NAME = '" + name + "' AND ZONE = 'Zone 1'";
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.LineLocation, where)).Count == 1, "the new line in its zone");
            var row = (await Rows(AppSetting.Layers.LineLocation, where)).Single().Attributes;
            // The length is the drawn line's geodesic length, in feet and (save fills the hidden unit) in metres.
            var line = new PolylineBuilder(SpatialReferences.Wgs84);
            line.AddPoints(vertices);
            var feet = GeometryEngine.LengthGeodetic(line.ToGeometry(), LinearUnits.Feet, GeodeticCurveType.Geodesic);
            Assert.InRange(Convert.ToDouble(row["LENGTH_FT"]), feet * 0.995, feet * 1.005);
            Assert.InRange(Convert.ToDouble(row["LENGTH_METERS"]), feet * 0.3048 * 0.995, feet * 0.3048 * 1.005);
            Assert.Equal(6d, Convert.ToDouble(row["WIDTH_FT"]));
        }

        static async Task<T> Built<T>(T page, string field) where T : Page
        {
            await Ui.WaitFor(() => Ui.All(page).OfType<View>().FirstOrDefault(v => v.ClassId?.StartsWith(field) == true), field + " on " + typeof(T).Name);
            return page;
        }

        static T Input<T>(Page page, string field) where T : View => Ui.All(page).OfType<T>().First(v => v.ClassId.StartsWith(field));

        static bool Links(Feature child, string key, Feature parent) => child.Attributes[key]?.ToString() == parent.Attributes["GlobalID"].ToString();

        // The area a site visit sends the user to draw on the map (a treatment's or a PTA's).
        static async Task<WebmapView> DrawArea()
        {
            var map = await Ui.Page<WebmapView>();
            await Task.Delay(500);
            TapMap(map, -81.356, 28.585);
            TapMap(map, -81.354, 28.585);
            TapMap(map, -81.354, 28.587);
            return map;
        }

        [Fact]
        public async Task ASiteVisitStoresItsTreatmentStockAreaAndSample()
        {
            await PhoneHost.Main;
            const string bti = "INVLOC = 'Truck 1' AND PRODUCT = 'BTI'";
            var transactions = (await Rows("ProductInventoryTransactions")).Count;
            var stock = (double)(await Rows("ProductInventory", bti)).Single().Attributes["QTY"];
            var form = await Open("Site Visit");
            Assert.IsType<SiteVisitMosquitoInspection>(form);
            // Add Treatment, then draw its area on the map (the config asks) and fill the treatment form that opens.
            await Ui.Call(form, "AddTreatment_Tapped", null, null);
            await Drive.Answer("Yes");
            Drive.Press(await DrawArea(), "Apply");
            var treatment = await Built(await Ui.Page<SiteVisitTreatment>(), "PRODUCT-");
            await Ui.Pick(Input<CustomPicker>(treatment, "PRODUCT-"), "BTI");
            // The drawn area in acres: picking acre again leaves it, square feet and back convert it.
            var area = Input<CustomEntryField>(treatment, "TREATAREA-");
            var units = Input<CustomPicker>(treatment, "AREAUNIT-");
            var acres = Convert.ToDouble(await Ui.WaitFor(() => string.IsNullOrEmpty(area.Text) ? null : area.Text, "the drawn area"));
            foreach (var (unit, shown) in new[] { ("acre", acres), ("sq ft", acres * 43560), ("acre", acres) })
            {
                Drive.Tap(units);
                Drive.All<CollectionView>(units).Single().SelectedItem = unit;
                Assert.Equal(shown, Convert.ToDouble(area.Text), 6);
            }
            Input<CustomEntryField>(treatment, "QTY-").Text = "2.5";
            await Ui.Call(treatment, "SubmitButton_Clicked", null, EventArgs.Empty);
            // Back on the site visit (the treatment form put it under itself), a sample with its detail.
            form = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
            await Ui.Call(form, "AddSample_Tapped", null, null);
            var sample = await Built(await Ui.Page<SiteVisitInspectionSampleDetail>(), "SPECIES-");
            await Ui.Pick(Input<CustomPicker>(sample, "SPECIES-"), 1);
            Input<CustomEntryField>(sample, "QTY-").Text = "12";
            // The sample's date, picked on its date field.
            var sampled = Input<CustomDateTimePicker>(sample, "SAMPLEDATE-");
            sampled.IsDateTimeGridVisible = true;
            sampled.DateValue = DateTime.Today.AddDays(-1);
            await Ui.Call(sample, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<SiteVisitMosquitoInspection>();
            Ui.Tap(form, "Tire");
            // Total acres typed key by key, above the (blank) breeding acres, stays whole and does not block the save.
            var total = Input<CustomEntryField>(form, "TOTALACRES");
            foreach (var key in "0.5")
            {
                total.Text += key;
            }
            // The visit ends showing its next inspection date, which is stored on its location.
            var next = Input<CustomDateTimePicker>(form, "NEXTACTIONDATESCHEDULED-").DateValue.Date;
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            // The inspection, its sample, the treatment with its area, the stock and last the stock's transaction are stored.
            await Ui.WaitUntil(async () => (await Rows("ProductInventoryTransactions")).Count > transactions, "the treatment's transaction");
            var inspection = (await Rows("MosquitoInspection")).MaxBy(r => (long)r.Attributes["OBJECTID"]);
            Assert.Equal(0.5, Convert.ToDouble(inspection.Attributes["TOTALACRES"]));
            var treated = (await Rows("Treatment")).Single(r => Links(r, "INSP_ID", inspection));
            Assert.Equal(2.5, treated.Attributes["QTY"]);
            Assert.Equal(stock - 2.5, (await Rows("ProductInventory", bti)).Single().Attributes["QTY"]);
            var transaction = (await Rows("ProductInventoryTransactions")).Single(r => Links(r, "TREAT_ID", treated));
            Assert.Equal((stock, stock - 2.5), ((double)transaction.Attributes["STARTINGBALANCE"], (double)transaction.Attributes["ENDINGBALANCE"]));
            Assert.IsType<Polygon>((await Rows("TreatmentArea")).Single(r => Links(r, "TREAT_ID", treated)).Geometry);
            var stored = (await Rows("InspectionSample")).Single(r => Links(r, "INSP_ID", inspection));
            var detail = (await Rows("InspectionSampleDetail")).Single(r => Links(r, "INSPSAMPLE_ID", stored));
            Assert.Equal((12, DateTime.Today.AddDays(-1)), (detail.Attributes["QTY"], ((DateTimeOffset)detail.Attributes["SAMPLEDATE"]).LocalDateTime.Date));
            Assert.Equal("Tire", (await Rows("ContainerRelate")).Single(r => Links(r, "MOSQUITOINSPID", inspection)).Attributes["CONTAINERTYPE"]);
            // The visited location, of whichever kind the list gave first.
            async Task<Feature> Location() => (await Task.WhenAll(new[] { "Point", "Line", "Polygon" }.Select(async kind => (await Rows(kind + "Location")).SingleOrDefault(r => Links(inspection, kind.ToUpper() + "LOCID", r))))).Single(r => r != null);
            // The treated product's duration schedules the next inspection.
            Assert.Equal(DateTime.Today.AddDays(Convert.ToDouble((await Rows("Product", "NAME = 'BTI'")).Single().Attributes["DURATION"])), next);
            await Ui.WaitUntil(async () => ((await Location()).Attributes["NEXTACTIONDATESCHEDULED"] as DateTimeOffset?)?.LocalDateTime.Date == next, "the location's next inspection date");
        }

        // A treatment whose area is neither drawn nor typed (the layer has both acres and hectares) is still stored.
        [Fact]
        public async Task ASiteVisitTreatmentWithoutAnAreaIsStored()
        {
            await PhoneHost.Main;
            var treatments = (await Rows("Treatment")).Count;
            var form = await Open("Site Visit");
            await Ui.Call(form, "AddTreatment_Tapped", null, null);
            await Drive.Answer("No");
            var treatment = await Built(await Ui.Page<SiteVisitTreatment>(), "PRODUCT-");
            await Ui.Pick(Input<CustomPicker>(treatment, "PRODUCT-"), "BTI");
            // Its calculator shows the buttons that hand the result back to the treatment.
            await Ui.Call(treatment, "ProductCalculator_Clicked", null, EventArgs.Empty);
            var calculator = await Ui.Page<FieldSeeker.Views.ProductCalculator.ProductCalculatorPage>();
            await Ui.WaitFor(() => calculator.FindByName<CustomPicker>("ProductPicker").Items?.Count > 1, "the calculator's products");
            Assert.True(((View)calculator.FindByName<Button>("SiteVisitButton").Parent).IsVisible);
            Assert.False(((View)calculator.FindByName<Button>("CalculateButton").Parent).IsVisible);
            await Drive.Nav.PopAsync();
            Input<CustomEntryField>(treatment, "QTY-").Text = "1";
            // The area the location gave is cleared.
            Input<CustomEntryField>(treatment, "TREATACRES-").Text = "";
            await Ui.Call(treatment, "SubmitButton_Clicked", null, EventArgs.Empty);
            form = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => (await Rows("Treatment")).Count > treatments, "the treatment");
            Assert.Null((await Rows("Treatment")).MaxBy(r => (long)r.Attributes["OBJECTID"]).Attributes["TREATACRES"]);
        }

        // A location's form -> Activity -> Site Visit: once the visit is stored, the location's form shows the location again.
        [Fact]
        public async Task ASiteVisitFromALocationsActivityButtonReturnsToTheLocation()
        {
            await PhoneHost.Main;
            var dashboard = await Drive.Dashboard();
            await Drive.Until(() => typeof(AppSetting).Assembly.GetType("FieldSeeker.Models.WebMapModel").GetProperty("WebMapView").GetValue(null));
            Drive.Tap(dashboard, v => v.AutomationId == "Mainmap_Tapped");
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(await Ui.Page<WebmapView>()).Single();
            await Drive.Until(() => mapView.Map?.OperationalLayers.Count > 0 && mapView.Map.OperationalLayers.All(l => l.LoadStatus == Esri.ArcGISRuntime.LoadStatus.Loaded));
            var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
            var ditch = new MapPoint(-81.372, 28.566, SpatialReferences.Wgs84);
            await view.SetViewpointCenterAsync(ditch, 2000);
            view.OnGeoViewTapped(view.LocationToScreen(ditch));
            var location = await Ui.Page<AddNewLocation>();
            var shown = location.ObjAttributesValueDictionary;
            FieldSeekerHost.PhoneHost.Answers.Enqueue("Site Visit");
            await Ui.Call(location, "ActivityButton_Clicked", null, null);
            var form = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitFor(() => location.ObjAttributesValueDictionary != shown, "the location shown again from its stored row");
            // The ditch has no inspection interval of its own, so the config's larv_inspect_intrval (7) schedules its next one.
            Assert.Equal(DateTime.Today.AddDays(7), ((await Rows(AppSetting.Layers.PointLocation, "NAME = 'Lake Ivanhoe Ditch'")).Single().Attributes["NEXTACTIONDATESCHEDULED"] as DateTimeOffset?)?.LocalDateTime.Date);
        }

        // Offline, a visit whose next inspection is due today marks its location ACTION in the area's copy.
        [Fact]
        public async Task AnOfflineSiteVisitDueTodayMarksItsLocationAction()
        {
            await PhoneHost.Main;
            var name = "Pool " + Guid.NewGuid().ToString("N")[..6];
            var points = await Drive.Table(AppSetting.Layers.PointLocation);
            var pool = await Drive.Add(points, new Dictionary<string, object> { ["NAME"] = name, ["ZONE"] = "Zone 1", ["HABITAT"] = "Ditch", ["ACTIVE"] = 1, ["SYMBOLOGY"] = "NONE" }, new MapPoint(-81.376, 28.571, SpatialReferences.Wgs84));
            try
            {
                var (_, mapView) = await MapToolTests.OfflineZone1Map(await Drive.Dashboard());
                // The pool tapped on the map, then its Activity button's Site Visit.
                var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
                var at = new MapPoint(-81.376, 28.571, SpatialReferences.Wgs84);
                await view.SetViewpointCenterAsync(at, 2000);
                view.OnGeoViewTapped(view.LocationToScreen(at));
                PhoneHost.Answers.Enqueue("Site Visit");
                await Ui.Call(await Ui.Page<AddNewLocation>(), "ActivityButton_Clicked", null, null);
                var form = await Ui.Page<SiteVisitMosquitoInspection>();
                await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
                Input<CustomDateTimePicker>(form, "NEXTACTIONDATESCHEDULED-").DateValue = DateTime.Today;
                await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
                var local = await Common.GetGeoDatabaseTableName(AppSetting.Layers.PointLocation, "Zone 1");
                await Ui.WaitUntil(async () => (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "NAME = '" + name + "' AND SYMBOLOGY = 'ACTION'" })).Any(), "the location due in the area's copy");
            }
            finally
            {
                await Drive.Delete(points, new[] { pool });
                if (Directory.Exists(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"))) Directory.Delete(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"), true);
            }
        }

        // Add PTA both ways in one visit: a drawn one is stored in its zone when the map applies it and the visit opens again;
        // one from a nearby polygon takes the polygon's shape and is stored when the map shows again after the visit.
        [Fact]
        public async Task ProposedTreatmentAreasAreDrawnOrTakenFromANearbyPolygon()
        {
            await PhoneHost.Main;
            var pond = (await Rows(AppSetting.Layers.PolygonLocation, "NAME = 'Retention Pond 12'")).Single();
            var form = await Open("Site Visit");
            foreach (var way in new[] { "Draw in Partial Area", "Select Existing Nearby Polygons" })
            {
                PhoneHost.Answers.Enqueue(way);
                await Ui.Call(form, "AddPTA_Tapped", null, null);
                if (way == "Draw in Partial Area")
                {
                    Ui.Tap(await DrawArea(), "Save");
                }
                else
                {
                    var list = (await Ui.Page<ExistingLocationList>()).FindByName<ListView>("ExistingLocationListView");
                    list.SelectedItem = await Ui.WaitFor(() => list.ItemsSource?.Cast<object>().FirstOrDefault(), "a nearby polygon");
                }
                var pta = await Built(await Ui.Page<AddNewLocation>(), "NAME-");
                Input<CustomEntryField>(pta, "NAME-").Text = way;
                await Ui.Call(pta, "ApplyButton_Clicked", null, EventArgs.Empty);
                if (way == "Draw in Partial Area")
                {
                    Drive.Press(await Ui.Page<WebmapView>(), "Apply");
                    await Ui.WaitUntil(async () => (await Rows("ProposedTreatmentArea", "NAME = '" + way + "' AND ZONE = 'Zone 1'")).Count == 1, "the drawn PTA");
                }
                form = await Ui.Page<SiteVisitMosquitoInspection>();
                await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
            }
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<WebmapView>();
            Feature taken = null;
            await Ui.WaitUntil(async () => (taken = (await Rows("ProposedTreatmentArea", "NAME = 'Select Existing Nearby Polygons'")).SingleOrDefault()) != null, "the pond's PTA");
            await Ui.WaitFor(() => !FieldSeeker.Helpers.AppPreFillData.IsExistingPTALocation, "the map done with the PTA");
            Assert.True(GeometryEngine.Distance(taken.Geometry.Extent.GetCenter(), pond.Geometry.Extent.GetCenter()) < 1e-6);
        }

        // A feature service gives null for an empty habitat: the site visit form still builds on such a location.
        [Fact]
        public async Task ASiteVisitFormBuildsOnALocationWithNoHabitat()
        {
            await PhoneHost.Main;
            var name = "Pool " + Guid.NewGuid().ToString("N")[..6];
            var points = await Drive.Table(AppSetting.Layers.PointLocation);
            var pool = await Drive.Add(points, new Dictionary<string, object> { ["NAME"] = name, ["ZONE"] = "Zone 1" }, new MapPoint(-81.376, 28.57, SpatialReferences.Wgs84));
            await Built(await Open("Site Visit", name), "COMMENTS-");
            await Drive.Delete(points, new[] { pool });
        }

        // Each row of an activity's location list shows the location's title (no platform draws it: the row is made from its template).
        [Fact]
        public async Task AnActivityLocationRowShowsItsTitle()
        {
            await PhoneHost.Main;
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs("QA Activity"));
            var list = (await Ui.Page<RecordActivityForm>()).FindByName<ListView>("RecordActivityListView");
            var first = await Ui.WaitFor(() => list.ItemsSource?.Cast<object>().FirstOrDefault(), "a location for QA Activity");
            var row = ((ViewCell)list.ItemTemplate.CreateContent()).View;
            row.BindingContext = first;
            Assert.Contains(Ui.All(row).OfType<Label>(), l => l.Text == Ui.Field<string>(first, "Title"));
        }

        [Fact]
        public async Task AQaInspectionStoresItsCommentsLarvaeCountAndProductObservation()
        {
            await PhoneHost.Main;
            var before = (await Rows("QAMosquitoInspection")).Count;
            var form = await Open("QA Activity");
            Assert.IsType<QAMosquitoInspection>(form);
            Input<CustomEditor>(form, "COMMENTS-").Text = "Larvae gone";
            foreach (var (tap, field) in new[] { ("LarvaeCount_Tapped", "QTY-"), ("ProductObservation_Tapped", "PRODUCT-") })
            {
                await Ui.Call(form, tap, null, null);
                var record = await Built(await Ui.Page<RecordActivityUpdateForm>(), field);
                if (field == "QTY-")
                {
                    Input<CustomEntryField>(record, field).Text = "7";
                }
                else
                {
                    await Ui.Pick(Input<CustomPicker>(record, field), "BTI");
                }
                await Ui.Call(record, "SubmitButton_Clicked", null, EventArgs.Empty);
                await Ui.WaitFor(() => Ui.Top == form, "the QA form again");
                // The form takes its values back as it appears again.
                await Task.Delay(500);
            }
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => (await Rows("QAMosquitoInspection")).Count > before, "a new QA inspection");
            var qa = (await Rows("QAMosquitoInspection")).MaxBy(r => (long)r.Attributes["OBJECTID"]);
            Assert.Equal("Larvae gone", qa.Attributes["COMMENTS"]);
            await Ui.WaitUntil(async () => (await Rows("QALarvCount")).Any(r => Links(r, "QAINSP_ID", qa) && (int)r.Attributes["QTY"] == 7), "the larvae count");
            await Ui.WaitUntil(async () => (await Rows("QAProductObservation")).Any(r => Links(r, "QAINSP_ID", qa) && (string)r.Attributes["PRODUCT"] == "BTI"), "the product observation");
        }

        // Each record comes back through its location with the comment typed; Activities and Time opens its form directly and stores a time card.
        [Fact]
        public async Task ActivityRecordsComeBackThroughTheirLocationsWithWhatWasTyped()
        {
            await PhoneHost.Main;
            foreach (var (activity, layer, name) in new[] { ("Trap Data", AppSetting.Layers.TrapLocation, "Trap 1"), ("Rodent Inspection", AppSetting.Layers.RodentLocation, "Rodent Site 1"),
                ("Landing Count", AppSetting.Layers.LandingCountLocation, "Landing Site 1"), ("Sample Activity", AppSetting.Layers.SampleLocation, "Sample Site 1") })
            {
                var locations = await Drive.Table(layer);
                var location = (ArcGISFeature)(await locations.QueryFeaturesAsync(new QueryParameters { WhereClause = "NAME = '" + name + "'" })).Single();
                var form = await Open(activity);
                Assert.IsType<RecordActivityUpdateForm>(form);
                Input<CustomEditor>(form, "COMMENTS-").Text = activity + " seen";
                await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
                await Ui.WaitUntil(async () => (await locations.QueryRelatedFeaturesAsync(location)).SelectMany(r => r).Any(r => r.GetAttributeValue("COMMENTS") as string == activity + " seen"), "the new record of " + name);
            }
            // The landing count's dominant species is the config's default.
            Assert.Equal(AppSetting.LCDefaultSpecies, (await Rows("LandingCount", "COMMENTS = 'Landing Count seen'")).Single().Attributes["DOMSPECIES"]);
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs("Activities and Time"));
            var card = await Built(await Ui.Page<RecordActivityUpdateForm>(), "COMMENTS-");
            Input<CustomEditor>(card, "COMMENTS-").Text = "Truck washed";
            await Ui.Call(card, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => (await Rows("TimeCard", "COMMENTS = 'Truck washed'")).Count == 1, "the time card");
            await Ui.Page<RecordActivityList>();
        }

        static async Task<Feature> Drain(string id) => (await Rows("StormDrain", "SDID = '" + id + "'")).Single();

        // The crew walks to the drain.
        static Task WalkTo(Feature drain) => Drive.WalkTo((MapPoint)GeometryEngine.Project(drain.Geometry, SpatialReferences.Wgs84), drain.GetAttributeValue("SDID").ToString());

        static async Task Marked(Feature drain, string symbology) =>
            await Ui.WaitUntil(async () => (await Drain(drain.GetAttributeValue("SDID").ToString())).GetAttributeValue("SYMBOLOGY") as string == symbology, drain.GetAttributeValue("SDID") + " " + symbology);

        [Fact]
        public async Task StormDrainsAreTreatedOneByOneWhereTheCrewStands()
        {
            await PhoneHost.Main;
            var drains = new[] { await Drain("SD-001"), await Drain("SD-002"), await Drain("SD-003") };
            var count = (await Rows("StormDrain")).Count;
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs("Storm Drain Treatment"));
            var map = await Ui.Page<WebmapView>();
            await Drive.Answer(FieldSeekerMAUI.Constants.AppConstant.RecordActivityStromDrain[0]);
            await Ui.WaitFor(() => ((WebmapViewModel)map.BindingContext).StormDrainFloaterFrameVisibility, "the storm drain floater");
            // The first treatment asks for the product and quantity; the one at the next drain reuses them.
            await WalkTo(drains[0]);
            // The bar's buttons take taps, as on the phone.
            Drive.Tap(map, v => v is Button { ClassId: "Treatment" });
            var form = await Ui.WaitFor(() => Ui.All(map).OfType<FieldSeeker.Views.StormDrain.StormDrainTreatment>().FirstOrDefault(), "the product form");
            await Ui.Pick(Ui.Field<CustomPicker>(form, "ProductPicker"), "BTI");
            Ui.Field<CustomEntryField>(form, "TxtQuantity").Text = "0.5";
            Ui.Field<CustomEntryField>(form, "TxtTreatArea").Text = "1";
            Drive.Press(form, "Submit");
            await Marked(drains[0], "Treated");
            await WalkTo(drains[1]);
            Drive.Tap(map, v => v is Button { ClassId: "Treatment" });
            await Marked(drains[1], "Treated");
            await WalkTo(drains[2]);
            Ui.Tap(map, "Dry");
            await Marked(drains[2], "Dry");
            // The red ring around the crew shows where drains are looked for.
            Assert.Contains(map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").GraphicsOverlays.SelectMany(o => o.Graphics), g => (g.Symbol as Esri.ArcGISRuntime.Symbology.SimpleFillSymbol)?.Outline.Color == System.Drawing.Color.Red);
            Drive.Tap(map, v => v is Button { ClassId: "Cancel" });
            // No drain was added; each drain stays where it stands, and its treatment (stored there) or dry inspection is related to it.
            Assert.Equal(count, (await Rows("StormDrain")).Count);
            var table = await Drive.Table("StormDrain");
            foreach (var drain in drains)
            {
                // The drain keeps its place after its treatment or dry mark.
                var stored = await Drain(drain.GetAttributeValue("SDID").ToString());
                Assert.True(GeometryEngine.Distance(stored.Geometry, drain.Geometry) < 1e-6);
                var related = await table.QueryRelatedFeaturesAsync((ArcGISFeature)stored);
                var row = Assert.Single(related.Single(r => r.RelatedTable.TableName == (drain == drains[2] ? "MosquitoInspection" : "Treatment")));
                Assert.True(drain == drains[2] || GeometryEngine.Distance(row.Geometry, drain.Geometry) < 1e-6);
            }
            // A drain treated with a two-product mix falls due by the second product's duration, which is written last.
            var added = new List<(ServiceFeatureTable Table, Feature Row)>();
            async Task<Feature> Add(string name, Dictionary<string, object> attributes, MapPoint at = null)
            {
                var into = await Drive.Table(name);
                added.Insert(0, (into, await Drive.Add(into, attributes, at)));
                return added[0].Row;
            }
            await Add("Product", new Dictionary<string, object> { ["NAME"] = "Altosid", ["TYPE"] = "Larvicide", ["ACTIVE"] = 1, ["MEASUREUNIT"] = "lb", ["DURATION"] = 90, ["STORMDRAIN"] = 1 });
            var mix = await Add("Product", new Dictionary<string, object> { ["NAME"] = "BTI Altosid", ["TYPE"] = "Composite", ["ACTIVE"] = 1 });
            await Add("CompositeProductFormulation", new Dictionary<string, object> { ["COMPOSITEPRODUCTID"] = mix.GetAttributeValue("GlobalID"), ["FIRSTPRODUCTNAME"] = "BTI", ["FIRSTPRODUCTQTY"] = 0.5, ["SECONDPRODUCTNAME"] = "Altosid", ["SECONDPRODUCTQTY"] = 0.5, ["ACTIVE"] = 1 });
            await Add("ProductInventory", new Dictionary<string, object> { ["INVLOC"] = "Truck 1", ["PRODUCT"] = "Altosid", ["QTY"] = 10, ["QTYUNIT"] = "lb" });
            var mixed = await Add("StormDrain", new Dictionary<string, object> { ["SDID"] = "SD-" + Guid.NewGuid().ToString("N")[..4], ["Symbology"] = "Needs Treatment", ["ZONE"] = "Zone 1" }, new MapPoint(-81.347, 28.594, SpatialReferences.Wgs84));
            await WalkTo(mixed);
            Drive.Tap(map, v => v is Button { ClassId: "Treatment" });
            form = await Ui.WaitFor(() => Ui.All(map).OfType<FieldSeeker.Views.StormDrain.StormDrainTreatment>().FirstOrDefault(), "the product form");
            await Ui.Pick(Ui.Field<CustomPicker>(form, "ProductPicker"), "BTI Altosid");
            Ui.Field<CustomEntryField>(form, "TxtTreatArea").Text = "1";
            Drive.Press(form, "Submit");
            await Ui.WaitUntil(async () => ((await Drain(mixed.GetAttributeValue("SDID").ToString())).GetAttributeValue("NEXTTREATMENTDATE") as DateTimeOffset?)?.LocalDateTime.Date == DateTime.Today.AddDays(90), "the mixed drain due in 90 days");
            await Ui.WaitFor(() => !((WebmapViewModel)map.BindingContext).IsBusy, "the treatment done");
            foreach (var (into, row) in added)
            {
                await Drive.Delete(into, new[] { row });
            }
        }

        [Fact]
        public async Task FieldScoutingDipsAreStoredAndOnlyTheInsideOnesCounted()
        {
            await PhoneHost.Main;
            var pond = (await Rows(AppSetting.Layers.PolygonLocation, "NAME = 'Retention Pond 12'")).Single();
            var logs = (await Rows("FieldScoutingLog")).Count;
            Ui.Tap(await Drive.Dashboard(), "field_scouting_Tapped");
            var map = await Ui.Page<WebmapView>();
            var scouting = await Ui.WaitFor(() => Ui.All(map).OfType<FieldSeeker.Views.FieldScouting.FieldScouting>().FirstOrDefault(), "the scouting overlay");
            // Larvae and no larvae in the pond, no larvae on its bank (4 m out, within the 10 m proximity), then dry well outside it;
            // each dip is taken where the crew stands.
            var dips = new[] { (28.531, -81.364, "Larvae", 2), (28.533, -81.362, "Wet No Larvae", 1), (28.53404, -81.363, "Wet No Larvae", 1), (28.545, -81.35, "Dry", 3) };
            foreach (var (lat, lon, dip, _) in dips)
            {
                PhoneHost.MoveTo(lat, lon);
                var count = FieldSeeker.Helpers.FieldScoutingIdentity.FieldScoutingList.Count;
                Ui.Tap(scouting, dip);
                await Ui.WaitFor(() => FieldSeeker.Helpers.FieldScoutingIdentity.FieldScoutingList.Count > count, "the " + dip + " dip");
            }
            Ui.Tap(scouting, "Finish");
            var summary = await Ui.Page<FieldSeeker.Views.FieldScouting.ScoutingDipsSummary>();
            // The pond's inspection counts its three dips (the bank's too), one with larvae; the last is out of its area.
            Feature inspection = null;
            await Ui.WaitUntil(async () => (inspection = (await Rows("MosquitoInspection")).SingleOrDefault(r => Equals(r.GetAttributeValue("POLYGONLOCID"), pond.GetAttributeValue("GlobalID")))) != null, "the pond's inspection");
            Assert.Equal((short)3, inspection.GetAttributeValue("NUMDIPS"));
            Assert.Equal((short)1, inspection.GetAttributeValue("POSDIPS"));
            Assert.Equal("1", Ui.All(summary).OfType<Label>().SkipWhile(l => l.Text != "Out of Area").ElementAt(1).Text);
            Drive.Press(summary, "Submit");
            await Ui.WaitUntil(async () => (await Rows("FieldScoutingLog")).Count == logs + 4, "the four dips stored");
            foreach (var ((lat, lon, _, type), row) in dips.Zip((await Rows("FieldScoutingLog")).Skip(logs)))
            {
                Assert.Equal((short)type, row.GetAttributeValue("STATUS"));
                Assert.NotNull(row.GetAttributeValue("DATETIMESTAMP"));
                Assert.True(GeometryEngine.Distance(GeometryEngine.Project(row.Geometry, SpatialReferences.Wgs84), new MapPoint(lon, lat, SpatialReferences.Wgs84)) < 1e-7);
            }
            await Ui.Page<WebmapView>();
        }

        // Offline, the summary stores the pond's inspection in the area's copy, and Cancel, confirmed, deletes it again.
        [Fact]
        public async Task CancelOnAnOfflineScoutingSummaryDeletesItsInspection()
        {
            await PhoneHost.Main;
            try
            {
                await MapToolTests.DownloadZone1(await Drive.Dashboard());
                Ui.Tap(Drive.Nav.CurrentPage, "field_scouting_Tapped");
                var map = await Ui.Page<WebmapView>();
                var scouting = await Ui.WaitFor(() => Ui.All(map).OfType<FieldSeeker.Views.FieldScouting.FieldScouting>().FirstOrDefault(), "the scouting overlay");
                // The scouting map switched offline, onto the area's copy.
                Ui.All(map).OfType<Switch>().Single().IsToggled = false;
                await Ui.WaitFor(() => AppSetting.IsOffline && map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").Map.OperationalLayers.OfType<Esri.ArcGISRuntime.Mapping.FeatureLayer>().All(l => l.FeatureTable is GeodatabaseFeatureTable), "the area's map offline");
                var local = await Common.GetGeoDatabaseTableName(AppSetting.Layers.MosquitoInspection, "Zone 1");
                var inspections = (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "1=1" })).Count();
                PhoneHost.MoveTo(28.531, -81.364);
                Ui.Tap(scouting, "Larvae");
                await Ui.WaitFor(() => FieldSeeker.Helpers.FieldScoutingIdentity.FieldScoutingList.Count > 0, "the dip");
                Ui.Tap(scouting, "Finish");
                var summary = await Ui.Page<FieldSeeker.Views.FieldScouting.ScoutingDipsSummary>();
                await Ui.WaitUntil(async () => (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "1=1" })).Count() == inspections + 1, "the pond's inspection in the area's copy");
                Drive.Press(summary, "SummaryCancelButtonID");
                await Ui.WaitUntil(async () => (await local.QueryFeaturesAsync(new QueryParameters { WhereClause = "1=1" })).Count() == inspections, "the inspection deleted");
            }
            finally
            {
                if (Directory.Exists(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"))) Directory.Delete(Path.Combine(FileSystem.AppDataDirectory, "Zone 1_Area"), true);
            }
        }

        // The truck's stock of the spray product, as the treatments lower it.
        static async Task<double> Stock() => Convert.ToDouble((await Rows("ProductInventory", "INVLOC = 'Truck 1' AND PRODUCT = 'Permethrin'")).Single().GetAttributeValue("QTY"));

        // Create New Location, a spray tool and the way to give its route, as the user taps them.
        static async Task StartSpray(string tool, string choice)
        {
            Ui.Tap(await Drive.Dashboard(), "CreateNewLocation");
            var create = await Ui.Page<CreateNewRecords>();
            FieldSeekerHost.PhoneHost.Answers.Enqueue(choice);
            await Ui.Call(create, "CreateLocationItem_Tapped", null, new TappedEventArgs(tool));
        }

        // Create New Location, a spray tool and its first existing route, as the user taps them; the spray form opens.
        static async Task<AddSprayLocation> ExistingRoute(string tool, string choice)
        {
            await StartSpray(tool, choice);
            var list = (await Ui.Page<ExistingLocationList>()).FindByName<ListView>("ExistingLocationListView");
            list.SelectedItem = await Ui.WaitFor(() => list.ItemsSource?.Cast<object>().FirstOrDefault(), "a spray route");
            return await Ui.Page<AddSprayLocation>();
        }

        // Draws the route or area on the map from its corners and opens the spray form.
        static async Task<AddSprayLocation> Draw(SketchCreationMode mode, params double[] corners)
        {
            var map = await Ui.Page<WebmapView>();
            var sketch = map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").SketchEditor;
            await Ui.WaitFor(() => sketch.CancelCommand.CanExecute(null) && sketch.CreationMode == mode, "the sketch");
            for (int i = 0; i < corners.Length; i += 2)
            {
                TapMap(map, corners[i], corners[i + 1]);
            }
            Ui.Tap(map, "Save");
            return await Ui.Page<AddSprayLocation>();
        }

        // Fills the spray form as the user does (equipment, the truck's product, then `fill`) and applies it.
        static async Task ApplySpray(AddSprayLocation form, Action<Func<string, CustomEntryField>> fill)
        {
            var pickers = Ui.All(form).OfType<CustomPicker>().ToList();
            await Ui.Pick(pickers.First(p => p.ClassId == "EQUIPTYPE-Text"), 1);
            await Ui.Pick(pickers.First(p => p.ClassId == "PRODUCT-Text"), "Permethrin");
            fill(id => Ui.All(form).OfType<CustomEntryField>().First(e => e.ClassId == id));
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
        }

        // The treatment stored last for `activity` with its quantity; its route or area row and its stock transaction link to it.
        static async Task<Feature> Treated(string activity, double qty, string secondary, double stock)
        {
            await Ui.WaitUntil(async () => await Stock() == stock - qty, "the truck's stock lowered by " + qty);
            var treatment = (await Rows("Treatment", "ACTIVITY = '" + activity + "'")).Last();
            Assert.Equal(qty, Convert.ToDouble(treatment.GetAttributeValue("QTY")));
            Assert.Equal("Permethrin", treatment.GetAttributeValue("PRODUCT"));
            var id = treatment.GetAttributeValue("GlobalID");
            Assert.Single((await Rows(secondary)).Where(r => Equals(r.GetAttributeValue("TREAT_ID"), id) && r.Geometry != null));
            Assert.Single((await Rows("ProductInventoryTransactions")).Where(r => Equals(r.GetAttributeValue("TREAT_ID"), id)));
            return treatment;
        }

        [Fact]
        public async Task BarrierSprayOnADrawnRouteIsStored()
        {
            await PhoneHost.Main;
            var stock = await Stock();
            await StartSpray("Barrier Spray Treatment", "Draw in Partial Area");
            var form = await Draw(SketchCreationMode.Polyline, -81.37, 28.55, -81.368, 28.55);
            // Changing the length unit while the length is blank leaves it blank.
            var length = Ui.Field<CustomEntryField>(form, "TxtTreatmentLength");
            var drawn = await Ui.WaitFor(() => string.IsNullOrEmpty(length.Text) ? null : length.Text, "the drawn length");
            length.Text = "";
            var unit = Ui.Field<CustomPicker>(form, "TreatLengthUnitPicker");
            await Ui.Pick(unit, "mi");
            await Ui.Pick(unit, "ft");
            Assert.Equal("", length.Text);
            length.Text = drawn;
            // Picking the unit already shown leaves the length.
            Drive.Tap(unit);
            Drive.All<CollectionView>(unit).Single().SelectedItem = "ft";
            Assert.Equal(drawn, length.Text);
            // After a lone "." (refused, the box clears), more than the truck holds is still refused.
            await ApplySpray(form, field =>
            {
                (field("QTY-Text").Text, field("QTY-Text").Text) = (".", (stock + 1).ToString());
                Assert.Equal("", field("QTY-Text").Text);
                field("QTY-Text").Text = "1.5";
            });
            // The form fills the submit model; the map's Apply stores it.
            Drive.Press(await Ui.Page<WebmapView>(), "Apply");
            var treatment = await Treated("Barrier spray", 1.5, "BarrierSpray", stock);
            Assert.True(Convert.ToDouble(treatment.GetAttributeValue("TREATMENTLENGTH")) > 0);
        }

        [Fact]
        public async Task BarrierSprayOnAnExistingRouteIsStored()
        {
            await PhoneHost.Main;
            var stock = await Stock();
            await ApplySpray(await ExistingRoute("Barrier Spray Treatment", "Select Existing Barrier Spray Route"), field => field("QTY-Text").Text = "2");
            var treatment = await Treated("Barrier spray", 2, "BarrierSpray", stock);
            var route = (await Rows("BarrierSprayRoute", "NAME = 'Barrier Route 1'")).Single();
            Assert.Equal(route.GetAttributeValue("GlobalID"), treatment.GetAttributeValue("BARRIERROUTEID"));
            // The treatment carries the tapped route's name.
            Assert.Equal("Barrier Route 1", route.GetAttributeValue("ROUTENAME"));
            Assert.Equal(route.GetAttributeValue("ROUTENAME"), treatment.GetAttributeValue("LOCATIONNAME"));
            await Ui.Page<WebmapView>();
        }

        // A saved barrier spray opened on the map, while no truck product is in the crew's units, shows its product as text;
        // one without an end date shows its quantity units as well.
        [Fact]
        public async Task ASavedBarrierSprayShowsItsProductWhenNoProductIsInTheCrewsUnits()
        {
            await PhoneHost.Main;
            var stock = await Stock();
            await StartSpray("Barrier Spray Treatment", "Draw in Partial Area");
            await ApplySpray(await Draw(SketchCreationMode.Polyline, -81.37, 28.545, -81.368, 28.545), field => field("QTY-Text").Text = "1");
            Drive.Press(await Ui.Page<WebmapView>(), "Apply");
            var treatment = await Treated("Barrier spray", 1, "BarrierSpray", stock);
            var treatments = await Drive.Table("Treatment");
            var end = treatment.GetAttributeValue("ENDDATETIME");
            treatment.SetAttributeValue("ENDDATETIME", null);
            await treatments.UpdateFeatureAsync(treatment);
            await treatments.ApplyEditsAsync();
            var inventory = await Drive.Table(AppSetting.Layers.ProductInventory);
            var row = (await Rows(AppSetting.Layers.ProductInventory, "INVLOC = 'Truck 1' AND PRODUCT = 'Permethrin'")).Single();
            row.SetAttributeValue("QTYUNIT", "liter");
            await inventory.UpdateFeatureAsync(row);
            await inventory.ApplyEditsAsync();
            try
            {
                await MainMapTests.TapOnMap(new MapPoint(-81.3697, 28.545, SpatialReferences.Wgs84));
                var form = await Ui.Page<AddSprayLocation>();
                var product = Ui.Field<CustomEntryField>(form, "TxtProduct");
                Assert.Equal("Permethrin", await Ui.WaitFor(() => product.IsVisible ? product.Text : null, "the saved product"));
                Assert.Same(form, Ui.Top);
                Assert.Contains("gal", await Ui.WaitFor(() => Ui.Field<CustomPicker>(form, "QuantityUnitPicker").Items?.Count > 1 ? Ui.Field<CustomPicker>(form, "QuantityUnitPicker").Items : null, "the quantity units"));
            }
            finally
            {
                row.SetAttributeValue("QTYUNIT", "gal");
                await inventory.UpdateFeatureAsync(row);
                await inventory.ApplyEditsAsync();
                treatment.SetAttributeValue("ENDDATETIME", end);
                await treatments.UpdateFeatureAsync(treatment);
                await treatments.ApplyEditsAsync();
            }
        }

        [Fact]
        public async Task UlvSprayIsStored()
        {
            await PhoneHost.Main;
            var stock = await Stock();
            await UnderMetric(async () =>
            {
                await StartSpray("ULV Spray Treatment", "Draw in Partial Area");
                var form = await Draw(SketchCreationMode.Polygon, -81.37, 28.55, -81.36, 28.55, -81.36, 28.56);
                // Quantity = fog hours x flow rate x 60. A lone "." in the fog hours is refused (the box clears), then the hours are typed.
                await ApplySpray(await StartedHoursAgo(form, 2), field => (field("TREATMENTHOURS-Text").Text, field("TREATMENTHOURS-Text").Text, field("FlowRate-Text").Text) = (".", "1", "0.05"));
                Drive.Press(await Ui.Page<WebmapView>(), "Apply");
                var treatment = await Treated("ULV", 3, "TreatmentArea", stock);
                // The Treatment table has both TREATACRES and TREATHECTARES: the hectares are the drawn area's (m² / 10000).
                var area = (await Rows("TreatmentArea")).Single(r => Equals(r.GetAttributeValue("TREAT_ID"), treatment.GetAttributeValue("GlobalID")));
                Assert.Equal(GeometryEngine.AreaGeodetic(area.Geometry) / 10000, Convert.ToDouble(treatment.GetAttributeValue("TREATHECTARES")), 0.001);
                // Opened again on the map and edited, the quantity follows the fog hours typed now, not the saved ones.
                await MainMapTests.TapOnMap(new MapPoint(-81.362, 28.552, SpatialReferences.Wgs84));
                var saved = await Ui.Page<AddSprayLocation>();
                var hours = Ui.Field<CustomEntryField>(saved, "TxtTotalFogHours");
                await Ui.WaitFor(() => hours.Text == "1" && !Ui.Field<bool>(saved.BindingContext, "IsBusy"), "the saved fog hours");
                await Ui.Call(saved, "EditButton_Clicked", null, null);
                (hours.Text, Ui.Field<CustomEntryField>(saved, "TxtFlowRate").Text) = ("0.5", "0.1");
                Assert.Equal("3", Ui.Field<CustomEntryField>(saved, "TxtQty").Text);
            });
        }

        [Fact]
        public async Task UlvSprayOnAnExistingRouteIsStored()
        {
            await PhoneHost.Main;
            var stock = await Stock();
            await UnderMetric(async () =>
            {
                // The hectares are not typed: 2 fog hours at 10.5 mph sprays 21 miles (33.8 km), a 300 ft swath.
                await ApplySpray(await StartedHoursAgo(await ExistingRoute("ULV Spray Treatment", "Select Existing ULV Spray Route"), 3), field => (field("TREATMENTHOURS-Text").Text, field("FlowRate-Text").Text) = ("2", "0.025"));
                var treatment = await Treated("ULV", 3, "TreatmentArea", stock);
                Assert.Equal(2 * 10.5 * 36.363636 * 0.40468564, Convert.ToDouble(treatment.GetAttributeValue("TREATHECTARES")), 0.001);
                Assert.Equal(2 * 10.5 * 36.363636, Convert.ToDouble(treatment.GetAttributeValue("TREATACRES")), 0.001);
                Assert.Equal("ULV Route 1", treatment.GetAttributeValue("LOCATIONNAME"));
                await Ui.Page<WebmapView>();
            });
        }

        // The fog hours must fit between start and finish: the spray started `hours` ago.
        static async Task<AddSprayLocation> StartedHoursAgo(AddSprayLocation form, int hours)
        {
            var start = await Ui.WaitFor(() => Ui.Field<CustomDateTimePicker>(form, "StartDateTimePicker"), "the start time");
            var started = DateTime.Now.AddHours(-hours);
            (start.DateValue, start.TimeValue) = (started.Date, started.TimeOfDay);
            return form;
        }

        // Runs `spray` with the crew working in Metric: the truck's ULV product is stocked in liters, areas are in hectares.
        static async Task UnderMetric(Func<Task> spray)
        {
            var config = await Drive.Table(AppSetting.Layers.FieldSeekerConfig);
            var metric = await Drive.Add(config, new() { ["NAME"] = "measurement_system", ["VALUE"] = "Metric" });
            await Stocked("liter");
            try
            {
                await spray();
            }
            finally
            {
                await Drive.Delete(config, new[] { metric });
                await Stocked("gal");
                AppSetting.MeasureMentType = "US";
            }

            static async Task Stocked(string unit)
            {
                var inventory = await Drive.Table(AppSetting.Layers.ProductInventory);
                var row = (await Rows(AppSetting.Layers.ProductInventory, "INVLOC = 'Truck 1' AND PRODUCT = 'Permethrin'")).Single();
                row.SetAttributeValue("QTYUNIT", unit);
                await inventory.UpdateFeatureAsync(row);
                await inventory.ApplyEditsAsync();
            }
        }
    }
}
