/*
 * Message template with a string key; Name is required and at most 256 characters, and Value has
 * no validation attribute.
 */
using Abp.Application.Services.Dto;
using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.Application.Dto
{
    public class MessageTemplateDto : EntityDto<string>
    {
        [Required]
        [MaxLength(256)]
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
