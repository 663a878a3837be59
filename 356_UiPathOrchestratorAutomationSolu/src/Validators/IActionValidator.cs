/*
 * Generic contract for asynchronously validating a reference-type parameter object.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Validators;

public interface IActionValidator<T> where T : class
{
    Task<ActionValidatorResponse> ValidateAsync(T validateParams);
}
