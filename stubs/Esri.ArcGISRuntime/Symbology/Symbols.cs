// Stand-in for the map SDK core (Esri.ArcGISRuntime.Symbology): symbols and renderers hold their settings; nothing is drawn.
using System.Drawing;
using Esri.ArcGISRuntime.UI;

namespace Esri.ArcGISRuntime.Symbology
{
    public enum SimpleMarkerSymbolStyle
    {
        Circle,
        Square
    }

    public enum SimpleLineSymbolStyle
    {
        Solid
    }

    public enum SimpleFillSymbolStyle
    {
        Solid,
        BackwardDiagonal
    }

    public abstract partial class Symbol
    {
        /// <summary>
        /// Always gives an image with no bytes, whatever the symbol or screen scale; the SDK draws
        /// the symbol into a swatch image.
        /// </summary>
        public Task<RuntimeImage> CreateSwatchAsync(double screenScale) => Task.FromResult(new RuntimeImage(Array.Empty<byte>()));
    }

    public partial class SimpleMarkerSymbol : Symbol
    {
        public Color Color { get; set; }

        public double Size { get; set; }

        public SimpleMarkerSymbolStyle Style { get; set; }

        public SimpleLineSymbol Outline { get; set; }
    }

    public partial class SimpleLineSymbol : Symbol
    {
        public SimpleLineSymbol()
        {
        }

        public SimpleLineSymbol(SimpleLineSymbolStyle style, Color color, double width)
        {
            Style = style;
            Color = color;
            Width = width;
        }

        public Color Color { get; set; }

        public double Width { get; set; }

        public SimpleLineSymbolStyle Style { get; set; }
    }

    public partial class SimpleFillSymbol : Symbol
    {
        public SimpleFillSymbol()
        {
        }

        public SimpleFillSymbol(SimpleFillSymbolStyle style, Color color, SimpleLineSymbol outline)
        {
            Style = style;
            Color = color;
            Outline = outline;
        }

        public Color Color { get; set; }

        public SimpleFillSymbolStyle Style { get; set; }

        // A new fill symbol has an outline, which a nested initializer (Outline = { ... }) fills.
        public SimpleLineSymbol Outline { get; set; } = new SimpleLineSymbol();
    }

    public abstract partial class Renderer
    {
    }

    public partial class SimpleRenderer : Renderer
    {
        public SimpleRenderer(Symbol symbol)
        {
            Symbol = symbol;
        }

        public Symbol Symbol { get; set; }
    }

    // Only so that an alias naming this type resolves.
    public partial class Grid
    {
    }
}
