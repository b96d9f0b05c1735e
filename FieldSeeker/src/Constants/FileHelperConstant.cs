/*
 * Holds the storage directory paths and the bare file names the app uses to persist its text-based
 * state, so callers must join a name with a directory to get a full path. Both directory paths are
 * read from the MAUI file system once, when the class is first initialized.
 */
using Microsoft.Maui.Storage;

namespace FieldSeeker.Constants;

public static class FileHelperConstant
{
    /// <summary>
    /// These directory fields are static but not readonly, so any code can reassign them and every
    /// later path built from them changes.
    /// </summary>
    public static string appDataDirectory = FileSystem.Current.AppDataDirectory;

    public static string CacheDirectory = FileSystem.Current.CacheDirectory;

    public const string OfflineStatusTextFile = "OfflineStatus.txt";

    public const string MapConfigurationTextFile = "MapConfiguration.txt";

    public const string LicenseFile = "License.txt";

    public const string MapAreaTextFile = "MapArea.txt";

    public const string WebMapIdTextFile = "WebMapId.txt";

    public const string SettingTextFile = "Setting.txt";

    public const string VehichleAndZoneTextFile = "VehichleAndZone.txt";

    public const string DelMapsTextFile = "DelMaps.txt";

    public const string AskCredFile = "AskCred.txt";

    public const string DeleteMapAreas = "DeleteMapArea.txt";

    public const string LastSyncOfflineMapDate = "LastSyncOfflineDate.txt";

}
