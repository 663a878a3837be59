/*
 * Reports a test case project item as missing without inspecting any file. CanValidate accepts any
 * settings, and each Validate call logs one error-level entry for the stored path, then returns an
 * invalid result that carries the same localized message.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Validation.Validators;

public sealed class MissingTestCaseProjectItemValidator : IValidator
{
    private readonly IErrorsService _errorService;
    private readonly string _filePath;

    public MissingTestCaseProjectItemValidator(Func<IErrorsService> errorServiceFactory, string filePath)
    {
        // The factory is called once, here. If it returns null, the constructor throws an
        // exception naming the factory parameter. The file path is stored without checks.
        _errorService = errorServiceFactory() ?? throw new ArgumentNullException(nameof(errorServiceFactory));
        _filePath = filePath;
    }

    public bool CanValidate(ValidationSettings validationSettings) => true;

    public Task<ItemValidationResult> Validate(ValidationSettings validationSettings,
        CancellationToken cancellationToken)
    {
        var errorDescription = strings.MissingTestCaseValidation_Message;
        
        ErrorSource source = ErrorSourceFactory.CreateErrorSource(errorDescription, _filePath, TraceLevel.Error);
        
        _errorService.AddError(source);

        // The task is already completed, and nothing here observes the cancellation token.
        return Task.FromResult(new ItemValidationResult(false, errorDescription, false));
    }
}
