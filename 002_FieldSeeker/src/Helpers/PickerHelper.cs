namespace FieldSeeker.Helpers
{
    /// <summary>
    /// One picker entry: its type, shown value, code and unit.
    /// </summary>
    public class PickerHelper
    {
        public string PickerType { get; set; }
        public string PickerValue { get; set; }
        public string PickerCode { get; set; }
        public string Unit { get; set; }
    }
}
