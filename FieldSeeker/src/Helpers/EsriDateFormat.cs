namespace FieldSeeker.Helpers
{
    /// <summary>
    /// Time part of a popup date format: set by CreateDateFormat, null when the format shows the date alone.
    /// </summary>
    public static class EsriDateFormat
    {
        public static string TimeFormatType { get; set; }

        public static void CreateDateFormat(string dateFormat)
        {
            TimeFormatType = null;
            if (!string.IsNullOrEmpty(dateFormat) && dateFormat.Contains("Time"))
            {
                bool seconds = dateFormat.Contains("LongTime");
                TimeFormatType = dateFormat.Contains("24") ? (seconds ? "HH:mm:ss" : "HH:mm") : (seconds ? "hh:mm:ss tt" : "hh:mm tt");
            }
        }
    }
}
