/*
 * Carries one feature's data together with the texts, colours and flags a list row binds to, and
 * groups such rows under a key for grouped lists. BindReviewList fills the attribute copy,
 * geometry, object id, table name, feature and title, and leaves every other member at its
 * default.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One feature as a list row: its attributes and geometry plus the texts, icon, colours and flags the lists show.
    /// </summary>
    public class FeatureAttributesHelper
    {
        /// <summary>
        /// BindReviewList fills it with a new dictionary built from the feature's attributes, so
        /// edits made here do not change the feature.
        /// </summary>
        public Dictionary<string, object> FeatureAttributeDictionary { get; set; }
        public Dictionary<string, MemoryStream> ObjImageStreamDictionaryList { get; set; }
        public Geometry FeatureGeometry { get; set; }
        public Geometry FeatureCenterPointGeometry { get; set; }
        public ArcGISFeature ArcGISFeature { get; set; }
        /// <summary>
        /// Set from the OBJECTID attribute through Convert.ToInt32, and also used to build the
        /// row's ClassId.
        /// </summary>
        public int ObjcetID { get; set; }
        public string GlobalID { get; set; }
        public string ParenetFeatureGlobalID { get; set; }
        public string TableName { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Built by CreateLocationTitle from the row and the table's edit-fields info, and shown as
        /// the row's label.
        /// </summary>
        public string Title { get; set; }
        public string TitleActivity { get; set; }
        public string TitleValue { get; set; }
        public string ListIcon { get; set; }
        public string STATUS { get; set; }
        public string Priority { get; set; }
        public string ZONE { get; set; }
        public string AssignedTech { get; set; }
        public string Technician { get; set; }
        public string ReqTarget { get; set; }
        public string RequestCity { get; set; }
        public string NEXTACTION { get; set; }
        public string QtyUnit { get; set; }
        public string RecDateTime { get; set; }
        public string DUEDATE { get; set; }
        public string StartDateTime { get; set; }
        public string EndDateTime { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public double Distance { get; set; }
        public string DistanceMiles { get; set; }
        public Color IconBackgroundColor { get; set; }
        public Color FrameColor { get; set; }
        public bool HasAttachment { get; set; }
        public bool IsChecked { get; set; }
        public bool IsSelected { get; set; }
        public bool BottomVisible { get; set; }
        public bool PlusButtonVisible { get; set; }
        public bool VisibilityPonintLinePoly { get; set; }
        public bool VisibilityStormDrain { get; set; }
        public bool VisibilityTrapLandServiceSample { get; set; }
        public bool VisibilityULV { get; set; }
    }

    /// <summary>
    /// A group of rows under its key, for grouped lists.
    /// </summary>
    public class FeatureAttributesHelperGroupList : List<FeatureAttributesHelper>
    {
        public string Key { get; }

        /// <summary>
        /// base(items) copies the given rows into this list, so later changes to the original list
        /// do not reach the group.
        /// </summary>
        public FeatureAttributesHelperGroupList(string key, List<FeatureAttributesHelper> items) : base(items)
        {
            Key = key;
        }
    }
}
