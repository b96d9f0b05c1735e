/*
 * Activity kinds numbered implicitly from 0 in declaration order, so inserting a member shifts
 * every later value.
 */
namespace FieldSeeker.Enums
{
    public enum ActivityTrackType
    {
        LOGIN,
        DOWNLOAD,
        OFFLINE,
        ONLINE,
        SYNC,
        SITEVISIT,
        LC,
        TRAP,
        SAMPLE,
        TREATSD,
        QA,
        POINT,
        LINE,
        POLYGON,
        TRAPLOCATION,
        LCLOCATION,
        SAMPLELOCATION,
        SD,
        CREATESR,
        BARRIER,
        ULV,
        PTA,
        FIELDSCOUTING,
        ACCEPTSR,
        COMPLETESR,
        /// <summary>
        /// Each kind from SITEVISIT to COMPLETESR has an UPDATE_ partner exactly 20 values later,
        /// such as TRAP 7 and UPDATE_TRAP 27, with CREATESR pairing UPDATE_SR.
        /// </summary>
        UPDATE_SITEVISIT,
        UPDATE_LC,
        UPDATE_TRAP,
        UPDATE_SAMPLE,
        UPDATE_TREATSD,
        UPDATE_QA,
        UPDATE_POINT,
        UPDATE_LINE,
        UPDATE_POLYGON,
        UPDATE_TRAPLOCATION,
        UPDATE_LCLOCATION,
        UPDATE_SAMPLELOCATION,
        UPDATE_SD,
        UPDATE_SR,
        UPDATE_BARRIER,
        UPDATE_ULV,
        UPDATE_PTA,
        UPDATE_FIELDSCOUTING,
        UPDATE_ACCEPTSR,
        UPDATE_COMPLETESR,
        /// <summary>
        /// The last five kinds have no UPDATE_ partner.
        /// </summary>
        SDTREATSTART,
        SDTREATSTOP,
        TREATMENT,
        RODENTLOCATION,
        RODENTINSPECTION
    };

}
