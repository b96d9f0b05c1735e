namespace FieldSeeker.Models
{
    /// <summary>
    /// A saved location record.
    /// </summary>
    public class Location
    {
    }
}
