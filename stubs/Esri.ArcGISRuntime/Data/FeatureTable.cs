// Stand-in for the map SDK core and the feature service: feature tables stored in SQLite (see FeatureStore).
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using WKTReader = NetTopologySuite.IO.WKTReader;
using WKTWriter = NetTopologySuite.IO.WKTWriter;

namespace Esri.ArcGISRuntime.Data
{
    public partial class FeatureTable
    {
        internal FeatureTable(TableDef def, FeatureStore store)
        {
            Def = def ?? new TableDef();
            Store = store;
        }

        internal TableDef Def { get; }
        internal FeatureStore Store { get; }
        public string TableName => Def.Name;
        public string DisplayName => Def.Name;
        public IReadOnlyList<Field> Fields => Def.Fields;
        public IReadOnlyList<Field> EditableAttributeFields => Def.Fields.Where(x => x.IsEditable).ToList();
        public bool HasAttachments => Def.HasAttachments;
        public GeometryType GeometryType => Def.GeometryType == null ? GeometryType.Unknown : Enum.Parse<GeometryType>(Def.GeometryType);
        /// <summary>Features are given and taken in Web Mercator, as a hosted feature service keeps them; the store holds SHAPE in degrees.</summary>
        public SpatialReference SpatialReference => SpatialReferences.WebMercator;
        private static SpatialReference Stored => SpatialReferences.Wgs84;
        public long NumberOfFeatures => Store == null ? 0 : Store.Count(Def);
        public Layer Layer { get; internal set; }
        public PopupDefinition PopupDefinition => _popupDefinition ??= new PopupDefinition(this);
        private PopupDefinition _popupDefinition;
        public LoadStatus LoadStatus { get; private set; } = LoadStatus.NotLoaded;

        public Task LoadAsync()
        {
            // Loading reads no service metadata in this stub: a table with a store is marked
            // Loaded at once, and only a table with no store (the public ServiceFeatureTable
            // constructor) fails.
            LoadStatus = Store == null ? LoadStatus.FailedToLoad : LoadStatus.Loaded;
            return Task.CompletedTask;
        }

        public Task RetryLoadAsync() => LoadAsync();

        /// <summary>
        /// CancelLoad does nothing in this stub, unlike ArcGIS Runtime, where it cancels a load in
        /// progress.
        /// </summary>
        public void CancelLoad()
        {
        }

        internal virtual Feature NewFeature(IDictionary<string, object> attributes, Geometry.Geometry geometry) => new Feature(this, attributes, geometry);

        public Feature CreateFeature() => NewFeature(null, null);

        public Feature CreateFeature(IEnumerable<KeyValuePair<string, object>> attributes, Geometry.Geometry geometry = null) => NewFeature(attributes?.ToDictionary(x => x.Key, x => x.Value), geometry);

        public Task<FeatureQueryResult> QueryFeaturesAsync(QueryParameters parameters) => QueryFeaturesAsync(parameters, QueryFeatureFields.LoadAll);

        // A query always completes after its caller's await, as a service's reply does: pages start a load and clear
        // its list right after, and the load's result must come later.
        public async Task<FeatureQueryResult> QueryFeaturesAsync(QueryParameters parameters, QueryFeatureFields queryFeatureFields)
        {
            await Task.Yield();
            // queryFeatureFields is ignored in this stub, so every attribute is always loaded,
            // unlike ArcGIS Runtime, where IdsOnly and MinimumSet return fewer attributes.
            return await Task.Run(() => Query(parameters, null, null));
        }

        internal FeatureQueryResult Query(QueryParameters parameters, string extraWhere, object[] values)
        {
            NetTopologySuite.Geometries.Geometry filter = null;
            if (parameters.Geometry != null)
            {
                filter = InStore(parameters.Geometry).ToNts();
            }
            var rows = Store.Select(Def, parameters.WhereClause, parameters.OrderByFields, filter == null ? parameters.MaxFeatures : 0, extraWhere, values ?? Array.Empty<object>());
            var features = new List<Feature>();
            foreach (var row in rows)
            {
                var shape = row.Wkt == null ? null : new WKTReader().Read(row.Wkt);
                if (filter != null && (shape == null || !(parameters.SpatialRelationship == SpatialRelationship.Contains ? filter.Contains(shape) : filter.Intersects(shape))))
                {
                    continue;
                }
                Geometry.Geometry geometry = null;
                if (shape != null && parameters.ReturnGeometry)
                {
                    geometry = GeometryEngine.Project(Geometry.Geometry.FromNts(shape, Stored), parameters.OutSpatialReference ?? SpatialReference);
                }
                features.Add(NewFeature(row.Attributes, geometry));
                if (parameters.MaxFeatures > 0 && features.Count >= parameters.MaxFeatures)
                {
                    break;
                }
            }
            return new FeatureQueryResult(features, Fields);
        }

        private string Wkt(Feature feature)
        {
            if (feature.Geometry == null)
            {
                return null;
            }
            return new WKTWriter().Write(InStore(feature.Geometry).ToNts());
        }

        /// <summary>A geometry with no spatial reference is taken as the table's.</summary>
        private Geometry.Geometry InStore(Geometry.Geometry geometry) => GeometryEngine.Project(geometry.SpatialReference == null ? Geometry.Geometry.FromNts(geometry.ToNts(), SpatialReference) : geometry, Stored);

        internal virtual void Staged(EditResult result)
        {
        }

        internal bool IsLocal => this is GeodatabaseFeatureTable;

        public Task AddFeatureAsync(Feature feature) => Task.Run(() =>
        {
            var ids = Store.Insert(Def, feature.Attributes, Wkt(feature), IsLocal);
            feature.FeatureTable = this;
            feature.Attributes[Def.OidField] = ids.ObjectId;
            feature.Attributes[Def.GidField] = ids.GlobalId;
            foreach (Attachment attachment in (feature as ArcGISFeature)?.Pending ?? new List<Attachment>())
            {
                Attachment stored = Store.AddAttachment(Def, ids.ObjectId, attachment.Name, attachment.ContentType, attachment.Data(), IsLocal);
                ((ArcGISFeature)feature).AttachmentEdits.Add(new EditResult { ObjectId = stored.Id, EditOperation = EditOperation.Add });
            }
            (feature as ArcGISFeature)?.Pending.Clear();
            Staged(new FeatureEditResult { ObjectId = ids.ObjectId, GlobalId = ids.GlobalId.ToString("B").ToUpperInvariant(), EditOperation = EditOperation.Add, AttachmentResults = (feature as ArcGISFeature)?.TakeAttachmentEdits() ?? Array.Empty<EditResult>() });
        });

        public Task UpdateFeatureAsync(Feature feature) => Task.Run(() =>
        {
            long objectId = Convert.ToInt64(feature.GetAttributeValue(Def.OidField));
            Store.Update(Def, objectId, feature.Attributes, Wkt(feature), IsLocal);
            Staged(new FeatureEditResult { ObjectId = objectId, GlobalId = GlobalId(feature), EditOperation = EditOperation.Update, AttachmentResults = (feature as ArcGISFeature)?.TakeAttachmentEdits() ?? Array.Empty<EditResult>() });
        });

        public async Task UpdateFeaturesAsync(IEnumerable<Feature> features)
        {
            foreach (Feature feature in features.ToList())
            {
                await UpdateFeatureAsync(feature);
            }
        }

        public Task DeleteFeatureAsync(Feature feature) => Task.Run(() =>
        {
            long objectId = Convert.ToInt64(feature.GetAttributeValue(Def.OidField));
            bool deleted = Store.Delete(Def, objectId, IsLocal);
            Staged(new FeatureEditResult { ObjectId = objectId, GlobalId = GlobalId(feature), EditOperation = EditOperation.Delete, CompletedWithErrors = !deleted, Error = deleted ? null : new ArgumentException("The feature is not in the table.") });
        });

        public async Task DeleteFeaturesAsync(IEnumerable<Feature> features)
        {
            foreach (Feature feature in features.ToList())
            {
                await DeleteFeatureAsync(feature);
            }
        }

        private string GlobalId(Feature feature) => (string)FeatureStore.ToDb(feature.GetAttributeValue(Def.GidField), FieldType.GlobalID);
    }

    public partial class ArcGISFeatureTable : FeatureTable
    {
        internal ArcGISFeatureTable(TableDef def, FeatureStore store) : base(def, store)
        {
        }

        public long ServiceLayerId => Def.Id;
        public ArcGISFeatureLayerInfo LayerInfo => new ArcGISFeatureLayerInfo { EditFieldsInfo = Def.EditFields, RelationshipInfos = Def.Relationships };
        internal override Feature NewFeature(IDictionary<string, object> attributes, Geometry.Geometry geometry) => new ArcGISFeature(this, attributes, geometry);

        /// <summary>The table of the same source (service or local file) with the given layer id.</summary>
        internal virtual ArcGISFeatureTable Sibling(long id) => null;

        public IReadOnlyList<ArcGISFeatureTable> GetRelatedTables() => Def.Relationships.Select(x => Sibling(x.RelatedTableId)).Where(x => x != null).ToList();

        public Task<FeatureQueryResult> GetAddedFeaturesAsync() => Task.Run(() => Query(new QueryParameters(), "__edited = 1", null));

        public Task<IReadOnlyList<RelatedFeatureQueryResult>> QueryRelatedFeaturesAsync(ArcGISFeature feature) => QueryRelatedFeaturesAsync(feature, null, QueryFeatureFields.LoadAll);

        public Task<IReadOnlyList<RelatedFeatureQueryResult>> QueryRelatedFeaturesAsync(ArcGISFeature feature, RelatedQueryParameters parameters) => QueryRelatedFeaturesAsync(feature, parameters, QueryFeatureFields.LoadAll);

        public Task<IReadOnlyList<RelatedFeatureQueryResult>> QueryRelatedFeaturesAsync(ArcGISFeature feature, RelatedQueryParameters parameters, QueryFeatureFields queryFeatureFields) => Task.Run(() =>
        {
            var results = new List<RelatedFeatureQueryResult>();
            foreach (RelationshipInfo info in Def.Relationships.Where(x => parameters == null || x.Id == parameters.RelationshipInfo.Id))
            {
                ArcGISFeatureTable related = Sibling(info.RelatedTableId);
                object key = FeatureStore.ToDb(feature.GetAttributeValue(info.KeyField), Def.Field(info.KeyField)?.FieldType ?? FieldType.Text);
                if (related == null || key == null)
                {
                    continue;
                }
                var features = related.Query(new QueryParameters { WhereClause = parameters?.WhereClause }, $"\"{info.RelatedKeyField}\" = @p0", new[] { key });
                results.Add(new RelatedFeatureQueryResult(features.ToList(), info, related, feature));
            }
            return (IReadOnlyList<RelatedFeatureQueryResult>)results;
        });
    }

    public partial class ServiceFeatureTable : ArcGISFeatureTable
    {
        private static readonly Dictionary<long, ServiceFeatureTable> Tables = new Dictionary<long, ServiceFeatureTable>();
        private readonly List<EditResult> _staged = new List<EditResult>();

        public ServiceFeatureTable() : base(null, null)
        {
        }

        private ServiceFeatureTable(TableDef def) : base(def, FeatureStore.Service)
        {
        }

        /// <summary>The service's table with the given layer id (one instance each).</summary>
        internal static ServiceFeatureTable ForId(long id)
        {
            lock (Tables)
            {
                TableDef def = StandIn.Table(id);
                if (def == null)
                {
                    return null;
                }
                if (!Tables.TryGetValue(id, out ServiceFeatureTable table))
                {
                    Tables[id] = table = new ServiceFeatureTable(def);
                }
                return table;
            }
        }

        internal override ArcGISFeatureTable Sibling(long id) => ForId(id);
        /// <summary>
        /// Source is built from the portal folder and the layer id in this stub, unlike ArcGIS
        /// Runtime, where it is the service address the table was created with.
        /// </summary>
        public Uri Source => new Uri(Path.Combine(StandIn.PortalDir, "FeatureServer", Def.Id.ToString()));
        public FeatureRequestMode FeatureRequestMode { get; set; } = FeatureRequestMode.OnInteractionCache;

        internal override void Staged(EditResult result)
        {
            lock (_staged)
            {
                _staged.Add(result);
            }
        }

        /// <summary>Edits are stored as they are made; this reports each edit made since the last call.</summary>
        public Task<IReadOnlyList<EditResult>> ApplyEditsAsync()
        {
            lock (_staged)
            {
                IReadOnlyList<EditResult> results = _staged.ToList();
                _staged.Clear();
                return Task.FromResult(results);
            }
        }

        /// <summary>
        /// clearCache and outFields are ignored in this stub, which only runs a plain query over
        /// the stored rows, unlike ArcGIS Runtime, where this call fetches from the service and can
        /// clear the local cache first.
        /// </summary>
        public Task<FeatureQueryResult> PopulateFromServiceAsync(QueryParameters parameters, bool clearCache, IEnumerable<string> outFields) => QueryFeaturesAsync(parameters);

        /// <summary>
        /// This does nothing in this stub, unlike ArcGIS Runtime, where it reloads or refreshes the
        /// given features from the service.
        /// </summary>
        public Task LoadOrRefreshFeaturesAsync(IEnumerable<Feature> features) => Task.CompletedTask;
    }

    public partial class GeodatabaseFeatureTable : ArcGISFeatureTable
    {
        internal GeodatabaseFeatureTable(TableDef def, Geodatabase geodatabase) : base(def, geodatabase.Store)
        {
            Geodatabase = geodatabase;
        }

        public Geodatabase Geodatabase { get; }
        internal override ArcGISFeatureTable Sibling(long id) => Geodatabase.GetGeodatabaseFeatureTable(id);
    }

    public partial class ShapefileFeatureTable : FeatureTable
    {
        internal ShapefileFeatureTable(TableDef def, FeatureStore store) : base(def, store)
        {
        }
    }

    /// <summary>A local copy of one feature service's tables in its own SQLite file named after the service (made by the offline tasks).</summary>
    public partial class Geodatabase
    {
        private readonly List<GeodatabaseFeatureTable> _tables = new List<GeodatabaseFeatureTable>();

        private Geodatabase(string path)
        {
            Path = path;
            Store = new FeatureStore(path, false);
            foreach (TableDef def in StandIn.Tables.Where(x => x.Service == System.IO.Path.GetFileNameWithoutExtension(path)))
            {
                _tables.Add(new GeodatabaseFeatureTable(def, this));
            }
        }

        internal FeatureStore Store { get; }
        public string Path { get; }
        public Uri Source => new Uri(System.IO.Path.Combine(StandIn.PortalDir, "FeatureServer"));
        public IReadOnlyList<GeodatabaseFeatureTable> GeodatabaseFeatureTables => _tables;

        public static Task<Geodatabase> OpenAsync(string path) => Task.Run(() =>
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("Geodatabase not found.", path);
            }
            return new Geodatabase(path);
        });

        internal static Geodatabase Create(string path) => new Geodatabase(path);

        public GeodatabaseFeatureTable GetGeodatabaseFeatureTable(string tableName) => _tables.FirstOrDefault(x => string.Equals(x.TableName, tableName, StringComparison.OrdinalIgnoreCase));

        public GeodatabaseFeatureTable GetGeodatabaseFeatureTable(long serviceLayerId) => _tables.FirstOrDefault(x => x.ServiceLayerId == serviceLayerId);

        public bool HasLocalEdits()
        {
            using var connection = Store.Open();
            long deleted = (long)FeatureStore.Scalar(connection, "SELECT COUNT(*) FROM __deleted");
            return deleted > 0 || _tables.Any(x => (long)FeatureStore.Scalar(connection, $"SELECT COUNT(*) FROM \"{x.TableName}\" WHERE __edited = 1") > 0);
        }

        /// <summary>
        /// Close does nothing in this stub, unlike ArcGIS Runtime, where it closes the geodatabase
        /// and its tables.
        /// </summary>
        public void Close()
        {
        }
    }
}
