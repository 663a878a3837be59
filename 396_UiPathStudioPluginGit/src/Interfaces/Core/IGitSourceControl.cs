/*
 * The Git source-control provider: it joins four shared provider contracts and adds access to the
 * current session and a content-updated notification.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IGitSourceControl: ISourceControlProvider, ISourceControlProviderInfo, IContainsItem, IItemStatus
	{
		IGitSession GetCurrentSession();
		void NotifyContentUpdated(ProjectOperationEventArgs args);
	}
}
