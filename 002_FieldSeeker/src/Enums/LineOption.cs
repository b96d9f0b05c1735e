namespace FieldSeeker.Enums
{
    /// <summary>
    /// Style of a separator line between form rows.
    /// </summary>
    public enum LineOption
    {
        Option1 = 1
    }
}
