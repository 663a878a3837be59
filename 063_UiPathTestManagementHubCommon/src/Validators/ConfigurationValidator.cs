/*
 * Adapts a FluentValidation validator to the options-validation interface, so configuration
 * objects are checked with the same rules.
 */
using FluentValidation;
using Microsoft.Extensions.Options;
using System.Linq;

namespace UiPath.TestManagementHub.Common.Validators
{
    public class ConfigurationValidator<T> : AbstractValidator<T>, IValidateOptions<T> where T : class
    {
        public ValidateOptionsResult Validate(string name, T options)
        {
            var result = base.Validate(options);

            if (result.IsValid)
                return ValidateOptionsResult.Success;

            // Each failed rule contributes its message to the failure result.
            return ValidateOptionsResult.Fail(result.Errors.Select(validationError => validationError.ErrorMessage));
        }
    }
}
