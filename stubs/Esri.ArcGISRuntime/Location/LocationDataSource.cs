// Stand-in for the map SDK core (Esri.ArcGISRuntime.Location): location sources that report each position the host gives.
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
        // The started sources: as on a phone, each reports the device's positions until it is stopped.
        private static readonly List<SystemLocationDataSource> Started = new();

        // Set by the app host (e.g. from the device's geolocation); gives latitude and longitude in WGS84.
        public static Func<Task<(double lat, double lon)?>> PositionProvider { get; set; }

        // Called by the app host with each new position of the device (latitude and longitude in WGS84).
        public static void ReportPosition(double lat, double lon)
        {
            List<SystemLocationDataSource> sources;
            lock (Started)
            {
                sources = Started.ToList();
            }
            foreach (SystemLocationDataSource source in sources)
            {
                source.Report(lat, lon);
            }
        }

        private void Report(double lat, double lon) => UpdateLocation(new Location(new MapPoint(lon, lat, SpatialReferences.Wgs84)));

        protected override async Task OnStartAsync()
        {
            lock (Started)
            {
                Started.Add(this);
            }
            var position = PositionProvider == null ? null : await PositionProvider();
            if (position != null)
            {
                Report(position.Value.lat, position.Value.lon);
            }
        }

        protected override Task OnStopAsync()
        {
            lock (Started)
            {
                Started.Remove(this);
            }
            return Task.CompletedTask;
        }
    }
}
