/*
 * Drives the running app through its sign-in page and checks what sign-in leaves behind: the
 * signed-in user, the status and license text files, preferences, the stored portal credential and
 * which page opens next. Each test first awaits PhoneHost.Main so the app is up. It then uses
 * Drive to open the login page, press buttons, answer dialogs and read or write the setup files in
 * the app's storage. All tests share app-wide state (LoggedUser, AppSetting, Preferences,
 * AuthenticationManager credentials), so a test that changes it puts back a plain login page or
 * cleared files in a finally block.
 */
using Esri.ArcGISRuntime.Security;
using FieldSeeker.Helpers;
using FieldSeeker.Models;
using FieldSeeker.Views.GroupAndWebmap;
using FieldSeeker.Views.ZoneAndVehicle;
using FieldSeekerMAUI.Helpers;
using FieldSeekerMAUI.ViewModels;
using FieldSeekerMAUI.Views.LoginView;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using FieldSeekerHost;

namespace FieldSeeker.Tests
{
    // Sign in (online, offline), enterprise settings, and the setup files that sign-in reads.
    [Collection("app")]
    public class LoginTests
    {
        /// <summary>
        /// Portal URL typed into the enterprise settings; after Save the token URL is expected to
        /// be this value plus /oauth2/token.
        /// </summary>
        const string Portal = "https://localhost/portal/sharing/rest";

        /// <summary>
        /// Taking the AppHost fixture makes xUnit create the collection's shared host before the
        /// tests run; nothing is kept from it.
        /// </summary>
        public LoginTests(AppHost host) { }

        /// <summary>
        /// Looked up afresh on every read, so it reflects the credential store at that moment; null
        /// means no credential is held for the online portal URL.
        /// </summary>
        static Credential PortalCredential => AuthenticationManager.Current.FindCredential(new Uri(Common.ArcGISOnlineUrl));

        [Fact]
        public async Task OnlineSignInKeepsTheUserAndTheUnlicensedLevelAndOpensTheSavedMap()
        {
            await PhoneHost.Main;
            var login = await Drive.Login();
            // A credential left by an earlier test is removed, so the final NotNull proves this
            // sign-in stored one.
            if (PortalCredential is Credential old)
            {
                AuthenticationManager.Current.RemoveCredential(old);
            }
            Drive.Press(login, "Login");
            await Drive.Page<ZoneAndVehicleView>();
            Assert.Equal(("fieldtech", "Field Tech"), (LoggedUser.UserName, LoggedUser.FullName));
            // The status file holds the offline flag, then the user name, separated by a comma.
            Assert.Equal("false,fieldtech", Drive.Read("OfflineStatus.txt"));
            Assert.Equal("{\"licenseLevel\":\"Developer\"}", Drive.Read("License.txt"));
            // The success flag lives in Preferences, not in a file, and defaults to false when
            // unset.
            Assert.True(Preferences.Get("LOGINSUCCESS", false));
            Assert.NotNull(PortalCredential);
        }

        [Fact]
        public async Task OfflineSignInWithADownloadedAreaSkipsThePortal()
        {
            await PhoneHost.Main;
            // Signing in first makes a user known; Login then returns to the login page, and the
            // area file written next makes a downloaded area available for the offline choice.
            await Drive.SignIn();
            var login = await Drive.Login();
            Drive.Write("MapArea.txt", "Zone 1:zone-1-area");
            try
            {
                Drive.Press(login, "Login");
                // Answers the app's online/offline prompt with Offline.
                await Drive.Answer("Offline");
                await Drive.Page<ZoneAndVehicleView>();
                Assert.True(AppSetting.IsOffline);
                Assert.Equal("true,fieldtech", Drive.Read("OfflineStatus.txt"));
                // No credential is stored, so the portal was never contacted.
                Assert.Null(PortalCredential);
            }
            finally
            {
                // Going back to the login page ends this offline session whether or not the
                // asserts passed.
                await Drive.Login();
            }
        }

        [Fact]
        public async Task SavedMapOfAGroupThatIsNotTheUsersLeadsToGroupChoice()
        {
            await PhoneHost.Main;
            // The argument to Login gives a saved group and webmap as key:value pairs; because
            // that group is not the user's, sign-in goes to group choice with those values
            // prefilled.
            Drive.Press(await Drive.Login("GroupId:other-group,GroupName:Other,WebMapId:fieldseeker-webmap,WebMapName:FieldSeeker"), "Login");
            await Drive.Page<GroupAndWebmapPage>();
            Assert.Equal(("other-group", "Other", "fieldseeker-webmap", "FieldSeeker"), (AppPreFillData.GroupId, AppPreFillData.GroupName, AppPreFillData.BaseMapId, AppPreFillData.BaseMapName));
        }

        [Fact]
        public async Task OfflineStatusFileSetsModeAndUserOnlyWhenWellFormed()
        {
            await PhoneHost.Main;
            try
            {
                Drive.Write("OfflineStatus.txt", "true,alice");
                // Constructing the view model reads OfflineStatus.txt in the background, so each
                // result is polled with Until instead of read at once.
                new LoginPageViewModel();
                Assert.Equal("alice", await Drive.Until(() => LoggedUser.UserName == "alice" ? "alice" : null));
                Assert.True(AppSetting.IsOffline);
                // A line with no user part only clears offline mode; the user set by the previous
                // line stays.
                Drive.Write("OfflineStatus.txt", "false");
                new LoginPageViewModel();
                Assert.False(await Drive.Until(() => AppSetting.IsOffline ? (bool?)null : false));
                Assert.Equal("alice", LoggedUser.UserName);
                // A first part that is neither true nor false is rejected; with no change to poll
                // for, a fixed delay is waited and neither mode nor user may have changed.
                Drive.Write("OfflineStatus.txt", "yes,bob");
                new LoginPageViewModel();
                await Task.Delay(500);
                Assert.Equal((false, "alice"), (AppSetting.IsOffline, LoggedUser.UserName));
            }
            finally
            {
                await Drive.Login();
            }
        }

        [Fact]
        public async Task EnterpriseSettingsAreSavedAndReadBackByTheLoginPage()
        {
            await PhoneHost.Main;
            var login = await Drive.Login();
            try
            {
                // Opens enterprise settings, whose four entries are filled in order: portal URL,
                // client ID, secret, redirect URL.
                Drive.Press(login, "enterprisebtn");
                var settings = await Drive.Page<EnterpriseFileDetailsView>();
                var entries = Drive.All<Entry>(settings).ToList();
                string[] typed = { Portal, "client-1", "secret-1", "fieldseeker-app://auth" };
                for (int i = 0; i < typed.Length; i++)
                {
                    entries[i].Text = typed[i];
                }
                Drive.Press(settings, "Save");
                await Drive.Answer("OK");
                await Drive.Page<LoginPageView>();
                // Read right after Save, before any login page reads the file back, so these show
                // what Save itself set.
                string tokenUrlAfterSave = Common.EnterpriseAccessTokenUrl, portalAfterSave = Common.EnterpriseArcGISOnlineUrl;
                // The file stores label|value pairs joined by commas, redirect URL first and
                // portal URL last.
                Assert.Equal("RedirectedURL|fieldseeker-app://auth,AppClientID|client-1,Client Secret|secret-1,Portal URL|" + Portal, Drive.Read("MapConfiguration.txt"));
                Assert.True(Drive.All<Button>(login).Single(b => b.Text == "Enterprise Login").IsVisible);

                // A fresh login page must load the saved values into its view model; polled
                // because the file is read asynchronously.
                var again = (LoginPageViewModel)(await Drive.Login()).BindingContext;
                Assert.Equal(Portal, await Drive.Until(() => again.TxtPortalURL == Portal ? Portal : null));
                Assert.Equal(("client-1", "secret-1", "fieldseeker-app://auth", true), (again.TxtAppID, again.TxtSecret, again.TxtRedirectedUrl, again.IsVisibleEnterpriseLogin));
                // Save must point the enterprise portal and token URLs at the portal, as reading the file back does.
                Assert.Equal((Portal, Portal + "/oauth2/token"), (portalAfterSave, tokenUrlAfterSave));
            }
            finally
            {
                // Writing null clears the saved configuration, and resetting the preference hides
                // the Enterprise Login button again for later tests.
                Drive.Write("MapConfiguration.txt", null);
                Preferences.Set("EnterpriseloginVisibility", false);
            }
        }
    }
}
