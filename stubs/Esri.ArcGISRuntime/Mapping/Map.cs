// Stand-in for the map SDK core (Esri.ArcGISRuntime.Mapping): maps, scenes, basemaps and viewpoints hold their state; nothing is drawn.
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.Mapping
{
    public enum ViewpointType { CenterAndScale, BoundingGeometry }

    public partial class Map
    {
        public Map() { }

        public Basemap Basemap { get; set; }
        public LayerCollection OperationalLayers { get; } = new LayerCollection();
        public IList<FeatureTable> Tables { get; } = new List<FeatureTable>();
        /// <summary>
        /// This gives only the operational layers, unlike the SDK, where basemap layers are
        /// included too.
        /// </summary>
        public IReadOnlyList<Layer> AllLayers => OperationalLayers.ToList();
        public Viewpoint InitialViewpoint { get; set; }
        /// <summary>
        /// A new map reports Web Mercator here from the start. In the SDK the spatial reference
        /// stays null until the map takes it from its basemap or first layer.
        /// </summary>
        public SpatialReference SpatialReference { get; internal set; } = SpatialReferences.WebMercator;
    }

    public partial class Basemap
    {
        public Basemap() { }

        public Basemap(Portal.Item item)
        {
            Item = item;
        }

        public Portal.Item Item { get; set; }
    }

    public partial class Scene { }

    public partial class Viewpoint
    {
        public Viewpoint(Geometry.Geometry targetGeometry)
        {
            TargetGeometry = targetGeometry;
        }

        public Viewpoint(Geometry.Geometry targetGeometry, double rotation)
        {
            TargetGeometry = targetGeometry;
            Rotation = rotation;
        }

        public Viewpoint(MapPoint center, double scale, double rotation = 0)
        {
            TargetGeometry = center;
            TargetScale = scale;
            Rotation = rotation;
        }

        public Geometry.Geometry TargetGeometry { get; }
        public double TargetScale { get; } = double.NaN;
        public double Rotation { get; }
        public ViewpointType ViewpointType => TargetGeometry is MapPoint && !double.IsNaN(TargetScale) ? ViewpointType.CenterAndScale : ViewpointType.BoundingGeometry;
    }

    public partial class Bookmark
    {
        public Bookmark(string name, Viewpoint viewpoint)
        {
            Name = name;
            Viewpoint = viewpoint;
        }

        public string Name { get; }
        public Viewpoint Viewpoint { get; }
    }

    public partial class Camera
    {
        public Camera(double latitude, double longitude, double altitude, double heading, double pitch, double roll)
        {
            Location = new MapPoint(longitude, latitude, SpatialReferences.Wgs84);
            Altitude = altitude;
            Heading = heading;
            Pitch = pitch;
            Roll = roll;
        }

        public MapPoint Location { get; }
        public double Altitude { get; }
        public double Heading { get; }
        public double Pitch { get; }
        public double Roll { get; }
    }
}
