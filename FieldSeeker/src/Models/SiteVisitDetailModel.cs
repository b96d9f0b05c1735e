/*
 * Holds one site visit's detail: its object id as text, its attribute values, related features
 * grouped by string key, treatment and sample feature lists, and habitat and container history
 * entries, all null until assigned.
 */
using Esri.ArcGISRuntime.Data;
using FieldSeeker.Models;


namespace FieldSeeker.Models
{
    public class SiteVisitDetailModel
    {
        public string ObjectId { get; set; }
        public Dictionary<string, object> AttributesDictionary { get; set; }
        public Dictionary<string, List<Feature>> DictionaryRelatedData { get; set; }

        public List<Feature> TreatmentData { get; set; }

        public List<Feature> SampleData { get; set; }

        public List<HabitatRelateHistory> HabitatRelateHistories { get; set; }

        public List<ContainerRelateHistory> ContainerRelateHistories { get; set; }
    }
}
