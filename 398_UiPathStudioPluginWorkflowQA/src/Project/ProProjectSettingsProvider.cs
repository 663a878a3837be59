/*
 * Settings provider that adds no behavior of its own and passes its services straight to the
 * development settings provider base.
 */
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Workflow.Project.Settings;

namespace UiPath.Studio.Plugin.Workflow.QA.Project
{
    internal class ProProjectSettingsProvider: DevelopmentProjectSettingsProvider
    {
        public ProProjectSettingsProvider(BaseProjectSettingsProviderServices services) : base(services)
        {
        }
    }
}
