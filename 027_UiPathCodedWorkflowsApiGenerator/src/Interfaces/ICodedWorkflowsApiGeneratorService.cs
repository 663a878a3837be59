/*
 * Runs generation as an asynchronous task within a logging scope, using options and assemblies
 * keyed by string.
 */
using System.Reflection;
using UiPath.CodedWorkflowsApiGenerator.ActivitiesMetadata;
using UiPath.CodedWorkflowsApiGenerator.Options;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.CodedWorkflowsApiGenerator.Interfaces
{
    public interface ICodedWorkflowsApiGeneratorService
    {
        Task GenerateAsync(LoggingScope loggingScope, ApiGeneratorOptions apiGeneratorOptions, IDictionary<string, Assembly> assemblies);
    }
}
