using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto.Queues;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Queue definitions of the current folder.
    /// </summary>
    public interface IQueueDefinitionsService
    {
        /// <summary>
        /// Creates the queue; the result carries its id and key.
        /// </summary>
        Task<QueueDefinitionDto> CreateAsync(QueueDefinitionDto queueDefinition);

        /// <summary>
        /// The queue with this key; an unknown key throws <c>NotFoundException</c>.
        /// </summary>
        Task<QueueDefinitionDto> GetInstanceAsync(Guid key);
    }
}
