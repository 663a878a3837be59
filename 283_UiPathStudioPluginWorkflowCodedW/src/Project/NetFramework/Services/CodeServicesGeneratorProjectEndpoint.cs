/*
 * Satisfies the code-generation endpoint contract without generating anything. Requests complete
 * at once, service imports come back empty, and the update event is not raised by any member of
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.CodedWorkflow.Shared.Enums;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetFramework.Services
{
    internal class CodeServicesGeneratorProjectEndpoint : ICodeServicesGeneratorProjectEndpoint
    {
        /// <summary>
        /// Handlers can subscribe, but nothing here invokes the event, TriggerCodeGenerationUpdated
        /// included.
        /// </summary>
        public event AsyncEventHandler<string> CodeGenerationUpdated;
        
        /// <summary>
        /// All arguments, including both force flags and the connection options, are ignored; the
        /// result is a new Void.
        /// </summary>
        public async Task<Void> GenerateCodeFiles(IEnumerable<CodeGenerationType> codeGenerationTypes, bool forceIfAlreadyExists, bool forceNewDesignTimeBuild = false, GenerateConnectionsOptions connectionsOptions = null)
        {
            return new Void();
        }

        public Task<IEnumerable<string>> GetServicesImports()
        {
            return Task.FromResult(Enumerable.Empty<string>());
        }

        public void TriggerCodeGenerationUpdated(string projectPath)
        {
        }
    }
}
