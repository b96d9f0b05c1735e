// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI): the location display reports the positions its data source gives; nothing is drawn.
using Esri.ArcGISRuntime.Location;
using DeviceLocation = Esri.ArcGISRuntime.Location.Location;

namespace Esri.ArcGISRuntime.UI
{
    public partial class LocationDisplay
    {
        private bool _isEnabled;

        internal Controls.MapView View { get; set; }

        public event EventHandler<DeviceLocation> LocationChanged;

        public LocationDataSource DataSource { get; } = new SystemLocationDataSource();
        public DeviceLocation Location { get; private set; }
        public LocationDisplayAutoPanMode AutoPanMode { get; set; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                {
                    return;
                }
                _isEnabled = value;
                if (value)
                {
                    DataSource.LocationChanged += OnLocationChanged;
                    _ = DataSource.StartAsync();
                }
                else
                {
                    DataSource.LocationChanged -= OnLocationChanged;
                    _ = DataSource.StopAsync();
                }
            }
        }

        private void OnLocationChanged(object sender, DeviceLocation location)
        {
            Location = location;
            // Any mode other than Off centres the view on every update here; in ArcGIS Runtime,
            // Recenter pans only when the location leaves the wander extent.
            if (AutoPanMode != LocationDisplayAutoPanMode.Off && View != null && location?.Position != null)
            {
                _ = View.SetViewpointCenterAsync(location.Position);
            }
            LocationChanged?.Invoke(this, location);
        }
    }
}
