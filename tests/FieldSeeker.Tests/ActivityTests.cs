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

        // The finger on the map: no platform draws it here, so the tap goes to the sketch as the map view hands it on (in the map's spatial reference).
        static void TapMap(WebmapView map, double x, double y)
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
            await Ui.WaitUntil(async () => (await Rows(AppSetting.Layers.PointLocation, "NAME = '" + name + "' AND ZONE = 'Zone 1'")).Count == 1, "the new location in its zone");
        }

        [Fact]
        public async Task ASiteVisitInspectionIsStored()
        {
            await PhoneHost.Main;
            var before = (await Rows("MosquitoInspection")).Count;
            var form = await Open("Site Visit");
            Assert.IsType<SiteVisitMosquitoInspection>(form);
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => (await Rows("MosquitoInspection")).Count > before, "a new inspection");
        }

        [Fact]
        public async Task AQaInspectionIsStored()
        {
            await PhoneHost.Main;
            var before = (await Rows("QAMosquitoInspection")).Count;
            var form = await Open("QA Activity");
            Assert.IsType<QAMosquitoInspection>(form);
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => (await Rows("QAMosquitoInspection")).Count > before, "a new QA inspection");
        }

        [Fact]
        public async Task TrapDataComesBackThroughTheTrapsRelationship()
        {
            await PhoneHost.Main;
            var traps = await Drive.Table(AppSetting.Layers.TrapLocation);
            var trap = (ArcGISFeature)(await traps.QueryFeaturesAsync(new QueryParameters { WhereClause = "NAME = 'Trap 1'" })).Single();
            async Task<int> Related() => (await traps.QueryRelatedFeaturesAsync(trap)).Sum(r => r.Count());
            var before = await Related();
            var form = await Open("Trap Data");
            Assert.IsType<RecordActivityUpdateForm>(form);
            await Ui.Call(form, "SubmitButton_Clicked", null, EventArgs.Empty);
            await Ui.WaitUntil(async () => await Related() > before, "the trap's new record");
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
