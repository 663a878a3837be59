/*
 * Transient session repository that can mark a session unresponsive and returns a bool.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Core.Model;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface ISessionsRepository : IUiPathRepository<UiSession>, ITransientDependency
    {
        Task<bool> MarkSessionAsUnresponsive(long sessionId);
    }
}
