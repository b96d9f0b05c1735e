/*
 * Holds the app's shared session state as static members of AppSetting, plus small data models for
 * barrier spray routes, basemap choices, key-value pairs, container history and portal settings.
 * Any page or service can read or overwrite an AppSetting value, and the last write wins, so one
 * screen's stored choice becomes the next screen's input. Reference-typed members without
 * initialisers must be assigned before they are dereferenced, while those initialised here are
 * ready from the first access to the type. The model classes are property bags with no logic
 * linking their members.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using FieldSeeker.Helpers;
using FieldSeeker.Interface;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Interface;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Image = Microsoft.Maui.Controls.Image;

namespace FieldSeeker.Models
{
    /// <summary>
    /// App-wide session state held in plain static members. Values persist across pages until
    /// overwritten, and nothing here synchronises access from different threads.
    /// </summary>
    public partial class AppSetting
    {
        /// <summary>
        /// Concrete configuration and layer-name objects are created on first use of the type and
        /// can be replaced through the setters.
        /// </summary>
        public static IAppConfiguration Field { get; set; } = new AppConfiguration();
        public static IAppLayerNames Layers { get; set; } = new AppLayerNames();
        public static string PTAOrPolygonName { get; set; }
        public static string CommaSeperatedObject { get; set; }
        /// <summary>
        /// The explicit null matches a string's default, so this initialiser changes nothing at run
        /// time.
        /// </summary>
        public static string ZoneArea { get; set; } = null;
        /// <summary>
        /// A bool without an initialiser defaults to false, so this flag starts off until something
        /// sets it.
        /// </summary>
        public static bool FollowGPSSwtToggled { get; set; }
        public static string AreaUnit { get; set; }
        public static string AreaUnitProduct2 { get; set; }
        public static string AreaFrom { get; set; }
        /// <summary>
        /// Starts at 0, the first index, so a reader that uses it as a list position gets the first
        /// entry until another index is stored.
        /// </summary>
        public static int SearchFilterIndex { get; set; } = 0;
        public static bool IsFieldCase { get; set; } = false;
        /// <summary>
        /// Holds a MAUI Image view, and while this static property refers to it the view and
        /// everything it references stay reachable after its page closes.
        /// </summary>
        public static Image GpsToggleOff { get; set; }
        /// <summary>
        /// Stored as text, so checks against it compare strings, and "1" and "01" are different
        /// values.
        /// </summary>
        public static string ThemeIndex { get; set; }
        public static string VehicleName { get; set; }
        public static string VehicleLabelName { get; set; }
        public static string VehicleValue { get; set; }
        /// <summary>
        /// Starts at 0, which is also the int default, so code reading it cannot tell an unset
        /// vehicle from one whose ID is 0.
        /// </summary>
        public static int VehicleID { get; set; } = 0;
        /// <summary>
        /// Microsoft.Maui.Graphics.Color is a class, so TextColor and BackGroundColor are null
        /// until assigned rather than holding a default colour.
        /// </summary>
        public static Microsoft.Maui.Graphics.Color TextColor { get; set; }
        public static Microsoft.Maui.Graphics.Color BackGroundColor { get; set; }
        /// <summary>
        /// Holds a single FeatureLayer, not a collection, and each assignment replaces the previous
        /// layer for every reader.
        /// </summary>
        public static FeatureLayer FeatureLayers { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so string calls work before a format is
        /// read.
        /// </summary>
        public static string LocalDeviceDateFormat { get; set; }=string.Empty;
        public static bool Toggeled { get; set; } = false;
        public static bool isShow { get; set; } = false;
        public static bool OfflineSync { get; set; }
        public static bool loginAskCred { get; set; }
        /// <summary>
        /// Numeric settings such as this start at 0, and nothing here separates a stored 0 from one
        /// never assigned.
        /// </summary>
        public static double TimeInterval { get; set; }
        public static int DownloadScale { get; set; }
        /// <summary>
        /// SearchInfo starts as an empty list. PointList, RelatedData, GroupList, WebMapList and
        /// similar members without initialisers stay null until assigned.
        /// </summary>
        public static List<SearchResultInformation> SearchInfo { get; set; } = new List<SearchResultInformation>();
        public static double TracklogProximity { get; set; }
        public static string Name { get; set; }
        public static double StromDarainArea { get; set; }
        /// <summary>
        /// Kept apart from PreviousMapPoint, so the scouting path keeps its own last point while
        /// the general one changes.
        /// </summary>
        public static MapPoint PreviousMapPoint { get; set; }
        public static MapPoint PreviousScoutingMapPoint { get; set; }
        public static List<MapPoint> PointList { get; set; }
        /// <summary>
        /// A public static field rather than a property, so callers can replace the list object
        /// itself, and code still holding the old list keeps seeing the old items.
        /// </summary>
        public static List<PickerHelper> _tempObjPickerHelperList = new List<PickerHelper>();
        /// <summary>
        /// Each string key maps to one list. Add with a key already present throws, while assigning
        /// through the indexer replaces that key's list.
        /// </summary>
        public static Dictionary<string, List<Feature>> RelatedData { get; set; }
        /// <summary>
        /// A list of pairs rather than a dictionary, so the same key can appear more than once and
        /// insertion order is kept.
        /// </summary>
        public static List<KeyValuePair<string, bool>> tempOperationalLayerState { get; set; }
        /// <summary>
        /// Only one timer reference is kept. Assigning another one does not stop a timer that is
        /// already running.
        /// </summary>
        public static IDispatcherTimer _dispatcherTimer { get; set; }
        public static double LandingCountDuration { get; set; }
        public static double ScoutingInterval { get; set; }
        public static bool RestrictedToggeled { get; set; }
        public static bool IsOffline { get; set; }
        public static string OfflineMapArea { get; set; }
        public static double HistoryDaysLimit { get; set; }
        /// <summary>
        /// An int, unlike the other intervals here which are doubles, so a fractional value cannot
        /// be stored.
        /// </summary>
        public static int LarvInspectIntrval { get; set; }
        public static double RestrictedAreaDistance { get; set; }
        /// <summary>
        /// These totals are never reset by this class, so they keep their values until code sets
        /// them again or the process ends.
        /// </summary>
        public static int TotalVisitStromdrain { get; set; }
        public static int TotalMarkedStromDrain { get; set; }
        public static int TotlaStromDrainTreated { get; set; }
        public static double TotalUsedProduct { get; set; }
        public static string FieldScoutingType { get; set; }
        /// <summary>
        /// Unset char splitters hold '\0'. TableNameSplitter can only be set from within this
        /// assembly.
        /// </summary>
        public static char LayerNameSplitter { get; set; }
        /// <summary>
        /// Holds one query result at a time; assigning a new result replaces it for every reader.
        /// </summary>
        public static FeatureQueryResult ProductInventoryTransactionsFeature { get; set; }
        public static char TableNameSplitter { get; internal set; }
        public static string SelectedZoneName { get; set; }
        /// <summary>
        /// Set separately from SelectedZoneName, so nothing here keeps the ID and the name
        /// consistent.
        /// </summary>
        public static int SelectedZoneID { get; set; }
        public static string GlobalID { get; set; }
        public static string SDOfflineObjectID { get; set; }
        /// <summary>
        /// Both format strings start null, unlike LocalDeviceDateFormat, so DateTime.ToString
        /// called with them before assignment falls back to the general format.
        /// </summary>
        public static string DateFormats { get; set; }
        public static string TimeFormatsFormats { get; set; }
        public static List<BindKeyValueData> GroupList { get; set; }
        public static List<BindKeyValueData> WebMapList { get; set; }
        public static string MeasureMentType { get; set; }
        public static bool IsRecordStatus { get; set; }
        public static double RestrictedInterval { get; set; }
        public static double SDTreatInterval { get; set; }
        public static string LCDefaultSpecies { get; set; }
        public static int SiteVisitAddTreatLimit { get; set; }
        public static int StormDrainMoveToLimit { get; set; }
        public static int ServiceRequestMoveToLimit { get; set; }
        public static MapPoint CurrentMapPoint { get; set; }
        public static FeatureTable searchFeatureTable { get; set; }
        /// <summary>
        /// As with ZoneArea, these explicit nulls match the defaults.
        /// </summary>
        public static FeatureLayer pointSymbFeatureLayer { get; set; } = null;
        public static Feature pointSymbFeature { get; set; } = null;
        public static string SearchLayerName { get; set; }
        public static string locationSR { get; set; }
        public static string LstagesType { get; set; }
        public static string ActionType { get; set; }
        public static string SitecondType { get; set; }
        public static string TempObjID { get; set; }
        public static string FeatureName { get; set; }
        public static string Zone { get; set; }
        public static string Zone2 { get; set; }
        public static string SelectedVehicle { get; set; }
        public static string checkGeom { get; set; }
        public static string Layer { get; set; }
        public static bool IsfieldSoutingVisible { get; set; } = false;
        public static bool IsStormDrainVisible { get; set; } = false;
        /// <summary>
        /// Typed as object, so readers must cast or pattern-match to whatever type was stored, and
        /// a wrong cast throws InvalidCastException.
        /// </summary>
        public static object itm { get; set; }
        public static object ProductPickerSelectedIndexSender { get; set; }
        public static string LastComment { get; set; }
        /// <summary>
        /// A static delegate keeps its target object alive until it is cleared or replaced.
        /// </summary>
        public static EventHandler<EventArgs> SubmitButtonHandler { get; set; }
        /// <summary>
        /// Unlike most flags here this one starts true, as do TimeCardAutoEntry, SortDomainValue,
        /// IsSrCreate, IsSrEdit, SearchOriginalSymbol and isSymbologyRequired.
        /// </summary>
        public static bool IsFieldScoutingContinue { get; set; } = true;
        public static bool IsTreatmentDrawSave { get; set; } = false;
        public static bool IsDrawInPartial { get; set; } = false;
        /// <summary>
        /// Starts null rather than empty, so string methods called on it before assignment throw
        /// NullReferenceException.
        /// </summary>
        public static string FieldTech { get; set; } = null;
        public static bool TechAllowDelete { get; set; } = false;
        public static bool TechSdDelete { get; set; } = false;
        public static bool TimeCardAutoEntry { get; set; } = true;
        public static bool TechAllowEdit { get; set; } = false;
        public static bool IsOfflineMapAreas { get; set; } = false;
        public static bool ShowUlvSprayTools { get; set; } = false;
        public static bool SiteVisitCopyComments { get; set; } = false;
        public static bool EnableRodentRelatedRecord { get; set; } = false;
        public static bool SortDomainValue { get; set; } = true;
        /// <summary>
        /// The first and second product lists are separate and start null, so each must be assigned
        /// before it is iterated.
        /// </summary>
        public static List<ActivityStromDrainInformation> firstProductData { get; set; }
        public static List<ActivityStromDrainInformation> secondProductData { get; set; }
        public static bool SymbologyTreatPresent { get; set; } = false;
        public static bool IsSrCreate { get; set; } = true;
        public static bool IsSrEdit { get; set; } = true;
        public static bool IsSrAutoAssign { get; set; } = false;
        /// <summary>
        /// Starts empty. Add with an existing key throws ArgumentException, the indexer setter
        /// overwrites that key's value, and lookups are case-sensitive under the default comparer.
        /// </summary>
        public static Dictionary<string, string> SDCustomretreat { get; set; } = new Dictionary<string, string>();
        public static bool IsGroupViewDisplay { get; set; } = false;
        public static bool IsListViewRefresh { get; set; } = false;
        public static bool AcresHectaresBothPresent { get; set; } = false;
        public static bool TreatAcresHectaresBothPresent { get; set; } = false;
        public static bool LineMeterFeetBothPresent { get; set; } = false;
        /// <summary>
        /// The three required-field lists start empty, and with no entries a Contains check always
        /// returns false.
        /// </summary>
        public static List<string> RequiredTreatmentFieldList { get; set; } = new List<string>();
        public static List<string> RequiredInspectionFieldList { get; set; } = new List<string>();
        public static List<string> RequiredSampleFieldList { get; set; } = new List<string>();
        /// <summary>
        /// These collections are created once per process and shared by every reader. Items stay
        /// until they are removed or the field is reassigned.
        /// </summary>
        public static List<object> myList = new List<object>();
        /// <summary>
        /// Each entry is one dictionary of string keys to values, and the list keeps duplicates and
        /// insertion order.
        /// </summary>
        public static List<Dictionary<string, object>> InspectionSampleDetailList = new List<Dictionary<string, object>>();
        public static List<Dictionary<string, object>> InspectionTreatmentDetailList = new List<Dictionary<string, object>>();        
        /// <summary>
        /// A single instance is created on first use of the type; assigning a new one leaves any
        /// earlier reference pointing at the old instance.
        /// </summary>
        public static OfflineInformation OfflinrCollectionBinding { get; set; } = new OfflineInformation();
        public static bool ContinueTreatment { get; set; } = false;
        public static bool SearchOriginalSymbol { get; set; } = true;
        public static bool TreatmentAreaPrompt { get; set; } = false;
        public static bool invRefreshClicked { get; set; } = false;
        public static bool EnterPriseLogin { get; set; } = false;
        public static bool EnterpriseAttachmentVisibility { get; set; } = false;
        public static bool AutoSyncStatus { get; set; } = false;
        public static bool IosRefreshClicked { get; set; } = false;
        public static bool IsSiteVisitSavedSuccessful { get; set; } = false;
        public static bool IsApplyPolygonFormmClick { get; set; }=false;
        public static bool IsPtaNearby { get; set; }=false;
        public static bool isSymbologyRequired { get; set; }= true;
        public static bool IsPtaDraw { get; set; }= false;
        public static bool hasSVAttach { get; set; } = false;
        public static bool IsTreatmentDraw { get; set; } = false;
        public static bool SVTrue { get; set; } = false;
        public static bool RtwRelatedData { get; set; } = false;
        public static bool SubmitTreatmentDraw { get; set; } = false;
        /// <summary>
        /// Add with a duplicate key throws ArgumentException, while the indexer setter overwrites
        /// the stored value.
        /// </summary>
        public static Dictionary<string, object> _tempAttributes = new Dictionary<string, object>();
        /// <summary>
        /// These string lists start empty and accept duplicates, so adding the same value twice
        /// makes it appear twice.
        /// </summary>
        public static List<string> LarvalstagesList = new List<string>();
        public static List<string> HabitatList = new List<string>();
        public static List<string> ContainerList = new List<string>();
        public static List<string> ActionList = new List<string>();
        /// <summary>
        /// Bound views are notified when items are added or removed. Reassigning the static field
        /// itself raises no notification.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<string> LayerLists = new System.Collections.ObjectModel.ObservableCollection<string>();
        /// <summary>
        /// Add, Remove and Clear raise CollectionChanged, with Clear reported as a Reset.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<string> AreaTypes = new System.Collections.ObjectModel.ObservableCollection<string>();
        public static bool addIconClicked { get; set; } = false;
        public static bool editForm { get; set; } = false;

        /// <summary>
        /// OnlineMapAreasList and FeatureGeometry start as empty lists, so a loop over either
        /// before any assignment runs zero times.
        /// </summary>
        public static List<MapArea> OnlineMapAreasList { get; set; } = new List<MapArea>();
        public static List<Geometry> FeatureGeometry { get; set; } = new List<Geometry>();
        /// <summary>
        /// Service request counters start at 0, and the status title starts as "Open".
        /// </summary>
        public static int OpenSRCount { get; set; } = 0;
        public static int AssignedSRCount { get; set; } = 0;
        public static int RectifiedSRCount { get; set; } = 0;
        public static int ClosedSRCount { get; set; } = 0;
        public static int RejectedSRCount { get; set; } = 0;
        public static string StatusTitle { get; set; } = "Open";
        public static bool SerViceRequestLoad { get; set; } = false;
        /// <summary>
        /// Starts as an empty string, so length and equality checks work before an ID is stored.
        /// </summary>
        public static string OrganizationID { get; set; } = string.Empty;
        public static bool IsComingFromLogout { get; set; } = false;
        public static bool DirectCalled { get; set; } = false;
        public static bool ApplyFilterEnable { get; set; }=false;
        /// <summary>
        /// Empty rather than null, so a label bound to it shows no text before a value is set.
        /// </summary>
        public static string SyncingFileLabel { get; set; } = string.Empty;
        public static bool selectAllStromDrainFromMap { get; set; } = false;
    }

    /// <summary>
    /// Barrier spray route feature record with its layer, geometry and the selected ArcGIS feature.
    /// </summary>
    public class BarrierSprayRouteInformation
    {
        /// <summary>
        /// The type, mode and symbol fields are free text, with no checks on allowed values.
        /// </summary>
        public string FeaturesType { get; set; }
        public string FeaturesMode { get; set; }
        public string SymbleType { get; set; }
        /// <summary>
        /// One Geometry per record, unlike the static AppSetting.FeatureGeometry list of the same
        /// name.
        /// </summary>
        public Geometry FeatureGeometry { get; set; }
        public FeatureLayer SelectedFeatureLayer { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Defaults to 0 until populated, so a record never filled in shows an OBJECTID of 0.
        /// </summary>
        public int OBJECTID { get; set; }
        public string ROUTENAME { get; set; }
        public string ZONE { get; set; }
        public string ZONE2 { get; set; }
        public string EXTERNAL_ID { get; set; }
        /// <summary>
        /// ACRES and Shape__Length are plain doubles, and no unit conversion happens here.
        /// </summary>
        public double ACRES { get; set; }
        /// <summary>
        /// Unset, this holds Guid.Empty, since Guid is a value type and cannot be null.
        /// </summary>
        public Guid GlobalID { get; set; }
        /// <summary>
        /// Unset CreationDate and EditDate hold default(DateTime) rather than null, because
        /// DateTime is a value type.
        /// </summary>
        public DateTime CreationDate { get; set; }
        public string Creator { get; set; }
        public DateTime EditDate { get; set; }
        public string Editor { get; set; }
        public double Shape__Length { get; set; }
        /// <summary>
        /// A per-instance list, not static like the lists on the other models.
        /// </summary>
        public List<BarrierSprayRouteInformation> BarrierSprayRouteInformationList { get; set; }
        /// <summary>
        /// Held alongside the separate attribute properties above, and setting one does not update
        /// the other.
        /// </summary>
        public ArcGISFeature SelectedArcGISFeature { get; set; }
    }

    /// <summary>
    /// Plain backing fields with no change notification, so a bound view does not refresh when a
    /// property is set after binding.
    /// </summary>
    public class BaseMapSelectorModel
    {
        /// <summary>
        /// Color resolves to Microsoft.Maui.Graphics.Color through the using directive, the same
        /// type as AppSetting.TextColor.
        /// </summary>
        private Color _backgroundColor;
        private string _basemapName;
        private Uri _imageSource;
        /// <summary>
        /// Each setter only stores the value, with no validation and no change event, so null is
        /// accepted.
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
            }
        }

        public string BaseMapName
        {
            get { return _basemapName; }
            set
            {
                _basemapName = value;
            }
        }

        /// <summary>
        /// Stored as a Uri, and a null or relative Uri is kept as given.
        /// </summary>
        public Uri ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
            }
        }
        /// <summary>
        /// BaseMapID is set separately from BaseMapName, so nothing here ties the ID to the name or
        /// to BaseMapItem.
        /// </summary>
        public string BaseMapID { get; set; }
        /// <summary>
        /// Keeps the ArcGIS Basemap object in the same record as its display name, colour and
        /// image.
        /// </summary>
        public Basemap BaseMapItem { get; set; }

    }

    /// <summary>
    /// The element type of AppSetting.GroupList and AppSetting.WebMapList. It has no Equals
    /// override, so two instances with the same Key and Value are different objects for Contains
    /// and Remove.
    /// </summary>
    public class BindKeyValueData
    {
        public string Value { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// The object ID is held as a string, so numeric ordering or comparison needs a parse first.
    /// </summary>
    public class ContainerRelateHistory
    {
        public string ObjectId { get; set; }
        public string ContainerType { get; set; }
    }

    /// <summary>
    /// Portal and OAuth client settings kept as plain strings.
    /// </summary>
    public class EnterpriseModel
    {
        /// <summary>
        /// All four values are plain strings, and the setters accept malformed URLs or empty IDs
        /// without complaint.
        /// </summary>
        public string PortalURL { get; set; }
        public string ClientID { get; set; }
        public string ClientSecret { get; set; }
        public string RedirectURI { get; set; }
    }
}
