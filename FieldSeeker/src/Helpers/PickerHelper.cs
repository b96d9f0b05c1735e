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
        public string PickerTitle { get; set; }
        public string ClassValues { get; set; }
        public string SelectedConfiguration { get; set; }
        /// <summary>
        /// The coded values offered by this picker; nothing fills it yet, so the picker starts empty.
        /// </summary>
        public List<PickerHelper> DomainValueList { get; set; } = new List<PickerHelper>();
    }
}
