using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;

namespace FieldSeeker.Views.AddLocation
{
    /// <summary>
    /// Page opened to record a landing-count activity at a location: it keeps the location's geometry, layer,
    /// the activity layer name and the location's attributes as JSON.
    /// </summary>
    public class ActivityTimePage : ContentPage
    {
        public Geometry LocationGeometry { get; }
        public FeatureLayer LocationLayer { get; }
        public string ActivityLayerName { get; }
        public string AttributesJson { get; }

        public ActivityTimePage(Geometry geometry, FeatureLayer featureLayer, string activityLayerName, string attributesJson)
        {
            LocationGeometry = geometry;
            LocationLayer = featureLayer;
            ActivityLayerName = activityLayerName;
            AttributesJson = attributesJson;
            Title = activityLayerName;
        }
    }
}
