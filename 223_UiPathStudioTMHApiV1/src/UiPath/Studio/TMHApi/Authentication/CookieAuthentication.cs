/*
 * Authenticates RestSharp requests by adding the cookie given at construction, by its name and
 * value, to every request passed to HandleAuthentication.
 */
namespace UiPath.Studio.TMHApi.Authentication
{
    using UiPath.Studio.TMHApi.Utils;

    using RestSharp;

    public class CookieAuthentication : IAuthenticationMethod
    {
        private readonly HttpCookie _authCookie;

        public CookieAuthentication(HttpCookie authCookie)
        {
            _authCookie = authCookie;
        }

        public void HandleAuthentication(IRestRequest request)
        {
            request.AddCookie(_authCookie.Name, _authCookie.Value);
        }
    }
}
