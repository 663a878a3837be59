/*
 * Declares one async lookup that turns a document into validate-on-execute input arguments, with
 * optional cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Net5Windows.Execution.Behaviors.Interfaces;

public interface IProjectValidationOnDocumentExecuteBehavior
{
    Task<ValidateOnExecuteInputArgs> GetValidateOnExecuteArgs(IDocument document, CancellationToken ct = default);
}
