/*
 * Holds one spray record's attributes, including treatment and session Guids, area and length
 * values, and its layer and geometry, and it can nest further records of the same type.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Models
{
    public class UlVSprayInformation
    {
        public string FeaturesType { get; set; }
        public string FeaturesMode { get; set; }
        public string SymbleType { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }
        public Esri.ArcGISRuntime.Geometry.Geometry FeatureGeometry { get; set; }
        public string Title { get; set; }
        public Guid TREAT_ID { get; set; }
        public Guid SESSION_ID { get; set; }
        public DateTime TREATDATE { get; set; }
        public string COMMENTS { get; set; }
        public Guid GlobalID { get; set; }
        public int OBJECTID { get; set; }
        public DateTime CreationDate { get; set; }
        public string Creator { get; set; }
        public DateTime EditDate { get; set; }
        public string Editor { get; set; }
        /// <summary>
        /// Shape__Area and Shape__Length are plain doubles with their names kept exactly as
        /// written, double underscore included.
        /// </summary>
        public double Shape__Area { get; set; }
        public double Shape__Length { get; set; }
        public string Name { get; set; }
        public string Zone { get; set; }

        /// <summary>
        /// A list of the same type, so records can nest to any depth. It is null until a caller
        /// assigns it.
        /// </summary>
        public List<UlVSprayInformation> UlVSprayInformationList { get; set; }
    }
}
