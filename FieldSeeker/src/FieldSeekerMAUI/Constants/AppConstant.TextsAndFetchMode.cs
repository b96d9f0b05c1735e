/*
 * Shared display strings, and a fetch mode that chooses between online and offline data.
 */
namespace FieldSeekerMAUI.Constants;

public static partial class AppConstant
{
    public const string NullableText = "null";
    public const string NoneText = "None";
    public const string DropDownIndicator = "Dipped";

    public enum FetchMode
    {
        Online,
        Offline
    }
}
