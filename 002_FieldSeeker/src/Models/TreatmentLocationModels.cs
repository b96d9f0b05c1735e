namespace FieldSeeker.Models
{
    /// <summary>
    /// How spray treatments are located; "Fixed Line" takes the line of a fixed location.
    /// </summary>
    public static class AppSettingWRTModule
    {
        public static string TreatmentLocationMode { get; set; } = string.Empty;
    }

    /// <summary>
    /// The name of an object-id field.
    /// </summary>
    public class ObjectId
    {
        public string FieldName { get; }

        public ObjectId(string fieldName)
        {
            FieldName = fieldName;
        }
    }

    /// <summary>
    /// A saved location record.
    /// </summary>
    public class Location
    {
    }
}
