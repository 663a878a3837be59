/*
 * Transient repository whose only operation tests the connection.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IStatusRepository : IRepository, ITransientDependency
    {
        Task TestConnection();
    }
}
