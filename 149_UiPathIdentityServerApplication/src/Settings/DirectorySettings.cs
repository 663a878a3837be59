/*
 * Directory options with defaults: 20 search results per page, email as identity name, local
 * directory name.
 */
namespace UiPath.IdentityServer.Application.Settings
{
    public class DirectorySettings
    {
        public int SearchResultPageSize { get; set; } = 20;

        public bool UseEmailAsIdentityName { get; set; } = true;

        public string LocalDirectoryName { get; set; } = "local";
    }
}
