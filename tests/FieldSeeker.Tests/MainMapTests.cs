using Esri.ArcGISRuntime.Geometry;
using FieldSeeker.Views.AddLocation;
using FieldSeeker.Views.Webmap;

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
    }
}
