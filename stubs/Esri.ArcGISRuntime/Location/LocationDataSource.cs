// Stand-in for the map SDK core (Esri.ArcGISRuntime.Location): location sources that report the position the host gives.
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.Location
{
    public partial class Location
    {
        public Location(MapPoint position)
        {
            Position = position;
        }

        public MapPoint Position { get; }
    }

    public abstract partial class LocationDataSource
    {
        public event EventHandler<Location> LocationChanged;

        public bool IsStarted { get; private set; }

        public async Task StartAsync()
        {
            await OnStartAsync();
            IsStarted = true;
        }

        public async Task StopAsync()
        {
            await OnStopAsync();
            IsStarted = false;
        }

        protected abstract Task OnStartAsync();

        protected virtual Task OnStopAsync() => Task.CompletedTask;

        protected void UpdateLocation(Location location) => LocationChanged?.Invoke(this, location);
    }

    public partial class SystemLocationDataSource : LocationDataSource
    {
        // Set by the app host (e.g. from the device's geolocation); gives latitude and longitude in WGS84.
        public static Func<Task<(double lat, double lon)?>> PositionProvider { get; set; }

        protected override async Task OnStartAsync()
        {
            var position = PositionProvider == null ? null : await PositionProvider();
            if (position != null)
            {
                UpdateLocation(new Location(new MapPoint(position.Value.lon, position.Value.lat, SpatialReferences.Wgs84)));
            }
        }
    }
}
