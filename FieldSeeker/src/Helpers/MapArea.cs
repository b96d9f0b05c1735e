using Esri.ArcGISRuntime.Geometry;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// A zone or offline map area; MapAreaList holds the zones of the open map.
    /// </summary>
    public class MapArea
    {
        public static List<MapArea> MapAreaList { get; set; } = new List<MapArea>();
        public string AreaName { get; set; }
        public int ObjectID { get; set; }
        public Geometry AreaGeom { get; set; }
        public DateTime LastUpdate { get; set; }
        public string itemid { get; set; }
    }
}
