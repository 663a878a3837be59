/*
 * Holds the string names of audit event sources, their targets and each target's event types as
 * constants, nested source, then target, then events, mirroring the JSON metadata that the
 * EventMetadata initializers register, so callers can name an event without typing literals.
 */
namespace UiPath.Platform.UnifiedAudit.Client.Api.Common;

/// <summary>
/// Top-level fields are source names; member names swap characters C# does not allow in
/// identifiers, such as the hyphens in Sample-Do-Not-Use, for underscores, while the values keep
/// the original text.
/// </summary>
public static class Constants
{
    public const string Identity = "Identity";
    public const string oms = "oms";
    public const string Sample_Do_Not_Use = "Sample-Do-Not-Use";
    public const string Orchestrator = "Orchestrator";

    public static class Identity_Targets
    {
        public const string User = "User";
        public const string DirectoryUser = "DirectoryUser";
        /// <summary>
        /// Event names repeat across targets and sources, and every Login here equals every other
        /// Login, so an event is only identified together with its target and source.
        /// </summary>
        public static class DirectoryUser_Events
        {
            public const string Login = "Login";
            public const string Create = "Create";
        }
        public const string KmsCmk = "KmsCmk";
        public static class KmsCmk_Events
        {
            public const string KmsUpdate = "KmsUpdate";
        }
        public static class User_Events
        {
            public const string Login = "Login";
            public const string Invite = "Invite";
            public const string Create = "Create";
        }
    }
    public static class Orchestrator_Targets
    {
        public const string User = "User";
        public const string DirectoryUser = "DirectoryUser";
        public static class DirectoryUser_Events
        {
            public const string Login = "Login";
            public const string Create = "Create";
        }
        public const string Folders = "Folders";
        public static class Folders_Events
        {
            public const string Create = "Create";
            public const string Update = "Update";
            public const string Delete = "Delete";
            public const string Assign = "Assign";
        }
        public static class User_Events
        {
            public const string Login = "Login";
            public const string Create = "Create";
        }
    }
    public static class Sample_Do_Not_Use_Targets
    {
        public const string AuthorService = "AuthorService";
        public static class AuthorService_Events
        {
            public const string Insert = "Insert";
            public const string Delete = "Delete";
            /// <summary>
            /// Values keep the dot, so Read_All holds Read.All; Read_2 holds Read.2, whereas the
            /// Sample-Do-Not-Use metadata lists that entry as Read with a Version of 2.
            /// </summary>
            public const string Read_All = "Read.All";
            public const string Read = "Read";
            public const string Read_2 = "Read.2";
            public const string Update = "Update";
        }
    }
    public static class oms_Targets
    {
        public const string Organization = "Organization";
        public const string Tenant = "Tenant";
        public static class Organization_Events
        {
            public const string Create = "Create";
            public const string Update = "Update";
            public const string Delete = "Delete";
        }
        public static class Tenant_Events
        {
            public const string Create = "Create";
            public const string Update = "Update";
            public const string Delete = "Delete";
        }
    }
}
