/*
 * Carries one storm drain record for display and editing: category, online or offline mode and
 * symbol choice as strings, position both as latitude and longitude and as geometry, treatment
 * dates and last action, and the source layer and feature. The properties are plain and
 * independent, so nothing here keeps coordinates, geometry and feature in step.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Models
{
    public class StormDrainInformation
    {
        /// <summary>
        /// <br>Type of Features</br>
        /// <br>GarageDrain</br>
        /// <br>TreatmentSite</br>
        /// </summary>
        public string FeaturesType { get; set; }

        /// <summary>
        /// <br>Online or Offline</br>
        /// <br>ONLINE</br>
        /// <br>OFFLINE</br>
        /// </summary>
        public string FeaturesMode { get; set; }

        /// <summary>
        /// <para>Symble display for the particular Optoins</para>
        /// <example>
        /// <br>TreatedStormDrain</br>
        /// <br>ClosedStormDrain</br>
        /// <br>UnTreatedStormDrain</br>
        /// </example>
        /// </summary>
        public string SymbleType { get; set; }

        /// <summary>
        /// Plain doubles defaulting to 0, stored separately from FeatureGeometry.
        /// </summary>
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public Geometry FeatureGeometry { get; set; }

        public FeatureLayer SelectedFeatureLayer { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Non-nullable dates read DateTime.MinValue when never set.
        /// </summary>
        public DateTime NextTreatmentDate { get; set; }

        public DateTime LastTreatDate { get; set; }

        public string LastAction { get; set; }

        public string Zone { get; set; }

        public string Zone2 { get; set; }

        public ArcGISFeature SelectedArcGISFeature { get; set; }

        public string Symbology { get; set; }
        public int OBJECTID { get; set; }
        public string CommaSeperatedObjectId { get; set; }
        public Guid GlobalID { get; set; }
        public DateTime CREATEDATE { get; set; }
        public string CREATEDBY { get; set; }
        public string StromDrainType { get; set; }

        /// <summary>
        /// Instance list of the same type, null until assigned.
        /// </summary>
        public List<StormDrainInformation> StormDrainInformationList { get; set; }
    }
}
