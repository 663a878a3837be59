/*
 * AutoMapper profile turning an AuditEventDto into a UnifiedAuditEvent entity.
 */
using System;
using AutoMapper;
using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Mappers;

public class AuditEventMapperProfile : Profile
{
    public AuditEventMapperProfile()
    {
        CreateMap<AuditEventDto, UnifiedAuditEvent>()
            .AfterMap((s, d) =>
            {
                d.Id = Guid.NewGuid();
                d.CreatedOn = DateTime.UtcNow;
                d.State = AuditEventState.New;
                d.Version = AuditEventVersion.V1;
            });
    }
}
