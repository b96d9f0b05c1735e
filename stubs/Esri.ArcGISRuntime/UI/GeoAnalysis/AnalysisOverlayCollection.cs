// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI.GeoAnalysis): the analysis overlays a scene view holds; nothing is drawn.
namespace Esri.ArcGISRuntime.UI.GeoAnalysis
{
    public partial class AnalysisOverlayCollection { }
}
