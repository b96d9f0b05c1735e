// Stand-in for the map SDK core: a web map from a portal item (stubs/portal) or from a local package, with its layers and tables.
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Portal;

namespace Esri.ArcGISRuntime.Mapping
{
    public partial class Map
    {
        /// <summary>The web map's operational layers and tables are the service's tables (with and without geometry).</summary>
        public Map(Item item) : this(item, null)
        {
        }

        internal Map(Item item, IReadOnlyList<Geodatabase> geodatabases) : this()
        {
            Item = item;
            Geodatabase = geodatabases?.FirstOrDefault();
            foreach (TableDef def in StandIn.Tables)
            {
                ArcGISFeatureTable table = geodatabases == null ? ServiceFeatureTable.ForId(def.Id) : geodatabases.Select(x => x.GetGeodatabaseFeatureTable(def.Id)).First(x => x != null);
                if (def.GeometryType == null)
                {
                    Tables.Add(table);
                    continue;
                }
                var layer = new FeatureLayer(table) { Name = def.Name, PopupDefinition = table.PopupDefinition };
                table.Layer = layer;
                OperationalLayers.Add(layer);
            }
        }

        public Item Item { get; private set; }
        internal Geodatabase Geodatabase { get; }
        public LoadStatus LoadStatus { get; private set; } = LoadStatus.NotLoaded;

        /// <summary>The layers and tables are already in place; loading loads each of them.</summary>
        public async Task LoadAsync()
        {
            foreach (Layer layer in OperationalLayers.ToList())
            {
                await layer.LoadAsync();
            }
            foreach (FeatureTable table in Tables.ToList())
            {
                await table.LoadAsync();
            }
            LoadStatus = LoadStatus.Loaded;
        }

        public Task RetryLoadAsync() => LoadAsync();
    }
}
