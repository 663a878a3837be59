/*
 * Entity mapped to the AssetValues table that holds one value of an asset, optionally tied to a
 * robot or a release through nullable foreign keys.
 */
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Core.Interfaces.Model;

namespace UiPath.Core.Model.Assets
{
    [Table("AssetValues")]
    public class UiAssetValue : FullAuditedEntity<long>, IStringValue, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public long AssetId { get; set; }

        /// <summary>
        /// RobotId is the foreign key behind the Robot navigation and stays null when the value is
        /// tied to no robot.
        /// </summary>
        [ForeignKey("Robot")]
        public Nullable<long> RobotId { get; set; }

        public virtual UiRobot Robot { get; set; }

        [ForeignKey("Release")]
        public Nullable<long> ReleaseId { get; set; }

        public UiRelease Release { get; set; }

        /// <summary>
        /// The stored value is limited to 4000 characters.
        /// </summary>
        [MaxLength(4000)]
        public string Value { get; set; }

        /// <summary>
        /// ValueType and Credential are NotMapped, so they live only in memory and are not stored
        /// in the table.
        /// </summary>
        [NotMapped]
        public AssetValueType ValueType { get; set; }

        [NotMapped]
        public UiEncryptedCredential Credential { get; set; }

        public List<KeyValuePair<string, string>> KeyValueList { get; set; }
    }
}
