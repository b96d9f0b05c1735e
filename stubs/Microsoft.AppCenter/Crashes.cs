// Stand-in for Microsoft.AppCenter (Crashes): errors are written to the log, nothing is sent.
namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog
    {
    }

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            string text = $"[Crashes] {exception}";
            if (properties != null)
            {
                text += " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            }
            Console.Error.WriteLine(text);
            System.Diagnostics.Debug.WriteLine(text);
        }
    }
}
