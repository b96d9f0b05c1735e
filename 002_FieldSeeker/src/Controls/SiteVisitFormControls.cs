namespace FieldSeeker.Controls
{
    /// <summary>
    /// Date part of a form's date-time picker, placed at the right; IsChecked is null until the field is switched on or off.
    /// </summary>
    public class DateTimePickerWithRightAlignment : DatePicker
    {
        public bool? IsChecked { get; set; }

        public DateTimePickerWithRightAlignment()
        {
            HorizontalOptions = LayoutOptions.End;
        }
    }

    /// <summary>
    /// A label that opens a choice list; Link holds the choices.
    /// </summary>
    public class CustomLabel : Label
    {
        public object Link { get; set; }
    }

    /// <summary>
    /// The field-level inspection buttons of the form being built.
    /// </summary>
    public static class ControlExtensions
    {
        public static List<Button> FieldTags { get; set; } = new List<Button>();
    }

    /// <summary>
    /// How a picker shows its choices.
    /// </summary>
    public enum PickerMode
    {
        Dropdown
    }
}
