/*
 * Declares a set of read-write string properties that an implementing class fills in and the rest
 * of the app reads. There are no methods, so there is no required call order, and a member's value
 * is whatever the implementer last stored in it. The members cover user and assignment settings
 * (user, role, zone, vehicle) and the keys used across requests, treatments, inspections, samples,
 * inventory and measurement units. Nothing here checks a value or works one out from another, so
 * an unset member holds whatever default the implementer gives it.
 */
using FieldSeeker.Interface;

namespace FieldSeekerMAUI.Interface
{
    /// <summary>
    /// Settable strings, mostly field names. Each member stands on its own, so setting one does not
    /// change any other, even one that looks related.
    /// </summary>
    public interface IAppConfiguration
    {
       /// <summary>
       /// Active and ActiveInUpperCase further down are two members, so code that reads one does
       /// not see a value stored in the other.
       /// </summary>
       string Active { get; set; }
        string TYPE { get; set; }
        string Truck { get; set; }
        /// <summary>
        /// SDMOVE, SDDELETE and AllowDelete are three distinct settings, so a caller that checks
        /// only AllowDelete does not see SDDELETE.
        /// </summary>
        string SDMOVE { get; set; }
        string SDDELETE { get; set; }
        string AllowDelete { get; set; }
        /// <summary>
        /// UserName, Name, TechName, Technician, FieldTech and AssignedTech are six separate
        /// strings. Use the one the consuming code reads, not the one whose name seems closest.
        /// </summary>
        string UserName { get; set; }
        string Name { get; set; }
        string TechName { get; set; }
        string Value { get; set; }
        string Supervisor { get; set; }
        string Role { get; set; }
        /// <summary>
        /// Zone, Zone2 and SelectedZone are separate here, and IAppLayerNames has its own Zones and
        /// Zones2 members that are separate again.
        /// </summary>
        string Zone { get; set; }
        string Zone2 { get; set; }
        string Technician { get; set; }
        string SelectedZone { get; set; }
        /// <summary>
        /// The three vehicle members are spelled Vehichle, so callers and implementers must use
        /// that spelling. Renaming any of them breaks every implementer and caller.
        /// </summary>
        string SelectedVehichle { get; set; }
        string VehichleId { get; set; }
        string VehichleName { get; set; }
        string FieldTech { get; set; }
        /// <summary>
        /// ObjectId is one of several object ID keys, along with TreatObjID, InsObjectID and
        /// LPObjectIdKey, and each is set on its own.
        /// </summary>
        string ObjectId { get; set; }
        /// <summary>
        /// GlobalId and GlobalIdUpper are separate members, as are Symbology, SymbologyCamel and
        /// SymbologyLower. Where a field name is spelled in more than one case, each spelling must
        /// be set, since changing one leaves the others as they were.
        /// </summary>
        string GlobalId { get; set; }
        string GlobalIdUpper { get; set; }
        string TreatId { get; set; }
        string TreatObjID { get; set; }
        string InsObjectID { get; set; }
        string Symbology { get; set; }
        string SymbologyCamel { get; set; }
        string SymbologyLower{ get; set; }
        string SDID { get; set; }
        string StormDrain { get; set; }
        string Status { get; set; }
        string Priority { get; set; }
        string RecordStatus { get; set; }
        string ROUTENAMEKey { get; set; }
        string AssignedTech { get; set; }
        string SystemName { get; set; }
        string Dimension { get; set; }
        string UnitName { get; set; }
        string UnitValue { get; set; }
        string UnitFrom { get; set; }
        string UnitTo { get; set; }
        string Multiplier { get; set; }
        /// <summary>
        /// NextTreatmentDate, LastTreatDate and TREATDATE further down are three separate date
        /// keys.
        /// </summary>
        string NextTreatmentDate { get; set; }
        string LastTreatDate { get; set; }
        string LastStatus { get; set; }
        string LastAction { get; set; }
        /// <summary>
        /// ACCEPTED has ACCEPTEDDATE and ACCEPTEDBY beside it. The rejected group has REJECTEDBY,
        /// REJECTEDREASON and REJECTEDDATE but no bare REJECTED member.
        /// </summary>
        string ACCEPTED { get; set; }
        string ACCEPTEDDATE { get; set; }
        string ACCEPTEDBY { get; set; }
        string REJECTEDBY { get; set; }
        string REJECTEDREASON { get; set; }
        string REJECTEDDATE { get; set; }
        string DATETIMECLOSED { get; set; }
        string TECHCLOSED { get; set; }
        string REQPROGRAMACTIONS { get; set; }
        string HABITAT { get; set; }
        string REQCITY { get;set; }
        string RECDATETIME { get; set; }
        string REQADDR1 { get; set; }
        string REQTARGET { get; set; }
        string CLRFNAME { get; set; }
        string CLRLNAME { get; set; }
        string CLRPHONE1 { get; set; }
        string CLRPHONE2 { get; set; }
        string CLRANON { get; set; }
        string DUEDATE { get; set; }
        string INVLOC { get; set; }
        string PRODUCT { get; set; }
        string QTY { get; set; }
        string QTYUNIT { get; set; }
        string LASTMODDATE { get; set; }
        string LASTMODBY { get; set; }
        string DURATION { get; set; }
        /// <summary>
        /// MeasureUnitInUpperCase, Unit, UnitName and AREAUNIT are four separate unit keys.
        /// AreaUnitKeyInLowerCase further down is another member, not a lower case copy of
        /// AREAUNIT.
        /// </summary>
        string MeasureUnitInUpperCase { get; set; }
        string AREAUNIT { get; set; }
        string SDDOSE { get; set; }
        string SDTREATAREA { get; set; }
        string LOCTYPE { get; set; }
        string Unit { get; set; }
        /// <summary>
        /// Each location kind has its own ID key (point, line, polygon, sample, trap, landing
        /// count, rodent). Use the one that matches the location rather than a shared one.
        /// </summary>
        string POINTLOCID { get; set; }
        string LINELOCID { get; set; }
        string POLYGONLOCID { get; set; }
        string SRID { get; set; }
        string SAMPLELOCID { get; set; }
        string TRAPLOCID { get; set; }
        string LCLOCID { get; set; }
        /// <summary>
        /// LANDLOC, SAMPLELOC and TRAPLOC are distinct members from LCLOCID, SAMPLELOCID and
        /// TRAPLOCID above.
        /// </summary>
        string LANDLOC { get; set; }
        string SAMPLELOC { get; set; }
        string TRAPLOC { get; set; }
        /// <summary>
        /// Sample IDs appear as InsSample_ID, INSPSAMPLEID and SAMPLEID, and inspection IDs as
        /// MosquitoInspID, QAInsp_ID and INSP_ID. None of them is filled from another.
        /// </summary>
        string InsSample_ID { get; set; }
        string Foreign_ID { get; set; }
        string MosquitoInspID { get; set; }
        string QAInsp_ID { get; set; }
        string RODENTLOCID { get; set; }
        string RODENTINSPECTIONID { get; set; }
        string Description { get; set; }
        string Accessdesc { get; set; }
        string Reqdscr { get; set; }
        string ReqNotesForTech { get; set; }
        string Comments { get; set; }
        string REQFLDNOTES { get; set; }
        string NEXTACTION { get; set; }
        string ENDDATETIME { get; set; }
        string NEXTACTIONDATESCHEDULED { get; set; }
        string LARVINSPECTINTERVAL { get; set; }
        string ACTIONTAKEN { get; set; }
        string SITECOND { get; set; }
        string LSTAGES { get; set; }
        string INSP_ID { get; set; }
        string HABITATTYPE { get; set; }
        string INSPSAMPLEID { get; set; }
        string TREATDATE { get; set; }
        string LOCATIONNAME { get; set; }
        string JURISDICTION { get; set; }
        /// <summary>
        /// TreatmentHoursInUpperCase and TreatmentLengthInUpperCase have no lower case twin. The
        /// treatment length units key does have two forms, TreatmentLengthUnitsKeyInUpperCase and
        /// TreatmentLengthUnitsInLowerCase.
        /// </summary>
        string TreatmentHoursInUpperCase { get; set; }
        string TreatmentLengthInUpperCase { get; set; }
        string FlowRate { get; set; }
        /// <summary>
        /// Treated area has acre, hectare and general area keys, each in an upper case member here
        /// and a lower case member further down, such as TreatAcresKeyInLowerCase. Both forms must
        /// be kept in step.
        /// </summary>
        string TreatAcresInUpperCase { get; set; }
        string TreatHectaresInUpperCase { get; set; }
        string TreatAreaInUpperCase { get; set; }
        string UlvRoutedInUpperCase { get; set; }
        string FeatureGeomKey { get; set; }
        string BarrierRoutedKeyInUpperCase { get; set; }
        string StartDateTimeKey { get; set; }
        /// <summary>
        /// ActivityInLowerCase and ActivityKeyInUpperCase are two spellings of the activity key, so
        /// both need updating together.
        /// </summary>
        string ActivityInLowerCase { get; set; }
        string ActivityKeyInUpperCase { get; set; }
        string ContainerTypeKey { get; set; }
        string PLKey { get; set; }
        string LNKey { get; set; }
        string PTKey { get; set; }
        string LPObjectIdKey { get; set; }
        string TreatmentDataKey { get; set; }
        string PoolDataKey { get; set; }
        string PoolDetailKey { get; set; }
        string SpeciesAbundanceKey { get; set; }
        string SampleDataKey { get; set; }
        string ActiveInUpperCase { get; set; }
        /// <summary>
        /// ActionInUpperCase, LastAction, NEXTACTION, ACTIONTAKEN, Actiontype and ACTIONSTYPE are
        /// six separate members. Actiontype and ACTIONSTYPE differ by more than letter case.
        /// </summary>
        string ActionInUpperCase { get; set; }
        string CreateUser { get; set; }
        string CreateDate { get; set; }
        string AveTempKeyInUpperCase { get; set; }
        string WindSpeedKeyInUpperCase { get; set; }
        string WindDirKeyInUpperCase { get; set; }
        string EquipTypeKeyInUpperCase { get; set; }
        string TreatmentLengthUnitsKeyInUpperCase { get; set; }
        string TreatAcresKeyInLowerCase { get; set; }
        string TreatHectaresKeyInLowerCase { get; set; }
        string TreatAreaKeyInLowerCase { get; set; }
        string AreaUnitKeyInLowerCase { get; set; }
        string TreatmentLengthUnitsInLowerCase { get; set; }
        /// <summary>
        /// The FROM-prefixed balance keys are separate members from STARTINGBALANCE and
        /// ENDINGBALANCE, so setting one does not set its FROM partner.
        /// </summary>
        string INVFROM { get; set; }
        string INVTO { get; set; }
        string STARTINGBALANCE { get; set; }
        string FROMSTARTINGBALANCE { get; set; } 
        string ENDINGBALANCE { get; set; }
        string FROMENDINGBALANCE { get; set; }
        string DefaultAppRateInUpperCase { get; set; }
        string CreatedByInUpperCase { get; set; }
        string TechnicianWarningInUpperCase { get; set; }
        string TRANSACTIONTYPE { get; set; }
        /// <summary>
        /// Each larval and pupal count member is its own string, and none is worked out from the
        /// others. Changing a total key therefore leaves the matching average key as it was.
        /// </summary>
        string AVGLARVAE { get; set; }
        string POSDIPS { get; set; }
        string NUMDIPS { get; set; }
        string TOTLARVAE { get; set; }
        string AVGPUPAE { get; set; }
        string TOTPUPAE { get; set; }
        string TRAPTYPE { get; set; }
        string LANDINGRATE { get; set; }    
        string SAMPLETYPE { get; set; }
        string SPECIES { get; set; }
        string DISEASEPOS { get; set; }
        /// <summary>
        /// ACRES and HECTARES are separate keys from the TreatAcres and TreatHectares members
        /// above.
        /// </summary>
        string ACRES { get; set; }
        string HECTARES { get; set; }
        string SAMPLEID { get; set; }
        string SERVICEGLOBALID { get; set; }
        /// <summary>
        /// ParentGlobalId and Parentglobalidfield are separate members, and SERVICEGLOBALID is
        /// separate from GlobalId and GlobalIdUpper.
        /// </summary>
        string ParentGlobalId { get; set; }
        string Parentglobalidfield { get; set; }
        string Treatedbystorage { get; set; }
        string TreatedbyepaControl { get; set; }
        string PerimeterTreatment { get; set; }
        string InspTreatAccessInUpperCase { get; set; }
        string Equipment { get; set; }
        string Actiontype { get; set; }
        string ACTIONSTYPE { get; set; }
        string TreatmentPeriodInUpperCase { get; set; }
        string TableName { get; set; }
        string REQPIC { get; set; }
        string Numberofcontainers { get; set; }
        string IsObserved { get; set; }
        string Immaturetype { get; set; }
        string Immaturecount { get; set; }
        string EPARegisteredbr { get; set; }
    }
}
