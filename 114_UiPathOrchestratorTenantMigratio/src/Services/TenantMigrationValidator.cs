using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.BackgroundJobs;
using UiPath.Orchestrator.TenantMigrations.Helpers;

namespace UiPath.Orchestrator.TenantMigrations.Services;

/// <summary>
/// Checks, in order, what a data move cannot start without: a migration id, a tenant, a callback
/// address (absolute http or https) and an intermediary storage location (absolute: a folder as a file URI,
/// or a container address); the first failure is returned.
/// </summary>
internal class TenantMigrationValidator : ITenantMigrationValidator
{
    public Task<OperationResult> ValidateDataMoveAsync(DataMoveBaseTaskHandlerArgs args, TenantMigrationRole role)
    {
        return Task.FromResult(Validate(args));
    }

    private static OperationResult Validate(DataMoveBaseTaskHandlerArgs args)
    {
        if (string.IsNullOrWhiteSpace(args.MigrationId))
        {
            return OperationResult.Failure("The migration id is required.");
        }

        if (args.TenantId <= 0 || string.IsNullOrWhiteSpace(args.TenantKey))
        {
            return OperationResult.Failure("The tenant is required.");
        }

        if (!Uri.TryCreate(args.CallbackUrl, UriKind.Absolute, out var callbackUrl)
            || (callbackUrl.Scheme != Uri.UriSchemeHttp && callbackUrl.Scheme != Uri.UriSchemeHttps))
        {
            return OperationResult.Failure("The callback URL is not a valid URL.");
        }

        var storage = args.IntermediaryStorageConnection;
        if (storage is null || !storage.IsAbsoluteUri)
        {
            return OperationResult.Failure("The intermediary storage connection is not a folder or a container URL.");
        }

        return OperationResult.Successful();
    }
}
