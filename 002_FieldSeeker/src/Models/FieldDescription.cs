namespace FieldSeeker.Models
{
    /// <summary>
    /// One field of a layer's form: name, label, type, default value and how it is shown and edited.
    /// </summary>
    public class FieldDescription
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public string FieldType { get; set; }
        public string ControlType { get; set; }
        public string defaultValue { get; set; }
        public int length { get; set; }
        public bool IsVisible { get; set; }
        public bool IsEditable { get; set; }
        public bool IsRequired { get; set; }
        public bool UserDefined { get; set; }
    }

    /// <summary>
    /// A layer's field as its service describes it, from which the form's FieldDescription is made.
    /// </summary>
    public class AttributesData
    {
    }

    /// <summary>
    /// One code of a coded-value list.
    /// </summary>
    public class UniqueValue
    {
        public string Code { get; set; }
    }
}
