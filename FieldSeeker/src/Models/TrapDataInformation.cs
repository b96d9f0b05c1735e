/*
 * Plain record of one trap activity: trap and location identifiers, start and end times, weather
 * readings, processing and review flags, and two sets of edit-tracking fields, plus a display
 * title and the ArcGIS feature it was read from.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;

namespace FieldSeeker.Models
{
    public class TrapDataInformation
    {
        public int OBJECTID { get; set; }
        public Guid LOC_ID { get; set; }
        public string LOCTYPE { get; set; }
        public string TRAPTYPE { get; set; }
        public string FIELDTECH { get; set; }
        public string TRAPACTIVITYTYPE { get; set; }
        /// <summary>
        /// Dates are non-nullable and read DateTime.MinValue when unset, so an empty ENDDATETIME is
        /// not null.
        /// </summary>
        public DateTime STARTDATETIME { get; set; }
        public DateTime ENDDATETIME { get; set; }
        public string WINDDIR { get; set; }
        /// <summary>
        /// Weather readings are doubles defaulting to 0, which looks the same as a measured zero.
        /// </summary>
        public double WINDSPEED { get; set; }
        public double AVETEMP { get; set; }
        public double RAINGAUGE { get; set; }
        public string COMMENTS { get; set; }
        public string IDBYTECH { get; set; }
        public string SORTBYTECH { get; set; }
        public int PROCESSED { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        public string SITECOND { get; set; }
        public string LASTMODBY { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LOCATIONNAME { get; set; }
        public int LR { get; set; }
        public int RECORDSTATUS { get; set; }
        public int REVIEWED { get; set; }
        public string REVIEWEDBY { get; set; }
        public DateTime REVIEWEDDATE { get; set; }
        public string TRAPCONDITION { get; set; }
        public int TRAPNIGHTS { get; set; }
        public string ZONE { get; set; }
        public string ZONE2 { get; set; }
        public Guid GlobalID { get; set; }
        /// <summary>
        /// These lowercase edit-tracking fields sit beside LASTMODBY and LASTMODDATE; nothing here
        /// links the two sets or keeps them in sync.
        /// </summary>
        public string created_user { get; set; }
        public DateTime created_date { get; set; }
        public string last_edited_user { get; set; }
        public DateTime last_edited_date { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The feature object itself; changing the copied properties above does not alter it.
        /// </summary>
        public ArcGISFeature SelectedArcGISFeature { get; set; }
    }
}
