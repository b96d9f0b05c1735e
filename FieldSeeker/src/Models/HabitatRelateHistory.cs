/*
 * Pairs an object ID with a habitat type, both kept as strings.
 */
namespace FieldSeeker.Models
{
    public class HabitatRelateHistory
    {
        public string ObjectId { get; set; }
        public string HabitatType { get; set; }

        public HabitatRelateHistory()
        {
        }
    }
}
