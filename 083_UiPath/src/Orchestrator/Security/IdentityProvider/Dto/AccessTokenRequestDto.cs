namespace UiPath.Orchestrator.Security.IdentityProvider.Dto
{
    public class AccessTokenRequestDto
    {
        public string GrantType { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scope { get; set; }
    }
}
