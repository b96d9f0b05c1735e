// Stand-in for the map SDK core (Esri.ArcGISRuntime.Geometry): planar work by NetTopologySuite, WGS84/Web Mercator and geodetic measures by formula (sphere).
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.Operation.Distance;
using Nts = NetTopologySuite.Geometries;

namespace Esri.ArcGISRuntime.Geometry
{
    public partial class ProximityResult
    {
        internal ProximityResult(MapPoint coordinate, double distance)
        {
            Coordinate = coordinate;
            Distance = distance;
        }

        public MapPoint Coordinate { get; }

        public double Distance { get; }
    }

    public partial class GeodeticDistanceResult
    {
        internal GeodeticDistanceResult(double distance)
        {
            Distance = distance;
        }

        public double Distance { get; }
    }

    public static partial class GeometryEngine
    {
        private const double EarthRadius = 6371008.8;
        private const double MercatorRadius = 6378137;

        public static Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            var from = geometry.SpatialReference;
            if (from == null || outputSpatialReference == null || from == outputSpatialReference || (from.IsWebMercator && outputSpatialReference.IsWebMercator))
            {
                return geometry;
            }
            Func<double, double, (double, double)> f;
            if (from.Wkid == 4326 && outputSpatialReference.IsWebMercator)
            {
                f = (x, y) => (MercatorRadius * Rad(x), MercatorRadius * Math.Log(Math.Tan(Math.PI / 4 + Rad(y) / 2)));
            }
            else if (from.IsWebMercator && outputSpatialReference.Wkid == 4326)
            {
                f = (x, y) => (Deg(x / MercatorRadius), Deg(2 * Math.Atan(Math.Exp(y / MercatorRadius)) - Math.PI / 2));
            }
            else
            {
                // Any pair other than WGS84 and Web Mercator throws here, while the SDK projects
                // between the many spatial references it supports.
                throw new NotSupportedException($"Projection {from.Wkid} -> {outputSpatialReference.Wkid}");
            }
            var result = Geometry.FromNts(Transform(geometry.ToNts(), f), outputSpatialReference);
            return geometry is Envelope ? result.Extent : result;
        }

        public static Geometry Boundary(Geometry geometry) => Geometry.FromNts(geometry.ToNts().Boundary, geometry.SpatialReference);

        public static bool Contains(Geometry geometry1, Geometry geometry2) => geometry1.ToNts().Contains(Like(geometry1, geometry2));

        public static bool Intersects(Geometry geometry1, Geometry geometry2) => geometry1.ToNts().Intersects(Like(geometry1, geometry2));

        public static Geometry Union(Geometry geometry1, Geometry geometry2) => Geometry.FromNts(geometry1.ToNts().Union(Like(geometry1, geometry2)), geometry1.SpatialReference);

        public static double Distance(Geometry geometry1, Geometry geometry2) => geometry1.ToNts().Distance(Like(geometry1, geometry2));

        public static ProximityResult NearestCoordinate(Geometry geometry, MapPoint inputPoint)
        {
            var p = Like(geometry, inputPoint);
            var c = DistanceOp.NearestPoints(geometry.ToNts(), p)[0];
            return new ProximityResult(new MapPoint(c.X, c.Y, geometry.SpatialReference), c.Distance(p.Coordinate));
        }

        // The second geometry in the first one's spatial reference, so that two geometries compare on one plane.
        private static Nts.Geometry Like(Geometry geometry1, Geometry geometry2) => Project(geometry2, geometry1.SpatialReference).ToNts();

        /// <summary>
        /// azimuthUnit and curveType are ignored, and the result is a great-circle distance on a
        /// sphere, while the SDK measures along the chosen curve on the ellipsoid and also returns
        /// azimuths.
        /// </summary>
        public static GeodeticDistanceResult DistanceGeodetic(MapPoint point1, MapPoint point2, LinearUnit distanceUnit, AngularUnit azimuthUnit, GeodeticCurveType curveType)
        {
            var a = (MapPoint)Project(point1, SpatialReferences.Wgs84);
            var b = (MapPoint)Project(point2, SpatialReferences.Wgs84);
            return new GeodeticDistanceResult(Haversine(a.X, a.Y, b.X, b.Y) / distanceUnit.MetersPerUnit);
        }

        /// <summary>
        /// curveType is ignored here, and the length sums great-circle legs on a sphere rather than
        /// the SDK's ellipsoidal curves.
        /// </summary>
        public static double LengthGeodetic(Geometry geometry, LinearUnit lengthUnit = null, GeodeticCurveType curveType = GeodeticCurveType.Geodesic)
        {
            double meters = 0;
            foreach (Nts.LineString line in LinearComponentExtracter.GetLines(Project(geometry, SpatialReferences.Wgs84).ToNts()))
            {
                var c = line.Coordinates;
                for (int i = 1; i < c.Length; i++)
                {
                    meters += Haversine(c[i - 1].X, c[i - 1].Y, c[i].X, c[i].Y);
                }
            }
            return meters / (lengthUnit?.MetersPerUnit ?? 1);
        }

        /// <summary>
        /// curveType is ignored here, and rings are measured on a sphere rather than on the
        /// ellipsoid as in the SDK.
        /// </summary>
        public static double AreaGeodetic(Geometry geometry, AreaUnit areaUnit = null, GeodeticCurveType curveType = GeodeticCurveType.Geodesic)
        {
            var g = Project(geometry, SpatialReferences.Wgs84).ToNts();
            double area = 0;
            for (int i = 0; i < g.NumGeometries; i++)
            {
                if (g.GetGeometryN(i) is Nts.Polygon p)
                {
                    area += RingArea(p.ExteriorRing) - p.InteriorRings.Sum(RingArea);
                }
            }
            return area / (areaUnit?.SquareMetersPerUnit ?? 1);
        }

        /// <summary>
        /// maxDeviation and curveType are ignored here, while the SDK uses them to shape the
        /// buffer's curved edge.
        /// </summary>
        public static Polygon BufferGeodetic(Geometry geometry, double distance, LinearUnit distanceUnit, double maxDeviation = double.NaN, GeodeticCurveType curveType = GeodeticCurveType.Geodesic)
        {
            // Buffers in a local equidistant plane around the centre, which holds well for a crew's distances.
            var g = Project(geometry, SpatialReferences.Wgs84).ToNts();
            var o = g.Centroid.Coordinate;
            double k = EarthRadius * Math.Cos(Rad(o.Y));
            var local = Transform(g, (x, y) => (Rad(x - o.X) * k, Rad(y - o.Y) * EarthRadius));
            var back = Transform(local.Buffer(distance * distanceUnit.MetersPerUnit), (x, y) => (o.X + Deg(x / k), o.Y + Deg(y / EarthRadius)));
            return (Polygon)Project(new Polygon(back, SpatialReferences.Wgs84), geometry.SpatialReference);
        }

        private static double Rad(double degrees) => degrees * Math.PI / 180;

        private static double Deg(double radians) => radians * 180 / Math.PI;

        private static double Haversine(double lon1, double lat1, double lon2, double lat2)
        {
            double s1 = Math.Sin(Rad(lat2 - lat1) / 2), s2 = Math.Sin(Rad(lon2 - lon1) / 2);
            double a = s1 * s1 + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * s2 * s2;
            return 2 * EarthRadius * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static double RingArea(Nts.LineString ring)
        {
            var c = ring.Coordinates;
            double s = 0;
            for (int i = 1; i < c.Length; i++)
            {
                s += Rad(c[i].X - c[i - 1].X) * (2 + Math.Sin(Rad(c[i - 1].Y)) + Math.Sin(Rad(c[i].Y)));
            }
            return Math.Abs(s * EarthRadius * EarthRadius / 2);
        }

        internal static Nts.Geometry Transform(Nts.Geometry g, Func<double, double, (double, double)> f)
        {
            var copy = g.Copy();
            copy.Apply(new XYFilter(f));
            copy.GeometryChanged();
            return copy;
        }

        private sealed class XYFilter : Nts.ICoordinateSequenceFilter
        {
            private readonly Func<double, double, (double, double)> f;

            public XYFilter(Func<double, double, (double, double)> f)
            {
                this.f = f;
            }

            public bool Done => false;

            public bool GeometryChanged => true;

            public void Filter(Nts.CoordinateSequence seq, int i)
            {
                var (x, y) = f(seq.GetX(i), seq.GetY(i));
                seq.SetX(i, x);
                seq.SetY(i, y);
            }
        }
    }
}
