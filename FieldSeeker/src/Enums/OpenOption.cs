/*
 * Passed as SaveAndView's context; 0, the default value, is InApp.
 */
namespace FieldSeeker.Enums
{
    public enum OpenOption
    {
        InApp = 0,
        ChooseApp = 1
    }
}
