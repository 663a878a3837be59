/*
 * Configures AutoMapper to turn an AuditEventDto into an AuditEvent entity, flattening the nested
 * user and storing details as a JSON string; the other members map by matching names.
 */
using AutoMapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UiPath.Platform.Audit.Client.Dtos;
using UiPath.Platform.AuditService.Data.Entities;

namespace UiPath.Platform.Audit.Client.Mapping
{
    public class AuditIngestionServiceProfile : Profile
    {
        public AuditIngestionServiceProfile()
        {
            // Camel-case naming makes a Details property such as UserName appear as userName in
            // the stored JSON.
            var serializer = new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() };

            CreateMap<AuditEventDto, AuditEvent>()
                .ForMember(d => d.Details, opts => opts.MapFrom(s => s.Details == null ? null : JObject.FromObject(s.Details, serializer).ToString()))
                .ForMember(d => d.FullName, opts => opts.MapFrom(s => s.User == null ? null : s.User.FullName))
                .ForMember(d => d.Email, opts => opts.MapFrom(s => s.User == null ? null : s.User.Email))
                .ForMember(d => d.UserId, opts => opts.MapFrom(s => s.User == null ? null : s.User.Id));
        }
    }
}
