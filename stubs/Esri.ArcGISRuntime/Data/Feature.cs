// Stand-in for the map SDK core (feature service data types): only the members the app calls.
using Esri.ArcGISRuntime.ArcGISServices;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Mapping.Popups;
using System.Collections;

namespace Esri.ArcGISRuntime.Data
{
    public partial interface GeoElement
    {
        IDictionary<string, object> Attributes { get; }
        Geometry.Geometry Geometry { get; }
    }

    public partial class Feature : GeoElement
    {
        internal Feature(FeatureTable table, IDictionary<string, object> attributes, Geometry.Geometry geometry)
        {
            FeatureTable = table;
            Attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (table != null)
            {
                foreach (Field field in table.Fields)
                {
                    Attributes[field.Name] = null;
                }
            }
            if (attributes != null)
            {
                foreach (var pair in attributes)
                {
                    Attributes[pair.Key] = pair.Value is DBNull ? null : pair.Value;
                }
            }
            Geometry = geometry;
        }

        public IDictionary<string, object> Attributes { get; }
        public Geometry.Geometry Geometry { get; set; }
        public FeatureTable FeatureTable { get; internal set; }
        public object GetAttributeValue(string fieldName) => fieldName != null && Attributes.TryGetValue(fieldName, out var value) ? value : null;
        public object GetAttributeValue(Field field) => GetAttributeValue(field.Name);
        public void SetAttributeValue(string fieldName, object value) => Attributes[fieldName] = value is DBNull ? null : value;
        public void SetAttributeValue(Field field, object value) => SetAttributeValue(field.Name, value);
        /// <summary>
        /// An empty body, unlike the SDK, where Refresh updates how the feature is displayed.
        /// </summary>
        public void Refresh()
        {
        }
    }

    public partial class ArcGISFeature : Feature
    {
        internal ArcGISFeature(FeatureTable table, IDictionary<string, object> attributes, Geometry.Geometry geometry) : base(table, attributes, geometry)
        {
        }

        /// <summary>
        /// Always Loaded, and LoadAsync does nothing; in the SDK a queried feature may start not
        /// loaded, and LoadAsync fetches its full attributes.
        /// </summary>
        public LoadStatus LoadStatus { get; private set; } = LoadStatus.Loaded;
        public Task LoadAsync() => Task.CompletedTask;
        internal long ObjectId => Convert.ToInt64(GetAttributeValue(FeatureTable.Def.OidField) ?? 0L);

        /// <summary>Attachments added before the feature is stored; AddFeatureAsync stores them.</summary>
        internal List<Attachment> Pending { get; } = new List<Attachment>();

        /// <summary>Attachment edits made since the feature's last staged edit; that edit's result reports them.</summary>
        internal List<EditResult> AttachmentEdits { get; } = new List<EditResult>();

        internal IReadOnlyList<EditResult> TakeAttachmentEdits()
        {
            var edits = AttachmentEdits.ToList();
            AttachmentEdits.Clear();
            return edits;
        }

        public Task<IReadOnlyList<Attachment>> GetAttachmentsAsync() => Task.Run(() => (IReadOnlyList<Attachment>)(ObjectId > 0 ? FeatureTable.Store.GetAttachments(FeatureTable.Def, ObjectId) : Array.Empty<Attachment>()).Concat(Pending).ToList());

        public Task<Attachment> AddAttachmentAsync(string name, string contentType, byte[] data) => Task.Run(() =>
        {
            if (ObjectId > 0)
            {
                Attachment stored = FeatureTable.Store.AddAttachment(FeatureTable.Def, ObjectId, name, contentType, data, FeatureTable.IsLocal);
                AttachmentEdits.Add(new EditResult { ObjectId = stored.Id, EditOperation = EditOperation.Add });
                return stored;
            }
            var attachment = new Attachment { Name = name, ContentType = contentType, Size = data?.Length ?? 0, Data = () => data ?? Array.Empty<byte>() };
            Pending.Add(attachment);
            return attachment;
        });

        public Task DeleteAttachmentsAsync(IEnumerable<Attachment> attachments) => Task.Run(() =>
        {
            foreach (Attachment attachment in attachments.ToList())
            {
                if (!Pending.Remove(attachment))
                {
                    FeatureTable.Store.DeleteAttachment(FeatureTable.Def, attachment.Id, FeatureTable.IsLocal);
                    AttachmentEdits.Add(new EditResult { ObjectId = attachment.Id, EditOperation = EditOperation.Delete });
                }
            }
        });

        public Task DeleteAttachmentAsync(Attachment attachment) => DeleteAttachmentsAsync(new[] { attachment });
    }

    public partial class Attachment
    {
        internal Func<byte[]> Data;
        public long Id { get; internal set; }
        public string Name { get; internal set; }
        public string ContentType { get; internal set; }
        public long Size { get; internal set; }
        public Task<Stream> GetDataAsync() => Task.Run(() => (Stream)new MemoryStream(Data()));
    }

    public partial class EditResult
    {
        public long ObjectId { get; internal set; }
        public string GlobalId { get; internal set; }
        public bool CompletedWithErrors { get; internal set; }
        public Exception Error { get; internal set; }
        public EditOperation EditOperation { get; internal set; }
    }

    public partial class FeatureEditResult : EditResult
    {
        public IReadOnlyList<EditResult> AttachmentResults { get; internal set; } = Array.Empty<EditResult>();
    }

    public enum EditOperation
    {
        Add,
        Update,
        Delete
    }

    public enum FieldType
    {
        Int16,
        Int32,
        Int64,
        Guid,
        Float32,
        Float64,
        Date,
        Text,
        OID,
        GlobalID,
        Blob,
        Geometry,
        Raster,
        Xml
    }

    public enum QueryFeatureFields
    {
        IdsOnly,
        Minimum,
        LoadAll,
        LoadAttributesOnly,
        LoadAllFields
    }

    public enum SpatialRelationship
    {
        Unknown,
        Relate,
        Equals,
        Disjoint,
        Intersects,
        Touches,
        Crosses,
        Within,
        Contains,
        Overlaps,
        EnvelopeIntersects
    }

    public enum FeatureRequestMode
    {
        Undefined,
        OnInteractionCache,
        OnInteractionNoCache,
        ManualCache
    }

    public enum SortOrder
    {
        Ascending,
        Descending
    }

    public partial class OrderBy
    {
        public OrderBy(string fieldName, SortOrder sortOrder)
        {
            FieldName = fieldName;
            SortOrder = sortOrder;
        }

        public string FieldName { get; set; }
        public SortOrder SortOrder { get; set; }
    }

    public partial class QueryParameters
    {
        public string WhereClause { get; set; } = "";
        public bool ReturnGeometry { get; set; } = true;
        public Geometry.Geometry Geometry { get; set; }
        public SpatialRelationship SpatialRelationship { get; set; } = SpatialRelationship.Intersects;
        public IList<OrderBy> OrderByFields { get; } = new List<OrderBy>();
        public int MaxFeatures { get; set; }
        public Geometry.SpatialReference OutSpatialReference { get; set; }
    }

    public partial class RelatedQueryParameters
    {
        public RelatedQueryParameters(RelationshipInfo relationshipInfo)
        {
            RelationshipInfo = relationshipInfo;
        }

        public RelationshipInfo RelationshipInfo { get; }
        public string WhereClause { get; set; } = "";
    }

    public partial class FeatureQueryResult : IEnumerable<Feature>
    {
        private readonly IReadOnlyList<Feature> _features;

        internal FeatureQueryResult(IReadOnlyList<Feature> features) : this(features, features.FirstOrDefault()?.FeatureTable?.Fields ?? Array.Empty<Field>())
        {
        }

        internal FeatureQueryResult(IReadOnlyList<Feature> features, IReadOnlyList<Field> fields)
        {
            _features = features;
            Fields = fields;
        }

        public IReadOnlyList<Field> Fields { get; }
        public IEnumerator<Feature> GetEnumerator() => _features.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class RelatedFeatureQueryResult : IEnumerable<Feature>
    {
        private readonly IReadOnlyList<Feature> _features;

        internal RelatedFeatureQueryResult(IReadOnlyList<Feature> features, RelationshipInfo info, ArcGISFeatureTable relatedTable, ArcGISFeature feature)
        {
            _features = features;
            RelationshipInfo = info;
            RelatedTable = relatedTable;
            Feature = feature;
        }

        public RelationshipInfo RelationshipInfo { get; }
        public ArcGISFeatureTable RelatedTable { get; }
        public ArcGISFeature Feature { get; }
        public IEnumerator<Feature> GetEnumerator() => _features.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Field
    {
        public string Name { get; internal set; }
        public string Alias { get; internal set; }
        public FieldType FieldType { get; internal set; }
        public int Length { get; internal set; }
        public bool IsNullable { get; internal set; } = true;
        public bool IsEditable { get; internal set; } = true;
        public Domain Domain { get; internal set; }
        public int Index { get; internal set; }
        public int DisplayIndex => Index;

        public int GetFieldIndex(PopupDefinition popupDefinition)
        {
            int index = popupDefinition?.Fields.ToList().FindIndex(x => string.Equals(x.FieldName, Name, StringComparison.OrdinalIgnoreCase)) ?? -1;
            return index < 0 ? int.MaxValue : index;
        }
    }

    public partial class Domain
    {
        public string Name { get; internal set; }
    }

    public partial class CodedValueDomain : Domain
    {
        public IReadOnlyList<CodedValue> CodedValues { get; internal set; }
    }

    public partial class CodedValue
    {
        public object Code { get; internal set; }
        public string Name { get; internal set; }
    }

    public partial class IdentifyLayerResult
    {
        public IdentifyLayerResult(ILayerContent layerContent, IReadOnlyList<GeoElement> geoElements)
        {
            LayerContent = layerContent;
            GeoElements = geoElements;
        }

        public ILayerContent LayerContent { get; }
        public IReadOnlyList<GeoElement> GeoElements { get; }
    }

    public partial class IdentifyGraphicsOverlayResult
    {
        public IdentifyGraphicsOverlayResult(UI.GraphicsOverlay graphicsOverlay, IReadOnlyList<UI.Graphic> graphics)
        {
            GraphicsOverlay = graphicsOverlay;
            Graphics = graphics;
        }

        public UI.GraphicsOverlay GraphicsOverlay { get; }
        public IReadOnlyList<UI.Graphic> Graphics { get; }
    }
}
