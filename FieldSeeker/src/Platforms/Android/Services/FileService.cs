#if ANDROID
using FieldSeeker.Enums;
using FieldSeeker.Interface;
using IOPath = System.IO.Path;
using Path = System.IO.Path;

namespace FieldSeeker.Platforms.Android.Services
{
    public class FileService : IFileservice
    {
        /// <summary>
        /// Writes the whole stream to a file on the device. The content type defaults to PDF.
        /// </summary>
        public async Task SaveAndView(string fileName, MemoryStream stream, OpenOption context, string contenType = "application/pdf")
        {
            string packageName = string.Empty;
            // The folder takes the file's own name, so "report.pdf" ends up at
            // MyDocuments/report.pdf/report.pdf. Mkdir creates only that last folder.
            var path = new Java.IO.File(IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), fileName));
            path.Mkdir();

            var directory = new Java.IO.File(path, fileName);
            // An existing file is deleted first so the new output replaces it.
            if (directory.Exists())
            {
                directory.Delete();
            }
            try
            {
                // ToArray copies the whole buffer whatever the stream's Position is. A write
                // failure is discarded, and the later Exists check decides what happens next.
                var outStream = new Java.IO.FileOutputStream(directory);
                outStream.Write(stream.ToArray());
                outStream.Flush();
                outStream.Close();
            }
            catch (Exception e)
            {
                e.ToString();
            }

            if (directory.Exists())
            {
                if (contenType != "application/html")
                {
                    var extension = global::Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(global::Android.Net.Uri.FromFile(directory).ToString());
                    var mimeType = global::Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
                    var intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView);
                    intent.SetDataAndType(global::Android.Net.Uri.FromFile(directory), mimeType);
                    intent.SetFlags(global::Android.Content.ActivityFlags.NewTask | global::Android.Content.ActivityFlags.ClearTop);
                    global::Android.App.Application.Context.StartActivity(intent);
                }
            }
        }
    }
}
#endif
