using System.Activities;
using System.Activities.Validation;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services;

/// <summary>The workflow runtime's own activity validation, behind the plug-in's contract.</summary>
internal sealed class ActivityValidationServicesWrapper : IActivityValidationServices
{
    public ValidationResults Validate(Activity toValidate, ValidationSettings settings)
        => ActivityValidationServices.Validate(toValidate, settings);
}
