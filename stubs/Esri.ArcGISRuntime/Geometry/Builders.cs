// Stand-in for the map SDK core (Esri.ArcGISRuntime.Geometry): polyline and polygon builders over NetTopologySuite.
using Nts = NetTopologySuite.Geometries;

namespace Esri.ArcGISRuntime.Geometry
{
    // The vertices and spatial reference that both builders collect.
    public abstract partial class MultipartBuilder
    {
        protected readonly List<Nts.Coordinate> points = new List<Nts.Coordinate>();

        protected MultipartBuilder(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }

        public void AddPoints(IEnumerable<MapPoint> points)
        {
            // Only X and Y are copied from each point, while the SDK builder can also keep Z and M
            // values.
            this.points.AddRange(points.Select(p => new Nts.Coordinate(p.X, p.Y)));
        }
    }

    public partial class PolylineBuilder : MultipartBuilder
    {
        public PolylineBuilder(SpatialReference spatialReference)
            : base(spatialReference)
        {
        }

        public Polyline ToGeometry()
        {
            var c = points.ToList();
            if (c.Count == 1)
            {
                c.Add(c[0]);
            }
            return new Polyline(Geometry.Factory.CreateLineString(c.ToArray()), SpatialReference);
        }
    }

    public partial class PolygonBuilder : MultipartBuilder
    {
        public PolygonBuilder(SpatialReference spatialReference)
            : base(spatialReference)
        {
        }

        public Polygon ToGeometry()
        {
            if (points.Count == 0)
            {
                return new Polygon(Geometry.Factory.CreatePolygon(), SpatialReference);
            }
            var c = points.ToList();
            while (c.Count < 3)
            {
                c.Add(c[^1]);
            }
            if (!c[0].Equals2D(c[^1]))
            {
                c.Add(c[0]);
            }
            return new Polygon(Geometry.Factory.CreatePolygon(c.ToArray()), SpatialReference);
        }
    }
}
