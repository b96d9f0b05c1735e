#if ANDROID
using Android.App;
using Android.Content.PM;

namespace FieldSeekerMAUI.ViewModels;

// These attributes are required for the background authentication session to work properly.
// See https://developer.android.com/guide/components/intents-filters#HandlingIntents
// The authority part of the DataScheme attribute should be unique per app.
// For example, access tokens for other applications shouldn't trigger this activity.
// All URIs with the scheme "fieldseeker-app:" and the authority of "auth" will end up in this activity.
// This activity's only job is to return the result back to the WebAuthenticator class.
// This class must be in the Android folder for non-single projects if included in that kind of project
[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true)]
[IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "fieldseeker-app", DataHost = "auth")]
public class WebAuthenticationCallbackActivity : Microsoft.Maui.Authentication.WebAuthenticatorCallbackActivity
{

}
#endif
