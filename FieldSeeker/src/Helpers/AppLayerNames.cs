/*
 * Supplies the layer and table names the app uses, as settable string properties whose defaults
 * match their own property names; for example, ProductInventoryTransactions defaults to
 * "ProductInventoryTransactions". Because the class implements IAppLayerNames, an instance can be
 * passed wherever that interface is expected. Every property has a public setter, so a caller can
 * replace any default after construction and later readers of that instance see the new value.
 */
using FieldSeeker.Interface;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Every member is an auto-property initialized inline, so a new instance holds all of the
    /// default names without any constructor logic, and no name is derived from another at run
    /// time.
    /// </summary>
    internal class AppLayerNames : IAppLayerNames
    {
        /// <summary>
        /// Each default is a literal kept exactly as written, including its case and any plural
        /// form such as BeeHives or SiteVisits, so a lookup that compares names exactly needs the
        /// stored name to match character for character.
        /// </summary>
        public string BarrierSpray { get; set; } = "BarrierSpray";
        public string PointLocation { get; set; } = "PointLocation";
        public string LineLocation { get; set; } = "LineLocation";
        public string PolygonLocation { get; set; } = "PolygonLocation";
        public string LandingCountLocation { get; set; } = "LandingCountLocation";
        public string SampleLocation { get; set; } = "SampleLocation";
        public string ProposedTreatmentArea { get; set; } = "ProposedTreatmentArea";
        public string TrapLocation { get; set; } = "TrapLocation";
        public string Zones { get; set; } = "Zones";
        /// <summary>
        /// Zones2 is its own entry with its own default; assigning Zones leaves Zones2 unchanged,
        /// and the reverse is also true.
        /// </summary>
        public string Zones2 { get; set; } = "Zones2";
        public string PickList { get; set; } = "PickList";
        public string Product { get; set; } = "Product";
        public string ProductInventory { get; set; } = "ProductInventory";
        public string ServiceRequest { get; set; } = "ServiceRequest";
        public string Technician { get; set; } = "Technician";
        public string ULVSprayRoute { get; set; } = "ULVSprayRoute";
        public string TreatmentArea { get; set; } = "TreatmentArea";
        public string BarrierSprayRoute { get; set; } = "BarrierSprayRoute";
        public string TreatmentLine { get; set; } = "TreatmentLine";
        public string StormDrain { get; set; } = "StormDrain";
        public string SpraySession { get; set; } = "SpraySession";
        public string Treatment { get; set; } = "Treatment";
        public string Pool { get; set; } = "Pool";
        public string PoolDetail { get; set; } = "PoolDetail";
        public string SpeciesAbundance { get; set; } = "SpeciesAbundance";
        /// <summary>
        /// TruckInventoryReview finds its transactions table through
        /// AppSetting.Layers.ProductInventoryTransactions, a member with this same name, for both
        /// the online and the offline query.
        /// </summary>
        public string ProductInventoryTransactions { get; set; } = "ProductInventoryTransactions";
        public string TimeCard { get; set; } = "TimeCard";
        public string MosquitoInspection { get; set; } = "MosquitoInspection";
        public string LandingCount { get; set; } = "LandingCount";
        public string TrapData { get; set; } = "TrapData";
        public string SampleCollection { get; set; } = "SampleCollection";
        public string InspectionSample { get; set; } = "InspectionSample";
        public string InspectionSampleDetail { get; set; } = "InspectionSampleDetail";
        public string FieldSeekerConfig { get; set; } = "FieldSeekerConfig";
        public string Tracklog { get; set; } = "Tracklog";
        public string LocationTracking { get; set; } = "LocationTracking";
        public string FieldScoutingLog { get; set; } = "FieldScoutingLog";
        public string OfflineMapAreas { get; set; } = "OfflineMapAreas";
        /// <summary>
        /// These QA-prefixed names are separate entries from MosquitoInspection and the others, and
        /// they are not built from them at run time.
        /// </summary>
        public string QAMosquitoInspection { get; set; } = "QAMosquitoInspection";
        public string QAProductObservation { get; set; } = "QAProductObservation";
        public string QALarvCount { get; set; } = "QALarvCount";
        public string RestrictedArea { get; set; } = "RestrictedArea";
        public string ContainerRelate { get; set; } = "ContainerRelate";
        public string HabitatRelate { get; set; } = "HabitatRelate";
        public string MeasurementConversions { get; set; } = "MeasurementConversions";
        public string MeasurementUnits { get; set; } = "MeasurementUnits";
        public string StormDrainInspectionRelate { get; set; } = "StormDrainInspectionRelate";
        public string RodentLocation { get; set; } = "RodentLocation";
        public string RodentInspection { get; set; } = "RodentInspection";
        public string CompositeProductFormulation { get; set; } = "CompositeProductFormulation";
        public string WetlandsLine { get; set; } = "WetlandsLine";
        public string MaintenanceActivity { get; set; } = "MaintenanceActivity";
        public string BeeHives { get; set; } = "BeeHives";
        public string StormDrainTreatment { get; set; } = "StormDrainTreatment";
        public string SiteVisits { get; set; } = "SiteVisits";
    }
}
