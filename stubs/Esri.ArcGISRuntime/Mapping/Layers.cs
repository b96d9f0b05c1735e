// Stand-in for the map SDK core (Esri.ArcGISRuntime.Mapping): layers hold their table, state and selection, and give their renderer's legend; nothing is drawn.
using System.Collections.ObjectModel;
using System.Text.Json.Nodes;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping.Popups;
using Esri.ArcGISRuntime.Symbology;

namespace Esri.ArcGISRuntime.Mapping
{
    public enum SelectionMode { Add, New, Subtract }

    public partial interface ILayerContent
    {
        string Name { get; }
        bool IsVisible { get; set; }
    }

    public partial class Layer : ILayerContent
    {
        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public Portal.Item Item { get; set; }
        public LoadStatus LoadStatus { get; protected set; } = LoadStatus.NotLoaded;

        /// <summary>
        /// Loading always succeeds at once in this stub and never passes through Loading. In the
        /// SDK a layer goes through Loading and can end in FailedToLoad.
        /// </summary>
        public virtual Task LoadAsync()
        {
            LoadStatus = LoadStatus.Loaded;
            return Task.CompletedTask;
        }

        public Task RetryLoadAsync() => LoadAsync();

        /// <summary>A layer without a renderer has no legend entries.</summary>
        public virtual Task<IReadOnlyList<LegendInfo>> GetLegendInfosAsync()
        {
            return Task.FromResult<IReadOnlyList<LegendInfo>>(Array.Empty<LegendInfo>());
        }
    }

    public partial class LayerCollection : ObservableCollection<Layer> { }

    public partial class LegendInfo
    {
        public LegendInfo(string name, Symbol symbol)
        {
            Name = name;
            Symbol = symbol;
        }

        public string Name { get; }
        public Symbol Symbol { get; }
    }

    public partial class FeatureLayer : Layer
    {
        private readonly List<Feature> _selected = new List<Feature>();
        private PopupDefinition _popupDefinition;

        public FeatureLayer() { }

        public FeatureLayer(FeatureTable featureTable)
        {
            FeatureTable = featureTable;
            featureTable.Layer = this;
            Name = featureTable.DisplayName ?? featureTable.TableName;
        }

        public FeatureTable FeatureTable { get; }
        public string DefinitionExpression { get; set; }
        public PopupDefinition PopupDefinition { get => _popupDefinition ?? FeatureTable?.PopupDefinition; set => _popupDefinition = value; }
        public bool IsPopupEnabled { get; set; } = true;

        /// <summary>
        /// One entry per class of the layer's unique-value renderer in stubs/portal (portal.json "renderers", by table name); a layer the
        /// portal gives no renderer draws with one symbol, an entry without a label. The symbol follows the geometry; nothing is drawn.
        /// </summary>
        public override Task<IReadOnlyList<LegendInfo>> GetLegendInfosAsync() => Task.Run(() =>
        {
            Symbol symbol = FeatureTable.GeometryType == Geometry.GeometryType.Polygon ? new SimpleFillSymbol() : FeatureTable.GeometryType == Geometry.GeometryType.Polyline ? new SimpleLineSymbol() : new SimpleMarkerSymbol();
            JsonArray classes = StandIn.Json("portal.json")["renderers"]?[FeatureTable.TableName]?["classes"]?.AsArray();
            var labels = classes?.Select(x => (string)x) ?? new[] { "" };
            return (IReadOnlyList<LegendInfo>)labels.Select(x => new LegendInfo(x, symbol)).ToList();
        });

        public override async Task LoadAsync()
        {
            if (FeatureTable != null)
            {
                await FeatureTable.LoadAsync();
            }
            LoadStatus = LoadStatus.Loaded;
        }

        public async Task<FeatureQueryResult> SelectFeaturesAsync(QueryParameters parameters, SelectionMode mode)
        {
            var result = await FeatureTable.QueryFeaturesAsync(parameters);
            if (mode == SelectionMode.New)
            {
                _selected.Clear();
            }
            foreach (var feature in result)
            {
                if (mode == SelectionMode.Subtract)
                {
                    _selected.Remove(feature);
                }
                else
                {
                    SelectFeature(feature);
                }
            }
            return result;
        }

        public Task<FeatureQueryResult> GetSelectedFeaturesAsync()
        {
            return Task.FromResult(new FeatureQueryResult(_selected.ToList(), FeatureTable?.Fields));
        }

        public void SelectFeature(Feature feature)
        {
            if (!_selected.Contains(feature))
            {
                _selected.Add(feature);
            }
        }

        public void ClearSelection() => _selected.Clear();
    }

    public partial class FeatureCollection { }

    public partial class LayerViewState { }

    public partial class LayerViewStateChangedEventArgs : EventArgs
    {
        public LayerViewStateChangedEventArgs(Layer layer, LayerViewState layerViewState)
        {
            Layer = layer;
            LayerViewState = layerViewState;
        }

        public Layer Layer { get; }
        public LayerViewState LayerViewState { get; }
    }
}

namespace Esri.ArcGISRuntime.Mapping.Labeling
{
    // Only so that the namespace the app imports resolves; no type of it is used.
    internal static class NamespaceMarker
    {
    }
}
