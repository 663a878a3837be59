namespace UiPath.Orchestrator.DataContracts.Queues;

/// <summary>
/// Kind of the exception a queue item failed with. The members are those of the queue item enums of part 452's server core.
/// </summary>
public enum ProcessingExceptionType
{
    ApplicationException = 0,
    BusinessException,
}
