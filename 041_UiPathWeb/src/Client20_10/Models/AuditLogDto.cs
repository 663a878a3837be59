/*
 * Maps the audit log component enum to and from text. The enum carries Newtonsoft's
 * StringEnumConverter, so Json.NET writes its members as their names rather than as numbers. The
 * internal extension class gives the same name mapping to code that needs the text directly.
 * ToSerializedValue on a nullable value passes null through and otherwise calls the non-nullable
 * overload, which switches on the member and returns its name. ParseAuditLogDtoComponent runs the
 * reverse switch, so the two calls round-trip for every declared member, and both return null
 * instead of throwing when they meet a value they do not know.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for AuditLogDtoComponent.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum AuditLogDtoComponent
    {
        /// <summary>
        /// Numbers are given explicitly from 0 to 32, so reordering the list would not change any
        /// member's integer value. Since Unknown is 0, default(AuditLogDtoComponent) and an
        /// unassigned field of this type both read as Unknown.
        /// </summary>
        Unknown = 0,
        Assets = 1,
        Environments = 2,
        Processes = 3,
        Queues = 4,
        Robots = 5,
        Roles = 6,
        Schedules = 7,
        Users = 8,
        Comments = 9,
        Units = 10,
        Jobs = 11,
        Settings = 12,
        Packages = 13,
        License = 14,
        Tenant = 15,
        Machines = 16,
        Libraries = 17,
        Webhooks = 18,
        ExecutionMedia = 19,
        Monitoring = 20,
        CredentialStores = 21,
        DefaultCredentialStores = 22,
        TaskCatalogs = 23,
        Tasks = 24,
        Maintenance = 25,
        Folders = 26,
        DirectoryService = 27,
        Buckets = 28,
        DataRetentionPolicies = 29,
        TenantMove = 30,
        Secrets = 31,
        /// <summary>
        /// A member added after this one also needs a case in ToSerializedValue and in
        /// ParseAuditLogDtoComponent. Without those cases the new value serializes to null and its
        /// name parses to null.
        /// </summary>
        PersonalWorkspaces = 32
    }
    /// <summary>
    /// These extension methods are internal, so only code in this assembly can call them. The two
    /// switches below must list the same 33 member-name pairs to stay inverses of each other.
    /// </summary>
    internal static class AuditLogDtoComponentEnumExtension
    {
        internal static string ToSerializedValue(this AuditLogDtoComponent? value)
        {
            // For example, a null AuditLogDtoComponent? yields null, while Assets yields "Assets"
            // through the overload below.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this AuditLogDtoComponent value)
        {
            // Each case returns the member's own name, spelled exactly as declared; for example,
            // Folders (value 26) gives "Folders".
            switch( value )
            {
                case AuditLogDtoComponent.Unknown:
                    return "Unknown";
                case AuditLogDtoComponent.Assets:
                    return "Assets";
                case AuditLogDtoComponent.Environments:
                    return "Environments";
                case AuditLogDtoComponent.Processes:
                    return "Processes";
                case AuditLogDtoComponent.Queues:
                    return "Queues";
                case AuditLogDtoComponent.Robots:
                    return "Robots";
                case AuditLogDtoComponent.Roles:
                    return "Roles";
                case AuditLogDtoComponent.Schedules:
                    return "Schedules";
                case AuditLogDtoComponent.Users:
                    return "Users";
                case AuditLogDtoComponent.Comments:
                    return "Comments";
                case AuditLogDtoComponent.Units:
                    return "Units";
                case AuditLogDtoComponent.Jobs:
                    return "Jobs";
                case AuditLogDtoComponent.Settings:
                    return "Settings";
                case AuditLogDtoComponent.Packages:
                    return "Packages";
                case AuditLogDtoComponent.License:
                    return "License";
                case AuditLogDtoComponent.Tenant:
                    return "Tenant";
                case AuditLogDtoComponent.Machines:
                    return "Machines";
                case AuditLogDtoComponent.Libraries:
                    return "Libraries";
                case AuditLogDtoComponent.Webhooks:
                    return "Webhooks";
                case AuditLogDtoComponent.ExecutionMedia:
                    return "ExecutionMedia";
                case AuditLogDtoComponent.Monitoring:
                    return "Monitoring";
                case AuditLogDtoComponent.CredentialStores:
                    return "CredentialStores";
                case AuditLogDtoComponent.DefaultCredentialStores:
                    return "DefaultCredentialStores";
                case AuditLogDtoComponent.TaskCatalogs:
                    return "TaskCatalogs";
                case AuditLogDtoComponent.Tasks:
                    return "Tasks";
                case AuditLogDtoComponent.Maintenance:
                    return "Maintenance";
                case AuditLogDtoComponent.Folders:
                    return "Folders";
                case AuditLogDtoComponent.DirectoryService:
                    return "DirectoryService";
                case AuditLogDtoComponent.Buckets:
                    return "Buckets";
                case AuditLogDtoComponent.DataRetentionPolicies:
                    return "DataRetentionPolicies";
                case AuditLogDtoComponent.TenantMove:
                    return "TenantMove";
                case AuditLogDtoComponent.Secrets:
                    return "Secrets";
                case AuditLogDtoComponent.PersonalWorkspaces:
                    return "PersonalWorkspaces";
            }
            // Only an integer cast to the enum that matches no member reaches this line, such as
            // (AuditLogDtoComponent)40. The result is null, not the "40" that Enum.ToString would
            // give.
            return null;
        }

        internal static AuditLogDtoComponent? ParseAuditLogDtoComponent(this string value)
        {
            // A C# switch on a string compares ordinally and case-sensitively, so "folders" or "
            // Folders" match nothing. A null string also matches no case.
            switch( value )
            {
                // The text "Unknown" gives the member with value 0. That is a real result, not the
                // same as the null returned below for unrecognised text.
                case "Unknown":
                    return AuditLogDtoComponent.Unknown;
                case "Assets":
                    return AuditLogDtoComponent.Assets;
                case "Environments":
                    return AuditLogDtoComponent.Environments;
                case "Processes":
                    return AuditLogDtoComponent.Processes;
                case "Queues":
                    return AuditLogDtoComponent.Queues;
                case "Robots":
                    return AuditLogDtoComponent.Robots;
                case "Roles":
                    return AuditLogDtoComponent.Roles;
                case "Schedules":
                    return AuditLogDtoComponent.Schedules;
                case "Users":
                    return AuditLogDtoComponent.Users;
                case "Comments":
                    return AuditLogDtoComponent.Comments;
                case "Units":
                    return AuditLogDtoComponent.Units;
                case "Jobs":
                    return AuditLogDtoComponent.Jobs;
                case "Settings":
                    return AuditLogDtoComponent.Settings;
                case "Packages":
                    return AuditLogDtoComponent.Packages;
                case "License":
                    return AuditLogDtoComponent.License;
                case "Tenant":
                    return AuditLogDtoComponent.Tenant;
                case "Machines":
                    return AuditLogDtoComponent.Machines;
                case "Libraries":
                    return AuditLogDtoComponent.Libraries;
                case "Webhooks":
                    return AuditLogDtoComponent.Webhooks;
                case "ExecutionMedia":
                    return AuditLogDtoComponent.ExecutionMedia;
                case "Monitoring":
                    return AuditLogDtoComponent.Monitoring;
                case "CredentialStores":
                    return AuditLogDtoComponent.CredentialStores;
                case "DefaultCredentialStores":
                    return AuditLogDtoComponent.DefaultCredentialStores;
                case "TaskCatalogs":
                    return AuditLogDtoComponent.TaskCatalogs;
                case "Tasks":
                    return AuditLogDtoComponent.Tasks;
                case "Maintenance":
                    return AuditLogDtoComponent.Maintenance;
                case "Folders":
                    return AuditLogDtoComponent.Folders;
                case "DirectoryService":
                    return AuditLogDtoComponent.DirectoryService;
                case "Buckets":
                    return AuditLogDtoComponent.Buckets;
                case "DataRetentionPolicies":
                    return AuditLogDtoComponent.DataRetentionPolicies;
                case "TenantMove":
                    return AuditLogDtoComponent.TenantMove;
                case "Secrets":
                    return AuditLogDtoComponent.Secrets;
                case "PersonalWorkspaces":
                    return AuditLogDtoComponent.PersonalWorkspaces;
            }
            // Unrecognised or null input ends here and yields null rather than an exception, so
            // callers must check HasValue before using the result.
            return null;
        }
    }
}
