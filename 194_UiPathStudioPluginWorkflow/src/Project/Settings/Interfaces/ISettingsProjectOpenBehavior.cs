/*
 * Runs two asynchronous hooks when a project opens, one before the domain loads and one after it.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces
{
    public interface ISettingsProjectOpenBehavior
    {
        Task ExecuteBeforeDomainLoad(IProject project);

        Task ExecuteAfterDomainLoad(IProject project);
    }
}
