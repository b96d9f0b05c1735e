/*
 * Holds, in static properties, the choices made during setup and the flags pages use to pass state
 * to one another; nothing here resets them, so each value lasts for the life of the process until
 * some caller overwrites it.
 */
namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Choices made during sign-in and setup (group, web map, zone, vehicle) and flags passed between pages.
    /// </summary>
    public static class AppPreFillData
    {
        public static string GroupId { get; set; }
        public static string GroupName { get; set; }
        public static string BaseMapId { get; set; }
        public static string BaseMapName { get; set; }
        public static string offLineArea { get; set; }
        public static LoggedUser LoggedUserDetails { get; set; }
        /// <summary>
        /// The four lists start empty rather than null, so callers can add to them at once; the
        /// strings, the dictionary and LoggedUserDetails start null.
        /// </summary>
        public static List<MapArea> MapAreasList { get; set; } = new List<MapArea>();
        public static List<MapArea> Zone2List { get; set; } = new List<MapArea>();
        public static List<MapArea> MapAreaSelectedList { get; set; } = new List<MapArea>();
        public static List<VehicleInventory> VehicleInventorySelectedList { get; set; } = new List<VehicleInventory>();
        public static Dictionary<string, object> SiteVisitDictionary { get; set; }
        public static bool IsExistingPTALocation { get; set; }
        public static bool IsSVTreatment { get; set; }
        public static bool IsSitevisit { get; set; }
        public static bool IsLoadFirstTime { get; set; }
        public static bool IsSetting { get; set; }
    }
}
