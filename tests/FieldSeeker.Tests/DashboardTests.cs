/*
 * Drives the running app's dashboard and checks both what it shows and what it stores: tile counts
 * for service requests, a tapped push notification, the profile's vehicle setting and logout. Each
 * test first awaits PhoneHost.Main, then moves between pages through Drive. Checks read back
 * preferences, credentials, text files and table rows. Tests that change rows in the shared
 * ServiceRequest table undo their edits in finally blocks, so the other tests in the "app"
 * collection see the same data.
 */
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Security;
using FieldSeeker.Models;
using FieldSeeker.ViewModels;
using FieldSeeker.Views.Dashboard;
using FieldSeeker.Views.Profile;
using FieldSeeker.Views.ServiceRequestManager;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.Views.LoginView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Plugin.Firebase.CloudMessaging;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // Dashboard counts, push notification, profile and logout.
    [Collection("app")]
    public class DashboardTests
    {
        /// <summary>
        /// The AppHost argument is not kept; taking it ties the class to the fixture xUnit supplies
        /// for the "app" collection.
        /// </summary>
        public DashboardTests(AppHost host) { }

        // Open, Assigned, Rectified, Closed, Rejected as the dashboard tiles show them.
        static async Task<int[]> Counts(DashboardView dashboard)
        {
            // The first CollectionView on the page is taken as the tiles, and the order of its
            // items gives the order of the returned array.
            var tiles = Drive.All<CollectionView>(dashboard).First();
            // The lambda gives null while ItemsSource is unset or is not a sequence of SRList.
            // ToList takes a snapshot, so a later rebinding cannot change the counts read here.
            var items = await Drive.Until(() => (tiles.ItemsSource as IEnumerable<SRList>)?.ToList());
            return items.Select(x => x.Count).ToArray();
        }

        [Fact]
        public async Task DashboardCountsOpenAndClosedRequestsAndOnlyTheTechsAssignedAndRejectedOnes()
        {
            await PhoneHost.Main;
            var requests = await Drive.Table(AppSetting.Layers.ServiceRequest);
            var dashboard = await Drive.Dashboard();
            var before = await Counts(dashboard);
            var added = new List<Feature>();
            // Six requests are added. Expected tile deltas: Open +1 (any tech), Assigned +1 (only
            // the FieldTech one of two), Rectified 0, Closed +1, Rejected +1 (only the FieldTech
            // one of two). That gives {1,1,0,1,1}.
            foreach (var (status, tech) in new[] { ("Open", "x"), ("Assigned", AppSetting.FieldTech), ("Assigned", "Other"), ("Rejected", AppSetting.FieldTech), ("Rejected", "Other"), ("Closed", AppSetting.FieldTech) })
            {
                added.Add(await Drive.Add(requests, new() { ["STATUS"] = status, ["ASSIGNEDTECH"] = tech, ["ZONE"] = "Zone 1" }));
            }
            try
            {
                // Tapping Home builds a new DashboardView. The old page's tiles stay as the
                // baseline, and the wait below accepts only a different page.
                Drive.Tap(dashboard, v => v.ClassId == "Home");
                var after = await Counts(await Drive.Until(() => Drive.Nav.CurrentPage is DashboardView d && d != dashboard ? d : null));
                // Comparing differences against the counts taken before the adds makes the
                // assertion independent of the rows already in the table.
                Assert.Equal(new[] { 1, 1, 0, 1, 1 }, after.Zip(before, (a, b) => a - b));
            }
            finally
            {
                // The added rows are deleted even when the assertion fails.
                await Drive.Delete(requests, added);
            }
        }

        // With no request left to show, the tiles count none instead of keeping the last counts.
        [Fact]
        public async Task WithNoRequestToShowTheDashboardCountsNone()
        {
            await PhoneHost.Main;
            var requests = await Drive.Table(AppSetting.Layers.ServiceRequest);
            var dashboard = await Drive.Dashboard();
            // The counts must start above zero, so a later all-zero result shows the tiles were
            // recounted rather than never filled.
            Assert.NotEqual(0, (await Counts(dashboard)).Sum());
            var rows = (await requests.QueryFeaturesAsync(new QueryParameters { WhereClause = "1=1" })).ToList();
            // Original statuses are kept by row index so they can be written back to the same
            // rows.
            var statuses = rows.Select(r => r.Attributes["STATUS"]).ToList();
            // SetStatuses updates every row locally, then pushes all the edits to the service with
            // one ApplyEditsAsync call at the end.
            async Task SetStatuses(Func<int, object> status)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].SetAttributeValue("STATUS", status(i));
                    await requests.UpdateFeatureAsync(rows[i]);
                }
                await requests.ApplyEditsAsync();
            }
            // "Unverified" is none of the five tile statuses, so after this no row should be
            // counted anywhere.
            await SetStatuses(i => "Unverified");
            try
            {
                Drive.Tap(dashboard, v => v.ClassId == "Home");
                var after = await Counts(await Drive.Until(() => Drive.Nav.CurrentPage is DashboardView d && d != dashboard ? d : null));
                Assert.All(after, count => Assert.Equal(0, count));
            }
            finally
            {
                // SetStatuses restores each row's original status by its index.
                await SetStatuses(i => statuses[i]);
            }
        }

        [Fact]
        public async Task TappedNotificationOpensItsServiceRequest()
        {
            await PhoneHost.Main;
            // The notification's payload carries only the SRNumber key.
            var tapped = new FCMNotification(new Dictionary<string, string> { ["SRNumber"] = "1001" });
            try
            {
                // With LOGINSUCCESS false, the tap cannot open the request at once. The next
                // assertion checks that it is stored as a pending NotificationTapped flag instead.
                Preferences.Set("LOGINSUCCESS", false);
                CrossFirebaseCloudMessaging.Current.OnNotificationTapped(tapped);
                Assert.True(Preferences.Get("NotificationTapped", false));
                // Reaching the dashboard shows a navigation prompt for the pending notification,
                // and Confirm leads to the ServiceRequestPage.
                await Drive.Dashboard();
                Assert.Contains("Do you want to Navigate?", await Drive.PopupText());
                await Drive.Answer("Confirm");
                var first = await Drive.Page<ServiceRequestPage>();
                Assert.Null(Drive.Popup);
                // Once the notification is handled, the flag is cleared, so it is not acted on
                // again.
                Assert.False(Preferences.Get("NotificationTapped", true));
                // A second tap while signed in must open another ServiceRequestPage, different
                // from the first one.
                CrossFirebaseCloudMessaging.Current.OnNotificationTapped(tapped);
                Assert.NotNull(await Drive.Until(() => Drive.Nav.CurrentPage is ServiceRequestPage p && p != first ? p : null));
            }
            finally
            {
                // The flag is reset even on failure, so no pending notification is left for later
                // tests.
                Preferences.Set("NotificationTapped", false);
            }
        }

        // Opened after the truck's Transfer page, which lists the vehicles with a placeholder first.
        [Fact]
        public async Task SaveSettingsStoresTheChosenVehicle()
        {
            await PhoneHost.Main;
            // Opens the truck inventory and its Transfer page, then pops both to return to the
            // dashboard before the profile is opened.
            Ui.Tap(await Drive.Dashboard(), "OnTruckInventory_Tapped");
            Drive.Press(await Drive.Page<FieldSeeker.Views.TruckInventory.OnTruckInventory>(), "TransferCommandID");
            await Drive.Page<FieldSeeker.Views.TruckInventory.TransferInventory>();
            await Drive.Nav.PopAsync();
            await Drive.Nav.PopAsync();
            Drive.Press(await Drive.Page<DashboardView>(), "profile_icon");
            var profile = await Drive.Page<ProfileView>();
            await Ui.Pick(profile.FindByName<FieldSeeker.Controls.CustomPicker>("vehiclePicker"), "Truck 2");
            Drive.Press(profile, "SaveSettingCommandID");
            await Drive.Answer("OK");
            await Drive.Page<DashboardView>();
            Assert.Equal("Truck 2", AppSetting.VehicleName);
            // The file's last entry must name the chosen vehicle after the "|" separator, with the
            // key spelled as the code writes it.
            Assert.EndsWith("|Selected Vehichle:Truck 2", Drive.Read("VehichleAndZone.txt"));
        }

        [Fact]
        public async Task LogoutFromTheProfileSignsOutAndReturnsToLogin()
        {
            await PhoneHost.Main;
            Drive.Press(await Drive.Dashboard(), "profile_icon");
            var profile = await Drive.Page<ProfileView>();
            Drive.Press(profile, "logout.png");
            await Drive.Answer("Confirm");
            await Drive.Page<LoginPageView>();
            // After logout, no credential remains for the ArcGIS Online URL.
            Assert.Null(AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl)));
            // The vehicle-and-zone file is gone as well, so Drive.Read returns null.
            Assert.Null(Drive.Read("VehichleAndZone.txt"));
        }
    }
}
