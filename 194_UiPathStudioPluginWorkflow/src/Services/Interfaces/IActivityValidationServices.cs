using System.Activities;
using System.Activities.Validation;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>Validates an activity tree, as the workflow runtime's validation services do.</summary>
public interface IActivityValidationServices
{
    ValidationResults Validate(Activity toValidate, ValidationSettings settings);
}
