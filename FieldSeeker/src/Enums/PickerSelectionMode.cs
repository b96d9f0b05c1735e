/*
 * Picker selection modes; 0, and so the default value, is None.
 */
namespace FieldSeeker.Enums
{
    public enum PickerSelectionMode
    {
        None = 0,
        Single = 1,
        Multiple = 2
    }
}
