using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Symbology;
using Esri.ArcGISRuntime.UI;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One field-scouting dip (larvae found, none or dry) at a GPS point; the static lists hold the session's dips.
    /// </summary>
    public class FieldScoutingIdentity
    {
        public static List<FieldScoutingIdentity> FieldScoutingList { get; set; } = new List<FieldScoutingIdentity>();
        public static List<List<FinalFieldScoting>> FinalNearByFieldScoutingDipsList { get; set; }
        public static int NumberOfOutAreaDips { get; set; }
        public static bool IsNearByPolygonsLoaded { get; set; }
        public MapPoint Point { get; set; }
        public Graphic GRAPHIC { get; set; }
        public SimpleMarkerSymbol MarkerSymology { get; set; }
        public int larvaeIdentifier { get; set; }
        public bool Flag { get; set; }
        public DateTime TimeStampLocal { get; set; }
        public DateTime TimeStampGlobal { get; set; }
    }

    /// <summary>
    /// A dip matched to the polygon it fell in.
    /// </summary>
    public class FinalFieldScoting
    {
        public PolygonsByGPSInfo FinalPolygonsByGPSInfo { get; set; }
        public FieldScoutingIdentity FinalFieldScoutingIdentity { get; set; }
    }

    /// <summary>
    /// A site visit saved from the scouting summary for one polygon.
    /// </summary>
    public class FieldScoutingSiteVisit
    {
        public static List<FieldScoutingSiteVisit> FieldScoutingSiteVisitList { get; set; } = new List<FieldScoutingSiteVisit>();
        public Dictionary<string, object> FieilsScoutingPolygonAttributes { get; set; }
        public string SiteVisitPolygonObjectID { get; set; }
        public Guid? SiteVisitGUID { get; set; }
        public string SiteVisitObjectID { get; set; }
    }
}
