/*
 * Maps an AuditEventDto to the UnifiedAuditEvent entity through one AutoMapper instance, built
 * once in the static constructor from AuditEventMapperProfile and used by the ToEntity extension.
 */
using AutoMapper;

using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Mappers;

public static class AuditEventMapper
{
    public static IMapper Mapper { get; }

    static AuditEventMapper()
    {
        var config = new MapperConfiguration(cfg => cfg.AddProfile<AuditEventMapperProfile>());
        Mapper = config.CreateMapper();
    }

    public static UnifiedAuditEvent ToEntity(this AuditEventDto dto)
    {
        return Mapper.Map<UnifiedAuditEvent>(dto);
    }
}
