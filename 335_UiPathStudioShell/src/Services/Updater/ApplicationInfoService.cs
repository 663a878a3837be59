using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Services
{
    /// <summary>The shell is the studio with its window: never the command line.</summary>
    public sealed class ApplicationInfoService : IApplicationInfoService
    {
        public bool IsCommandLine => false;
    }
}
