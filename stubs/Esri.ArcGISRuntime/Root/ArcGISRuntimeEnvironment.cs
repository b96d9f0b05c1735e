// Stand-in for the map SDK core (Esri.ArcGISRuntime): environment, licence, load status, time extent.
using System.Text.Json;

namespace Esri.ArcGISRuntime
{
    public partial interface IArcGISConfiguration
    {
    }

    public static partial class ArcGISRuntimeEnvironment
    {
        internal static LicenseInfo License { get; private set; } = new LicenseInfo();

        /// <summary>
        /// The configure action is never called in this stub, so nothing it sets takes effect. The
        /// SDK runs it while setting up the runtime.
        /// </summary>
        public static void Initialize(Action<IArcGISConfiguration> configure)
        {
        }

        public static void SetLicense(LicenseInfo licenseInfo)
        {
            License = licenseInfo;
        }
    }

    public enum LicenseLevel
    {
        Developer,
        Lite,
        Basic,
        Standard,
        Advanced
    }

    // Holds a licence level only: the unlicensed default level is all the stand-in portal gives, never a key.
    public partial class LicenseInfo
    {
        internal LicenseInfo(LicenseLevel level = LicenseLevel.Developer)
        {
            LicenseLevel = level;
        }

        public LicenseLevel LicenseLevel { get; }

        public string ToJson() => JsonSerializer.Serialize(new { licenseLevel = LicenseLevel.ToString() });

        public static LicenseInfo FromJson(string json)
        {
            using var doc = JsonDocument.Parse(json);
            return new LicenseInfo(Enum.Parse<LicenseLevel>(doc.RootElement.GetProperty("licenseLevel").GetString()));
        }
    }

    public enum LoadStatus
    {
        NotLoaded,
        Loading,
        Loaded,
        FailedToLoad
    }

    public partial class TimeExtent
    {
        public TimeExtent(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTimeOffset StartTime { get; }

        public DateTimeOffset EndTime { get; }
    }
}
