/*
 * Holds an organization's Guid identifier, marked required for validation.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.Platform.Audit.API.Models
{
    public class OrganizationDto
    {
        [Required]
        public Guid Id { get; set; }
    }
}
