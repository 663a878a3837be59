/*
 * Contract for getting partition move properties and encrypting a secret value.
 */
namespace UiPath.Platform.Partition.Move.Workflow.Steps.PropertiesRetrieval;

public interface IPartitionMovePropertiesService
{
    UiPath.Platform.Partition.Move.Workflow.Dto.PropertiesResponse GetPartitionMoveProperties();

    string EncryptSecret(string secretValue);
}
