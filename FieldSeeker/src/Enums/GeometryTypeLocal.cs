/*
 * Geometry kinds numbered 1 to 3, so the default 0 names none.
 */
namespace FieldSeeker.Enums
{
    public enum GeometryTypeLocal
    {      
        Point = 1,
        Line = 2,
        Polygon = 3
    }
}
