// Stand-in for the map SDK core (mobile map package): a folder written by the offline tasks, read back as one map over its local tables.
using System.Text.Json.Nodes;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Portal;

namespace Esri.ArcGISRuntime.Mapping
{
    public partial class MobileMapPackage
    {
        public string Path { get; private set; }
        public IReadOnlyList<Map> Maps { get; private set; }

        public static Task<MobileMapPackage> OpenAsync(string path) => Task.Run(() => Open(path));

        internal static MobileMapPackage Open(string path)
        {
            JsonNode info = JsonNode.Parse(File.ReadAllText(System.IO.Path.Combine(path, "package.info")));
            var item = new PortalItem { ItemId = (string)info["itemId"], Title = (string)info["title"], Type = PortalItemType.MobileMapPackage };
            var geodatabases = Directory.GetFiles(path, "*.geodatabase", SearchOption.AllDirectories).Select(Geodatabase.Create).ToList();
            return new MobileMapPackage { Path = path, Maps = new List<Map> { new Map(item, geodatabases) } };
        }

        public void Close()
        {
        }
    }
}
