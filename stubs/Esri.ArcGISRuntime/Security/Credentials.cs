// Stand-in for the map SDK core (Esri.ArcGISRuntime.Security): credential and server types for a local sign-in.
namespace Esri.ArcGISRuntime.Security
{
    public enum AuthenticationType
    {
        Any,
        Token
    }

    public enum TokenAuthenticationType
    {
        OAuthAuthorizationCode,
        OAuthImplicit
    }

    public abstract partial class Credential
    {
        public Uri ServiceUri { get; protected set; }
    }

    public abstract partial class TokenCredential : Credential
    {
        public string Token { get; protected set; }

        public string UserName { get; internal set; }
    }

    public partial class OAuthTokenCredential : TokenCredential
    {
        public OAuthTokenCredential(Uri serviceUri, string token)
        {
            ServiceUri = serviceUri;
            Token = token;
        }
    }

    public partial class GenerateTokenOptions
    {
        public TokenAuthenticationType TokenAuthenticationType { get; set; }
    }

    public partial class CredentialRequestInfo
    {
        public Uri ServiceUri { get; set; }

        public GenerateTokenOptions GenerateTokenOptions { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }

    public partial class OAuthClientInfo
    {
        public OAuthClientInfo(string clientId, Uri redirectUri, string clientSecret)
        {
            // Unlike the SDK's OAuthClientInfo, which keeps the client secret, this stub drops the
            // clientSecret argument and stores only the client id and redirect address.
            ClientId = clientId;
            RedirectUri = redirectUri;
        }

        public string ClientId { get; }

        public Uri RedirectUri { get; }
    }

    public partial class ServerInfo
    {
        public ServerInfo(Uri serverUri)
        {
            ServerUri = serverUri;
        }

        public Uri ServerUri { get; }

        public TokenAuthenticationType TokenAuthenticationType { get; set; }

        public OAuthClientInfo OAuthClientInfo { get; set; }
    }

    public partial class ChallengeHandler
    {
        private readonly Func<CredentialRequestInfo, Task<Credential>> handler;

        public ChallengeHandler(Func<CredentialRequestInfo, Task<Credential>> handler)
        {
            this.handler = handler;
        }

        internal Task<Credential> CreateCredentialAsync(CredentialRequestInfo info) => handler(info);
    }

    public partial interface IOAuthAuthorizeHandler
    {
        Task<IDictionary<string, string>> AuthorizeAsync(Uri serviceUri, Uri authorizeUri, Uri callbackUri);
    }
}
