/*
 * Checks whether a stream holds a resource definition by reading it fully as text and
 * deserializing it into ResourceDefinition. Any content that deserializes to a non-null object
 * counts as valid. A null result or any thrown exception yields IsValid = false instead of
 * propagating, so callers only ever see a response.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class ValidateResourceDefinitionRequestHandler(IJsonSerializerFactory jsonSerializerFactory, ILogger<ValidateResourceDefinitionRequestHandler> logger)
    : IRequestHandler<ValidateResourceDefinitionRequest, ValidateResourceDefinitionResponse>
{
    /// <summary>
    /// The serializer is looked up once per handler instance by the "CaseInsensitive" key and
    /// reused for every request.
    /// </summary>
    private readonly IJsonSerializer _caseInsensitiveSerializer = jsonSerializerFactory.Get("CaseInsensitive");

    public async Task<ValidateResourceDefinitionResponse> HandleAsync(ValidateResourceDefinitionRequest request,
        CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Starting validation of the solution definition file");

        try
        {
            // Disposing the StreamReader also disposes request.ResourceFile, so the caller cannot
            // reuse the stream after this call.
            using var sr = new StreamReader(request.ResourceFile);
            var solutionContent = await sr.ReadToEndAsync(cancellationToken);
            // Only the shape of the JSON is tested here; no field values of the resulting
            // ResourceDefinition are inspected.
            var solutionDefinition = _caseInsensitiveSerializer.Deserialize<ResourceDefinition>(solutionContent);

            if (solutionDefinition is null)
            {
                logger.LogWarning("Deserialization failed: the solution definition file is not valid");
                return new ValidateResourceDefinitionResponse { IsValid = false };
            }

            logger.LogInformation("Solution definition file deserialized successfully");
            return new ValidateResourceDefinitionResponse { IsValid = true };
        }
        catch (Exception ex)
        {
            // Read failures, cancellation and serializer exceptions all end here and are logged at
            // error level before returning an invalid result.
            logger.LogError(ex, "An error occurred while validating the solution definition file");
            return new ValidateResourceDefinitionResponse { IsValid = false };
        }
    }
}
