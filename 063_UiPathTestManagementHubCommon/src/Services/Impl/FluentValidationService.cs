/*
 * Looks up a FluentValidation validator for the run-time type of any object and returns its
 * failures. When asked, it instead throws a CustomValidationException carrying those failures.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using FluentValidation.Internal;
using FluentValidation.Results;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Common.Services.Impl;

public class FluentValidationService(IValidatorFactory validatorFactory) : IValidationService
{
    private readonly IValidatorFactory _validatorFactory = validatorFactory;

    public async Task<IEnumerable<ValidationFailure>> ValidateAsync(object validationSubject, bool throwOnError)
    {
        var validationErrors = (await ValidateAsync(validationSubject)).ToList();
        // An exception is thrown only when there is at least one failure and the caller asked for
        // it; otherwise the list, possibly empty, is returned.
        if (validationErrors.Any() & throwOnError)
        {
            throw new CustomValidationException(validationErrors);
        }
        return validationErrors;
    }

    public async Task<IEnumerable<ValidationFailure>> ValidateAsync(object validationSubject)
    {
        // A null subject, or a type with no registered validator, is treated as valid and yields
        // no failures.
        if (validationSubject == null) return Enumerable.Empty<ValidationFailure>();
        var validator = _validatorFactory.GetValidator(validationSubject.GetType());
        if (validator == null) return Enumerable.Empty<ValidationFailure>();
        var validationErrors = new List<ValidationFailure>();
        // The default selector runs every rule, and the empty property chain starts failure paths
        // at the root object.
        var validationContext = new ValidationContext<object>(validationSubject,new PropertyChain(),new DefaultValidatorSelector());
        var validationResult = await validator.ValidateAsync(validationContext);
        if (!validationResult.IsValid)
        {
            validationErrors.AddRange(validationResult.Errors);
        }
        return validationErrors;
    }
}
