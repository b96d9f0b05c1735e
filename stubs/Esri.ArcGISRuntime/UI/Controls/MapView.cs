// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI.Controls): a headless map view; screen points map linearly through the current viewpoint; nothing is drawn.
using System.Drawing;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace Esri.ArcGISRuntime.UI.Controls
{
    public partial class MapView : GeoView
    {
        // Map units per inch of screen for the scale: 96 device-independent pixels per inch, 0.0254 m per inch.
        private const double PixelsPerMeter = 96 / 0.0254;
        private Map _map;

        public MapView()
        {
            LocationDisplay = new LocationDisplay { View = this };
        }

        public Map Map
        {
            get => _map;
            set
            {
                _map = value;
                if (CurrentViewpoint == null && value?.InitialViewpoint != null)
                {
                    SetViewpoint(value.InitialViewpoint);
                }
                OnSpatialReferenceChanged();
            }
        }

        public WrapAroundMode WrapAroundMode { get; set; }
        public SketchEditor SketchEditor { get; set; }
        public Editing.GeometryEditor GeometryEditor { get; set; }
        public BackgroundGrid BackgroundGrid { get; set; }
        public Grid Grid { get; set; }
        public MapViewInteractionOptions InteractionOptions { get; set; }
        public LocationDisplay LocationDisplay { get; }
        public override SpatialReference SpatialReference => Map?.SpatialReference;
        public double MapRotation => CurrentViewpoint?.Rotation ?? 0;
        public double UnitsPerPixel => PixelSize;
        public double MapScale => UnitsPerPixel * PixelsPerMeter * (SpatialReference?.Wkid == 4326 ? 111320 : 1);
        public Polygon VisibleArea
        {
            get
            {
                // Map rotation is not applied here, so the polygon is always the axis-aligned
                // extent; ArcGIS Runtime rotates the visible area with the map.
                var e = Extent;
                var builder = new PolygonBuilder(e.SpatialReference);
                builder.AddPoints(new List<MapPoint> { new MapPoint(e.XMin, e.YMin, e.SpatialReference), new MapPoint(e.XMin, e.YMax, e.SpatialReference), new MapPoint(e.XMax, e.YMax, e.SpatialReference), new MapPoint(e.XMax, e.YMin, e.SpatialReference) });
                return builder.ToGeometry();
            }
        }

        // The area the view shows: the last viewpoint set, fitted to the view's size, in the map's spatial reference.
        private Envelope Extent
        {
            get
            {
                var sr = SpatialReference ?? SpatialReferences.WebMercator;
                var target = CurrentViewpoint?.TargetGeometry;
                if (target != null && target.SpatialReference != null && sr.Wkid != target.SpatialReference.Wkid)
                {
                    target = GeometryEngine.Project(target, sr);
                }
                double cx, cy, size;
                if (target is MapPoint center && CurrentViewpoint.ViewpointType == ViewpointType.CenterAndScale)
                {
                    cx = center.X;
                    cy = center.Y;
                    size = CurrentViewpoint.TargetScale / PixelsPerMeter / (sr.Wkid == 4326 ? 111320 : 1);
                }
                else
                {
                    var e = target?.Extent ?? (sr.Wkid == 4326 ? new Envelope(-180, -90, 180, 90, sr) : new Envelope(-20037508.34, -20037508.34, 20037508.34, 20037508.34, sr));
                    cx = (e.XMin + e.XMax) / 2;
                    cy = (e.YMin + e.YMax) / 2;
                    size = Math.Max((e.XMax - e.XMin) / ViewWidth, (e.YMax - e.YMin) / ViewHeight);
                }
                size = size > 0 ? size : 1 / PixelsPerMeter;
                return new Envelope(cx - size * ViewWidth / 2, cy - size * ViewHeight / 2, cx + size * ViewWidth / 2, cy + size * ViewHeight / 2, sr);
            }
        }

        private protected override double PixelSize => (Extent.XMax - Extent.XMin) / ViewWidth;

        private protected override IEnumerable<Layer> Layers => Map?.OperationalLayers.Reverse() ?? Enumerable.Empty<Layer>();

        private protected override MapPoint ScreenToMapPoint(PointF screenPoint) => ScreenToLocation(screenPoint);

        private protected override void OnTapping(MapPoint location) => SketchEditor?.AddVertex(location);

        public override Viewpoint GetCurrentViewpoint(ViewpointType viewpointType)
        {
            var e = Extent;
            return viewpointType == ViewpointType.BoundingGeometry ? new Viewpoint(e, MapRotation) : new Viewpoint(e.GetCenter(), MapScale, MapRotation);
        }

        public MapPoint ScreenToLocation(PointF screenPoint)
        {
            var e = Extent;
            return new MapPoint(e.XMin + screenPoint.X / ViewWidth * (e.XMax - e.XMin), e.YMax - screenPoint.Y / ViewHeight * (e.YMax - e.YMin), e.SpatialReference);
        }

        public PointF LocationToScreen(MapPoint location)
        {
            var e = Extent;
            if (location.SpatialReference != null && location.SpatialReference.Wkid != e.SpatialReference.Wkid)
            {
                location = (MapPoint)GeometryEngine.Project(location, e.SpatialReference);
            }
            return new PointF((float)((location.X - e.XMin) / (e.XMax - e.XMin) * ViewWidth), (float)((e.YMax - location.Y) / (e.YMax - e.YMin) * ViewHeight));
        }

        /// <summary>
        /// The duration and animation curve are ignored here, so the viewpoint changes at once;
        /// ArcGIS Runtime animates the change over the given duration.
        /// </summary>
        public Task<bool> SetViewpointAsync(Viewpoint viewpoint, TimeSpan duration, AnimationCurve animationCurve) => SetViewpointAsync(viewpoint);

        public Task<bool> SetViewpointCenterAsync(MapPoint center) => SetViewpointAsync(new Viewpoint(center, MapScale, MapRotation));

        public Task<bool> SetViewpointCenterAsync(double latitude, double longitude) => SetViewpointCenterAsync(new MapPoint(longitude, latitude, SpatialReferences.Wgs84));

        public Task<bool> SetViewpointCenterAsync(MapPoint center, double scale) => SetViewpointAsync(new Viewpoint(center, scale, MapRotation));

        public Task<bool> SetViewpointCenterAsync(double latitude, double longitude, double scale) => SetViewpointCenterAsync(new MapPoint(longitude, latitude, SpatialReferences.Wgs84), scale);

        public Task<bool> SetViewpointScaleAsync(double scale) => SetViewpointAsync(new Viewpoint(Extent.GetCenter(), scale, MapRotation));

        public Task<bool> SetViewpointRotationAsync(double rotation) => SetViewpointAsync(new Viewpoint(Extent.GetCenter(), MapScale, rotation));

        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry) => SetViewpointAsync(new Viewpoint(boundingGeometry, MapRotation));

        /// <summary>
        /// The padding is ignored here; ArcGIS Runtime keeps that many device-independent pixels
        /// between the geometry and the edge of the view.
        /// </summary>
        public Task<bool> SetViewpointGeometryAsync(Geometry.Geometry boundingGeometry, double padding) => SetViewpointGeometryAsync(boundingGeometry);
    }
}
