/*
 * Carries one service request: its attribute values copied into typed properties, plus the ArcGIS
 * feature, layer and geometry they belong to, a dictionary of changed values and attachment
 * streams keyed by string. Nothing here loads or saves; other code fills the properties and reads
 * them back, so every property keeps its type default until set.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Geometry;

namespace FieldSeeker.Models
{
    public class ServicesRequestInformation
    {
        /// <summary>
        /// <br>Type of Features</br>
        /// <br>ParksRecSites</br>
        /// </summary>
        public string FeaturesType { get; set; }

        /// <summary>
        /// <br>Online or Offline</br>
        /// <br>ONLINE</br>
        /// <br>OFFLINE</br>
        /// </summary>
        public string FeaturesMode { get; set; }

        /// <summary>
        /// <para>Symble display for the particular Optoins</para>
        /// <example>
        /// <br>LightsOn</br>
        /// <br>LightsOff</br>
        /// <br>Overview</br>
        /// <br>Detail</br>
        /// <br>BadData</br>
        /// <br>Breeding</br>
        /// </example>
        /// </summary>
        public string SymbleType { get; set; }

        /// <summary>
        /// Set independently of SelectedArcGISFeature and FeatureGeometry; nothing here keeps the
        /// three in step.
        /// </summary>
        public FeatureLayer SelectedFeatureLayer { get; set; }

        public string Title { get; set; }
        public int OBJECTID { get; set; }
        /// <summary>
        /// DateTime is a value type, so this and every other date field reads DateTime.MinValue,
        /// not null, when no value was copied in; check for MinValue before showing or saving it.
        /// </summary>
        public DateTime RECDATETIME { get; set; }
        public string SOURCE { get; set; }
        public string ENTRYTECH { get; set; }
        public string PRIORITY { get; set; }
        public string SUPERVISOR { get; set; }
        public string ASSIGNEDTECH { get; set; }
        public string STATUS { get; set; }
        /// <summary>
        /// Integer fields such as this one, REQPERMISSION, REVIEWED and ACCEPTED default to 0 when
        /// unset, which cannot be told apart from a stored 0.
        /// </summary>
        public int CLRANON { get; set; }
        public string CLRFNAME { get; set; }
        public string CLRLNAME { get; set; }
        public string CLRPHONE1 { get; set; }
        public string CLRPHONE2 { get; set; }
        public string CLREMAIL { get; set; }
        public string CLRCOMPANY { get; set; }
        public string CLRADDR1 { get; set; }
        public string CLRADDR2 { get; set; }
        public string CLRCITY { get; set; }
        public string CLRSTATE { get; set; }
        public string CLRZIP { get; set; }
        public string CLROTHER { get; set; }
        public string CLRCONTPREF { get; set; }
        public string REQCOMPANY { get; set; }
        public string REQADDR1 { get; set; }
        public string REQADDR2 { get; set; }
        public string REQCITY { get; set; }
        public string REQSTATE { get; set; }
        public string REQZIP { get; set; }
        public string REQCROSSST { get; set; }
        public string REQSUBDIV { get; set; }
        public string REQMAPGRID { get; set; }
        public int REQPERMISSION { get; set; }
        public string REQTARGET { get; set; }
        public string REQDESCR { get; set; }
        public string REQNOTESFORTECH { get; set; }
        public string REQNOTESFORCUST { get; set; }
        public string REQFLDNOTES { get; set; }
        public string REQPROGRAMACTIONS { get; set; }
        public DateTime DATETIMECLOSED { get; set; }
        public string TECHCLOSED { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        public int SR_NUMBER { get; set; }
        public int REVIEWED { get; set; }
        public string REVIEWEDBY { get; set; }
        public DateTime REVIEWEDDATE { get; set; }
        public int ACCEPTED { get; set; }
        public DateTime ACCEPTEDDATE { get; set; }
        public string REJECTEDBY { get; set; }
        public DateTime REJECTEDDATE { get; set; }
        public string REJECTEDREASON { get; set; }
        public string LOCATIONNAME { get; set; }
        public string ZONE { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public string ZONE2 { get; set; }
        public DateTime DUEDATE { get; set; }
        public string ACCEPTEDBY { get; set; }
        public string COMMENTS { get; set; }
        public DateTime ESTCOMPLETEDATE { get; set; }
        public string NEXTACTION { get; set; }
        public int RECORDSTATUS { get; set; }
        /// <summary>
        /// Defaults to Guid.Empty when never assigned.
        /// </summary>
        public Guid GlobalID { get; set; }

        /// <summary>
        /// The feature object itself, separate from the copied attribute properties above; changing
        /// those properties does not change this feature's attributes.
        /// </summary>
        public ArcGISFeature SelectedArcGISFeature { get; set; }

        public Geometry FeatureGeometry { get; set; }

        /// <summary>
        /// Per-instance list of the same type, so one record can hold others; null until a caller
        /// assigns one.
        /// </summary>
        public List<ServicesRequestInformation> ServiceRequestFeaturesDataList { get; set; }

        //<summary>
        // Store changed value to the feature layer attributes
        // </summary>
        public Dictionary<string, object> SiteVisitValueDictionary { get; set; }

        //"New MemoryStream object for the attachment."
        public Dictionary<string, MemoryStream> ImageMemoryStreamList { get; set; }

        /// <summary>
        /// Static, so one list is shared by all instances and the whole app; it has no initializer
        /// and stays null until first assigned, so callers must assign it before adding.
        /// </summary>
        public static List<ServicesRequestInformation> ServicesRequestInformationList { get; set; }
    }
}
