/*
 * Turns a feed source string, with optional credentials, into either a mockable source repository
 * or a NuGet package source.
 */
using UiPath.Studio.Contracts;
using NuGet.Configuration;

namespace UiPath.Studio.Platform.Updater.Services;

/// <summary>
/// Interface for <see cref="FeedHelperWrapper"/>
/// </summary>
public interface IFeedHelper
{
    ISourceRepository GetSourceRepository(string source, ICredential credential = null);
    PackageSource GetPackageSource(string source, ICredential credential = null);
}
