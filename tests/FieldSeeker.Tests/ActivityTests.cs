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
    // J7 new location, J9 site visit, J10 QA, J11 other activity records, J12 storm drain, J13 spray, J14 field scouting:
    // each from the bottom menu or dashboard, through the app's own lists and forms, to what the job stores.
    [Collection("app")]
    public class ActivityTests
    {
        public ActivityTests(AppHost host) { }

        static async Task<List<Feature>> Rows(string table, string where = "1=1") =>
            (await (await Drive.Table(table)).QueryFeaturesAsync(new QueryParameters { WhereClause = where })).ToList();

        // The finger on the map: no platform draws it here, so the tap goes to the sketch as the map view hands it on.
        static void TapMap(WebmapView map, double x, double y) =>
            typeof(SketchEditor).GetMethod("AddVertex", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").SketchEditor, new object[] { new MapPoint(x, y, SpatialReferences.Wgs84) });

        static async Task<RecordActivityList> RecordActivity()
        {
            Ui.Tap(await Drive.Dashboard(), "RecordActivity");
            return await Ui.Page<RecordActivityList>();
        }

        // Chooses an activity, then the first location the form lists, as the user taps them.
        static async Task<Page> Open(string activity)
        {
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs(activity));
            var form = await Ui.Page<RecordActivityForm>();
            var list = form.FindByName<ListView>("RecordActivityListView");
            var first = await Ui.WaitFor(() => (list.ItemsSource as System.Collections.IEnumerable)?.Cast<object>().FirstOrDefault(), "a location for " + activity);
            list.SelectedItem = first;
            var page = await Ui.WaitFor(() => Ui.Top != form ? Ui.Top : null, "the " + activity + " form");
            // A user fills the form once it is built (the busy indicator is gone).
            await Ui.WaitFor(() => !Ui.Field<bool>(page.BindingContext, "IsBusy"), "the " + activity + " form built");
            return page;
        }

        [Fact]
        public async Task ANewPointLocationIsStored()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "CreateNewLocation");
            await Ui.Call(await Ui.Page<CreateNewRecords>(), "CreateLocationItem_Tapped", null, new TappedEventArgs("Point"));
            var map = await Ui.Page<WebmapView>();
            await Task.Delay(500);
            TapMap(map, -81.37, 28.55);
            // The Save floater opens the form; its Apply fills the submit model, the map's Apply stores it.
            Ui.Tap(map, "Save");
            var form = await Ui.Page<AddNewLocation>();
            var name = "Test pool " + Guid.NewGuid().ToString("N")[..6];
            (await Ui.WaitFor(() => Ui.All(form).OfType<CustomEntryField>().FirstOrDefault(e => e.ClassId?.StartsWith("NAME") == true), "the NAME field")).Text = name;
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<WebmapView>();
            Drive.Press(map, "Apply");
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "'")).Count == 1, "the new location");
        }

        static async Task<T> Built<T>(T page, string field) where T : Page
        {
            await Ui.WaitFor(() => Ui.All(page).OfType<View>().FirstOrDefault(v => v.ClassId?.StartsWith(field) == true), field + " on " + typeof(T).Name);
            return page;
        }

        static T Input<T>(Page page, string field) where T : View => Ui.All(page).OfType<T>().First(v => v.ClassId.StartsWith(field));

        static bool Links(Feature child, string key, Feature parent) => child.Attributes[key]?.ToString() == parent.Attributes["GlobalID"].ToString();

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
            var map = await Ui.Page<WebmapView>();
            await Task.Delay(500);
            TapMap(map, -81.356, 28.585);
            TapMap(map, -81.354, 28.585);
            TapMap(map, -81.354, 28.587);
            Drive.Press(map, "Apply");
            var treatment = await Built(await Ui.Page<SiteVisitTreatment>(), "PRODUCT-");
            await Ui.Pick(Input<CustomPicker>(treatment, "PRODUCT-"), "BTI");
            Input<CustomEntryField>(treatment, "QTY-").Text = "2.5";
            await Ui.Call(treatment, "SubmitButton_Clicked", null, EventArgs.Empty);
            // Back on the site visit (the treatment form put it under itself), a sample with its detail.
            form = await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.WaitFor(() => !Ui.Field<bool>(form.BindingContext, "IsBusy"), "the site visit built");
            await Ui.Call(form, "AddSample_Tapped", null, null);
            var sample = await Built(await Ui.Page<SiteVisitInspectionSampleDetail>(), "SPECIES-");
            await Ui.Pick(Input<CustomPicker>(sample, "SPECIES-"), 1);
            Input<CustomEntryField>(sample, "QTY-").Text = "12";
            await Ui.Call(sample, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.Page<SiteVisitMosquitoInspection>();
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            // The inspection, its sample, the treatment with its area, the stock and last the stock's transaction are stored.
            await Ui.WaitUntil(async () => (await Rows("ProductInventoryTransactions")).Count > transactions, "the treatment's transaction");
            var inspection = (await Rows("MosquitoInspection")).MaxBy(r => (long)r.Attributes["OBJECTID"]);
            var treated = (await Rows("Treatment")).Single(r => Links(r, "INSP_ID", inspection));
            Assert.Equal(2.5, treated.Attributes["QTY"]);
            Assert.Equal(stock - 2.5, (await Rows("ProductInventory", bti)).Single().Attributes["QTY"]);
            var transaction = (await Rows("ProductInventoryTransactions")).Single(r => Links(r, "TREAT_ID", treated));
            Assert.Equal((stock, stock - 2.5), ((double)transaction.Attributes["STARTINGBALANCE"], (double)transaction.Attributes["ENDINGBALANCE"]));
            Assert.IsType<Polygon>((await Rows("TreatmentArea")).Single(r => Links(r, "TREAT_ID", treated)).Geometry);
            var stored = (await Rows("InspectionSample")).Single(r => Links(r, "INSP_ID", inspection));
            Assert.Equal(12, (await Rows("InspectionSampleDetail")).Single(r => Links(r, "INSPSAMPLE_ID", stored)).Attributes["QTY"]);
        }

        // J8 -> Activity -> Site Visit: once the visit is stored, the location's form shows the location again.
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

        [Fact]
        public async Task TrapDataAndRodentInspectionsComeBackThroughTheirLocations()
        {
            await PhoneHost.Main;
            foreach (var (activity, layer, name) in new[] { ("Trap Data", AppSetting.Layers.TrapLocation, "Trap 1"), ("Rodent Inspection", AppSetting.Layers.RodentLocation, "Rodent Site 1") })
            {
                var locations = await Drive.Table(layer);
                var location = (ArcGISFeature)(await locations.QueryFeaturesAsync(new QueryParameters { WhereClause = "NAME = '" + name + "'" })).Single();
                async Task<int> Related() => (await locations.QueryRelatedFeaturesAsync(location)).Sum(r => r.Count());
                var before = await Related();
                var form = await Open(activity);
                Assert.IsType<RecordActivityUpdateForm>(form);
                await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
                await Ui.WaitUntil(async () => await Related() > before, "the new record of " + name);
            }
        }

        [Fact]
        public async Task StormDrainTreatmentOpensTheMapInStormDrainMode()
        {
            await PhoneHost.Main;
            await Ui.Call(await RecordActivity(), "RecordActivityItem_Tapped", null, new TappedEventArgs("Storm Drain Treatment"));
            var map = await Ui.Page<WebmapView>();
            // The map page takes the storm drain flag as it appears and asks which treatment to record.
            await Drive.Answer(FieldSeekerMAUI.Constants.AppConstant.RecordActivityStromDrain[0]);
            await Ui.WaitFor(() => ((WebmapViewModel)map.BindingContext).StormDrainFloaterFrameVisibility, "the storm drain floater");
        }

        [Fact]
        public async Task FieldScoutingShowsTheDipButtonsOnTheMap()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "field_scouting_Tapped");
            var map = await Ui.Page<WebmapView>();
            Assert.True(AppSetting.IsfieldSoutingVisible);
            await Ui.WaitFor(() => Ui.All(map).OfType<FieldSeeker.Views.FieldScouting.FieldScouting>().FirstOrDefault(), "the scouting overlay");
        }

        [Fact]
        public async Task BarrierSprayIsOfferedAndStartsARoute()
        {
            await PhoneHost.Main;
            Ui.Tap(await Drive.Dashboard(), "CreateNewLocation");
            var create = await Ui.Page<CreateNewRecords>();
            // The seed holds no route to pick, so the user draws one.
            FieldSeekerHost.PhoneHost.Answers.Enqueue("Draw in Partial Area");
            await Ui.Call(create, "CreateLocationItem_Tapped", null, new TappedEventArgs("Barrier Spray Treatment"));
            var map = await Ui.Page<WebmapView>();
            await Ui.WaitFor(() => WebmapViewModel.GeometryType == "BarrierLine", "the barrier spray choice");
            var sketch = map.FindByName<Esri.ArcGISRuntime.Maui.MapView>("WebMapView").SketchEditor;
            await Ui.WaitFor(() => sketch.CancelCommand.CanExecute(null) && sketch.CreationMode == SketchCreationMode.Polyline, "the route sketch");
        }
    }
}
