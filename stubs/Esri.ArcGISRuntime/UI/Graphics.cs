// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI): graphics and overlays hold geometry, symbol and attributes; nothing is drawn.
using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Symbology;

namespace Esri.ArcGISRuntime.UI
{
    public partial class Graphic : GeoElement
    {
        public Graphic() { }

        public Graphic(Geometry.Geometry geometry)
        {
            Geometry = geometry;
        }

        public Graphic(Geometry.Geometry geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public Geometry.Geometry Geometry { get; set; }
        public Symbol Symbol { get; set; }
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public partial class GraphicCollection : ObservableCollection<Graphic> { }

    public partial class GraphicsOverlay
    {
        public GraphicCollection Graphics { get; } = new GraphicCollection();
        public Renderer Renderer { get; set; }
    }

    public partial class GraphicsOverlayCollection : ObservableCollection<GraphicsOverlay> { }
}
