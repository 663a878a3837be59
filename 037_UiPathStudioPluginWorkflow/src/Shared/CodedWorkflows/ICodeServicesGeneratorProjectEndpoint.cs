using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.CodedWorkflow.Shared.Enums;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

/// <summary>
/// The project process's generation of the code files that coded workflows import (the services of the
/// project's packages, connections ...); CodeGenerationUpdated names the project whose files changed.
/// </summary>
public interface ICodeServicesGeneratorProjectEndpoint
{
    event AsyncEventHandler<string> CodeGenerationUpdated;

    Task<Void> GenerateCodeFiles(IEnumerable<CodeGenerationType> codeGenerationTypes, bool forceIfAlreadyExists, bool forceNewDesignTimeBuild = false, GenerateConnectionsOptions connectionsOptions = null);

    Task<IEnumerable<string>> GetServicesImports();

    void TriggerCodeGenerationUpdated(string projectPath);
}
