/*
 * Checks that a web service project item does not use the current project's display name. Names
 * are compared ignoring case under the invariant culture. A mismatch returns a valid result; a
 * match logs an error at the item's location and returns an invalid result with the formatted
 * message. The shared project file validator passed to the base is never called.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Errors;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Validation;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public sealed class WorkflowWebServiceProjectItemValidator : BaseValidator
{
    private readonly IProjectItem _projectItem;
    private readonly IErrorsService _errorsService;
    private readonly IProjectService _projectService;

    public WorkflowWebServiceProjectItemValidator(IProjectItem projectItem, IProjectFileValidatorService projectFileValidatorService, Func<IErrorsService> errorsServiceFactory, IProjectService projectService)
    : base(projectItem.Name, () => projectItem.Location, projectFileValidatorService)
    {
        _projectItem = projectItem;
        _errorsService = errorsServiceFactory() ?? throw new ArgumentNullException(nameof(errorsServiceFactory));
        _projectService = projectService;
    }

    /// <summary>
    /// Any settings are accepted, so the name check runs for each validation pass.
    /// </summary>
    public override bool CanValidate(ValidationSettings validationSettings) => true;

    public override Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        // Example: a project named "Invoices" and an item named "invoices" compare as 0, so the
        // item is reported. With no current project, the display name is null and any non-null
        // item name passes.
        if (string.Compare(_projectService.CurrentProject?.DisplayName, _projectItem.Name, StringComparison.InvariantCultureIgnoreCase) != 0)
        {
            return Task.FromResult(new ItemValidationResult(true, null, false));
        }

        var message = string.Format(strings.WebServiceHasReservedName_ValidationErrorMessage, _projectItem.Name);
        var errorSource = ErrorSourceFactory.CreateErrorSource(message, _projectItem.Location, TraceLevel.Error);
        // An entry is added on each call where the names match.
        _errorsService.AddError(errorSource);

        return Task.FromResult(new ItemValidationResult(false, message, false));
    }
}
