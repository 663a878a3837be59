/*
 * One version row of a release in ReleaseVersions, with a required version number of up to 50
 * characters; IsLatestVersion is not stored and must be set by code.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Core.Model
{
    [Table("ReleaseVersions")]
    public class UiReleaseVersion : FullAuditedEntity<long>
    {
        [Required]
        public long ReleaseId { get; set; }

        [ForeignKey("ReleaseId")]
        public virtual UiRelease Release { get; set; }

        [NotMapped]
        public bool IsLatestVersion { get; set; }

        [Required]
        [MaxLength(50)]
        public string VersionNumber { get; set; }
    }
}
