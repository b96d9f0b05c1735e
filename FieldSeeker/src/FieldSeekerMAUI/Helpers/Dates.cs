/*
 * Carries a string key together with a DateTime and a separate TimeSpan.
 */
namespace FieldSeekerMAUI.Helpers
{
    public class Dates
    {
        public string Key;
        public DateTime Date;
        public TimeSpan Time;
    }
}
