using Esri.ArcGISRuntime.Data;

namespace FieldSeeker.Models
{
    public partial class AppSetting
    {
        /// <summary>
        /// Entity names used by the QA forms, mapped to the layers that hold them.
        /// </summary>
        public static class Entity
        {
            public static string MosquitoInspection => Layers.MosquitoInspection;
            public static string QAQCLarvaObservation => Layers.QALarvCount;
            public static string LarvalInspSample => Layers.InspectionSample;
            public static string PupalObsSample => Layers.QAProductObservation;
            public static string ControlMeasure => Layers.Treatment;
        }

        /// <summary>
        /// Attribute key that carries a record's table name.
        /// </summary>
        public static class Table
        {
            public static string TableName => Field.TableName;
        }

        /// <summary>
        /// Related features kept between forms, by entity name.
        /// </summary>
        public static Dictionary<string, List<Feature>> MmcTempDictionary { get; set; } = new Dictionary<string, List<Feature>>();
    }
}
