/*
 * Publish request that pairs a read-only package collection with the feed settings.
 */
using System.Collections.Generic;

namespace UiPath.ProjectPackager.IpcContracts.Publish;

public record PublishProjectIpcArgs(
    IReadOnlyCollection<Common.IpcNugetPackage> Packages,
    IpcPublishFeedModel FeedModel)
{
}
