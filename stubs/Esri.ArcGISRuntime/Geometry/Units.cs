// Stand-in for the map SDK core (Esri.ArcGISRuntime.Geometry): linear, angular and area units with their factors.
namespace Esri.ArcGISRuntime.Geometry
{
    public partial class LinearUnit
    {
        internal LinearUnit(double metersPerUnit)
        {
            MetersPerUnit = metersPerUnit;
        }

        internal double MetersPerUnit { get; }
    }

    public partial class AngularUnit
    {
        internal AngularUnit(double radiansPerUnit)
        {
            RadiansPerUnit = radiansPerUnit;
        }

        internal double RadiansPerUnit { get; }
    }

    public partial class AreaUnit
    {
        internal AreaUnit(double squareMetersPerUnit)
        {
            SquareMetersPerUnit = squareMetersPerUnit;
        }

        internal double SquareMetersPerUnit { get; }
    }

    public static partial class LinearUnits
    {
        public static LinearUnit Meters { get; } = new LinearUnit(1);

        public static LinearUnit Kilometers { get; } = new LinearUnit(1000);

        public static LinearUnit Feet { get; } = new LinearUnit(0.3048);

        public static LinearUnit Miles { get; } = new LinearUnit(1609.344);
    }

    public static partial class AngularUnits
    {
        public static AngularUnit Degrees { get; } = new AngularUnit(Math.PI / 180);
    }

    public static partial class AreaUnits
    {
        public static AreaUnit Acres { get; } = new AreaUnit(4046.8564224);
    }

    /// <summary>
    /// Only Geodesic is defined in this stub. The SDK's enum also has other curve types, such as
    /// Loxodrome and GreatElliptic.
    /// </summary>
    public enum GeodeticCurveType
    {
        Geodesic
    }
}
