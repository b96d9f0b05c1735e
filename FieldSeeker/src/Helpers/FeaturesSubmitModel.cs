/*
 * Holds, in static properties, the feature a form or the map hands over for saving; every property
 * is shared across the app, so only one pending submission exists at a time.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// The feature a form hands to the map for saving: layer, mode, attributes, geometry and attachments.
    /// </summary>
    public static class FeaturesSubmitModel
    {
        public static string LayerName { get; set; }
        public static string SecondaryLayerName { get; set; }
        public static string FeatureMode { get; set; }
        /// <summary>
        /// The map's Move To choices store ObjAttributeValueDictionary here by reference, so both
        /// names point at the same dictionary object.
        /// </summary>
        public static Dictionary<string, object> FeatureAtteributesDictionary { get; set; }
        public static Dictionary<string, object> SecondaryFeatureAtteributesDictionary { get; set; }
        public static Geometry FeatureGeometry { get; set; }
        public static Dictionary<string, MemoryStream> FeatureImageStreamDictionaryList { get; set; }
        public static Dictionary<string, string> FeatureImageStream { get; set; }
        public static ServiceFeatureTable FeatureServiceFeatureTable { get; set; }
        public static FeatureLayer FFeatureLayer { get; set; }
        public static QueryParameters FeatureQueryParameters { get; set; }
    }
}
