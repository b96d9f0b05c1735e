/*
 * Holds one app-wide static flag that stays false until some caller sets it.
 */
namespace FieldSeeker.Helpers
{
    public static class NavigationState
    {
        public static bool ShouldRefreshData { get; set; }
    }
}
