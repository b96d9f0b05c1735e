// Stand-in for the map portal: answers from the stubs/portal folder (FIELDSEEKER_PORTAL_DIR).
using System.Globalization;
using System.Text.Json.Nodes;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;

namespace Esri.ArcGISRuntime.Portal
{
    public partial class ArcGISPortal
    {
        private ArcGISPortal(Uri uri)
        {
            Uri = uri;
            JsonNode user = StandIn.Json("portal.json")["user"];
            User = new PortalUser
            {
                Portal = this,
                UserName = (string)user["username"],
                FullName = (string)user["fullName"],
                OrganizationId = (string)user["orgId"],
                Groups = Groups().Where(x => user["groups"].AsArray().Any(g => (string)g == x.GroupId)).ToList(),
            };
        }

        public Uri Uri { get; }
        public PortalUser User { get; }

        public static Task<ArcGISPortal> CreateAsync(Uri uri) => CreateAsync(uri, false);

        /// <summary>
        /// The loginRequired argument is ignored and no request goes to the uri; the portal is
        /// built from portal.json. The SDK connects to the portal and, with loginRequired, asks the
        /// user to sign in.
        /// </summary>
        public static Task<ArcGISPortal> CreateAsync(Uri uri, bool loginRequired) => Task.Run(() => new ArcGISPortal(uri));

        /// <summary>No licence key is handed out: the answer is the unlicensed default level.</summary>
        public Task<LicenseInfo> GetLicenseInfoAsync() => Task.FromResult(new LicenseInfo());

        /// <summary>The basemaps that stubs/portal lists (portal.json "basemaps").</summary>
        public Task<IReadOnlyList<Basemap>> GetVectorBasemapsAsync() => Task.Run(() => (IReadOnlyList<Basemap>)(StandIn.Json("portal.json")["basemaps"]?.AsArray() ?? new JsonArray()).Select(x => new Basemap(new PortalItem { Portal = this, ItemId = (string)x["id"], Title = (string)x["title"] })).ToList());

        internal IEnumerable<PortalGroup> Groups() => StandIn.Json("portal.json")["groups"].AsArray().Select(x => new PortalGroup { GroupId = (string)x["id"], Title = (string)x["title"] });

        internal IEnumerable<PortalItem> Items() => StandIn.Json("portal.json")["items"].AsArray().Select(x => new PortalItem
        {
            Portal = this,
            ItemId = (string)x["id"],
            Title = (string)x["title"],
            Type = Enum.Parse<PortalItemType>((string)x["type"]),
            GroupId = (string)x["group"],
            Tags = x["tags"]?.AsArray().Select(t => (string)t).ToList() ?? new List<string>(),
            Modified = DateTimeOffset.Parse((string)x["modified"], CultureInfo.InvariantCulture),
        });

        /// <summary>Understands "group:ID" and "id:ID"; any other query text matches titles.</summary>
        public Task<PortalQueryResultSet<PortalItem>> FindItemsAsync(PortalQueryParameters parameters) => Task.Run(() =>
        {
            string query = parameters.Query ?? "";
            var items = Items().Where(x => query.StartsWith("group:") ? x.GroupId == query.Substring(6) : query.StartsWith("id:") ? x.ItemId == query.Substring(3) : x.Title.Contains(query, StringComparison.OrdinalIgnoreCase));
            return new PortalQueryResultSet<PortalItem> { Results = items.Take(parameters.Limit).ToList() };
        });
    }

    public partial class Item
    {
        public string ItemId { get; internal set; }
        public string Title { get; internal set; }
        public IList<string> Tags { get; internal set; } = new List<string>();
        public Uri ThumbnailUri { get; internal set; }
    }

    public partial class PortalItem : Item
    {
        public ArcGISPortal Portal { get; internal set; }
        public PortalItemType Type { get; internal set; }
        public DateTimeOffset Modified { get; internal set; }
        internal string GroupId { get; set; }

        public static Task<PortalItem> CreateAsync(ArcGISPortal portal, string itemId) => Task.Run(() => portal.Items().FirstOrDefault(x => x.ItemId == itemId) ?? throw new ArgumentException("Portal item not found: " + itemId));
    }

    public enum PortalItemType
    {
        Unknown,
        WebMap,
        MobileMapPackage,
        MapArea
    }

    public partial class PortalUser
    {
        public ArcGISPortal Portal { get; internal set; }
        public string UserName { get; internal set; }
        public string FullName { get; internal set; }
        public string OrganizationId { get; internal set; }
        public IEnumerable<PortalGroup> Groups { get; internal set; }

        /// <summary>
        /// This returns every item portal.json lists, not only the content the user owns, as the
        /// SDK would.
        /// </summary>
        public Task<IReadOnlyList<PortalItem>> GetContentAsync() => Task.Run(() => (IReadOnlyList<PortalItem>)Portal.Items().ToList());
    }

    public partial class PortalGroup
    {
        public string GroupId { get; internal set; }
        public string Title { get; internal set; }
    }

    public partial class PortalQueryParameters
    {
        public PortalQueryParameters(string query)
        {
            Query = query;
        }

        public string Query { get; set; }
        public int Limit { get; set; } = 10;
    }

    public partial class PortalQueryResultSet<T>
    {
        public IReadOnlyList<T> Results { get; internal set; }
    }
}
