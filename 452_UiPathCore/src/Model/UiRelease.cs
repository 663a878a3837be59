/*
 * Release entity that binds a process package key to an environment and keeps its version history
 * in Versions. CurrentVersion picks and caches the newest non-deleted version, static helpers
 * build and split "package:version" keys, and FromExisting makes a copy with new version objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using Abp.Domain.Entities;

namespace UiPath.Core.Model
{
    [Table("Releases")]
    public class UiRelease : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        /// <summary>
        /// Cache behind CurrentVersion; null means not yet found or cleared by the setter.
        /// </summary>
        private UiReleaseVersion _currentVersion;

        [Required]
        public int TenantId { get; set; }

        public long OrganizationUnitId { get; set; }

        [Required]
        public Guid Key { get; set; }

        [Required]
        [MaxLength(201)]
        public string Name { get; set; }

        [MaxLength(500)]
        public string Description { get; set; }

        [Required]
        public string ProcessKey { get; set; }

        public virtual ICollection<UiReleaseVersion> Versions { get; set; }

        [NotMapped]
        public bool IsProcessDeleted  { get; set; }

        public bool Unattended { get; set; }

        public bool AllowMultiInstance { get; set; }

        public virtual long EnvironmentId { get; set; }

        [ForeignKey("EnvironmentId")]
        public virtual UiEnvironment Environment { get; set; }

        [NotMapped]
        public UiReleaseVersion CurrentVersion
        {
            // Newest non-deleted version by CreationTime: versions created at 09:00 and 10:00 with
            // the 10:00 one deleted give the 09:00 one. A found version is kept, so later changes
            // to Versions are not seen; a null result is not kept and the search runs again on the
            // next read, as it does when Versions is null.
            get { return _currentVersion ?? (_currentVersion = Versions?.Where(v => !v.IsDeleted)
                                                                       .OrderByDescending(v => v.CreationTime)
                                                                       .FirstOrDefault());
                }
            // Setting replaces the cache; setting null makes the next read search Versions again.
            set { _currentVersion = value; }
        }

        public static string GetPackageComposedKey(string packageId, string packageVersion)
        {
            // Example: ("Invoices", "1.0.2") gives "Invoices:1.0.2".
            return packageId + ":" + packageVersion;
        }

        public static string GetPackageNameFromKey(string packageKey)
        {
            // Returns the part before the first colon: "Invoices:1.0.2" gives "Invoices", and a
            // key with no colon comes back whole.
            return packageKey.Split(':').FirstOrDefault();
        }

        public static UiRelease FromExisting(UiRelease release)
        {
            // Copies only the members listed; TenantId, OrganizationUnitId and IsProcessDeleted
            // keep their defaults. Versions become new objects through CloneVersion, but
            // CurrentVersion, assigned after them, is the source's own instance, and Environment
            // is shared. Reading release.CurrentVersion computes and caches it on the source if
            // that has not happened yet, and a null Versions makes Select throw.
            return new UiRelease
            {
                Id = release.Id,
                Key = release.Key,
                Name = release.Name,
                Description = release.Description,
                ProcessKey = release.ProcessKey,
                Versions = release.Versions.Select(CloneVersion).ToList(),
                CurrentVersion = release.CurrentVersion,
                EnvironmentId = release.EnvironmentId,
                Environment = release.Environment,
                AllowMultiInstance = release.AllowMultiInstance,
                IsDeleted = release.IsDeleted,
                Unattended = release.Unattended,
                CreationTime = release.CreationTime,
                CreatorUserId = release.CreatorUserId,
                LastModifierUserId = release.LastModifierUserId
            };
        }

        private static UiReleaseVersion CloneVersion(UiReleaseVersion v)
        {
            // Copies Id, ReleaseId and the audit and deletion fields; VersionNumber, Release and
            // IsLatestVersion keep their defaults.
            return new UiReleaseVersion
            {
                CreationTime = v.CreationTime,
                CreatorUserId = v.CreatorUserId,
                DeleterUserId = v.DeleterUserId,
                DeletionTime = v.DeletionTime,
                Id = v.Id,
                IsDeleted = v.IsDeleted,
                LastModificationTime = v.LastModificationTime,
                LastModifierUserId = v.LastModifierUserId,
                ReleaseId = v.ReleaseId
            };
        }
    }
}
