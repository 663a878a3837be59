/*
 * Reference search result for a variable, carrying both a variable reference and a location
 * reference.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models
{
    public interface IVariableReferenceResult : IReferenceResult
    {
        VariableReference Variable { get; }
        LocationReference Location { get; }
    }
}
