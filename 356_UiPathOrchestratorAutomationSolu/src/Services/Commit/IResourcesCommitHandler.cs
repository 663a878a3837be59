/*
 * Contract for committing the resources found under a folder, identified by its key.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;
public interface IResourcesCommitHandler
{
    Task HandleAsync(Guid folderKey);
}
