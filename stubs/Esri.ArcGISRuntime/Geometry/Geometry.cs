// Stand-in for the map SDK core (Esri.ArcGISRuntime.Geometry): geometry types held as NetTopologySuite geometries.
using Nts = NetTopologySuite.Geometries;

namespace Esri.ArcGISRuntime.Geometry
{
    public enum GeometryType
    {
        Unknown,
        Point,
        Envelope,
        Polyline,
        Polygon,
        Multipoint
    }

    public abstract partial class Geometry
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();
        private readonly Nts.Geometry nts;

        private protected Geometry(Nts.Geometry nts, SpatialReference spatialReference)
        {
            this.nts = nts;
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }

        public abstract GeometryType GeometryType { get; }

        public Envelope Extent
        {
            get
            {
                var e = nts.EnvelopeInternal;
                // An empty geometry has an empty extent (NaN bounds), as the SDK gives, not none.
                return e.IsNull ? new Envelope(double.NaN, double.NaN, double.NaN, double.NaN, SpatialReference) : new Envelope(e.MinX, e.MinY, e.MaxX, e.MaxY, SpatialReference);
            }
        }

        internal Nts.Geometry ToNts() => nts;

        internal static Geometry FromNts(Nts.Geometry g, SpatialReference sr)
        {
            switch (g)
            {
                case Nts.Point p:
                    return new MapPoint(p, sr);
                case Nts.LineString or Nts.MultiLineString:
                    return new Polyline(g, sr);
                case Nts.Polygon or Nts.MultiPolygon:
                    return new Polygon(g, sr);
                case Nts.MultiPoint:
                    return new Multipoint(g, sr);
                default:
                    return g.IsEmpty ? new Multipoint(Factory.CreateMultiPoint(), sr) : throw new NotSupportedException(g.GeometryType);
            }
        }
    }

    public partial class MapPoint : Geometry
    {
        public MapPoint(double x, double y, SpatialReference spatialReference) : base(Factory.CreatePoint(new Nts.Coordinate(x, y)), spatialReference)
        {
        }

        internal MapPoint(Nts.Point p, SpatialReference sr) : base(p, sr)
        {
        }

        /// <summary>
        /// This stub's point holds only X and Y; the SDK point also carries Z and M values.
        /// </summary>
        public double X => ((Nts.Point)ToNts()).X;

        public double Y => ((Nts.Point)ToNts()).Y;

        public override GeometryType GeometryType => GeometryType.Point;
    }

    public partial class Envelope : Geometry
    {
        public Envelope(double xMin, double yMin, double xMax, double yMax, SpatialReference spatialReference)
            : base(double.IsNaN(xMin + yMin + xMax + yMax) ? Factory.CreatePolygon() : Factory.ToGeometry(new Nts.Envelope(xMin, xMax, yMin, yMax)), spatialReference)
        {
            XMin = Math.Min(xMin, xMax);
            YMin = Math.Min(yMin, yMax);
            XMax = Math.Max(xMin, xMax);
            YMax = Math.Max(yMin, yMax);
        }

        public double XMin { get; }

        public double YMin { get; }

        public double XMax { get; }

        public double YMax { get; }

        public override GeometryType GeometryType => GeometryType.Envelope;

        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);
    }

    public abstract partial class Multipart : Geometry
    {
        private protected Multipart(Nts.Geometry nts, SpatialReference sr) : base(nts, sr)
        {
        }
    }

    public partial class Polyline : Multipart
    {
        internal Polyline(Nts.Geometry nts, SpatialReference sr) : base(nts, sr)
        {
        }

        public override GeometryType GeometryType => GeometryType.Polyline;
    }

    public partial class Polygon : Multipart
    {
        internal Polygon(Nts.Geometry nts, SpatialReference sr) : base(nts, sr)
        {
        }

        public override GeometryType GeometryType => GeometryType.Polygon;
    }

    public partial class Multipoint : Geometry
    {
        internal Multipoint(Nts.Geometry nts, SpatialReference sr) : base(nts, sr)
        {
        }

        public override GeometryType GeometryType => GeometryType.Multipoint;
    }

    public partial class SpatialReference : IEquatable<SpatialReference>
    {
        /// <summary>
        /// Any wkid is accepted here, while the SDK rejects a wkid it does not know.
        /// </summary>
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }

        internal bool IsWebMercator => Wkid is 3857 or 102100 or 102113 or 900913;

        public bool Equals(SpatialReference other) => other is not null && other.Wkid == Wkid;

        public override bool Equals(object obj) => Equals(obj as SpatialReference);

        public override int GetHashCode() => Wkid;

        public static bool operator ==(SpatialReference a, SpatialReference b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(SpatialReference a, SpatialReference b) => !(a == b);
    }

    public static partial class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);

        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }
}

namespace Esri.ArcGISRuntime.Geometry.Point
{
    // Only so that an alias naming this namespace resolves; no point type lives here.
    internal static class NamespaceMarker
    {
    }
}

namespace Esri.ArcGISRuntime.Geometry.Offline
{
    internal static class NamespaceMarker
    {
    }
}
