/*
 * Shared static holders for the current, offline and online maps, the map view, and the offline
 * zone name, visible anywhere in the app.
 */
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Maui;
using Map = Esri.ArcGISRuntime.Mapping.Map;

namespace FieldSeeker.Models
{
    internal class WebMapModel
    {
        public static Map Webmap { get; set; }
        public static Map OfflineWebmap { get; set; }
        public static Map OnlineWebmap { get; set; }
        public static MapView WebMapView { get; set; }
        public static string OfflineZone { get; set; }
    }
}
