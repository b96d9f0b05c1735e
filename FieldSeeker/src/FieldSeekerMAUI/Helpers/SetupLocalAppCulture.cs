/*
 * Sets the app-wide default culture from the device culture and stores its name in preferences.
 * When the current culture name is empty, the last stored name is used instead, or en-US if none
 * was stored. It then records the culture's short date pattern. It also detects a date format by
 * trying several of the culture's patterns against today's date, and stores that format with
 * slashes turned into hyphens. Errors are reported to App Center and do not propagate.
 */
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;
using FieldSeeker.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldSeekerMAUI.Helpers;

public static class SetupLocalAppCulture
{
    public static void SettingLocalCulture()
    {
        try
        {
            var currentCulture = System.Globalization.CultureInfo.CurrentCulture;
            if (string.IsNullOrEmpty(currentCulture.Name))
            {
                currentCulture = new System.Globalization.CultureInfo(Preferences.Get("DeviceCulture", "en-US"));
            }
            else
            {
                Preferences.Set("DeviceCulture", currentCulture.Name);
            }

            // These defaults apply to threads started later that have no culture of their own, so
            // background work formats dates the same way.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = currentCulture;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = currentCulture;
            AppSetting.LocalDeviceDateFormat = currentCulture.DateTimeFormat.ShortDatePattern;
            // Example with en-US: today formats as something like 3/5/2024. The full, long, time
            // and month-day patterns fail to parse it, and the short pattern M/d/yyyy matches, so
            // the stored format becomes M-d-yyyy. A null result stays null.
            AppSetting.DateFormats = DetectDateTimeFormat(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern), System.Globalization.CultureInfo.CurrentCulture)?.Replace("/", "-");
        }
        catch (Exception ex)
        {
            Crashes.TrackError(ex);
        }

    }

    static string DetectDateTimeFormat(string date, System.Globalization.CultureInfo culture)
    {
        var formats = DateTimeFormatPatterns(culture.DateTimeFormat);

        // Patterns are tried in the listed order and the first one that parses the date wins, so
        // earlier entries take priority when two patterns would match.
        foreach (var format in formats)
        {
            if (DateTime.TryParseExact(date, format, culture, System.Globalization.DateTimeStyles.None, out _))
            {
                return format;
            }
        }

        // Null means no listed pattern parsed the date.
        return null;
    }

    static IEnumerable<string> DateTimeFormatPatterns(System.Globalization.DateTimeFormatInfo format) =>
        new Func<System.Globalization.DateTimeFormatInfo, string>[]
        {
            f => f.FullDateTimePattern,
            f => f.LongDatePattern,
            f => f.LongTimePattern,
            f => f.MonthDayPattern,
            f => f.ShortDatePattern,
            f => f.SortableDateTimePattern,
            f => f.UniversalSortableDateTimePattern,
            f => f.YearMonthPattern
        }.Select(accessor => accessor(format));
}
