/*
 * Holds one landing count record as plain auto-properties. It covers location and technician
 * details, start and end times, site and weather readings, review and edit tracking, two Guid
 * identifiers, display text, and the ArcGIS feature it belongs to. Nothing here validates values
 * or raises change notifications.
 */
using Esri.ArcGISRuntime.Data;
using System;

namespace FieldSeeker.Models
{
    public class LandingCountInformation
    {
        public int OBJECTID { get; set; }
        /// <summary>
        /// An unset Guid reads as Guid.Empty rather than null, and the same applies to GlobalID.
        /// </summary>
        public Guid LOC_ID { get; set; }
        public string LOCTYPE { get; set; }
        public string FIELDTECH { get; set; }
        /// <summary>
        /// DateTime is not nullable, so an unset time reads as DateTime.MinValue; this also holds
        /// for the review, modification, creation and edit dates.
        /// </summary>
        public DateTime STARTDATETIME { get; set; }
        public DateTime ENDDATETIME { get; set; }
        public string SITECOND { get; set; }
        public string ACTIVITY { get; set; }
        public string BREEDING { get; set; }
        public string ADULTACT { get; set; }
        /// <summary>
        /// These are ints, so fractional values cannot be stored, and an unset value reads as 0,
        /// the same as a recorded zero.
        /// </summary>
        public int LANDINGRATE { get; set; }
        public int LANDINGTIME { get; set; }
        public string DOMSPECIES { get; set; }
        public string COMMENTS { get; set; }
        public double AVETEMP { get; set; }
        public double WINDSPEED { get; set; }
        public double RAINGAUGE { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        public string WINDDIR { get; set; }
        public int REVIEWED { get; set; }
        public string REVIEWEDBY { get; set; }
        public DateTime REVIEWEDDATE { get; set; }
        public string LOCATIONNAME { get; set; }
        public string ZONE { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public int RECORDSTATUS { get; set; }
        public string ZONE2 { get; set; }
        public Guid GlobalID { get; set; }
        public string created_user { get; set; }
        public DateTime created_date { get; set; }
        public string last_edited_user { get; set; }
        public DateTime last_edited_date { get; set; }
        public string Title { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// The properties above are separate from this feature, so changing them does not change
        /// the feature unless a caller copies the values back.
        /// </summary>
        public ArcGISFeature SelectedArcGISFeature { get; set; }
    }
}
