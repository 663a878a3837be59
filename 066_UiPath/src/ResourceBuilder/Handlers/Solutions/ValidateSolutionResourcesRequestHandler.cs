using UiPath.ResourceBuilder.Extensions;
using UiPath.ResourceBuilder.Handlers.Overwrites;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.Enums;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

/// <summary>
/// Lists the solution's resources with what keeps each from running here: an overwrite whose
/// target the environment lacks (missing resource), or a resource that can't be provisioned for
/// debugging and has no overwrite (missing test configuration). It reads the overwrite view of the
/// solution, so the same resources and checks apply.
/// </summary>
public class ValidateSolutionResourcesRequestHandler(
    IServiceProvider serviceProvider,
    ILogger<ValidateSolutionResourcesRequestHandler> logger)
    : IRequestHandler<ValidateSolutionResourcesRequest, ValidatedSolutionResources>
{
    public async Task<ValidatedSolutionResources> HandleAsync(ValidateSolutionResourcesRequest request, CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Validate resources of solution {Solution}", request.Context);

        var overwrites = await serviceProvider.SendRequestAsync<SolutionOverwritesRequest, SolutionOverwritesDto>(
            new SolutionOverwritesRequest(request.Context), cancellationToken);

        return new ValidatedSolutionResources
        {
            Resources = [.. overwrites.Resources.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).Select(ToValidatedResource)]
        };
    }

    private static ValidatedSolutionResource ToValidatedResource(ResourceOverwritesDto resource) => new()
    {
        ResourceKey = resource.SolutionResourceKey,
        ResourceName = resource.Name,
        ResourceKind = resource.Kind,
        ValidationState = resource.ValidationError is null
            ? null
            : new ValidationState
            {
                ErrorSeverity = resource.ValidationError.Severity == ValidationSeverity.Critical ? ErrorSeverity.Error : ErrorSeverity.Warning,
                ErrorType = resource.Overwrite is null ? ErrorType.MissingTestConfiguration : ErrorType.MissingResource,
                ErrorMessage = resource.Overwrite is null
                    ? LocalizableMessage.CreateString(nameof(Resource.Resource_DebugOverwriteNotConfigured), resource.Name)
                    : LocalizableMessage.CreateString(nameof(Resource.Resources_MissingFromEnvironment), resource.Name)
            }
    };
}
