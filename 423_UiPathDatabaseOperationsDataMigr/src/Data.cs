/*
 * Defines three entity types, each mapped to its own table in the shared migration schema, that
 * store rows keyed by an Identifier string and a TableName. UiGuidMapping and UiNumericMapping
 * each pair a source key with a target key; they differ only in whether the keys are Guid or long.
 * UiSelfReference instead stores a named column's value taken from the source, together with a
 * target id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.DatabaseOperations.DataMigration.DataAccess
{
    /// <summary>
    /// The attribute reads the class's own Table constant, so the mapped name and that constant
    /// cannot drift apart.
    /// </summary>
    [Table(Table, Schema = Constants.DefaultDatabaseSchema)]
    public class UiGuidMapping
    {
        public const string Table = "GuidMappings";

        [Key]
        [Required]
        public long Id { get; set; }
        /// <summary>
        /// The 128-character limit and the Required attribute apply to both Identifier and
        /// TableName in all three entities.
        /// </summary>
        [StringLength(128)]
        [Required]
        public string Identifier { get; set; }
        [StringLength(128)]
        [Required]
        public string TableName { get; set; }
        [Required]
        public Guid SourceId { get; set; }
        [Required]
        public Guid TargetId { get; set; }
    }

    [Table(Table, Schema = Constants.DefaultDatabaseSchema)]
    public class UiNumericMapping
    {
        public const string Table = "NumericMappings";

        [Key]
        [Required]
        public long Id { get; set; }
        [StringLength(128)]
        [Required]
        public string Identifier { get; set; }
        [StringLength(128)]
        [Required]
        public string TableName { get; set; }
        [Required]
        public long SourceId { get; set; }
        [Required]
        public long TargetId { get; set; }
    }

    [Table(Table, Schema = Constants.DefaultDatabaseSchema)]
    public class UiSelfReference
    {
        public const string Table = "SelfReferences";

        [Key]
        [Required]
        public long Id { get; set; }
        [StringLength(128)]
        [Required]
        public string Identifier { get; set; }
        [StringLength(128)]
        [Required]
        public string TableName { get; set; }
        [StringLength(128)]
        [Required]
        public string ColumnName { get; set; }
        /// <summary>
        /// TargetId is a long here, as in UiNumericMapping, and is paired with the source column
        /// value on the next property rather than with a source id.
        /// </summary>
        [Required]
        public long TargetId { get; set; }
        [Required]
        public long ColumnValueInSource { get; set; }
    }
}
