/*
 * Lets the ArcGIS Runtime run its OAuth sign-in through the MAUI WebAuthenticator, which opens the
 * authorize page and waits for the callback URI.
 */
using Esri.ArcGISRuntime.Security;

namespace FieldSeekerMAUI.ViewModels
{
    public class OAuthAuthorize : IOAuthAuthorizeHandler
    {
        public async Task<IDictionary<string, string>> AuthorizeAsync(Uri serviceUri, Uri authorizeUri, Uri callbackUri)
        {
            var authResult = await Microsoft.Maui.Authentication.WebAuthenticator.AuthenticateAsync(authorizeUri, callbackUri);
            // The parameters parsed from the callback are returned as the dictionary the runtime
            // reads.
            return authResult.Properties;
        }
    }
}
