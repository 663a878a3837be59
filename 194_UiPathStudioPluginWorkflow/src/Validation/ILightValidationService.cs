/*
 * Validates a DynamicActivity for a file path and asynchronously returns the errors as a read-only
 * collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Activities;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation
{
    public interface ILightValidationService
    {
        Task<IReadOnlyCollection<ErrorSource>> GetErrorsAsync(DynamicActivity dynamicActivity, string filePath);
    }
}
