// Stand-in for the map SDK core (Esri.ArcGISRuntime.Security): keeps credentials and signs in locally (no network; the token is a local string).
namespace Esri.ArcGISRuntime.Security
{
    public partial class AuthenticationManager
    {
        private readonly List<Credential> credentials = new List<Credential>();
        private readonly List<ServerInfo> servers = new List<ServerInfo>();

        public static AuthenticationManager Current { get; } = new AuthenticationManager();
        public ChallengeHandler ChallengeHandler { get; set; }

        public IOAuthAuthorizeHandler OAuthAuthorizeHandler { get; set; }

        public void RegisterServer(ServerInfo serverInfo)
        {
            servers.RemoveAll(s => SameServer(s.ServerUri, serverInfo.ServerUri));
            servers.Add(serverInfo);
        }

        public void AddCredential(Credential credential)
        {
            credentials.RemoveAll(c => SameServer(c.ServiceUri, credential.ServiceUri));
            credentials.Add(credential);
        }

        public void RemoveCredential(Credential credential)
        {
            credentials.Remove(credential);
        }

        public Credential FindCredential(Uri serviceUri, AuthenticationType authenticationType = AuthenticationType.Any)
        {
            return credentials.LastOrDefault(c => SameServer(c.ServiceUri, serviceUri) && (authenticationType == AuthenticationType.Any || c is TokenCredential));
        }

        public async Task<Credential> GetCredentialAsync(CredentialRequestInfo requestInfo, bool retry)
        {
            var credential = retry ? null : FindCredential(requestInfo.ServiceUri);
            if (credential == null)
            {
                credential = ChallengeHandler != null ? await ChallengeHandler.CreateCredentialAsync(requestInfo) : await GenerateCredentialAsync(requestInfo.ServiceUri);
                if (credential != null)
                {
                    AddCredential(credential);
                }
            }
            return credential;
        }

        public async Task<Credential> GenerateCredentialAsync(Uri serviceUri)
        {
            var server = servers.LastOrDefault(s => SameServer(s.ServerUri, serviceUri));
            if (server?.OAuthClientInfo != null && OAuthAuthorizeHandler != null)
            {
                var redirect = server.OAuthClientInfo.RedirectUri;
                var authorize = new Uri(server.ServerUri.GetLeftPart(UriPartial.Authority) + "/oauth2/authorize?response_type=code&client_id="
                    + Uri.EscapeDataString(server.OAuthClientInfo.ClientId ?? string.Empty) + "&redirect_uri=" + Uri.EscapeDataString(redirect.ToString()));
                // The authorization result is discarded and no code is exchanged for a token. The
                // SDK trades the returned code for its token.
                await OAuthAuthorizeHandler.AuthorizeAsync(serviceUri, authorize, redirect);
            }
            return new OAuthTokenCredential(serviceUri, "local-" + Guid.NewGuid().ToString("N")) { UserName = Data.StandIn.UserName };
        }

        private static bool SameServer(Uri a, Uri b)
        {
            return a != null && b != null && string.Equals(a.GetLeftPart(UriPartial.Authority), b.GetLeftPart(UriPartial.Authority), StringComparison.OrdinalIgnoreCase);
        }
    }
}
