using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;

namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Reads and writes the app's setup files and area folders, by bare name, in the app's data folder.
    /// </summary>
    public static class FileHelper
    {
        private static string PathOf(string name) => Path.Combine(FileSystem.AppDataDirectory, name);

        public static bool IsFileExist(string fileName) => File.Exists(PathOf(fileName));

        public static bool IsFolderExist(string folderName) => Directory.Exists(PathOf(folderName));

        /// <summary>
        /// Returns the file's text, or an empty string when the file does not exist.
        /// </summary>
        public static async Task<string> ReadFileAsync(string fileName)
        {
            return IsFileExist(fileName) ? await File.ReadAllTextAsync(PathOf(fileName)) : string.Empty;
        }

        public static async Task<bool> WriteFileAsync(string fileName, string text)
        {
            try
            {
                Directory.CreateDirectory(FileSystem.AppDataDirectory);
                await File.WriteAllTextAsync(PathOf(fileName), text ?? string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return false;
            }
        }

        public static void DeleteFile(string fileName)
        {
            if (IsFileExist(fileName))
            {
                File.Delete(PathOf(fileName));
            }
        }

        public static void DeleteFolder(string folderName)
        {
            if (IsFolderExist(folderName))
            {
                Directory.Delete(PathOf(folderName), true);
            }
        }
    }
}
