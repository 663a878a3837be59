/*
 * Accepts only project items whose type is the global exception handler file; IsSupported is
 * virtual, so derived services can change the check.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public class GlobalExceptionHandlerFileFilterService : IGlobalExceptionHandlerFilterService
    {
        public virtual bool IsSupported(IProjectItem projectItem)
        {
            return projectItem.ProjectItemType == ProjectItemType.GlobalExceptionHandlerFile;
        }
    }
}
