namespace UiPath.Studio.TMHApi.Authentication
{
    using RestSharp;

    /// <summary>
    /// Puts the signed-in user's credentials on each request.
    /// </summary>
    public interface IAuthenticationMethod
    {
        void HandleAuthentication(IRestRequest request);
    }
}
