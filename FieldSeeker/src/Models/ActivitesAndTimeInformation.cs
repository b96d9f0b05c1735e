/*
 * A plain data holder with only auto-properties and no behaviour. It pairs a feature layer and a
 * geometry with string, date and identifier values for one record. It also holds a per-instance
 * list of ServicesRequestInformation items and a static list of the same type that all instances
 * share.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using System.Collections.Generic;

namespace FieldSeeker.Models
{
    public class ActivitesAndTimeInformation
    {
        public string FeaturesType { get; set; }
        public string FeaturesMode { get; set; }
        public string SymbleType { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }
        /// <summary>
        /// The layer and geometry are held as references alongside the plain attribute values, so
        /// one object carries both what to show and where.
        /// </summary>
        public Geometry FeatureGeometry { get; set; }
        public string FIELDTECH { get; set; }
        public string ACTIVITY { get; set; }
        /// <summary>
        /// An unset DateTime property holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime STARTDATETIME { get; set; }
        public DateTime ENDDATETIME { get; set; }
        public Guid LOC_ID { get; set; }
        public string LOCTYPE { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        public string COMMENTS { get; set; }
        public string EXTERNALID { get; set; }
        public string EQUIPTYPE { get; set; }
        public string TIMECARD_ID { get; set; }
        public string ACTIVITY_ID { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public string LOCATIONNAME { get; set; }
        public string ZONE { get; set; }
        public string ZONE2 { get; set; }
        public Guid GlobalID { get; set; }
        public string OBJECTID { get; set; }
        /// <summary>
        /// This list belongs to each instance and is null until a caller assigns it.
        /// </summary>
        public List<ServicesRequestInformation> ServiceRequestFeaturesDataList { get; set; }
        /// <summary>
        /// This list is static, so there is one list for the whole process, and assigning it from
        /// anywhere replaces it for every instance.
        /// </summary>
        public static List<ServicesRequestInformation> ServicesRequestInformationList { get; set; }
    }
}
