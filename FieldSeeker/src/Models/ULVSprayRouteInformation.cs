/*
 * Holds one ULV spray route's attributes together with the map layer, geometry and ArcGIS feature
 * it came from, plus a list of UlVSprayInformation records attached to it.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Models
{
    public class ULVSprayRouteInformation
    {
        public string FeaturesType { get; set; }
        public string FeaturesMode { get; set; }
        public string SymbleType { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }
        public Esri.ArcGISRuntime.Geometry.Geometry FeatureGeometry { get; set; }
        public string Title { get; set; }
        public string COMMENTS { get; set; }
        public Guid GlobalID { get; set; }
        public int OBJECTID { get; set; }
        public DateTime created_date { get; set; }
        public string created_user { get; set; }
        public DateTime last_edited_date { get; set; }
        public string last_edited_user { get; set; }
        /// <summary>
        /// SCHEDULED is stored as an int, separate from SCHEDULEDDATE; nothing in this class links
        /// the two values.
        /// </summary>
        public int SCHEDULED { get; set; }
        public DateTime SCHEDULEDDATE { get; set; }
        public double ACRES { get; set; }
        public string NAME { get; set; }
        public string ZONE { get; set; }
        public string ZONE2 { get; set; }
        /// <summary>
        /// Attached UlVSprayInformation records; the list is null until a caller assigns one.
        /// </summary>
        public List<UlVSprayInformation> UlVSprayInformationList { get; set; }
        /// <summary>
        /// The source feature itself, kept alongside SelectedFeatureLayer and FeatureGeometry so a
        /// caller can reach all three from one object.
        /// </summary>
        public ArcGISFeature SelectedArcGISFeature { get; set; }
    }
}
