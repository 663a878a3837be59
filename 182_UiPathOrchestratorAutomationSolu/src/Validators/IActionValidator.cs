/*
 * Generic asynchronous validation contract for reference-type parameters that returns an
 * ActionValidatorResponse.
 */
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Exceptions;

namespace UiPath.Orchestrator.AutomationSolutions.Validators;

public interface IActionValidator<T> where T : class
{
	Task<ActionValidatorResponse> ValidateAsync(T validateParams);
}
