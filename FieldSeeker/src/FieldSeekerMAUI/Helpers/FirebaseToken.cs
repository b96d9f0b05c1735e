/*
 * Registers the device's Firebase messaging token with a notification service and withdraws it
 * again, through HTTP calls that carry an API key header and a bearer token read from preferences.
 * CheckAndRefreshTokenAsync stores the token under the DeviceToken preference, and
 * DeregisterDeviceAsync reads that same preference, so it only has work to do after a registration
 * has stored a token. Both methods catch every exception and report it to App Center, so a failure
 * never reaches the caller.
 */
using System.Net.Http.Json;
using FieldSeeker.Helpers;
using FieldSeekerMAUI.Constants;
using Microsoft.AppCenter.Crashes;
using Plugin.Firebase.CloudMessaging;

namespace FieldSeekerMAUI.Helpers
{
    /// <summary>
    /// Registers this device's push token with the notification service for the signed-in user, and removes it.
    /// </summary>
    public class FirebaseToken
    {
        public async Task CheckAndRefreshTokenAsync()
        {
            try
            {
                string token = await CrossFirebaseCloudMessaging.Current.GetTokenAsync();
                Preferences.Set("DeviceToken", token);
                using HttpClient client = CreateClient();
                // The body pairs the token with LoggedUser.UserName; the response status is not
                // read.
                await client.PostAsJsonAsync(Address(AppConstant.RegisterDeviceToken), new { DeviceToken = token, LoggedUser.UserName });
            }
            catch (Exception ex) { Crashes.TrackError(ex); }
        }

        public async Task DeregisterDeviceAsync()
        {
            try
            {
                string token = Preferences.Get("DeviceToken", string.Empty);
                if (!string.IsNullOrEmpty(token))
                {
                    using HttpClient client = CreateClient();
                    await client.DeleteAsync(Address(AppConstant.DeleteDeviceToken) + Uri.EscapeDataString(token));
                    // The preference is removed once DeleteAsync returns, whatever status it
                    // returned; a thrown exception keeps the token stored for the next attempt.
                    Preferences.Remove("DeviceToken");
                }
            }
            catch (Exception ex) { Crashes.TrackError(ex); }
        }

        // The setting FIELDSEEKER_NOTIFICATION_URL points the service's base address elsewhere (the host: this machine).
        private static string Address(string url) =>
            url.Replace(AppConstant.BaseNotificationURL, Environment.GetEnvironmentVariable("FIELDSEEKER_NOTIFICATION_URL") ?? AppConstant.BaseNotificationURL);

        private static HttpClient CreateClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Add("x-api-key", AppConstant.xapikey);
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", Preferences.Get("RequiredFirebaseToken", string.Empty));
            return client;
        }
    }
}
