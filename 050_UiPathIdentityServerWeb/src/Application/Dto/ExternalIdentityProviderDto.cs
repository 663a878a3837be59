namespace UiPath.IdentityServer.Web.Application.Dto
{
    /// <summary>
    /// An external identity provider of a partition.
    /// </summary>
    public class ExternalIdentityProviderDto
    {
        public int Id { get; set; }

        public string DisplayName { get; set; }

        public string DisplayIcon { get; set; }

        public string AuthenticationScheme { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Authority { get; set; }

        public string LogoutUrl { get; set; }

        public bool IsActive { get; set; }

        public string Settings { get; set; }

        public bool IsExclusive { get; set; }
    }
}
