/*
 * Carries one point location feature. It records how it was picked: mode, latitude and longitude,
 * type, geometry, a zone message and the owning layer. It also holds its attribute values as plain
 * properties, the ArcGIS feature itself, image streams and site visit values. A static list holds
 * a shared set of these records.
 */
using System;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
namespace FieldSeeker.Models
{
    public class PointLocationFeaturesInformation
    {
        public string FeaturesMode { get; set; }
        /// <summary>
        /// Latitude, Longitude and FeatureGeometry are independent, so setting one leaves the
        /// others unchanged.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string FeaturesType { get; set; }
        public Geometry FeatureGeometry { get; set; }
        public string ZoneMessage { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }

        public int OBJECTID { get; set; }
        public string NAME { get; set; }
        public string ZONE { get; set; }
        public string HABITAT { get; set; }
        public string PRIORITY { get; set; }
        public string USETYPE { get; set; }
        public int ACTIVE { get; set; }
        public string DESCRIPTION { get; set; }
        public string ACCESSDESC { get; set; }
        public string COMMENTS { get; set; }
        /// <summary>
        /// Unset dates read as DateTime.MinValue, since DateTime is not nullable.
        /// </summary>
        public DateTime  CREATEDATE { get; set; }
        public string CREATEDBY { get; set; }
        public DateTime  LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public string NEXTACTTYPE { get; set; }
        public string SYMBOLOGY { get; set; }
        public string EXTERNALID { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        /// <summary>
        /// Unlike the two dates that follow, this one is a string and holds whatever text the
        /// caller formats.
        /// </summary>
        public string NEXTACTIONDATESCHEDULED { get; set; }
        public DateTime NEXTACTIONDATESVCREQ { get; set; }
        public DateTime NEXTACTIONDATEUSERSEL { get; set; }
        public int LARVINSPECTINTERVAL { get; set; }
        public string ZONE2 { get; set; }
        public int LOCATIONNUMBER { get; set; }
        public Guid GlobalID { get; set; }

        public ArcGISFeature SelectedArcGISFeature { get; set; }
        /// <summary>
        /// Both image holders start null and are independent, so filling the list leaves the
        /// string-keyed dictionary empty, and the reverse.
        /// </summary>
        public List<System.IO.MemoryStream> ImageStreamList { get; set; }
        /// <summary>
        /// Static with no initializer, so it is null until assigned; adding to it or reading Count
        /// before then throws.
        /// </summary>
        public static List<PointLocationFeaturesInformation> PointLocationFeaturesDataList { get; set; }
        public Dictionary<string, System.IO.MemoryStream> ImageMemoryStreamList { get; set; }
        /// <summary>
        /// Keyed by string with object values, so callers must cast each value to its actual type
        /// when reading it.
        /// </summary>
        public Dictionary<string, object> SiteVisitValueDictionary { get; set; }
    }
}
