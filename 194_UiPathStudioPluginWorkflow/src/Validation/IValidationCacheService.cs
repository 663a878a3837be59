/*
 * A per-file validation cache: results are stored with path, settings, validity and errors, read
 * back asynchronously by path and settings, and discarded through CleanUp.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Validation;

public interface IValidationCacheService
{
    Task AddFileValidation(string filePath, ValidationSettings validationSettings, bool isValid, IReadOnlyCollection<ErrorSource> errorSources);
    Task<FileValidationCache> TryGetFileValidationAsync(string filePath, ValidationSettings validationSettings, CancellationToken cancellationToken = default);
    void CleanUp();
}
