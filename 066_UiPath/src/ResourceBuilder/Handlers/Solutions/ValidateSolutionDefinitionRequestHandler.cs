/*
 * Tells whether a stream holds a solution definition by reading all of its text and deserializing
 * it into SolutionDefinition. A non-null result makes the response valid. A null result, or any
 * exception while reading or deserializing, is turned into IsValid = false, so no exception
 * reaches the caller.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Models.Response;
using UiPath.Solutions.Core;
using UiPath.Solutions.Core.Abstractions.Mediator;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Solutions;

public class ValidateSolutionDefinitionRequestHandler(IJsonSerializerFactory jsonSerializerFactory, ILogger<ValidateSolutionDefinitionRequestHandler> logger)
    : IRequestHandler<ValidateSolutionDefinitionRequest, ValidateSolutionDefinitionResponse>
{
    /// <summary>
    /// Resolved once from the factory with the "CaseInsensitive" key when the handler is built and
    /// shared across calls.
    /// </summary>
    private readonly IJsonSerializer _caseInsensitiveSerializer = jsonSerializerFactory.Get("CaseInsensitive");

    public async Task<ValidateSolutionDefinitionResponse> HandleAsync(ValidateSolutionDefinitionRequest request,
        CancellationToken cancellationToken = default)
    {
        logger.LogInformation("Starting validation of the solution definition file");

        try
        {
            // The reader owns request.SolutionFile from here on; disposing it closes that stream
            // as well.
            using var sr = new StreamReader(request.SolutionFile);
            var solutionContent = await sr.ReadToEndAsync(cancellationToken);
            // Validity is decided by whether deserialization produces an object, not by checking
            // the contents of SolutionDefinition.
            var solutionDefinition = _caseInsensitiveSerializer.Deserialize<SolutionDefinition>(solutionContent);

            if (solutionDefinition is null)
            {
                logger.LogWarning("Deserialization failed: the solution definition file is not valid");
                return new ValidateSolutionDefinitionResponse { IsValid = false };
            }

            logger.LogInformation("Solution definition file deserialized successfully");
            return new ValidateSolutionDefinitionResponse { IsValid = true };
        }
        catch (Exception ex)
        {
            // Catches every exception, including OperationCanceledException from the token, and
            // logs it at warning level before reporting the file as invalid.
            logger.LogWarning(ex, "An error occurred while validating the solution definition file");
            return new ValidateSolutionDefinitionResponse { IsValid = false };
        }
    }
}
