/*
 * RunGenerator in Program takes this interface, so it can drive any implementation of a generation
 * run.
 */
using System.Threading.Tasks;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Options;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.CodedWorkflowsApiGenerator.CommandLine.Interfaces
{
    internal interface ICodedWorkflowsApiGenerator
    {
        Task Run(LoggingScope parentScope, CommandLineOptions opts);
    }
}
