/*
 * Describes a resource on a credential store host: a required name, the credential store's id and
 * name, and a type that Json.NET writes as the enum member name rather than a number.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Orchestrator.Core.Services.CredentialStores;

namespace UiPath.Orchestrator.Application.Dto.CredentialStores;

public class CredentialStoreHostResourceDto : EntityDto<long>
{
    [Required]
    public string Name { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    [Required]
    public CredentialStoreHostResourceType Type { get; set; }

    [Required]
    public long CredentialStoreId { get; set; }

    [Required]
    public string CredentialStoreName { get; set; }
}
