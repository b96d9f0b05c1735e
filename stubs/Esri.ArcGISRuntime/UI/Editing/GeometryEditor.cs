// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI.Editing): the geometry editor the view holds; nothing is drawn.
namespace Esri.ArcGISRuntime.UI.Editing
{
    public partial class GeometryEditor { }
}
