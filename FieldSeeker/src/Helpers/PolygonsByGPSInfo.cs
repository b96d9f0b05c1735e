using System;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Geometry;
namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Groups one polygon feature's geometry, attributes keyed by field name, display name, object
    /// ID and global ID.
    /// </summary>
    public class PolygonsByGPSInfo
    {
        public Geometry PolygonGeomtry { get; set; }

        public Dictionary<string, object> PolygonFieldsAttributes { get; set; }

        public string PolygonName { get; set; }

        /// <summary>
        /// Object ID of feature
        /// </summary>
        public int ObjectID { get; set; }

        /// <summary>
        /// Global ID of feature
        /// </summary>
        public Guid GlobalID { get; set; }
    }
}
