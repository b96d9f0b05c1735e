using Esri.ArcGISRuntime.Data;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Name and service index of each loaded layer, plus the loaded tables and the non-FieldSeeker layer lists from the config table.
    /// </summary>
    public class LayersInformation
    {
        public static List<LayersInformation> LayesrInformationList { get; set; } = new List<LayersInformation>();
        public static List<ServiceFeatureTable> LoadedTableList { get; set; } = new List<ServiceFeatureTable>();
        public static List<string> NonFieldseekerActivityList { get; set; } = new List<string>();
        public static List<string> NonFieldseekerLocationList { get; set; } = new List<string>();
        public string LayerName { get; set; }
        public int LayerIndex { get; set; }
    }
}
