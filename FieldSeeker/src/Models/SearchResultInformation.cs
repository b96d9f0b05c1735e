/*
 * Carries one search result as an EventArgs payload, so it can be passed with an event. It holds
 * layer, geometry and feature references plus location attributes. An instance can also hold
 * nested lists of results and features, and a dictionary of named values.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
namespace FieldSeeker.Models
{
    public class SearchResultInformation : EventArgs
    {
        public string FeaturesType { get; set; }
        public string FeaturesMode { get; set; }
        public string SymbleType { get; set; }

        public Geometry FeatureGeometry { get; set; }
        public Layer SelectedFeatureLayer { get; set; }

        public FeatureLayer SelectedFeatureL { get; set; }

        public string Title { get; set; }
        public string LocationHash { get; set; }
        public string LocationName { get; set; }
        public string Zone { get; set; }
        public string Zone2 { get; set; }
        public string Island { get; set; }
        public string Habitat { get; set; }
        public string Priority { get; set; }
        public string UseType { get; set; }
        public string Address { get; set; }
        public string LocationRole { get; set; }
        public string VCMS { get; set; }
        /// <summary>
        /// Date-like values use mixed types: NextInspDate is a DateTime, CreationDate and
        /// NEXTACTIONDATESCHEDULED are strings, and EditDate is an int.
        /// </summary>
        public DateTime NextInspDate { get; set; }
        public bool ActionRequired { get; set; }
        public Guid GlobalID { get; set; }
        public int OBJECTID { get; set; }
        public string CreationDate { get; set; }
        public string Creator { get; set; }
        public int EditDate { get; set; }
        public string Editor { get; set; }
        public double Shape__Area { get; set; }
        public double Shape__Length { get; set; }
        /// <summary>
        /// Distance is held as text, while SortDistance holds a number that sorts numerically where
        /// the text would sort character by character.
        /// </summary>
        public string Distance { get; set; }
        public string NEXTACTIONDATESCHEDULED { get; set; }
        public string DisplayName { get; set; }
        public Geometry GeometryType { get; set; }



        public bool NotShowIndividualFig { get; set; }
        public double SortDistance { get; set; }
        /// <summary>
        /// Static, so one flag is shared by every instance in the app.
        /// </summary>
        public static bool ExecuteFlag { get; set; }
        public string FeatureLayerName { get; set; }
        public bool IsShowingResult { get; set; }

        public ArcGISFeature SelectedArcGISFeature { get; set; }
        public Esri.ArcGISRuntime.Data.Feature SelectedFeature { get; set; }

        public Dictionary<string, object> SearchResultDictionary { get; set; }


        public List<SearchResultInformation> SearchResultInformationList { get; set; }

        public List<Feature> SearchResultFeatureList { get; set; }
    }
}
