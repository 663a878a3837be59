namespace UiPath.TestManagementHub.Common.Services;

using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation.Results;
using UiPath.TestManagementHub.Common.Configurations;

public interface IValidationService
{
    /// <summary>
    /// Validate whether the given PRObject or Model or Dictionary is valid. If not, throw a <see cref="FluentValidation.ValidationException"/>.
    /// </summary>
    Task<IEnumerable<ValidationFailure>> ValidateAsync(object validationSubject, bool throwOnError);

    /// <summary>
    /// Validates the given <paramref name="validationSubject"/> and throws a <see cref="FluentValidation.ValidationException"/>
    /// </summary>
    Task<IEnumerable<ValidationFailure>> ValidateAsync(object validationSubject);
}
