/*
 * Supplies one object that holds the string keys the app uses to name record fields, settings and
 * data groups, and exposes them through the IAppConfiguration interface. Each property starts with
 * a fixed default from its initializer. Every setter is public, so any code holding the instance
 * can replace a key, and later readers of that same instance see the new text. Most values are
 * upper-case field names, but some are mixed or lower case and several properties share the same
 * text. The property a caller picks therefore decides the exact string its lookup receives.
 */
using FieldSeekerMAUI.Interface;

namespace FieldSeekerMAUI.Helpers
{
    /// <summary>
    /// Declared internal, so only code in this assembly can name or construct the class itself. The
    /// keys are ordinary instance properties, so two separate instances can hold different values
    /// once one of them is changed.
    /// </summary>
    internal class AppConfiguration : IAppConfiguration
    {
        /// <summary>
        /// Holds the same text as ActiveInUpperCase. Assigning one through its setter leaves the
        /// other at "ACTIVE".
        /// </summary>
        public string Active { get; set; } = "ACTIVE";
        public string TYPE { get; set; } = "TYPE";
        public string Truck { get; set; } = "TRUCK";
        public string UserName { get; set; } = "USERNAME";
        public string Name { get; set; } = "NAME";
        /// <summary>
        /// Differs from Name only in case ("Name" against "NAME"), so under an ordinal,
        /// case-sensitive comparison the two keys never match the same entry.
        /// </summary>
        public string TechName { get; set; } = "Name";
        public string Value { get; set; } = "VALUE";
        public string Supervisor { get; set; } = "SUPERVISOR";
        public string Role { get; set; } = "ROLE";
        public string Zone { get; set; } = "ZONE";
        public string Zone2 { get; set; } = "ZONE2";
        public string Technician { get; set; } = "TECHNICIAN";
        public string SelectedZone { get; set; } = "SELECTEDZONE";
        public string SelectedVehichle { get; set; } = "SELECTEDVEHICHLE";
        public string VehichleId { get; set; } = "VEHICHLEID";
        public string VehichleName { get; set; } = "VEHICHLENAME";
        public string FieldTech { get; set; } = "FIELDTECH";
        public string ObjectId { get; set; } = "OBJECTID";
        /// <summary>
        /// Mixed-case "GlobalID", while GlobalIdUpper, ParentGlobalId and SERVICEGLOBALID are upper
        /// case. Code looking up a key must pick the property whose casing matches the data it
        /// reads, because nothing here folds case.
        /// </summary>
        public string GlobalId { get; set; } = "GlobalID";
        public string GlobalIdUpper { get; set; } = "GLOBALID";
        public string TreatId { get; set; } = "TREAT_ID";
        /// <summary>
        /// TreatObjID and InsObjectID keep mixed-case values, unlike the upper-case OBJECTID key
        /// above, so each yields exactly the spelling shown.
        /// </summary>
        public string TreatObjID { get; set; } = "TreatObjID";
        public string InsObjectID { get; set; } = "InsObjectID";
        /// <summary>
        /// The same word appears in upper, capitalized and lower case across three properties. Each
        /// returns only its own spelling, for example SymbologyLower gives "symbology".
        /// </summary>
        public string Symbology { get; set; } = "SYMBOLOGY";
        public string SymbologyCamel { get; set; } = "Symbology";
        public string SymbologyLower { get; set; } = "symbology";
        public string StormDrain { get; set; } = "STORMDRAIN";
        public string SDID { get; set; } = "SDID";
        public string Status { get; set; } = "STATUS";
        public string Priority { get; set; } = "PRIORITY";
        public string RecordStatus { get; set; } = "RECORDSTATUS";
        public string ROUTENAMEKey { get; set; } = "ROUTENAME";
        public string AssignedTech { get; set; } = "ASSIGNEDTECH";
        /// <summary>
        /// From SystemName through Multiplier the values are Pascal case and equal their property
        /// names, unlike the upper-case field names around them.
        /// </summary>
        public string SystemName { get; set; } = "SystemName";
        public string Dimension { get; set; } = "Dimension";
        public string UnitName { get; set; } = "UnitName";
        public string UnitValue { get; set; } = "UnitValue";
        public string UnitFrom { get; set; } = "UnitFrom";
        public string UnitTo { get; set; } = "UnitTo";
        public string Multiplier { get; set; } = "Multiplier";
        /// <summary>
        /// These four date and status keys are also Pascal case, so they do not equal upper-case
        /// forms such as LASTMODDATE under an exact comparison.
        /// </summary>
        public string NextTreatmentDate { get; set; } = "NextTreatmentDate";
        public string LastTreatDate { get; set; } = "LastTreatDate";
        public string LastStatus { get; set; } = "LastStatus";
        public string LastAction { get; set; } = "LastAction";
        public string ACCEPTED { get; set; } = "ACCEPTED";
        public string ACCEPTEDDATE { get; set; } = "ACCEPTEDDATE";
        public string ACCEPTEDBY { get; set; } = "ACCEPTEDBY";
        public string REJECTEDBY { get; set; } = "REJECTEDBY";
        public string REJECTEDREASON { get; set; } = "REJECTEDREASON";
        public string REJECTEDDATE { get; set; } = "REJECTEDDATE";
        public string DATETIMECLOSED { get; set; } = "DATETIMECLOSED";
        public string TECHCLOSED { get; set; } = "TECHCLOSED";
        public string REQPROGRAMACTIONS { get; set; } = "REQPROGRAMACTIONS";
        public string HABITAT { get; set; } = "HABITAT";
        public string REQCITY { get; set; } = "REQCITY";
        public string RECDATETIME { get; set; } = "RECDATETIME";
        public string REQADDR1 { get; set; } = "REQADDR1";
        public string REQTARGET { get; set; } = "REQTARGET";
        public string INVLOC { get; set; } = "INVLOC";
        public string PRODUCT { get; set; } = "PRODUCT";
        public string QTY { get; set; } = "QTY";
        public string QTYUNIT { get; set; } = "QTYUNIT";
        public string LASTMODDATE { get; set; } = "LASTMODDATE";
        public string LASTMODBY { get; set; } = "LASTMODBY";
        public string DURATION { get; set; } = "DURATION";
        public string MeasureUnitInUpperCase { get; set; } = "MEASUREUNIT";
        public string AREAUNIT { get; set; } = "AREAUNIT";
        public string SDDOSE { get; set; } = "SDDOSE";
        public string SDTREATAREA { get; set; } = "SDTREATAREA";
        public string LOCTYPE { get; set; } = "LOCTYPE";
        public string Unit { get; set; } = "Unit";
        public string POINTLOCID { get; set; } = "POINTLOCID";
        public string LINELOCID { get; set; } = "LINELOCID";
        public string POLYGONLOCID { get; set; } = "POLYGONLOCID";
        public string SRID { get; set; } = "SRID";
        public string SAMPLELOCID { get; set; } = "SAMPLELOCID";
        public string TRAPLOCID { get; set; } = "TRAPLOCID";
        public string LCLOCID { get; set; } = "LCLOCID";
        public string LANDLOC { get; set; } = "LANDLOC";
        public string SAMPLELOC { get; set; } = "SAMPLELOC";
        public string TRAPLOC { get; set; } = "TRAPLOC";
        /// <summary>
        /// The value "INSPSAMPLE_ID" has an underscore, while INSPSAMPLEID further down is
        /// "INSPSAMPLEID" without one, so the two properties are separate keys.
        /// </summary>
        public string InsSample_ID { get; set; } = "INSPSAMPLE_ID";
        public string Foreign_ID { get; set; } = "FOREIGN_ID";
        public string MosquitoInspID { get; set; } = "MOSQUITOINSPID";
        public string QAInsp_ID { get; set; } = "QAINSP_ID";
        public string Description { get; set; } = "DESCRIPTION";
        public string Accessdesc { get; set; } = "ACCESSDESC";
        public string Reqdscr { get; set; } = "REQDESCR";
        public string ReqNotesForTech { get; set; } = "REQNOTESFORTECH";
        public string Comments { get; set; } = "COMMENTS";
        public string REQFLDNOTES { get; set; } = "REQFLDNOTES";
        public string NEXTACTION { get; set; } = "NEXTACTION";
        public string ENDDATETIME { get; set; } = "ENDDATETIME";
        public string NEXTACTIONDATESCHEDULED { get; set; } = "NEXTACTIONDATESCHEDULED";
        public string LARVINSPECTINTERVAL { get; set; } = "LARVINSPECTINTERVAL";
        public string ACTIONTAKEN { get; set; } = "ACTIONTAKEN";
        public string SITECOND { get; set; } = "SITECOND";
        public string LSTAGES { get; set; } = "LSTAGES";
        public string INSP_ID { get; set; } = "INSP_ID";
        public string HABITATTYPE { get; set; } = "HABITATTYPE";
        public string INSPSAMPLEID { get; set; } = "INSPSAMPLEID";
        public string TREATDATE { get; set; } = "TREATDATE";
        public string LOCATIONNAME { get; set; } = "LOCATIONNAME";
        public string TreatmentHoursInUpperCase { get; set; } = "TREATMENTHOURS";
        public string TreatmentLengthInUpperCase { get; set; } = "TREATMENTLENGTH";
        public string FlowRate { get; set; } = "FlowRate";
        /// <summary>
        /// Properties ending in InUpperCase or InLowerCase describe the case of their value. For
        /// example, TreatAcresInUpperCase gives "TREATACRES" and TreatAcresKeyInLowerCase gives
        /// "treatacres".
        /// </summary>
        public string TreatAcresInUpperCase { get; set; } = "TREATACRES";
        public string TreatHectaresInUpperCase { get; set; } = "TREATHECTARES";
        public string TreatAreaInUpperCase { get; set; } = "TREATAREA";
        public string UlvRoutedInUpperCase { get; set; } = "ULVROUTEID";
        public string FeatureGeomKey { get; set; } = "FeatureGeom";
        public string BarrierRoutedKeyInUpperCase { get; set; } = "BARRIERROUTEID";
        public string StartDateTimeKey { get; set; } = "STARTDATETIME";
        /// <summary>
        /// Paired with the next property, which gives the same word in upper case. Choosing the
        /// wrong one changes the exact key string.
        /// </summary>
        public string ActivityInLowerCase { get; set; } = "activity";
        public string ActivityKeyInUpperCase { get; set; } = "ACTIVITY";
        public string ContainerTypeKey { get; set; } = "CONTAINERTYPE";
        public string PLKey { get; set; } = "PL";
        public string LNKey { get; set; } = "LN";
        public string PTKey { get; set; } = "PT";
        public string LPObjectIdKey { get; set; } = "LPPObjectId";
        public string TreatmentDataKey { get; set; } = "TreatmentData";
        public string PoolDataKey { get; set; } = "PoolData";
        public string PoolDetailKey { get; set; } = "PoolDetail";
        public string SpeciesAbundanceKey { get; set; } = "SpeciesAbundance";
        public string SampleDataKey { get; set; } = "SampleData";
        public string ActiveInUpperCase { get; set; } = "ACTIVE";
        public string ActionInUpperCase { get; set; } = "ACTION";
        public string CreateUser { get; set; } = "CREATEUSER";
        public string CreateDate { get; set; } = "CREATEDATE";
        public string AveTempKeyInUpperCase { get; set; } = "AVETEMP";
        public string WindSpeedKeyInUpperCase { get; set; } = "WINDSPEED";
        public string WindDirKeyInUpperCase { get; set; } = "WINDDIR";
        public string EquipTypeKeyInUpperCase { get; set; } = "EQUIPTYPE";
        public string TreatmentLengthUnitsKeyInUpperCase { get; set; } = "TREATMENTLENGTHUNITS";
        /// <summary>
        /// These are lower-case counterparts of TreatAcresInUpperCase, TreatHectaresInUpperCase,
        /// TreatAreaInUpperCase, AREAUNIT and TreatmentLengthUnitsKeyInUpperCase. With a
        /// case-sensitive match, each spelling finds only an entry written in that same case.
        /// </summary>
        public string TreatAcresKeyInLowerCase { get; set; } = "treatacres";
        public string TreatHectaresKeyInLowerCase { get; set; } = "treathectares";
        public string TreatAreaKeyInLowerCase { get; set; } = "treatarea";
        public string AreaUnitKeyInLowerCase { get; set; } = "areaunit";
        public string TreatmentLengthUnitsInLowerCase { get; set; } = "treatmentlengthunits";
        public string INVFROM { get; set; } = "INVFROM";
        public string INVTO { get; set; } = "INVTO";
        public string STARTINGBALANCE { get; set; } = "STARTINGBALANCE";
        public string FROMSTARTINGBALANCE { get; set; } = "FROMSTARTINGBALANCE";
        public string ENDINGBALANCE { get; set; } = "ENDINGBALANCE";
        public string FROMENDINGBALANCE { get; set; } = "FROMENDINGBALANCE";
        public string DefaultAppRateInUpperCase { get; set; } = "DEFAULTAPPRATE";
        public string CreatedByInUpperCase { get; set; } = "CREATEDBY";
        public string TechnicianWarningInUpperCase { get; set; } = "TECHNICIANWARNING";
        public string TRANSACTIONTYPE { get; set; } = "TRANSACTIONTYPE";
        /// <summary>
        /// ALLOWDELETE further down repeats this value, so both properties name the same key until
        /// one of them is reassigned.
        /// </summary>
        public string AllowDelete { get; set; } = "ALLOWDELETE";
        public string AllowEdit { get; set; } = "ALLOWEDIT";
        public string AVGLARVAE { get; set; } = "AVGLARVAE";
        public string POSDIPS { get; set; } = "POSDIPS";
        public string NUMDIPS { get; set; } = "NUMDIPS";
        public string TOTLARVAE { get; set; } = "TOTLARVAE";
        public string AVGPUPAE { get; set; } = "AVGPUPAE";
        public string TOTPUPAE { get; set; } = "TOTPUPAE";
        public string TRAPTYPE { get; set; } = "TRAPTYPE";
        public string LANDINGRATE { get; set; } = "LANDINGRATE";
        public string SAMPLETYPE { get; set; } = "SAMPLETYPE";
        public string SPECIES { get; set; } = "SPECIES";
        public string DISEASEPOS { get; set; } = "DISEASEPOS";
        public string ACRES { get; set; } = "ACRES";
        public string HECTARES { get; set; } = "HECTARES";
        public string SDMOVE { get; set; } = "SDMOVE";
        public string SDDELETE { get; set; } = "SDDELETE";
        public string ALLOWDELETE { get; set; } = "ALLOWDELETE";
        public string SAMPLEID { get; set; } = "SAMPLEID";
        public string CLRFNAME { get; set; } = "CLRFNAME";
        public string CLRLNAME { get; set; } = "CLRLNAME";
        public string CLRPHONE1 { get; set; } = "CLRPHONE1";
        public string CLRPHONE2 { get; set; } = "CLRPHONE2";
        public string CLRANON { get; set; } = "CLRANON";
        public string DUEDATE { get; set; } = "DUEDATE";
        public string RODENTLOCID { get; set; } = "RODENTLOCID";
        /// <summary>
        /// Unlike RODENTLOCID above, this value is all lower case even though the property name is
        /// upper case, so exact-case matching gets "rodentinspectionid".
        /// </summary>
        public string RODENTINSPECTIONID { get; set; } = "rodentinspectionid";
        public string JURISDICTION { get; set; } = "JURISDICTION";
        public string SERVICEGLOBALID { get; set; } = "SERVICEGLOBALID";
        /// <summary>
        /// ParentGlobalId and Parentglobalidfield both default to "PARENTGLOBALID". They are
        /// separate settable properties, so they agree only until one of them is assigned.
        /// </summary>
        public string ParentGlobalId { get; set; } = "PARENTGLOBALID";
        public string Parentglobalidfield { get; set; } = "PARENTGLOBALID";
        public string Treatedbystorage { get; set; } = "TREATEDBYSTORAGE";
        public string TreatedbyepaControl { get; set; } = "TREATEDBYEPACONTROL";
        public string PerimeterTreatment { get; set; } = "PERIMETERTREATMENT";
        public string InspTreatAccessInUpperCase { get; set; } = "INSPTREATACCESS";
        public string Equipment { get; set; } = "EQUIPMENT";
        /// <summary>
        /// "ACTIONTYPE" and the next property's "ACTIONSTYPE" differ by one letter, so they are
        /// distinct keys.
        /// </summary>
        public string Actiontype { get; set; } = "ACTIONTYPE";
        public string ACTIONSTYPE { get; set; } = "ACTIONSTYPE";
        public string TreatmentPeriodInUpperCase { get; set; } = "TREATMENTPERIOD";
        public string TableName { get; set; } = "TABLENAME";
        public string REQPIC { get; set; } = "REQPIC";
        public string Numberofcontainers { get; set; } = "NUMBEROFCONTAINERS";
        public string IsObserved { get; set; } = "ISOBSERVED";
        public string Immaturetype { get; set; } = "IMMATURETYPE";
        public string Immaturecount { get; set; } = "IMMATURECOUNT";
        /// <summary>
        /// Unlike every other default here, this one contains a space and mixed case: "EPA
        /// Registered".
        /// </summary>
        public string EPARegisteredbr { get; set; } = "EPA Registered";
    }
}
