/*
 * Checks Common.ValidateFeatureforUpdate on site visits built as attribute dictionaries, varying
 * the visit's age in days, its field tech and the day limit. The shared static AppSetting limit
 * and tech are changed in place, and the finally block restores them because every test in the
 * "app" collection runs against the same app.
 */
using FieldSeeker.Models;
using FieldSeekerMAUI.Helpers;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // Common.ValidateFeatureforUpdate: who may still edit a site visit, and until when.
    [Collection("app")]
    public class EditWindowTests
    {
        public EditWindowTests(AppHost host) { }

        [Fact]
        public async Task SiteVisitsAreEditableByAnyoneWithinTheLimitThenOnlyByTheirTech()
        {
            await PhoneHost.Main;
            // Drive.Table opens the dashboard first when no web map is loaded, so the table's
            // layer info is present.
            var table = await Drive.Table(AppSetting.Layers.MosquitoInspection);
            string created = table.LayerInfo.EditFieldsInfo.CreationDateField;
            // The creation-date field's name comes from the layer's edit-tracking info, not a
            // fixed string.
            Dictionary<string, object> Made(int daysAgo, string by) => new() { [created] = DateTimeOffset.UtcNow.AddDays(-daysAgo), [AppSetting.Field.FieldTech] = by };
            var (limit, tech) = (AppSetting.SiteVisitAddTreatLimit, AppSetting.FieldTech);
            try
            {
                (AppSetting.SiteVisitAddTreatLimit, AppSetting.FieldTech) = (3, "Field Tech");
                // With limit 3, a 2-day-old visit passes whoever made it, yet a 3-day-old one
                // fails even for its own tech.
                Assert.True(Common.ValidateFeatureforUpdate(Made(2, "Other"), table));
                Assert.False(Common.ValidateFeatureforUpdate(Made(3, "Field Tech"), table));
                AppSetting.SiteVisitAddTreatLimit = 0;
                Assert.True(Common.ValidateFeatureforUpdate(Made(0, "Field Tech"), table));
                Assert.False(Common.ValidateFeatureforUpdate(Made(0, "Other"), table));
                // A visit with no tech recorded fails.
                Assert.False(Common.ValidateFeatureforUpdate(new() { [created] = DateTimeOffset.UtcNow }, table));
                // The third argument sets a 7-day window: 6 days passes, 7 fails.
                Assert.True(Common.ValidateFeatureforUpdate(Made(6, "Field Tech"), table, 7));
                Assert.False(Common.ValidateFeatureforUpdate(Made(7, "Field Tech"), table, 7));
                Assert.False(Common.ValidateFeatureforUpdate(Made(6, "Other"), table, 7));
            }
            finally
            {
                (AppSetting.SiteVisitAddTreatLimit, AppSetting.FieldTech) = (limit, tech);
            }
        }
    }
}
