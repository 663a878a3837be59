/*
 * Maps one row of the UserData table, keeping settings as compact JSON text and exposing them as a
 * parsed object.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.UserManagement.Domain;

[Table("UserData")]
public class UserDataEntity : BaseGuidEntity, ITenantAware
{
    [Column("Language")]
    public string Language { get; set; }

    [Column("Settings")]
    public string SettingsValue { get; set; }

    [NotMapped]
    public JObject Settings
    {
        // Parses anew on every read, so edits to the returned object are kept only once it is
        // assigned back; null or empty text reads as {}.
        get => JObject.Parse(string.IsNullOrEmpty(SettingsValue) ? "{}": SettingsValue);
        set => SettingsValue = value?.ToString(Newtonsoft.Json.Formatting.None);
    }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
