/*
 * Transient repository of organization units that reports whether a unit has dependent entities.
 */
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Organizations;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IOrganizationUnitsRepository : IUiPathRepository<OrganizationUnit>, ITransientDependency
    {
        Task<bool> HasDependentEntitiesAsync(long organizationUnitId);
    }
}
