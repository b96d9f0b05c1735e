using FieldSeeker.Models;

namespace FieldSeeker.Controls
{
    /// <summary>
    /// A labelled text box for one form field; ClassId is the field name.
    /// </summary>
    public class CustomTextInputLayout : VerticalStackLayout
    {
        public Entry Entry { get; }

        public CustomTextInputLayout(FieldDescription field, string unit, int index, bool isNumeric)
        {
            ClassId = field.Name;
            IsVisible = field.IsVisible;
            Entry = new Entry { Text = field.defaultValue, IsEnabled = field.IsEditable, ClassId = field.Name, Keyboard = isNumeric ? Keyboard.Numeric : Keyboard.Default };
            Children.Add(new Label { Text = string.IsNullOrEmpty(unit) ? field.Label : field.Label + " (" + unit + ")" });
            Children.Add(Entry);
        }
    }
}
