/*
 * Plain record for one site in a visit activity listing, holding copied attribute values, display
 * text and image fields, and the site geometry.
 */
using Esri.ArcGISRuntime.Geometry;

using System.Collections.Generic;

namespace FieldSeeker.Models
{
    public class SiteVisitActivityList
    {
        public int OBJECTID { get; set; }
        public string Address { get; set; }
        public string Type { get; set; }
        public string Image { get; set; }
        public string ImagePath { get; set; }
        public string NAME { get; set; }
        public string ZONE { get; set; }
        public string ZONE2 { get; set; }
        public string HABITAT { get; set; }
        public int ACTIVE { get; set; }
        public string DESCRIPTION { get; set; }

        public Geometry SiteVisitGeometry { get; set; }

        public Guid GlobalID { get; set; }

        /// <summary>
        /// Static and without initializer: one app-wide list that is null until assigned.
        /// </summary>
        public static List<SiteVisitActivityList> SitiVisitAllList { get; set; }
    }
}
