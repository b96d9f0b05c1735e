// Stand-in for the map SDK core (offline tasks): a package is a folder holding a SQLite copy of each feature service's tables; sync moves edits both ways.
using System.Text.Json;
using System.Text.Json.Nodes;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Portal;
using WKTReader = NetTopologySuite.IO.WKTReader;

namespace Esri.ArcGISRuntime.Tasks.Offline
{
    public partial class OfflineMapTask
    {
        private Map _map;

        public static Task<OfflineMapTask> CreateAsync(Map map) => Task.FromResult(new OfflineMapTask { _map = map });

        /// <summary>The web map whose item id is in the address, else the portal's first web map.</summary>
        public static async Task<OfflineMapTask> CreateAsync(Uri webMapUri)
        {
            var portal = await ArcGISPortal.CreateAsync(webMapUri);
            // If no portal item id appears in the address, this stub falls back to the portal's
            // first web map; the SDK opens the item the address names.
            var item = portal.Items().FirstOrDefault(x => webMapUri.ToString().Contains(x.ItemId)) ?? portal.Items().First(x => x.Type == PortalItemType.WebMap);
            return new OfflineMapTask { _map = new Map(item) };
        }

        public Task<IReadOnlyList<PreplannedMapArea>> GetPreplannedMapAreasAsync() => Task.Run(() =>
        {
            var item = (PortalItem)_map.Item;
            JsonNode json = StandIn.Json("portal.json")["items"].AsArray().First(x => (string)x["id"] == item.ItemId);
            return (IReadOnlyList<PreplannedMapArea>)(json["areas"]?.AsArray() ?? new JsonArray()).Select(x => new PreplannedMapArea
            {
                PortalItem = new PortalItem { Portal = item.Portal, ItemId = (string)x["id"], Title = (string)x["title"], Type = PortalItemType.MapArea, Modified = item.Modified },
                AreaOfInterest = new Envelope((double)x["extent"][0], (double)x["extent"][1], (double)x["extent"][2], (double)x["extent"][3], SpatialReferences.Wgs84),
            }).ToList();
        });

        public Task<GenerateOfflineMapParameters> CreateDefaultGenerateOfflineMapParametersAsync(Geometry.Geometry areaOfInterest) => Task.FromResult(new GenerateOfflineMapParameters { AreaOfInterest = areaOfInterest, ItemInfo = new OfflineMapItemInfo { Title = _map.Item?.Title } });

        /// <summary>
        /// MaxScale, IncludeBasemap and the attachment and schema options are ignored here, and
        /// every package gets the same tables; the SDK applies these options when it takes the map
        /// offline.
        /// </summary>
        public GenerateOfflineMapJob GenerateOfflineMap(GenerateOfflineMapParameters parameters, string downloadDirectory) => new GenerateOfflineMapJob(job =>
        {
            var package = OfflinePackage.Write(downloadDirectory, parameters.ItemInfo.Title, _map.Item, parameters.AreaOfInterest, job);
            return new GenerateOfflineMapResult { OfflineMap = package.Maps.First(), MobileMapPackage = package };
        });

        public Task<DownloadPreplannedOfflineMapParameters> CreateDefaultDownloadPreplannedOfflineMapParametersAsync(PreplannedMapArea area) => Task.FromResult(new DownloadPreplannedOfflineMapParameters { PreplannedMapArea = area });

        /// <summary>
        /// UpdateMode is ignored here, so every downloaded area becomes a local copy that syncs
        /// both ways; the SDK sets up the package by the chosen update mode.
        /// </summary>
        public DownloadPreplannedOfflineMapJob DownloadPreplannedOfflineMap(DownloadPreplannedOfflineMapParameters parameters, string downloadDirectory) => new DownloadPreplannedOfflineMapJob(job =>
        {
            var package = OfflinePackage.Write(downloadDirectory, parameters.PreplannedMapArea.PortalItem.Title, parameters.PreplannedMapArea.PortalItem, parameters.PreplannedMapArea.AreaOfInterest, job);
            return new DownloadPreplannedOfflineMapResult { OfflineMap = package.Maps.First(), MobileMapPackage = package };
        });
    }

    internal static partial class OfflinePackage
    {
        /// <summary>Writes package.info, a map file, the basemap's tile package and each feature service's local copy of the area (kept in its __meta, in degrees) into the folder, then opens it.</summary>
        public static MobileMapPackage Write(string directory, string title, Item item, Geometry.Geometry areaOfInterest, Job job)
        {
            string data = Path.Combine(directory, "p13");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(directory, "package.info"), JsonSerializer.Serialize(new { itemId = item?.ItemId, title }));
            File.WriteAllText(Path.Combine(data, "map.mmap"), JsonSerializer.Serialize(new { title, tables = StandIn.Tables.Select(x => x.Name) }));
            // The basemap's tiles for the area: nothing is drawn here, so the package is an empty placeholder.
            File.WriteAllBytes(Path.Combine(data, "basemap.vtpk"), Array.Empty<byte>());
            foreach (string service in StandIn.Tables.Select(x => x.Service).Distinct())
            {
                var geodatabase = Geodatabase.Create(Path.Combine(data, service + ".geodatabase"));
                using (var connection = geodatabase.Store.Open())
                {
                    FeatureStore.Execute(connection, "INSERT OR REPLACE INTO __meta (key, value) VALUES ('area', @p0)", areaOfInterest == null ? null : GeometryEngine.Project(areaOfInterest, SpatialReferences.Wgs84).ToNts().AsText());
                }
                Sync(geodatabase, SyncDirection.Download);
            }
            return MobileMapPackage.Open(directory);
        }

        /// <summary>Uploads the local copy's edits (by GlobalID) and/or refreshes it from the service, keeping of a geometry table only the rows that intersect the area.</summary>
        public static void Sync(Geodatabase geodatabase, SyncDirection direction)
        {
            using var connection = geodatabase.Store.Open();
            FeatureStore.Execute(connection, "ATTACH DATABASE @p0 AS svc", FeatureStore.Service.FilePath);
            var reader = new WKTReader();
            var area = FeatureStore.Scalar(connection, "SELECT value FROM main.__meta WHERE key = 'area'") is string wkt ? reader.Read(wkt) : null;
            connection.CreateFunction("inarea", (string shape) => area == null || (shape != null && area.Intersects(reader.Read(shape))));
            foreach (TableDef def in geodatabase.GeodatabaseFeatureTables.Select(x => x.Def))
            {
                string t = $"\"{def.Name}\"";
                string columns = string.Join(", ", def.Fields.Where(x => x.FieldType != FieldType.OID).Select(x => $"\"{x.Name}\"").Append("SHAPE"));
                if (direction != SyncDirection.Download)
                {
                    FeatureStore.Execute(connection, $"UPDATE svc.{t} SET ({columns}) = (SELECT {columns} FROM main.{t} m WHERE m.GlobalID = svc.{t}.GlobalID) WHERE GlobalID IN (SELECT GlobalID FROM main.{t} WHERE __edited = 1)");
                    FeatureStore.Execute(connection, $"INSERT INTO svc.{t} ({columns}) SELECT {columns} FROM main.{t} WHERE __edited = 1 AND GlobalID NOT IN (SELECT GlobalID FROM svc.{t})");
                    FeatureStore.Execute(connection, $"DELETE FROM svc.__attachments WHERE tbl = @p0 AND oid IN (SELECT s.OBJECTID FROM svc.{t} s JOIN main.{t} m ON s.GlobalID = m.GlobalID WHERE m.__edited = 1)", def.Name);
                    FeatureStore.Execute(connection, $"INSERT INTO svc.__attachments (tbl, oid, name, contenttype, data) SELECT a.tbl, s.OBJECTID, a.name, a.contenttype, a.data FROM main.__attachments a JOIN main.{t} m ON a.tbl = @p0 AND a.oid = m.OBJECTID JOIN svc.{t} s ON s.GlobalID = m.GlobalID WHERE m.__edited = 1", def.Name);
                    FeatureStore.Execute(connection, $"DELETE FROM svc.{t} WHERE GlobalID IN (SELECT gid FROM main.__deleted WHERE tbl = @p0)", def.Name);
                    FeatureStore.Execute(connection, $"UPDATE main.{t} SET __edited = 0");
                    FeatureStore.Execute(connection, "DELETE FROM main.__deleted WHERE tbl = @p0", def.Name);
                }
                if (direction != SyncDirection.Upload)
                {
                    FeatureStore.Execute(connection, $"DELETE FROM main.__attachments WHERE tbl = @p0 AND oid NOT IN (SELECT OBJECTID FROM main.{t} WHERE __edited = 1)", def.Name);
                    FeatureStore.Execute(connection, $"DELETE FROM main.{t} WHERE __edited = 0");
                    FeatureStore.Execute(connection, $"INSERT INTO main.{t} SELECT * FROM svc.{t} WHERE GlobalID NOT IN (SELECT GlobalID FROM main.{t})");
                    FeatureStore.Execute(connection, $"DELETE FROM main.{t} WHERE __edited = 0 AND @p0 AND NOT inarea(SHAPE)", def.GeometryType != null);
                    FeatureStore.Execute(connection, $"INSERT INTO main.__attachments (tbl, oid, name, contenttype, data) SELECT tbl, oid, name, contenttype, data FROM svc.__attachments WHERE tbl = @p0 AND oid IN (SELECT m.OBJECTID FROM main.{t} m WHERE m.__edited = 0)", def.Name);
                }
            }
            if (direction != SyncDirection.Upload)
            {
                FeatureStore.Execute(connection, "INSERT OR REPLACE INTO main.__meta (key, value) VALUES ('synced', @p0)", FeatureStore.ToDb(DateTimeOffset.UtcNow, FieldType.Date));
            }
        }
    }

    public partial class GenerateOfflineMapParameters
    {
        public Geometry.Geometry AreaOfInterest { get; set; }
        public OfflineMapItemInfo ItemInfo { get; set; }
        public double MaxScale { get; set; }
        public AttachmentSyncDirection AttachmentSyncDirection { get; set; }
        public ReturnLayerAttachmentOption ReturnLayerAttachmentOption { get; set; }
        public bool ReturnSchemaOnlyForEditableLayers { get; set; }
        public bool IncludeBasemap { get; set; } = true;
    }

    public partial class OfflineMapItemInfo
    {
        public string Title { get; set; }
    }

    public partial class DownloadPreplannedOfflineMapParameters
    {
        public PreplannedMapArea PreplannedMapArea { get; set; }
        public PreplannedUpdateMode UpdateMode { get; set; }
    }

    public partial class PreplannedMapArea
    {
        public PortalItem PortalItem { get; internal set; }
        public Geometry.Geometry AreaOfInterest { get; internal set; }
        /// <summary>
        /// An area is always Loaded, and LoadAsync does nothing in this stub; the SDK loads the
        /// area's details from the portal.
        /// </summary>
        public LoadStatus LoadStatus { get; private set; } = LoadStatus.Loaded;
        public Task LoadAsync() => Task.CompletedTask;
    }

    public partial class GenerateOfflineMapResult
    {
        public Map OfflineMap { get; internal set; }
        public MobileMapPackage MobileMapPackage { get; internal set; }
        /// <summary>
        /// No layer error is ever recorded here, so HasErrors is always false; the SDK lists the
        /// layers that failed to go offline.
        /// </summary>
        public IReadOnlyDictionary<Layer, Exception> LayerErrors { get; } = new Dictionary<Layer, Exception>();
        public bool HasErrors => LayerErrors.Count > 0;
    }

    public partial class DownloadPreplannedOfflineMapResult
    {
        public Map OfflineMap { get; internal set; }
        public MobileMapPackage MobileMapPackage { get; internal set; }
        /// <summary>
        /// As with the generate result, this dictionary stays empty in this stub, so HasErrors is
        /// always false.
        /// </summary>
        public IReadOnlyDictionary<Layer, Exception> LayerErrors { get; } = new Dictionary<Layer, Exception>();
        public bool HasErrors => LayerErrors.Count > 0;
    }

    public partial class GenerateOfflineMapJob : Job<GenerateOfflineMapResult>
    {
        internal GenerateOfflineMapJob(Func<Job<GenerateOfflineMapResult>, GenerateOfflineMapResult> work) : base(work)
        {
        }
    }

    public partial class DownloadPreplannedOfflineMapJob : Job<DownloadPreplannedOfflineMapResult>
    {
        internal DownloadPreplannedOfflineMapJob(Func<Job<DownloadPreplannedOfflineMapResult>, DownloadPreplannedOfflineMapResult> work) : base(work)
        {
        }
    }

    public partial class SyncGeodatabaseJob : Job<IReadOnlyList<SyncLayerResult>>
    {
        internal SyncGeodatabaseJob(Func<Job<IReadOnlyList<SyncLayerResult>>, IReadOnlyList<SyncLayerResult>> work) : base(work)
        {
        }
    }

    public partial class SyncLayerResult
    {
        public long LayerId { get; internal set; }
    }

    public partial class SyncLayerOption
    {
        public SyncLayerOption(long layerId)
        {
            LayerId = layerId;
        }

        public long LayerId { get; }
    }

    public partial class SyncGeodatabaseParameters
    {
        public bool RollbackOnFailure { get; set; }
        public SyncDirection GeodatabaseSyncDirection { get; set; } = SyncDirection.Bidirectional;
        public IList<SyncLayerOption> LayerOptions { get; } = new List<SyncLayerOption>();
    }

    public partial class GeodatabaseSyncTask
    {
        /// <summary>
        /// The service address is ignored in this stub; each sync goes to the one local service
        /// store.
        /// </summary>
        public static Task<GeodatabaseSyncTask> CreateAsync(Uri serviceUri) => Task.FromResult(new GeodatabaseSyncTask());

        /// <summary>The job starts when Start or GetResultAsync is called.</summary>
        public SyncGeodatabaseJob SyncGeodatabase(SyncGeodatabaseParameters parameters, Geodatabase geodatabase) => new SyncGeodatabaseJob(job =>
        {
            OfflinePackage.Sync(geodatabase, parameters.GeodatabaseSyncDirection);
            return parameters.LayerOptions.Select(x => new SyncLayerResult { LayerId = x.LayerId }).ToList();
        });
    }

    public partial class OfflineMapSyncTask
    {
        private Map _map;

        public static Task<OfflineMapSyncTask> CreateAsync(Map map) => Task.FromResult(new OfflineMapSyncTask { _map = map });

        /// <summary>Updates are available when the service was edited after the local copy was last refreshed.</summary>
        public Task<OfflineMapUpdatesInfo> CheckForUpdatesAsync() => Task.Run(() =>
        {
            using var connection = _map.Geodatabase.Store.Open();
            FeatureStore.Execute(connection, "ATTACH DATABASE @p0 AS svc", FeatureStore.Service.FilePath);
            string synced = FeatureStore.Scalar(connection, "SELECT value FROM main.__meta WHERE key = 'synced'") as string ?? "";
            bool available = StandIn.Tables.Any(x => (long)FeatureStore.Scalar(connection, $"SELECT COUNT(*) FROM svc.\"{x.Name}\" WHERE \"{x.EditFields.EditDateField}\" > @p0", synced) > 0);
            return new OfflineMapUpdatesInfo { DownloadAvailability = available ? OfflineUpdateAvailability.Available : OfflineUpdateAvailability.None };
        });
    }

    public partial class OfflineMapUpdatesInfo
    {
        public OfflineUpdateAvailability DownloadAvailability { get; internal set; }
    }

    public enum SyncDirection
    {
        None,
        Download,
        Upload,
        Bidirectional
    }

    public enum AttachmentSyncDirection
    {
        None,
        Upload,
        Bidirectional
    }

    public enum ReturnLayerAttachmentOption
    {
        None,
        AllLayers,
        ReadOnlyLayers,
        EditableLayers
    }

    public enum PreplannedUpdateMode
    {
        NoUpdates,
        SyncWithFeatureServices,
        DownloadScheduledUpdates
    }

    public enum OfflineUpdateAvailability
    {
        Available,
        None,
        Indeterminate
    }
}
