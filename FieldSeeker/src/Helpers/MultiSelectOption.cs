namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One choice of a multi-select field: its code, the field it belongs to and whether it is on.
    /// </summary>
    public class MultiSelectOption
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public bool Status { get; set; }
    }
}
