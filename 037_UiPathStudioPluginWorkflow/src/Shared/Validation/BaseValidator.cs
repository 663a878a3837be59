/*
 * Base for item validators that hand work to an IProjectFileValidatorService. It keeps the item's
 * name, the service and a function that yields the item's location. Subclasses decide CanValidate
 * and Validate.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

public abstract class BaseValidator : IValidator
{
    protected readonly IProjectFileValidatorService _projectFileValidatorService;
    private readonly Func<string> _getItemLocationFunc;
    /// <summary>
    /// The function runs on every read, so a moved or renamed item is seen at its current path.
    /// </summary>
    protected string Location => _getItemLocationFunc.Invoke();
    protected string Name { get; }

    protected BaseValidator(string name, Func<string> getItemLocationFunc, IProjectFileValidatorService projectFileValidatorService)
    {
        _getItemLocationFunc = getItemLocationFunc;
        Name = name;
        _projectFileValidatorService = projectFileValidatorService;
    }

    public abstract bool CanValidate(ValidationSettings validationSettings);
    public abstract Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken);
}
