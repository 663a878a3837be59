/*
 * Registers the test case validation filter as the workflow validation filter service, but only
 * for the Studio Pro profile; other profiles leave the locator unchanged.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Validation.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Validation
{
    public class ServiceRegistry
    {
        public static void RegisterInShellDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            if (!profile.IsStudioPro())
            {
                return;
            }

            serviceLocator.RegisterType<IWorkflowValidationFilterService, TestCaseValidationFilterService>();
        }

    }
}
