/*
 * Checks controller action inputs before the action runs, and answers 400 with a validation error
 * body instead of running the action when anything fails. Model-binding errors are checked first.
 * Only when the model state is valid are the argument values passed through the injected
 * validation service.
 */
using FluentValidation.Results;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebAPI.Middleware.ErrorHandling;

namespace UiPath.TestManagementHub.WebAPI.Middleware.Validation
{
    public sealed class InputValidationActionFilter : IAsyncActionFilter
    {
        private readonly IValidationService _validationService;

        public InputValidationActionFilter(IValidationService validationService)
        {
            _validationService = validationService;
        }

        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            // There is nothing to check when there are no arguments and no binding errors, so the
            // action runs directly.
            if (!context.ActionArguments.Any() && context.ModelState.IsValid)
            {
                await next();
                return;
            }

            List<ValidationErrorDto> validationErrors;
            // Binding errors take precedence, and the validation service is not called at all in
            // that case.
            if (!context.ModelState.IsValid)
            {
                validationErrors = ConvertAnnotationErrors(context);
            }
            else
            {
                validationErrors = await GetFluentErrors(context);
            }

            if (validationErrors.Any())
            {
                var errorResponse = CustomErrorResponse.CreateValidationError(validationErrors);

                // Setting Result without calling next short-circuits the pipeline, so the action
                // never executes.
                context.Result = new BadRequestObjectResult(errorResponse);
            }
            else
            {
                await next();
            }
        }

        private static List<ValidationErrorDto> ConvertAnnotationErrors(ActionExecutingContext context)
        {
            // Flattens every error of every model state entry; for example, key "Name" with two
            // messages yields two DTOs, both named "Name".
            return context.ModelState
                .SelectMany(c => c.Value.Errors.Select(err => new ValidationErrorDto(c.Key, err.ErrorMessage)))
                .ToList();
        }

        private async Task<List<ValidationErrorDto>> GetFluentErrors(ActionExecutingContext context)
        {
            var validationErrors = new List<ValidationErrorDto>();
            // Validates each argument in turn and collects the failures of all of them rather than
            // stopping at the first.
            foreach (var actionParam in context.ActionArguments.Values)
            {
                validationErrors.AddRange(await PerformValidation(actionParam));
            }

            return validationErrors;
        }

        private async Task<IEnumerable<ValidationErrorDto>> PerformValidation(object instanceToValidate)
        {
            var validationResult = await _validationService.ValidateAsync(instanceToValidate);
            // A null result from the service counts as no failures.
            return (validationResult ?? Enumerable.Empty<ValidationFailure>()).Select(c => new ValidationErrorDto(c.PropertyName, c.ErrorMessage));
        }
    }
}
