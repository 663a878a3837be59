/*
 * Reads role records from the database and maps them to DTOs. GetByNameAsync is the lookup the
 * assignment service uses to turn role names into ids.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Persistance;
using UiPath.Platform.Rbac.Exceptions;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Service.Impl
{
    public class RolesService : RbacBaseEntityService<RoleEntity, RoleDto>, IRolesService
    {
        public RolesService(
            IRbacContext rbacContext,
            RbacDbContext dbContext,
            IMapper mapper) : base(rbacContext, dbContext, mapper)
        {
        }

        public async Task<IEnumerable<RoleDto>> GetAllRoles()
        {
            var result = await GetQueryable().ToArrayAsync(CancellationToken);
            return _mapper.Map<IEnumerable<RoleDto>>(result);
        }

        public async Task<RoleDto> GetByNameAsync(string roleName)
        {
            var query = GetQueryable()
                .Where(x => x.Name == roleName);
            // Takes the first row with that name. When none exists it throws
            // RbacRecordNotFoundException with ItemNotFound instead of returning null, so callers
            // can use the result's Id directly.
            var entity = await query.FirstOrDefaultAsync(CancellationToken);

            if (entity == null)
            {
                throw new RbacRecordNotFoundException(ErrorCodes.ItemNotFound, $"Role {roleName} is not found");
            }

            return MapToDto(entity);
        }
    }
}
