/*
 * Validates the file at a given path under the given settings, honouring a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

public interface IProjectFileValidatorService
{
    Task<ItemValidationResult> Validate(string path, ValidationSettings validationSettings, CancellationToken cancellationToken);
}
