namespace UiPath.Orchestrator.Application.Dto.Queues
{
    /// <summary>
    /// The data of one queue item, as listed in a queue's details. No part in the build reads its
    /// fields yet; they come with the parts that name them.
    /// </summary>
    public class QueueItemDataDto
    {
    }
}
