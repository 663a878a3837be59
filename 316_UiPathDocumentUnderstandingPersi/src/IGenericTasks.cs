using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Tasks of any type: create one, read one's data.
    /// </summary>
    public interface IGenericTasks
    {
        Task<TaskDataDto> CreateTaskAsync(TaskCreateRequest body, CancellationToken cancellationToken = default);

        Task<TaskDataDto> GetTaskDataByIdAsync(long taskId, CancellationToken cancellationToken = default);
    }
}
