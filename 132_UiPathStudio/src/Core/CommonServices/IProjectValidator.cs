using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Core.CommonServices;

/// <summary>
/// Contract for checking a project's dependencies before work continues; the two item lists report
/// what needs an update and what cannot be resolved, while the validation itself runs behind a
/// loading form and cancels by default.
/// </summary>
public interface IProjectValidator
{
    /// <summary>
    ///     The list of activities from the project dependencies that require an Update.
    /// </summary>
    IEnumerable<IProjectItem> ItemsToUpdate { get; }

    /// <summary>
    ///     The list of activities from the project dependencies that cannot be resolved.
    /// </summary>
    IEnumerable<IProjectItem> ErrorItems { get; }

    /// <summary>
    ///     Validates the dependencies of a project.
    /// </summary>
    /// <param name="isCancellable">
    ///     Whether the validation process can be cancelled.
    /// </param>
    /// <returns>
    ///     A ValidationOperationResult describing the outcome of the validation.
    /// </returns>
    Task<ValidationOperationResult> ValidateWithLoadingForm(bool isCancellable = true);
}
