/*
 * Asynchronously ensures a session has a tracking reference and returns a bool.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
	public interface IEnsureTrackingReferenceWizard
	{
		Task<bool> EnsureTrackingReference(IGitSession session);
	}
}
