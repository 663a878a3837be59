/*
 * Holds directory search limits and flags; DirectoryUserManager reads only IntegrationEnabled,
 * which decides whether imported users get a GUID key.
 */
namespace UiPath.Orchestrator.Core.DirectoryService
{
    public class DirectorySettings
    {
        public int SearchInputMinimumLength { get; set; }

        public int SearchResultsSizeLimit { get; set; }

        public int SearchResultsTimeLimit { get; set; }

        public bool UseNativeDomainResolver { get; set; }

        public bool IntegrationEnabled { get; set; }
    }
}
