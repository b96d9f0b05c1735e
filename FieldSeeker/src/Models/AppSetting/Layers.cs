/*
 * Layer names as compile-time string constants in one static class, so code can refer to a layer
 * by a checked member name instead of retyping the text. Most values equal their member names.
 * BeeHives contains a space ("Bee Hives"), and Zone is the lower-case "zone" while Zone2 is
 * capitalised. Being const, the values are copied into calling code when it is compiled.
 */
namespace FieldSeeker.Models.AppSettingLayerNames { 
public static class Layers
{
    public const string LocationTracking = "LocationTracking";
    public const string MaintenanceActivity = "MaintenanceActivity";
    public const string Tracklog = "Tracklog";
    /// <summary>
    /// The only value here that contains a space.
    /// </summary>
    public const string BeeHives = "Bee Hives";
    public const string TimeCard = "TimeCard";
    public const string FieldScoutingLog = "FieldScoutingLog";
    public const string QAMosquitoInspection = "QAMosquitoInspection";
    public const string QALarvCount = "QALarvCount";
    public const string QAProductObservation = "QAProductObservation";
    public const string ServiceRequest = "ServiceRequest";
    public const string ContainerRelate = "ContainerRelate";
    public const string HabitatRelate = "HabitatRelate";
    public const string PoolDetail = "PoolDetail";
    public const string Pool = "Pool";
    public const string SpeciesAbundance = "SpeciesAbundance";
    public const string InspectionSample = "InspectionSample";
    public const string InspectionSampleDetail = "InspectionSampleDetail";
    public const string PointLocation = "PointLocation";
    public const string LineLocation = "LineLocation";
    public const string PolygonLocation = "PolygonLocation";
    public const string LandingCountLocation = "LandingCountLocation";
    public const string SampleLocation = "SampleLocation";
    public const string TrapLocation = "TrapLocation";
    public const string MosquitoInspection = "MosquitoInspection";
    public const string TrapData = "TrapData";
    public const string RestrictedArea = "RestrictedArea";
    public const string TreatmentArea = "TreatmentArea";
    public const string BarrierSprayRoute = "BarrierSprayRoute";
    public const string ULVSprayRoute = "ULVSprayRoute";
    public const string BarrierSpray = "BarrierSpray";
    public const string WetlandsLine = "WetlandsLine";
    public const string Treatment = "Treatment";
    public const string StormDrain = "StormDrain";
    public const string SampleCollection = "SampleCollection";
    public const string LandingCount = "LandingCount";
    public const string ProposedTreatmentArea = "ProposedTreatmentArea";
    /// <summary>
    /// The two zone names differ in case and form ("Zone2" and "zone"), so case-sensitive lookups
    /// must use each exactly.
    /// </summary>
    public const string Zone2 = "Zone2";
    public const string Zone = "zone";
    public const string SiteVisits = "SiteVisits";
    public const string Search = "Search";
    /// <summary>
    /// Rodent layer names, in the same format as the others.
    /// </summary>
    public const string RodentLocation= "RodentLocation";
    public const string RodentInspection = "RodentInspection";


}
}
