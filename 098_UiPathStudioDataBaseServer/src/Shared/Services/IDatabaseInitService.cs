using System;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// Starts the project's database and hands it the project.
    /// </summary>
    public interface IDatabaseInitService : IDisposable, IAsyncDisposable
    {
        Task Start();

        Task SetProjectData(DbProjectDataArgs args);
    }
}
