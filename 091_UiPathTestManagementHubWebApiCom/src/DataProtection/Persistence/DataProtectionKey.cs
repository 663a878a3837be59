/*
 * One row of tmdp.DataProtectionKeys: a serialized key XML element and its friendly name, with the
 * Guid id from the base entity.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;

[Table("DataProtectionKeys")]
public class DataProtectionKey : BaseGuidEntity
{
    [Column("Xml")]
    public string Xml { get; set; }

    [Column("FriendlyName")]
    public string FriendlyName { get; set; }
}
