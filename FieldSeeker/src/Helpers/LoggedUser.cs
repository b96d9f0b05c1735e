using Esri.ArcGISRuntime.Portal;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// The signed-in user, shared across the app.
    /// </summary>
    public class LoggedUser
    {
        public static PortalUser PortalUser { get; set; }
        public static string UserName { get; set; }
        public static string FullName { get; set; }
        public static string Role { get; set; }
        public static string ServiceUri { get; set; }
    }
}
