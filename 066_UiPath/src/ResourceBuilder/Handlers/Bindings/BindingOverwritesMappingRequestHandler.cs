/*
 * Maps solution-scoped bindings onto solution resource keys, collecting validation failures rather
 * than throwing. Bindings without solution-resource metadata are skipped; if none remain, the
 * handler returns empty results without loading the solution. Each remaining binding is either
 * rejected as not overridable (code 1011), rejected as not found in the solution (code 1012), or
 * mapped to the matching resource's key. Mappings and failures are returned together, so a request
 * can partly succeed.
 */
using FluentValidation.Results;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Localization;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Bindings;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions.Bindings;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Bindings;

public class BindingOverwritesMappingRequestHandler(ILogger<BindingOverwritesMappingRequestHandler> logger) :
    IRequestHandler<BindingOverwritesMappingRequest, BindingOverwritesMappingResult>
{
    private const string BindingsErrorCode = "1011";
    private const string BindingsNotFoundCode = "1012";

    private readonly ILogger<BindingOverwritesMappingRequestHandler> _logger = logger;

    public async Task<BindingOverwritesMappingResult> HandleAsync(
        BindingOverwritesMappingRequest request,
        CancellationToken cancellationToken = default)
    {
        // A null Metadata counts as not a solution resource, so that binding is ignored.
        List<BindingsResource<BaseMetadata>> solutionBindings = request.Bindings.Resources
            .Where(x => x.Metadata?.IsSolutionResource ?? false).ToList();
        if (solutionBindings.Count == 0)
        {
            // The solution is never loaded when nothing needs mapping.
            return new BindingOverwritesMappingResult([], []);
        }

        SolutionDefinition solutionDefinition =
            await request.Context.LoadAsync(cancellationToken);
        List<ValidationFailure> errors = [];
        List<BindingResourceMapping> mappings = [];

        foreach (BindingsResource<BaseMetadata> bindingResource in solutionBindings)
        {
            if (!bindingResource.CanBeOverridden)
            {
                _logger.LogError("Binding of type {type} cannot be overridden.", bindingResource.ResourceType);
                errors.Add(Validation.Failure(
                    nameof(request.Bindings),
                    BindingsErrorCode,
                    LocalizableMessage.CreateString(
                        "BindingsWithInvalidResources",
                        bindingResource.DisplayName,
                        bindingResource.ResourceType)));
                continue;
            }

            // Finds the solution resource this binding refers to; null means the solution has no
            // such resource.
            var solutionResource = solutionDefinition.GetReferencedSolutionResource(bindingResource);
            if (solutionResource == null)
            {
                _logger.LogError("Solution does not contains binding resource of type {type}.",
                    bindingResource.ResourceType);
                errors.Add(Validation.Failure(
                    nameof(request.Bindings),
                    BindingsNotFoundCode,
                    LocalizableMessage.CreateString(
                        "BindingsResourceNotFound",
                        bindingResource.DisplayName,
                        bindingResource.ResourceType)));
                continue;
            }

            // CanBeOverridden is always true here; a binding whose type does not support overrides
            // yields neither a mapping nor a failure.
            if (bindingResource.CanBeOverridden && bindingResource.ResourceType.ItSupportsOverrides())
            {
                mappings.Add(new(bindingResource, solutionResource.Key));
            }
        }

        return new(mappings, errors);
    }
}
