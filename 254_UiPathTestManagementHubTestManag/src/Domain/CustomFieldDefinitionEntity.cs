/*
 * Maps a per-project custom field definition to CustomFieldDefinitions. It holds a default value,
 * a ValueHints string and the ObjectType the field applies to, with ProjectId backing the Project
 * navigation.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("CustomFieldDefinitions")]
    public class CustomFieldDefinitionEntity : BaseEntity, ITenantAware, IProjectAware
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("DefaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// ValueHints is a plain string; nothing here parses or validates it.
        /// </summary>
        [Column("ValueHints")]
        public string ValueHints { get; set; }

        [Column("ObjectType")]
        public ObjectType ObjectType { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }
    }
}
