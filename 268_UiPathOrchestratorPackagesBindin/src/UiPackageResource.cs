/*
 * Maps a resource from package metadata onto a tenant-scoped, creation-audited row in the
 * PackageResources table. Each row links to one package metadata row and owns a collection of
 * property rows. The static factory copies the name, type, comment and resource key, and builds
 * the child property rows from the dynamic values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.Packages.Metadata;
using System.Linq;

namespace UiPath.Orchestrator.Packages.Bindings
{
    [Table("PackageResources")]
    public class UiPackageResource : CreationAuditedEntity<long>, Abp.Domain.Entities.IMustHaveTenant
    {
        private const int MaxCommentLength = 2000;
        private const  int ResourceKeyMaxLength = 200;
        public string ResourceName { get; set; }
        public PackageResourceType ResourceType { get; set; }
        [MaxLength(MaxCommentLength)]
        public string Comment { get; set; }
        public virtual ICollection<UiPackageResourceProperty> Properties { get; set; }

        [ForeignKey(nameof(PackageMetadataId))]
        public virtual UiPackageMetadata PackageMetadata { get; set; }
        public long PackageMetadataId { get; set; }
        public Guid Key { get; set; }

        public int TenantId { get; set; }
        [MaxLength(ResourceKeyMaxLength)]
        public string ResourceKey { get; set; }

        /// <summary>
        /// PackageMetadataId, PackageMetadata and TenantId are not set here and keep their default
        /// values.
        /// </summary>
        public static UiPackageResource From(PackageResource packageResource)
        {
            return new UiPackageResource
            {
                ResourceName = packageResource.NameProperty?.DefaultValue,
                ResourceType = packageResource.ResourceType,
                Comment = packageResource.Comment,
                Key = Guid.NewGuid(),
                ResourceKey = packageResource.ResourceKey,
                Properties = packageResource.DynamicValues.Where(x => !string.IsNullOrWhiteSpace(x.Key) && x.Value != null && x.Value.DefaultValue != null)
                    .Select(x => new UiPackageResourceProperty
                    {
                        Name = x.Key,
                        DefaultValue = x.Value.DefaultValue,
                        IsExpression = x.Value.IsExpression
                    }).ToList()
            };
        }
    }
}
