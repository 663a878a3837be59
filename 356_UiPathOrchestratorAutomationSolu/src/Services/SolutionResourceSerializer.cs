using Abp.Dependency;
using Newtonsoft.Json;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources.Metadata.V1;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services;

public class SolutionResourceSerializer : ISolutionResourceSerializer, ISingletonDependency
{
    public SolutionMetadataDto DeserializeMetadata(string metadataJson)
    {
        SolutionMetadataDto metadata = null;
        try
        {
            if (!string.IsNullOrWhiteSpace(metadataJson))
            {
                metadata = JsonConvert.DeserializeObject<SolutionMetadataDto>(metadataJson);
            }
        }
        catch (JsonException ex)
        {
            throw new BadRequestException(ErrorCode.InvalidInput, LocalizableMessage.Create("Solutions_InvalidMetadata"), ex);
        }

        return metadata ?? throw new BadRequestException(ErrorCode.InvalidInput, LocalizableMessage.Create("Solutions_InvalidMetadata"));
    }
}
