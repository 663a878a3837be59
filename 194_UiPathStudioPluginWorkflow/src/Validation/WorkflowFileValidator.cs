/*
 * Validates one workflow file and collects the findings as error sources in an instance list. A
 * structure-only run asks the business workflow structure service for errors. A full run uses the
 * open designer's validation errors when a designer exists for the path. Without a designer, it
 * loads the XAML into a DynamicActivity, applies migration, sets assembly references and runs
 * activity validation under a retry helper. The designer and the activity are created lazily, once
 * per instance. Because the error list is never cleared, a second Validate call on the same
 * instance appends to the entries from the first call.
 */
using System.Activities;
using System.Activities.Validation;
using System.Activities.XamlIntegration;
using System.IO;
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Workflow.Shared.Utilities;
using UiPath.Workflow.Operations.Handling;
using UiPath.Studio.Plugin.Workflow.Shared.JitCustomTypes;
using ValidationSettings = UiPath.Studio.Contracts.ValidationSettings;

namespace UiPath.Studio.Plugin.Workflow.Validation;

internal sealed class WorkflowFileValidator : IWorkflowFileValidator
{
    private readonly IActivityValidationServices _activityValidationServices;
    private readonly IBusinessWorkflowStructureValidatorService _businessWorkflowStructureValidatorService;
    private readonly IDesignerRepository _designerRepository;
    private readonly IJitAssemblyRegistry? _jitAssemblyRegistry;
    /// <summary>
    /// Shared by every step of a run and never cleared, so entries persist across calls on the same
    /// instance.
    /// </summary>
    private readonly List<ErrorSource> _errorSources = new List<ErrorSource>();
    private readonly ITextExpressionClassMethods _textExpressionWrapper;
    private readonly IWorkflowImportReferenceService _workflowImportReferenceService;
    /// <summary>
    /// Lazy, so the file on disk is opened and parsed only when no designer is open for the path.
    /// </summary>
    private readonly Lazy<DynamicActivity?> _dynamicActivity;

    private readonly string _filePath;
    private readonly IXamlMigrationService _migrationService;

    private readonly ValidationSettings _validationSettings;
    private readonly Lazy<IWorkflowDesigner?> _workflowDesigner;

    public WorkflowFileValidator(string filePath, ValidationSettings validationSettings, ITextExpressionClassMethods textExpressionWrapper, IActivityValidationServices activityValidationServices, Func<IBusinessWorkflowStructureValidatorService> workflowStructureValidatorServiceFactory, IXamlMigrationService migrationService, IDesignerRepository designerRepository, IWorkflowImportReferenceService workflowImportReferenceService, IJitAssemblyRegistry? jitAssemblyRegistry = null)
    {
        _activityValidationServices = activityValidationServices;
        // The factory is called immediately; FileStructureValidate later treats a null result as
        // nothing to check.
        _businessWorkflowStructureValidatorService = workflowStructureValidatorServiceFactory.Invoke();
        _migrationService = migrationService;
        _designerRepository = designerRepository;
        _workflowImportReferenceService = workflowImportReferenceService;
        _filePath = filePath;
        _validationSettings = validationSettings;
        _jitAssemblyRegistry = jitAssemblyRegistry;
        _textExpressionWrapper = textExpressionWrapper;
        _dynamicActivity = new Lazy<DynamicActivity?>(GetDynamicActivity);
        _workflowDesigner = new Lazy<IWorkflowDesigner?>(GetWorkflowDesigner);
    }

    /// <summary>
    /// Any entry marks the file invalid, warnings included. The entries are copied into a new list,
    /// so the returned collection does not follow later changes to the field.
    /// </summary>
    public async Task<(bool Valid, IReadOnlyCollection<ErrorSource> ErrorSources)> Validate(CancellationToken ct)
    {
        await RunValidation(ct);
        var result = new List<ErrorSource>();

        if (_errorSources.Count == 0)
        {
            return (true, result);
        }

        SortErrorsByLinePosition();
        result.AddRange(_errorSources);

        return (false, result);
    }

    /// <summary>
    /// Exceptions from the structure service are traced and turned into one error entry with the
    /// exception message, so a structure-only run does not throw from here.
    /// </summary>
    private void FileStructureValidate()
    {
        if (_businessWorkflowStructureValidatorService is null)
        {
            return;
        }

        try
        {
            _errorSources.AddRange(_businessWorkflowStructureValidatorService.GetErrors(_filePath));
        }
        catch (Exception ex)
        {
            System.Diagnostics.Trace.TraceError(ex.ToString());
            _errorSources.Add(ErrorSourceFactory.CreateErrorSource(string.Format(ExceptionMessages.BusinessWorkflow_ErrorValidatingFile, ex.Message), _filePath, System.Diagnostics.TraceLevel.Error));
        }
    }

    /// <summary>
    /// Parse and I/O exceptions propagate through the Lazy to the caller. A root that is not a
    /// DynamicActivity is traced and yields null, which ValidateAsync treats as nothing to
    /// validate.
    /// </summary>
    private DynamicActivity? GetDynamicActivity()
    {
        Activity obj;
        using (var readStream = File.OpenRead(_filePath))
        {
            obj = ActivityXamlServices.Load(readStream);
        }

        if (obj is not DynamicActivity dynamicActivity)
        {
            System.Diagnostics.Trace.TraceInformation("Load returned " + obj.GetType().FullName);
            return null;
        }

        // Migration runs first, then app-domain assembly references are added, both before any
        // validation uses the activity.
        _migrationService.ApplyMigration(obj);
        _workflowImportReferenceService.AddAssemblyReferencesFromAppDomain(dynamicActivity);

        return dynamicActivity;
    }

    private IWorkflowDesigner? GetWorkflowDesigner() => _designerRepository.GetDesignerByFilePath(_filePath);

    /// <summary>
    /// The designer path wins, and the file is then not read from disk. A null activity or a null
    /// Implementation ends with no entries, so such a file counts as valid.
    /// </summary>
    private async Task ValidateAsync(CancellationToken ct)
    {
        if (_workflowDesigner.Value is not null)
        {
            await GetDesignerErrors(ct);

            return;
        }

        if (_dynamicActivity.Value?.Implementation is null)
        {
            return;
        }

        // References are set on the implementation before the activity validation call below.
        EnsureReferencesAreSet();

        ValidationResults? validationResults = null;

        // A new memory watchdog and MetadataUtils are built per call, and NullReferenceException
        // is passed as an extra exception type for the metadata-store retry.
        await new MetadataUtils(new UiPath.Studio.Workflow.Shared.Services.MemoryWatchdog(new UiPath.Studio.Workflow.Shared.Services.DeviceMemoryInfo()), additionalExceptions: typeof(NullReferenceException)).ExecuteWithMetadataStoreExceptionRetryAsync(() =>
        {
            // The delegate may run more than once under retry; each run overwrites
            // validationResults. The cancellation token is handed to the framework's validation
            // settings.
            validationResults = _activityValidationServices.Validate(_dynamicActivity.Value, new System.Activities.Validation.ValidationSettings
            {
                SkipValidatingRootConfiguration = true,
                CancellationToken = ct
                // .NET Framework's settings have no ForceExpressionCache switch; false, asked for
                // here, is what the framework's validation does anyway.
            });
        });

        // Errors are appended before warnings. Example: errors e1, e2 and warning w1 give e1, e2,
        // w1, which the later reversal turns into w1, e2, e1.
        _errorSources.AddRange(validationResults.Errors.Select(err => ErrorSourceFactory.CreateErrorSource(err, _filePath)));
        _errorSources.AddRange(validationResults.Warnings.Select(warn => ErrorSourceFactory.CreateErrorSource(warn, _filePath)));
    }

    private async Task GetDesignerErrors(CancellationToken cancellationToken)
    {
        var errors = await _workflowDesigner.Value.GetValidationErrors(true, cancellationToken);
        // Reversed here and reversed again by SortErrorsByLinePosition, so designer errors a, b, c
        // end in their original order a, b, c.
        _errorSources.AddRange(errors.Reverse().Select(err => ErrorSourceFactory.CreateErrorSource(err, _filePath)));
    }

    /// <summary>
    /// Calls are compiled only in DEBUG builds. The method throws if either lazy value has already
    /// been created.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void OnlyUseThisOnce()
    {
        if (_workflowDesigner.IsValueCreated || _dynamicActivity.IsValueCreated)
        {
            throw new InvalidOperationException(nameof(OnlyUseThisOnce));
        }
    }

    /// <summary>
    /// Structure-only mode skips loading the designer and the activity entirely.
    /// </summary>
    private async Task RunValidation(CancellationToken ct)
    {
        if (_validationSettings.ValidateOnlyFileStructure)
        {
            FileStructureValidate();
            return;
        }
        await ValidateAsync(ct);
    }

    /// <summary>
    /// Reverses the list in place; no line positions are read.
    /// </summary>
    private void SortErrorsByLinePosition()
    {
        _errorSources.Reverse();
    }

    /// <summary>
    /// Does nothing without a loaded activity or without a JIT registry.
    /// </summary>
    private void EnsureReferencesAreSet()
    {
        if (_dynamicActivity.Value is null || _jitAssemblyRegistry is null)
        {
            return;
        }

        var assemblyReferences = _textExpressionWrapper.GetReferencesForImplementation(_dynamicActivity.Value);
        // A read-only collection is copied into a List, so that a mutable collection is passed by
        // ref to the registry.
        if (assemblyReferences.IsReadOnly)
        {
            assemblyReferences = assemblyReferences.ToList();
        }
        
        _jitAssemblyRegistry.SetAssemblyReferences(ref assemblyReferences);
        // The logged count is taken after the registry call, and the result is written back to the
        // implementation on the next line.
        System.Diagnostics.Trace.WriteLine(@$"Setting asm references. Implementation: {_dynamicActivity.Value.Implementation} - {assemblyReferences.Count} added");
        _textExpressionWrapper.SetReferencesForImplementation(_dynamicActivity.Value, assemblyReferences);
    }

    /// <summary>
    /// Builds one validator per path and settings; the service resolves it through this delegate.
    /// </summary>
    public delegate IWorkflowFileValidator Factory(string filePath, ValidationSettings validationSettings);
}
