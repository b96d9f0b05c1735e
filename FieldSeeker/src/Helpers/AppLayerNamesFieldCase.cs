/*
 * Supplies every layer and table name in lower case through the IAppLayerNames interface, so code
 * that looks tables up by name can use this set wherever tables carry lower-case names. Each value
 * is its property name lower-cased with nothing added or removed; for example TrapLocation gives
 * "traplocation" and QALarvCount gives "qalarvcount". The setters are public, so any holder of the
 * object can replace a value, and the strings here are only the starting values.
 */
using FieldSeeker.Interface;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Lower-case counterpart of AppLayerNames, for offline data whose table names are stored in lower case.
    /// </summary>
    internal class AppLayerNamesFieldCase : IAppLayerNames
    {
        public string BarrierSpray { get; set; } = "barrierspray";
        public string PointLocation { get; set; } = "pointlocation";
        public string LineLocation { get; set; } = "linelocation";
        public string PolygonLocation { get; set; } = "polygonlocation";
        public string LandingCountLocation { get; set; } = "landingcountlocation";
        public string SampleLocation { get; set; } = "samplelocation";
        public string ProposedTreatmentArea { get; set; } = "proposedtreatmentarea";
        public string TrapLocation { get; set; } = "traplocation";
        /// <summary>
        /// Zones and Zones2 are the two names the map tap handler never offers for selection; when
        /// AppSetting.Layers holds this set, these lower-case values are what that handler compares
        /// table names against.
        /// </summary>
        public string Zones { get; set; } = "zones";
        public string Zones2 { get; set; } = "zones2";
        public string PickList { get; set; } = "picklist";
        public string Product { get; set; } = "product";
        public string ProductInventory { get; set; } = "productinventory";
        public string ServiceRequest { get; set; } = "servicerequest";
        public string Technician { get; set; } = "technician";
        public string ULVSprayRoute { get; set; } = "ulvsprayroute";
        public string TreatmentArea { get; set; } = "treatmentarea";
        public string BarrierSprayRoute { get; set; } = "barriersprayroute";
        public string TreatmentLine { get; set; } = "treatmentline";
        /// <summary>
        /// The value is "stormdrain", while the offline storm drain edit in the map tap handler
        /// names its table with the literal "StormDrain" rather than through this set.
        /// </summary>
        public string StormDrain { get; set; } = "stormdrain";
        public string SpraySession { get; set; } = "spraysession";
        public string Treatment { get; set; } = "treatment";
        public string Pool { get; set; } = "pool";
        public string PoolDetail { get; set; } = "pooldetail";
        public string SpeciesAbundance { get; set; } = "speciesabundance";
        /// <summary>
        /// ProductInventoryTransactions and ProductInventory share a prefix; exact comparison keeps
        /// them apart, while a substring test on "productinventory" would match both.
        /// </summary>
        public string ProductInventoryTransactions { get; set; } = "productinventorytransactions";
        public string TimeCard { get; set; } = "timecard";
        public string MosquitoInspection { get; set; } = "mosquitoinspection";
        public string LandingCount { get; set; } = "landingcount";
        public string TrapData { get; set; } = "trapdata";
        public string SampleCollection { get; set; } = "samplecollection";
        public string InspectionSample { get; set; } = "inspectionsample";
        public string InspectionSampleDetail { get; set; } = "inspectionsampledetail";
        public string FieldSeekerConfig { get; set; } = "fieldseekerconfig";
        public string Tracklog { get; set; } = "tracklog";
        public string LocationTracking { get; set; } = "locationtracking";
        public string FieldScoutingLog { get; set; } = "fieldscoutinglog";
        public string OfflineMapAreas { get; set; } = "offlinemapareas";
        public string QAMosquitoInspection { get; set; } = "qamosquitoinspection";
        public string QAProductObservation { get; set; } = "qaproductobservation";
        public string QALarvCount { get; set; } = "qalarvcount";
        public string RestrictedArea { get; set; } = "restrictedarea";
        public string ContainerRelate { get; set; } = "containerrelate";
        public string HabitatRelate { get; set; } = "habitatrelate";
        public string MeasurementConversions { get; set; } = "measurementconversions";
        public string MeasurementUnits { get; set; } = "measurementunits";
        /// <summary>
        /// StormDrainInspectionRelate and MosquitoInspection are the two names the storm drain edit
        /// compares with the table's relationship names to decide whether a follow-on record is
        /// created.
        /// </summary>
        public string StormDrainInspectionRelate { get; set; } = "stormdraininspectionrelate";
        public string RodentLocation { get; set; } = "rodentlocation";
        public string RodentInspection { get; set; } = "rodentinspection";
        public string CompositeProductFormulation { get; set; } = "compositeproductformulation";
        public string WetlandsLine { get; set; } = "wetlandsline";
        public string MaintenanceActivity { get; set; } = "maintenanceactivity";
        public string BeeHives { get; set; } = "beehives";
        public string StormDrainTreatment { get; set; } = "stormdraintreatment";
        /// <summary>
        /// Multi-word names keep no separator once lowered, so SiteVisits becomes "sitevisits",
        /// like every other name here.
        /// </summary>
        public string SiteVisits { get; set; } = "sitevisits";
    }
}
