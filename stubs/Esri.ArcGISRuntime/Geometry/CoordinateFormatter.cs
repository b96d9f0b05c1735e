// Stand-in for the map SDK core (Esri.ArcGISRuntime.Geometry): latitude/longitude text (DD, DMS) and MGRS by formula on WGS84.
using System.Globalization;

namespace Esri.ArcGISRuntime.Geometry
{
    public enum LatitudeLongitudeFormat
    {
        DecimalDegrees,
        DegreesMinutesSeconds
    }

    public enum MgrsConversionMode
    {
        Automatic
    }

    public static partial class CoordinateFormatter
    {
        public static string ToLatitudeLongitude(MapPoint point, LatitudeLongitudeFormat format, int decimalPlaces)
        {
            var p = (MapPoint)GeometryEngine.Project(point, SpatialReferences.Wgs84);
            return Angle(p.Y, "NS", format, decimalPlaces) + " " + Angle(p.X, "EW", format, decimalPlaces);
        }

        /// <summary>
        /// conversionMode is ignored in this stub, whereas the SDK uses it to choose the MGRS
        /// lettering scheme.
        /// </summary>
        public static string ToMgrs(MapPoint point, MgrsConversionMode conversionMode, int precision, bool addSpaces)
        {
            var p = (MapPoint)GeometryEngine.Project(point, SpatialReferences.Wgs84);
            double lat = p.Y, lon = p.X;
            // Zones come straight from longitude here, with no Norway or Svalbard exceptions as
            // the SDK applies.
            int zone = Math.Min(60, (int)Math.Floor((lon + 180) / 6) + 1);
            const double a = 6378137, f = 1 / 298.257223563, k0 = 0.9996;
            double e2 = f * (2 - f), ep2 = e2 / (1 - e2), phi = lat * Math.PI / 180;
            double n = a / Math.Sqrt(1 - e2 * Math.Sin(phi) * Math.Sin(phi)), t = Math.Tan(phi) * Math.Tan(phi), c = ep2 * Math.Cos(phi) * Math.Cos(phi);
            double A = Math.Cos(phi) * (lon - ((zone - 1) * 6 - 177)) * Math.PI / 180;
            double m = a * ((1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * e2 * e2 * e2 / 256) * phi - (3 * e2 / 8 + 3 * e2 * e2 / 32 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(2 * phi)
                + (15 * e2 * e2 / 256 + 45 * e2 * e2 * e2 / 1024) * Math.Sin(4 * phi) - 35 * e2 * e2 * e2 / 3072 * Math.Sin(6 * phi));
            double easting = k0 * n * (A + (1 - t + c) * Math.Pow(A, 3) / 6 + (5 - 18 * t + t * t + 72 * c - 58 * ep2) * Math.Pow(A, 5) / 120) + 500000;
            double northing = k0 * (m + n * Math.Tan(phi) * (A * A / 2 + (5 - t + 9 * c + 4 * c * c) * Math.Pow(A, 4) / 24
                + (61 - 58 * t + t * t + 600 * c - 330 * ep2) * Math.Pow(A, 6) / 720)) + (lat < 0 ? 10000000 : 0);
            // Latitudes outside the bands are clamped into C or X here, where the SDK switches to
            // the polar UPS zones.
            char band = "CDEFGHJKLMNPQRSTUVWX"[Math.Clamp((int)Math.Floor((lat + 80) / 8), 0, 19)];
            char column = new[] { "ABCDEFGH", "JKLMNPQR", "STUVWXYZ" }[(zone - 1) % 3][(int)Math.Floor(easting / 100000) - 1];
            char row = "ABCDEFGHJKLMNPQRSTUV"[((int)Math.Floor(northing / 100000) + (zone % 2 == 0 ? 5 : 0)) % 20];
            string Digits(double v) => precision <= 0 ? string.Empty : ((int)Math.Floor(v % 100000 / Math.Pow(10, 5 - precision))).ToString(new string('0', precision));
            string sep = addSpaces ? " " : string.Empty;
            return string.Join(sep, new[] { zone + band.ToString(), column.ToString() + row, Digits(easting), Digits(northing) }.Where(s => s.Length > 0));
        }

        private static string Angle(double value, string hemispheres, LatitudeLongitudeFormat format, int decimalPlaces)
        {
            char hemisphere = value < 0 ? hemispheres[1] : hemispheres[0];
            value = Math.Abs(value);
            if (format == LatitudeLongitudeFormat.DecimalDegrees)
            {
                return value.ToString("F" + decimalPlaces, CultureInfo.InvariantCulture) + hemisphere;
            }
            double seconds = Math.Round(value * 3600, decimalPlaces);
            int degrees = (int)(seconds / 3600);
            int minutes = (int)((seconds - degrees * 3600) / 60);
            seconds -= degrees * 3600 + minutes * 60;
            return $"{degrees}°{minutes:00}'{seconds.ToString((decimalPlaces > 0 ? "00." + new string('0', decimalPlaces) : "00"), CultureInfo.InvariantCulture)}\"{hemisphere}";
        }
    }
}
