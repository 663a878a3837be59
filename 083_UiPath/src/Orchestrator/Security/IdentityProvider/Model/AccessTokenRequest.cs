namespace UiPath.Orchestrator.Security.IdentityProvider.Model
{
    /// <summary>
    /// An OAuth token request, as posted in JSON or form fields.
    /// </summary>
    public class AccessTokenRequest
    {
        public string grant_type { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string scope { get; set; }
    }
}
