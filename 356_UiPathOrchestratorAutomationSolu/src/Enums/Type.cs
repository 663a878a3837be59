/*
 * Classifies exportable resources as triggers, storage buckets or typed assets, with Unknown as
 * the zero default.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Core.Enums;

public enum Type
{
    Unknown = 0,
    TimeTrigger = 1,
    QueueTrigger = 2,
    OrchestratorBucket = 3,
    AzureBucket = 4,
    AmazonBucket = 5,
    CredentialAsset = 6,
    StringAsset = 7,
    IntegerAsset = 8,
    BooleanAsset = 9
}
