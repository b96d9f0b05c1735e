using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.Webmap;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // J6 the main map: opened from the dashboard tile, a tap on a location opens its form.
    [Collection("app")]
    public class MainMapTests
    {
        public MainMapTests(AppHost host) { }

        [Fact]
        public async Task MainMapTileShowsTheWebMapAndATapOnALocationOpensItsForm()
        {
            await PhoneHost.Main;
            Drive.Tap(await Drive.Dashboard(), v => v.AutomationId == "Mainmap_Tapped");
            var page = await Drive.Page<WebmapView>();
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(page).Single();
            Assert.Equal("FieldSeeker", (await Drive.Until(() => mapView.Map)).Item.Title);
            var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
            var ditch = new MapPoint(-81.372, 28.566, SpatialReferences.Wgs84);
            await view.SetViewpointCenterAsync(ditch, 2000);
            view.OnGeoViewTapped(view.LocationToScreen(ditch));
            var form = await Drive.Page<AddNewLocation>();
            Assert.Equal("Lake Ivanhoe Ditch", form.ObjAttributesValueDictionary["NAME"]);
        }

        // J8: a location opened from the map, edited and applied, is changed in its service table and keeps its place on the map.
        [Fact]
        public async Task AnEditedLocationIsStoredInItsTable()
        {
            await PhoneHost.Main;
            var dashboard = await Drive.Dashboard();
            // The dashboard preloads the map; a finger reaches the tile after that page has hooked its map view.
            await Drive.Until(() => typeof(FieldSeeker.Models.AppSetting).Assembly.GetType("FieldSeeker.Models.WebMapModel").GetProperty("WebMapView").GetValue(null));
            Drive.Tap(dashboard, v => v.AutomationId == "Mainmap_Tapped");
            var mapView = Drive.All<Esri.ArcGISRuntime.Maui.MapView>(await Drive.Page<WebmapView>()).Single();
            await Drive.Until(() => mapView.Map);
            await Drive.Until(() => mapView.Map?.OperationalLayers.Count > 0 && mapView.Map.OperationalLayers.All(l => l.LoadStatus == Esri.ArcGISRuntime.LoadStatus.Loaded));
            var view = (Esri.ArcGISRuntime.UI.Controls.MapView)mapView.Handler.PlatformView;
            var urns = new MapPoint(-81.381, 28.552, SpatialReferences.Wgs84);
            await view.SetViewpointCenterAsync(urns, 2000);
            view.OnGeoViewTapped(view.LocationToScreen(urns));
            var form = await Drive.Page<AddNewLocation>();
            Ui.Tap(form, "Edit");
            var comments = "Edited " + Guid.NewGuid().ToString("N")[..6];
            var field = await Ui.WaitFor(() => Ui.All(form).FirstOrDefault(e => e.ClassId?.StartsWith("COMMENTS-") == true), "the COMMENTS field");
            field.GetType().GetProperty("Text").SetValue(field, comments);
            await Ui.Call(form, "ApplyButton_Clicked", null, EventArgs.Empty);
            var table = await Drive.Table(FieldSeeker.Models.AppSetting.Layers.PointLocation);
            await Ui.WaitUntil(async () => (await table.QueryFeaturesAsync(new Esri.ArcGISRuntime.Data.QueryParameters { WhereClause = "COMMENTS = '" + comments + "'", Geometry = urns })).Any(), "the edited location at its place");
        }
    }
}
