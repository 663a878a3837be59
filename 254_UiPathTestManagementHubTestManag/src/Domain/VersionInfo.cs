/*
 * Maps the dbo.VersionInfo table, keyed by a long Version value, with a nullable AppliedOn time
 * and a description for each row. Unlike the other entities here it has no base class and no
 * tenant scope.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("VersionInfo", Schema = "dbo")]
    public class VersionInfo
    {
        [Column("Version")]
        [Key]
        public long Version
        {
            get;
            set;
        }

        [Column("AppliedOn")]
        public DateTime? AppliedOn
        {
            get;
            set;
        }

        [Column("Description")]
        public string Description
        {
            get;
            set;
        }
    }
}
