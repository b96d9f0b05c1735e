/*
 * Plain data holder for one sample collection record. It carries location and lab ids as Guids,
 * technician, timing, sample, weather, test and review attributes, and an ArcGISFeature reference.
 * No logic runs here; values are only copied in and out.
 */
using Esri.ArcGISRuntime.Data;

namespace FieldSeeker.Models
{
    public class SampleCollectionInformation
    {
        /// <summary>
        /// Guid and DateTime properties are value types, so unset ones read as Guid.Empty and
        /// DateTime.MinValue rather than null.
        /// </summary>
        public Guid LOC_ID { get; set; }
        public string LOCTYPE { get; set; }
        public string FIELDTECH { get; set; }
        public DateTime STARTDATETIME { get; set; }
        public DateTime ENDDATETIME { get; set; }
        public string SITECOND { get; set; }
        public string SAMPLEID { get; set; }
        public string SURVTECH { get; set; }
        public DateTime DATESENT { get; set; }
        public DateTime DATETESTED { get; set; }
        public string TESTTECH { get; set; }
        public string COMMENTS { get; set; }
        /// <summary>
        /// PROCESSED, REVIEWED and RECORDSTATUS are ints rather than bools, so any integer can be
        /// stored.
        /// </summary>
        public int PROCESSED { get; set; }
        public string SAMPLETYPE { get; set; }
        public string SAMPLECOND { get; set; }
        public string SPECIES { get; set; }
        public string SEX { get; set; }
        public string USERDEF1 { get; set; }
        public string USERDEF2 { get; set; }
        public string USERDEF3 { get; set; }
        public string USERDEF4 { get; set; }
        public string USERDEF5 { get; set; }
        public double AVETEMP { get; set; }
        public double WINDSPEED { get; set; }
        public string WINDDIR { get; set; }
        public double RAINGAUGE { get; set; }
        public Guid LAB_ID { get; set; }
        public string ACTIVITY { get; set; }
        public string TESTMETHOD { get; set; }
        public string DISEASETESTED { get; set; }
        public string DISEASEPOS { get; set; }
        public int REVIEWED { get; set; }
        public string REVIEWEDBY { get; set; }
        public DateTime REVIEWEDDATE { get; set; }
        public string LOCATIONNAME { get; set; }
        public string ZONE { get; set; }
        public DateTime LASTMODDATE { get; set; }
        public string LASTMODBY { get; set; }
        public int RECORDSTATUS { get; set; }
        public string ZONE2 { get; set; }
        public string Title { get; set; }
        public Guid GlobalID { get; set; }
        public int OBJECTID { get; set; }

        /// <summary>
        /// Holds the feature object alongside the copied attributes; these auto-properties do not
        /// keep the two in sync.
        /// </summary>
        public Esri.ArcGISRuntime.Data.ArcGISFeature SelectedArcGISFeature { get; set; }
      

    }
}
