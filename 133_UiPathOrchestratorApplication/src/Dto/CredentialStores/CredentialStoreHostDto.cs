/*
 * Describes a credential store host by long Id. Annotations require name, URL and secret, and cap
 * name at 50 and secret at 102400 characters.
 */
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto.CredentialStores;

public class CredentialStoreHostDto : EntityDto<long>
{
    [Required]
    [MaxLength(50)]
    public string Name { get; set; }

    [Required]
    [Url]
    public string Url { get; set; }

    [Required]
    [MaxLength(102400)]
    public string Secret { get; set; }
}
