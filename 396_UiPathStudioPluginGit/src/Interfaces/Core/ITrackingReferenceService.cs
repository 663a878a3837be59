/*
 * Asynchronously updates the tracking reference for a named remote within a session.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ITrackingReferenceService
	{
		Task UpdateTrackingReference(IGitSession session, string remote);
	}
}
