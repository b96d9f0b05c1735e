// Stand-in for the map SDK core (feature service layer info): only the members the app calls.
namespace Esri.ArcGISRuntime.ArcGISServices
{
    public partial class ArcGISFeatureLayerInfo
    {
        public EditFieldsInfo EditFieldsInfo { get; internal set; }
        public IReadOnlyList<RelationshipInfo> RelationshipInfos { get; internal set; }
    }

    public partial class EditFieldsInfo
    {
        public string CreationDateField { get; internal set; }
        public string CreatorField { get; internal set; }
        public string EditDateField { get; internal set; }
        public string EditorField { get; internal set; }
    }

    public partial class RelationshipInfo
    {
        public long Id { get; internal set; }
        public string Name { get; internal set; }
        public string Description { get; internal set; }
        public long RelatedTableId { get; internal set; }
        public string KeyField { get; internal set; }
        public RelationshipRole Role { get; internal set; }
        internal string RelatedKeyField { get; set; }
    }

    public enum RelationshipRole
    {
        Origin,
        Destination
    }
}
