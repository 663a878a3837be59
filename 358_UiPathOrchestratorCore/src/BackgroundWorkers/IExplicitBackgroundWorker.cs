/*
 * A background worker that callers can start explicitly and asynchronously.
 */
using Abp.Threading.BackgroundWorkers;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.BackgroundWorkers
{
	public interface IExplicitBackgroundWorker : IBackgroundWorker
	{
		Task ExplicitStartAsync();
	}
}
