/*
 * Adapts the static FeedHelper to the IFeedHelper interface so it can be injected; package sources
 * pass straight through, and a found repository is wrapped in SourceRepositoryWrapper.
 */
using System.Diagnostics.CodeAnalysis;
using NuGet.Configuration;
using NuGet.Protocol.Core.Types;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Platform.Updater.Services
{
    [ExcludeFromCodeCoverage]
    public sealed class FeedHelperWrapper : IFeedHelper
    {
        public PackageSource GetPackageSource(string source, ICredential? credential = null)
        {
            return FeedHelper.GetPackageSource(source, credential);
        }

        public ISourceRepository? GetSourceRepository(string source, ICredential? credential = null)
        {
            var sourceRepository = FeedHelper.GetSourceRepository(source, credential);
            // A source that FeedHelper cannot resolve gives null here, not a wrapper around null.
            if (sourceRepository is null)
                return null;
            
            return new SourceRepositoryWrapper(sourceRepository);
        }
    }
}
