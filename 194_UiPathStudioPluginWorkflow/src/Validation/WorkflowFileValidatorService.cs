/*
 * Validates a workflow file on request and publishes the outcome to the error service.
 * ValidateFileAsync first consults the validation cache. On a miss, it checks the path for invalid
 * characters, builds a WorkflowFileValidator through the factory, runs it, and stores the result
 * in the cache. It then replaces the file's entries in the error service and builds the returned
 * result from error-level entries only, unless structure-only validation was asked for. Validator
 * exceptions other than cancellation become one error entry plus a telemetry event.
 */
using System.Reflection;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.Threading;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Telemetry;
using UiPath.Studio.Plugin.Workflow.Telemetry.Interfaces;
using static UiPath.Studio.Plugin.Workflow.Telemetry.Constants.ExtensionTelemetry;

namespace UiPath.Studio.Plugin.Workflow.Validation;

internal sealed class WorkflowFileValidatorService : IWorkflowFileValidatorService
{
    private readonly IErrorsService _errorsService;
    private readonly WorkflowFileValidator.Factory _validatorFactory;
    private readonly IWorkflowTelemetryService _telemetryService;
    private readonly IValidationCacheService _validationCacheService;

    public WorkflowFileValidatorService(Func<IErrorsService> errorsServiceFactory, WorkflowFileValidator.Factory validatorFactory, IWorkflowTelemetryService telemetryService, IValidationCacheService validationCacheService)
    {
        // The factory is called once, here; a null service throws.
        _errorsService = errorsServiceFactory() ?? throw new ArgumentNullException(nameof(errorsServiceFactory));
        _validatorFactory = validatorFactory;
        _telemetryService = telemetryService;
        _validationCacheService = validationCacheService;
    }

    public async Task<ItemValidationResult> ValidateFileAsync(string filePath, ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        var validateResult = await ValidateWithCaching(filePath, validationSettings, cancellationToken);
        var (valid, errorSources) = validateResult;

        // Stale errors for this file are cleared first, so a now-valid file loses its old ones too.
        await _errorsService.RemoveErrors(filePath);

        // A valid outcome publishes nothing beyond the removal above.
        if (valid)
        {
            return new ItemValidationResult(true, null, false);
        }
        
        // Every entry is published, warnings included, even when they do not count below.
        errorSources.ForEach(_errorsService.AddError);

        // In full mode only Error-level entries count. Example: one warning and no errors gives an
        // empty list and a valid result, while the warning still appears in the error service. In
        // structure-only mode every entry counts.
        var validatorErrors = !validationSettings.ValidateOnlyFileStructure
            ? errorSources.Where(e => e.Level == System.Diagnostics.TraceLevel.Error).ToList()
            : errorSources;

        if (validatorErrors.Count == 0) return ItemValidationResult.CreateValidResult();

        return ItemValidationResult.CreateResult(validatorErrors);
    }

    /// <summary>
    /// Lists each invalid character found. A null path yields null through the null-conditional
    /// call, so no error is reported.
    /// </summary>
    private string? GetFilePathValidationError(string filePath)
    {
        var invalidCharactersInLocation = filePath?.GetInvalidPathCharacters().ToList();

        if (invalidCharactersInLocation != null && invalidCharactersInLocation.Any())
        {
            return string.Format(strings.WorkflowValidation_InvalidFilePathCharacters, filePath,
                string.Join(",", invalidCharactersInLocation));
        }

        return null;
    }

    private async Task<(bool isValid, IReadOnlyCollection<ErrorSource> errorSources)> ValidateWithCaching(string filePath,
        ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        // The path and the settings are passed to the cache lookup. On a hit, no validator is
        // built and no file is read.
        var fileValidationFromCache = await _validationCacheService.TryGetFileValidationAsync(filePath, validationSettings, cancellationToken);

        if (fileValidationFromCache is not null)
        {
            return (fileValidationFromCache.IsValid, fileValidationFromCache.ErrorSources);
        }

        var (isValid, errors) = await Validate(filePath, validationSettings, cancellationToken);

        // Failures are cached too, including entries built from exceptions. A cancellation
        // propagates before this line, so it is never cached.
        await _validationCacheService.AddFileValidation(filePath, validationSettings, isValid, errors);

        return (isValid,errors);
    }
    
    private async Task<(bool isValid, IReadOnlyCollection<ErrorSource> errorSources)> Validate(string filePath, ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        var errors = new List<ErrorSource>();

        // A null path gives invalid with no entries. ValidateFileAsync then finds no error-level
        // entries and returns a valid result.
        if (filePath == null)
        {
            return (false, errors);
        }

        var filePathValidationError = GetFilePathValidationError(filePath);

        if (filePathValidationError != null)
        {
            errors.Add(ErrorSourceFactory.CreateErrorSource(filePathValidationError, filePath, System.Diagnostics.TraceLevel.Error));
            return (false, errors);
        }

        try
        {
            var validator = _validatorFactory(filePath, validationSettings);
            var (isValid, errorSources) = await validator.Validate(cancellationToken);
            return (isValid, errorSources);
        }
        catch (OperationCanceledException)
        {
            // Rethrown, so cancellation is neither turned into an error entry nor cached.
            throw;
        }
        catch (Exception e)
        {
            e.Trace();
            var eventParameters = GetExceptionParameters(e);
            // The telemetry event is fired without being awaited, so its outcome does not delay or
            // fail validation.
            _telemetryService.FireEventAsync("S.Exception", eventParameters).DoNotAwait();

            errors.Add(ErrorSourceFactory.CreateErrorSource(e, filePath));

            return (false, errors);
        }
    }

    private WorkflowParameter[] GetExceptionParameters(Exception exception)
    {
        // Reports the version of the assembly that contains this service.
        var extensionVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        return new[]
        {
            new WorkflowParameter
            {
                PropertyName = nameof(StudioExceptionType.ExceptionAppVersion),
                PropertyValue = extensionVersion
            },
            new WorkflowParameter
            {
                PropertyName = nameof(StudioExceptionType.ExceptionStack),
                PropertyValue = exception.StackTrace
            },
            new WorkflowParameter
            {
                PropertyName = nameof(StudioExceptionType.ExceptionType),
                PropertyValue = exception.GetType().FullName
            }
        };
    }
}
