using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// GenericTasks operations, on the server's tasks routes.
    /// </summary>
    public class GenericTasks : IGenericTasks
    {
        public GenericTasks(UiPathWebApi client)
        {
            Client = client;
        }

        public UiPathWebApi Client { get; }

        public Task<TaskDataDto> CreateTaskAsync(TaskCreateRequest body, CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<TaskDataDto>(Client, HttpMethod.Post, "tasks/GenericTasks/CreateTask",
                body, cancellationToken);
        }

        public Task<TaskDataDto> GetTaskDataByIdAsync(long taskId, CancellationToken cancellationToken = default)
        {
            return WebApiRequest.SendAsync<TaskDataDto>(Client, HttpMethod.Get,
                "tasks/GenericTasks/GetTaskDataById" + WebApiRequest.Query(("taskId", taskId.ToString())), null,
                cancellationToken);
        }
    }
}
