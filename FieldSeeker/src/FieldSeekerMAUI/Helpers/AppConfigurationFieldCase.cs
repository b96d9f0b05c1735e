/*
 * Maps each IAppConfiguration property to a field or data key written in lower case. The class has
 * no methods and no logic beyond property initialisers, so each new instance starts from the texts
 * below and keeps any value a caller later assigns through the public setters. Code that reads
 * keys through the interface gets these spellings when it is handed this instance and the
 * AppConfiguration spellings otherwise, and there is no call order to observe. Most values are the
 * other table's text in lower case, but a few keep capitals, among them AllowDelete, AllowEdit and
 * EPARegisteredbr. Several properties here share one string, so through this table they name a
 * single field rather than distinct ones.
 */
using FieldSeekerMAUI.Interface;

namespace FieldSeekerMAUI.Helpers
{
    /// <summary>
    /// Lower-case counterpart of AppConfiguration. Both implement IAppConfiguration, so every
    /// member added to the interface needs a value in each table, and declaration order does not
    /// matter. Pass this instance where record field names are stored in lower case. Lookups
    /// compare the text as written, so values must match the stored names exactly. Swapping this
    /// instance for AppConfiguration changes every key for every caller at once.
    /// </summary>
    internal class AppConfigurationFieldCase : IAppConfiguration
    {
        public string Active { get; set; } = "active";
        public string TYPE { get; set; } = "type";
        public string Truck { get; set; } = "truck";
        public string UserName { get; set; } = "username";
        public string Name { get; set; } = "name";
        /// <summary>
        /// TechName and Name both return "name" here, while the upper-case table keeps them apart
        /// as "Name" and "NAME". With this table, code that uses both keys on one record reads the
        /// same field twice.
        /// </summary>
        public string TechName { get; set; } = "name";
        public string Value { get; set; } = "value";
        public string Supervisor { get; set; } = "supervisor";
        public string Role { get; set; } = "role";
        public string Zone { get; set; } = "zone";
        public string Zone2 { get; set; } = "zone2";
        public string Technician { get; set; } = "technitian";
        public string SelectedZone { get; set; } = "selectedzone";
        /// <summary>
        /// These keys keep the vehichle spelling used in the upper-case table, so only case
        /// separates the two tables here. Because lookups compare text exactly, a stored field name
        /// must carry the same spelling for these keys to find it.
        /// </summary>
        public string SelectedVehichle { get; set; } = "selectedvehichle";
        public string VehichleId { get; set; } = "vehichleid";
        public string VehichleName { get; set; } = "vehichlename";
        public string FieldTech { get; set; } = "fieldtech";
        public string ObjectId { get; set; } = "objectid";
        /// <summary>
        /// GlobalId and GlobalIdUpper collapse to one key here, so either property reaches the same
        /// field.
        /// </summary>
        public string GlobalId { get; set; } = "globalid";
        public string GlobalIdUpper { get; set; } = "globalid";
        /// <summary>
        /// The underscore is part of the key, so treat_id and a name written without it are
        /// different strings and never reach the same field.
        /// </summary>
        public string TreatId { get; set; } = "treat_id";
        /// <summary>
        /// TreatObjID and InsObjectID are mixed case in AppConfiguration. Here they are fully
        /// lowered, so the change is more than the first letter: TreatObjID becomes treatobjid.
        /// </summary>
        public string TreatObjID { get; set; } = "treatobjid";
        public string InsObjectID { get; set; } = "insobjectid";
        /// <summary>
        /// All three Symbology variants are equal here.
        /// </summary>
        public string Symbology { get; set; } = "symbology";
        public string SymbologyCamel { get; set; } = "symbology";
        public string SymbologyLower { get; set; } = "symbology";
        /// <summary>
        /// SDID is declared before StormDrain here, the reverse of the upper-case table. Only the
        /// property names tie the two tables together.
        /// </summary>
        public string SDID { get; set; } = "sdid";
        public string StormDrain { get; set; } = "stormdrain";
        public string Status { get; set; } = "status";
        public string Priority { get; set; } = "priority";
        public string RecordStatus { get; set; } = "recordstatus";
        /// <summary>
        /// ROUTENAMEKey returns the bare text routename. The Key suffix belongs to the property
        /// name only and is not part of the value.
        /// </summary>
        public string ROUTENAMEKey { get; set; } = "routename";
        public string AssignedTech { get; set; } = "assignedtech";
        /// <summary>
        /// SystemName through Multiplier are mixed case in the upper-case table, not upper case, so
        /// lowering them changes letters inside the word as well: SystemName becomes systemname and
        /// UnitFrom becomes unitfrom.
        /// </summary>
        public string SystemName { get; set; } = "systemname";
        public string Dimension { get; set; } = "dimension";
        public string UnitName { get; set; } = "unitname";
        public string UnitValue { get; set; } = "unitvalue";
        public string UnitFrom { get; set; } = "unitfrom";
        public string UnitTo { get; set; } = "unitto";
        public string Multiplier { get; set; } = "multiplier";
        /// <summary>
        /// The Next and Last date, status and action keys are lowered from mixed case too.
        /// TREATDATE further down is a separate key from lasttreatdate, so one cannot stand in for
        /// the other.
        /// </summary>
        public string NextTreatmentDate { get; set; } = "nexttreatmentdate";
        public string LastTreatDate { get; set; } = "lasttreatdate";
        public string LastStatus { get; set; } = "laststatus";
        public string LastAction { get; set; } = "lastaction";
        public string ACCEPTED { get; set; } = "accepted";
        public string ACCEPTEDDATE { get; set; } = "accepteddate";
        public string ACCEPTEDBY { get; set; } = "acceptedby";
        public string REJECTEDBY { get; set; } = "rejectedby";
        public string REJECTEDREASON { get; set; } = "rejectedreason";
        public string REJECTEDDATE { get; set; } = "rejecteddate";
        public string DATETIMECLOSED { get; set; } = "datetimeclosed";
        public string TECHCLOSED { get; set; } = "techclosed";
        public string REQPROGRAMACTIONS { get; set; } = "reqprogramactions";
        public string HABITAT { get; set; } = "habitat";
        public string REQCITY { get; set; } = "reqcity";
        public string RECDATETIME { get; set; } = "recdatetime";
        public string REQADDR1 { get; set; } = "reqaddr1";
        public string REQTARGET { get; set; } = "reqtarget";
        public string INVLOC { get; set; } = "invloc";
        public string PRODUCT { get; set; } = "product";
        public string QTY { get; set; } = "qty";
        public string QTYUNIT { get; set; } = "qtyunit";
        public string LASTMODDATE { get; set; } = "lastmoddate";
        public string LASTMODBY { get; set; } = "lastmodby";
        public string DURATION { get; set; } = "duration";
        /// <summary>
        /// Members named InUpperCase still hold lower-case text in this table. The suffix matches
        /// the value only in AppConfiguration.
        /// </summary>
        public string MeasureUnitInUpperCase { get; set; } = "measureunit";
        public string AREAUNIT { get; set; } = "areaunit";
        public string SDDOSE { get; set; } = "sddose";
        public string SDTREATAREA { get; set; } = "sdtreatarea";
        public string LOCTYPE { get; set; } = "loctype";
        /// <summary>
        /// Unit is lowered from the mixed-case Unit of the other table. UnitName, UnitValue,
        /// UnitFrom and UnitTo above are separate keys that merely begin with the same letters.
        /// </summary>
        public string Unit { get; set; } = "unit";
        public string POINTLOCID { get; set; } = "pointlocid";
        public string LINELOCID { get; set; } = "linelocid";
        public string POLYGONLOCID { get; set; } = "polygonlocid";
        public string SRID { get; set; } = "srid";
        public string SAMPLELOCID { get; set; } = "samplelocid";
        public string TRAPLOCID { get; set; } = "traplocid";
        public string LCLOCID { get; set; } = "lclocid";
        public string LANDLOC { get; set; } = "landloc";
        public string SAMPLELOC { get; set; } = "sampleloc";
        public string TRAPLOC { get; set; } = "traploc";
        /// <summary>
        /// inspsample_id and inspsampleid differ only by the underscore and remain separate keys.
        /// </summary>
        public string InsSample_ID { get; set; } = "inspsample_id";
        public string Foreign_ID { get; set; } = "foreign_id";
        public string MosquitoInspID { get; set; } = "mosquitoinspid";
        public string QAInsp_ID { get; set; } = "qainsp_id";
        public string Description { get; set; } = "description";
        public string Accessdesc { get; set; } = "accessdesc";
        public string Reqdscr { get; set; } = "reqdescr";
        public string ReqNotesForTech { get; set; } = "reqnotesfortech";
        public string Comments { get; set; } = "comments";
        public string REQFLDNOTES { get; set; } = "reqfldnotes";
        public string NEXTACTION { get; set; } = "nextaction";
        public string ENDDATETIME { get; set; } = "enddatetime";
        public string NEXTACTIONDATESCHEDULED { get; set; } = "nextactiondatescheduled";
        public string LARVINSPECTINTERVAL { get; set; } = "larvinspectinterval";
        public string ACTIONTAKEN { get; set; } = "actiontaken";
        public string SITECOND { get; set; } = "sitecond";
        public string LSTAGES { get; set; } = "lstages";
        public string INSP_ID { get; set; } = "insp_id";
        public string HABITATTYPE { get; set; } = "habitattype";
        public string INSPSAMPLEID { get; set; } = "inspsampleid";
        public string TREATDATE { get; set; } = "treatdate";
        public string LOCATIONNAME { get; set; } = "locationname";
        public string TreatmentHoursInUpperCase { get; set; } = "treatmenthours";
        public string TreatmentLengthInUpperCase { get; set; } = "treatmentlength";
        /// <summary>
        /// FlowRate is mixed case in the upper-case table as well, so of the two tables only this
        /// one holds it in lower case.
        /// </summary>
        public string FlowRate { get; set; } = "flowrate";
        /// <summary>
        /// TreatAcresInUpperCase and TreatAcresKeyInLowerCase are equal here, as are the hectares,
        /// area and length-unit pairs. Choosing between them matters only with the upper-case
        /// table.
        /// </summary>
        public string TreatAcresInUpperCase { get; set; } = "treatacres";
        public string TreatHectaresInUpperCase { get; set; } = "treathectares";
        public string TreatAreaInUpperCase { get; set; } = "treatarea";
        public string UlvRoutedInUpperCase { get; set; } = "ulvrouteid";
        /// <summary>
        /// FeatureGeomKey and most of the data keys below are mixed case in AppConfiguration and
        /// lowered here, so TreatmentData becomes treatmentdata and FeatureGeom becomes
        /// featuregeom.
        /// </summary>
        public string FeatureGeomKey { get; set; } = "featuregeom";
        public string BarrierRoutedKeyInUpperCase { get; set; } = "barrierrouteid";
        public string StartDateTimeKey { get; set; } = "startdatetime";
        public string ActivityInLowerCase { get; set; } = "activity";
        /// <summary>
        /// Equal to ActivityInLowerCase, in this table only.
        /// </summary>
        public string ActivityKeyInUpperCase { get; set; } = "activity";
        public string ContainerTypeKey { get; set; } = "containertype";
        /// <summary>
        /// The two-letter keys are lowered like the rest, so pl, ln and pt match only stored names
        /// written in the same lower case.
        /// </summary>
        public string PLKey { get; set; } = "pl";
        public string LNKey { get; set; } = "ln";
        public string PTKey { get; set; } = "pt";
        public string LPObjectIdKey { get; set; } = "lppobjectid";
        public string TreatmentDataKey { get; set; } = "treatmentdata";
        public string PoolDataKey { get; set; } = "pooldata";
        public string PoolDetailKey { get; set; } = "pooldetail";
        public string SpeciesAbundanceKey { get; set; } = "speciesAbundance";
        public string SampleDataKey { get; set; } = "sampledata";
        /// <summary>
        /// Same value as Active, kept as a separate settable property.
        /// </summary>
        public string ActiveInUpperCase { get; set; } = "active";
        /// <summary>
        /// ActionInUpperCase gives action, a key distinct from the activity keys above and from
        /// actiontype and actionstype below.
        /// </summary>
        public string ActionInUpperCase { get; set; } = "action";
        public string CreateUser { get; set; } = "createuser";
        public string CreateDate { get; set; } = "createdate";
        public string AveTempKeyInUpperCase { get; set; } = "avetemp";
        public string WindSpeedKeyInUpperCase { get; set; } = "windspeed";
        public string WindDirKeyInUpperCase { get; set; } = "winddir";
        public string EquipTypeKeyInUpperCase { get; set; } = "equiptype";
        public string TreatmentLengthUnitsKeyInUpperCase { get; set; } = "treatmentlengthunits";
        /// <summary>
        /// AreaUnitKeyInLowerCase holds the same text as AREAUNIT above, so with this table either
        /// property reaches one field.
        /// </summary>
        public string TreatAcresKeyInLowerCase { get; set; } = "treatacres";
        public string TreatHectaresKeyInLowerCase { get; set; } = "treathectares";
        public string TreatAreaKeyInLowerCase { get; set; } = "treatarea";
        public string AreaUnitKeyInLowerCase { get; set; } = "areaunit";
        public string TreatmentLengthUnitsInLowerCase { get; set; } = "treatmentlengthunits";
        /// <summary>
        /// INVTO is declared after the balance fields here, but it is the same member as in the
        /// upper-case table.
        /// </summary>
        public string INVFROM { get; set; } = "invfrom";
        public string STARTINGBALANCE { get; set; } = "startingbalance";
        public string FROMSTARTINGBALANCE { get; set; } = "fromstartingbalance";
        public string ENDINGBALANCE { get; set; } = "endingbalance";
        public string FROMENDINGBALANCE { get; set; } = "fromendingbalance";
        public string INVTO { get; set; } = "invto";
        public string DefaultAppRateInUpperCase { get; set; } = "defaultapprate";
        public string CreatedByInUpperCase { get; set; } = "createdby";
        public string TechnicianWarningInUpperCase { get; set; } = "technicianwarning";
        public string TRANSACTIONTYPE { get; set; } = "transactiontype";
        /// <summary>
        /// AllowDelete and AllowEdit keep capital letters in this table, so the key text is
        /// AllowDelete rather than allowdelete. It differs from the ALLOWDELETE text that
        /// AppConfiguration gives the same property by case alone.
        /// </summary>
        public string AllowDelete { get; set; } = "AllowDelete";
        public string AllowEdit { get; set; } = "AllowEdit";
        public string AVGLARVAE { get; set; } = "avglarvae";
        public string POSDIPS { get; set; } = "posdips";
        public string NUMDIPS { get; set; } = "numdips";
        public string TOTLARVAE { get; set; } = "totlarvae";
        public string AVGPUPAE { get; set; } = "avgpupae";
        public string TOTPUPAE { get; set; } = "totpupae";
        public string TRAPTYPE { get; set; } = "traptype";
        public string LANDINGRATE { get; set; } = "landingrate";
        public string SAMPLETYPE { get; set; } = "sampletype";
        public string SPECIES { get; set; } = "species";
        public string DISEASEPOS { get; set; } = "diseasepos";
        /// <summary>
        /// ACRES and HECTARES are distinct strings from the TreatAcres and TreatHectares keys, so a
        /// lookup by one never returns the other.
        /// </summary>
        public string ACRES { get; set; } = "acres";
        public string HECTARES { get; set; } = "hectares";
        public string SDMOVE { get; set; } = "sdmove";
        public string SDDELETE { get; set; } = "sddelete";
        public string SAMPLEID { get; set; } = "sampleid";
        public string CLRFNAME { get; set; } = "clrfname";
        public string CLRLNAME { get; set; } = "clrlname";
        public string CLRPHONE1 { get; set; } = "clrphone1";
        public string CLRPHONE2 { get; set; } = "clrphone2";
        public string CLRANON { get; set; } = "clranon";
        public string DUEDATE { get; set; } = "duedate";
        public string RODENTLOCID { get; set; } = "rodentlocid";
        /// <summary>
        /// Identical in both tables, so it does not change with the selected casing.
        /// </summary>
        public string RODENTINSPECTIONID { get; set; } = "rodentinspectionid";
        public string JURISDICTION { get; set; } = "jurisdiction";
        public string SERVICEGLOBALID { get; set; } = "serviceglobalid";
        /// <summary>
        /// ParentGlobalId and Parentglobalidfield return the same parentglobalid, just as both hold
        /// PARENTGLOBALID in the other table, so either property reaches one field.
        /// </summary>
        public string ParentGlobalId { get; set; } = "parentglobalid";
        public string Parentglobalidfield { get; set; } = "parentglobalid";
        public string Treatedbystorage { get; set; } = "treatedbystorage";
        public string TreatedbyepaControl { get; set; } = "treatedbyepacontrol";
        public string PerimeterTreatment { get; set; } = "perimetertreatment";
        public string InspTreatAccessInUpperCase { get; set; } = "insptreataccess";
        public string Equipment { get; set; } = "equipment";
        /// <summary>
        /// Actiontype and ACTIONSTYPE differ by a single s and are two different keys, so one
        /// cannot be used in place of the other.
        /// </summary>
        public string Actiontype { get; set; } = "actiontype";
        public string ACTIONSTYPE { get; set; } = "actionstype";
        public string TreatmentPeriodInUpperCase { get; set; } = "treatmentperiod";
        public string TableName { get; set; } = "tablename";
        public string REQPIC { get; set; } = "reqpic";
        public string Numberofcontainers { get; set; } = "numberofcontainers";
        public string IsObserved { get; set; } = "isobserved";
        public string Immaturetype { get; set; } = "immaturetype";
        public string Immaturecount { get; set; } = "immaturecount";
        /// <summary>
        /// EPARegisteredbr is the same text in both tables, with capitals and a space, so it does
        /// not follow the selected casing. Under exact comparison a fully lower-cased name never
        /// matches it.
        /// </summary>
        public string EPARegisteredbr { get; set; } = "EPA Registered";
    }
}
