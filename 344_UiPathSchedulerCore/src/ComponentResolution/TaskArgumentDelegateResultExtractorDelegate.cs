/*
 * Pulls the object-typed argument result out of a non-generic Task.
 */
using System.Threading.Tasks;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution
{
    public delegate TaskArgumentDelegateResult<object> TaskArgumentDelegateResultExtractorDelegate(Task task);
}
