namespace UiPath.IdentityServer.Application.Filtering
{
    public class SortOptions
    {
        public string SortBy { get; set; }
        public SortOrder SortOrder { get; set; }
    }
}
