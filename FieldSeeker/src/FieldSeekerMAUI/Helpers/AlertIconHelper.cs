/*
 * Static, mutable image file names for alert icons; the info alert uses caution.png.
 */
namespace FieldSeekerMAUI.Helpers;

public static class AlertIconHelper
{
    public static string ErrorIcon = "error.png";
    public static string SuccessIcon= "success.png";
    public static string InfoIcon = "caution.png";
}
