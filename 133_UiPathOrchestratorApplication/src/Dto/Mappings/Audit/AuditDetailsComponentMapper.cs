using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;
using AutoMapper;
using UiPath.Orchestrator.Core.Model.Audit;

namespace UiPath.Orchestrator.Application.Dto.Mappings.Audit
{
    /// <summary>
    /// Turns the entity rows of an audit log into the entries of its details, in their order.
    /// </summary>
    public class AuditDetailsComponentMapper : ITransientDependency
    {
        private readonly IMapper _mapper;

        public AuditDetailsComponentMapper(IMapper mapper)
        {
            _mapper = mapper;
        }

        public Task<List<AuditLogEntityDto>> Map(IEnumerable<UiAuditLogEntity> entities)
        {
            return Task.FromResult(_mapper.Map<List<AuditLogEntityDto>>(entities));
        }
    }
}
