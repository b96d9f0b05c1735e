/*
 * Declares read-write string properties that hold one name per layer or table, which an
 * implementer fills in and callers read. There are no methods, so each value is only what was last
 * stored.
 */
namespace FieldSeeker.Interface
{
    /// <summary>
    /// Settable layer names, one string per layer. The list does not match LayerEnum one for one:
    /// PickList, Pool, PoolDetail and SpeciesAbundance have no LayerEnum member, and LayerEnum's
    /// FIELDSEEKERLOG and LocationAddress have no name here. Code cannot map one onto the other by
    /// member name alone.
    /// </summary>
    public interface IAppLayerNames
    {
       /// <summary>
       /// Some members share a name with NewLocationType members, such as PointLocation,
       /// TrapLocation, QALarvCount, RestrictedArea and RodentInspection. Others do not line up:
       /// NewLocationType has StormDrainLocation and ServiceRequestLocation, while this interface
       /// has StormDrain and ServiceRequest.
       /// </summary>
       string BarrierSpray{get;set;}
        string PointLocation { get; set; }
        string LineLocation { get; set; }
        string PolygonLocation { get; set; }
        string LandingCountLocation { get; set; }
        string SampleLocation { get; set; }
        string ProposedTreatmentArea { get; set; }
        string TrapLocation { get; set; }
        /// <summary>
        /// Zones and Zones2 are separate layer names, so setting one leaves the other unchanged.
        /// </summary>
        string Zones { get; set; }
        string Zones2 { get; set; }
        string PickList { get; set; }
        string Product { get; set; }
        string ProductInventory { get; set; }
        string ServiceRequest { get; set; }
        string Technician { get; set; }
        /// <summary>
        /// ULVSprayRoute, BarrierSprayRoute and the first member, BarrierSpray, are three separate
        /// names, so a barrier route and a barrier spray can point at different layers.
        /// </summary>
        string ULVSprayRoute { get; set; }
        string TreatmentArea { get; set; }
        string BarrierSprayRoute { get; set; }
        string TreatmentLine { get; set; }
        string StormDrain { get; set; }
        string SpraySession { get; set; }
        string Treatment { get; set; }
        string Pool { get; set; }
        string PoolDetail { get; set; }
        string SpeciesAbundance { get; set; }
        string ProductInventoryTransactions { get; set; }
        string TimeCard { get; set; }
        string MosquitoInspection { get; set; }
        string LandingCount { get; set; }
        string TrapData { get; set; }
        string SampleCollection { get; set; }
        string InspectionSample { get; set; }
        string InspectionSampleDetail { get; set; }
        string FieldSeekerConfig { get; set; }
        string Tracklog { get; set; }
        string LocationTracking { get; set; }
        string FieldScoutingLog { get; set; }
        string OfflineMapAreas { get; set; }
        string QAMosquitoInspection { get; set; }
        string QAProductObservation { get; set; }
        string QALarvCount { get; set; }
        string RestrictedArea { get; set; }
        /// <summary>
        /// ContainerRelate, HabitatRelate and StormDrainInspectionRelate are three separate names,
        /// each set on its own.
        /// </summary>
        string ContainerRelate { get; set; }
        string HabitatRelate { get; set; }

        string MeasurementConversions { get; set; }
        string MeasurementUnits { get; set; }
        string StormDrainInspectionRelate { get; set; }
        string RodentLocation { get; set; }
        string RodentInspection { get; set; }
        string CompositeProductFormulation { get; set; }
        string WetlandsLine { get; set; }
        string MaintenanceActivity { get; set; }
        string BeeHives { get; set; }
        string StormDrainTreatment { get; set; }
        string SiteVisits { get; set; }
    }
}
