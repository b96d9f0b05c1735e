/*
 * Holds one product record as plain properties: type and units, duration, low and high range,
 * diluent and mix rate, registration number, AI1 and AI2, int flags, a default rate and
 * identifiers.
 */
namespace FieldSeeker.Models
{
    public class Product
    {
        public string TYPE { get; set; }
        public string MEASUREUNIT { get; set; }
        public string AREAUNIT { get; set; }
        public int DURATION { get; set; }
        public double LRANGE { get; set; }
        public double HRANGE { get; set; }
        public string DILUENT { get; set; }
        public double MIXRATE { get; set; }
        public string CHEMREGNO { get; set; }
        /// <summary>
        /// A string here, unlike the Guid GlobalID in the location models, so it is compared as
        /// text.
        /// </summary>
        public string GlobalID { get; set; }
        public int STORMDRAIN { get; set; }
        public double AI1 { get; set; }
        public double AI2 { get; set; }
        public string VALUE { get; set; }
        public string NAME { get; set; }
        public int ACTIVE { get; set; }
        public double DEFAULTAPPRATE { get; set; }
        public int OBJECTID { get; set; }
    }
}
