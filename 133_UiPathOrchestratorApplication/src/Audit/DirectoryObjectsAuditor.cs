using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Application.Audit
{
    /// <summary>
    /// The sentences of the directory objects' audit records, read from the CustomData (JSON) of
    /// the record's entity: a provisioned user (UserName, Groups), a user mapped to a directory
    /// user (UserName, DirectoryUserName), a synchronized personal workspace (FullyQualifiedName,
    /// UserName). No entity gives an empty sentence.
    /// </summary>
    public static class DirectoryObjectsAuditor
    {
        public static string GetUserProvisioningMessage(string customData)
        {
            var data = Read(customData, new { UserName = string.Empty, Groups = new List<string>() });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_UserProvisioned, data.UserName, string.Join(", ", data.Groups ?? new List<string>()));
        }

        public static string GetUserMappingMessage(string customData)
        {
            var data = Read(customData, new { UserName = string.Empty, DirectoryUserName = string.Empty });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_UserMapped, data.UserName, data.DirectoryUserName);
        }

        public static string GetPersonalWorkspaceSynchronizationMessage(string customData)
        {
            var data = Read(customData, new { FullyQualifiedName = string.Empty, UserName = string.Empty });
            return data == null ? string.Empty : string.Format(Resource.Audit_DirectoryObjects_PersonalWorkspaceSynchronized, data.FullyQualifiedName, data.UserName);
        }

        private static T Read<T>(string customData, T shape) =>
            string.IsNullOrEmpty(customData) ? default : JsonConvert.DeserializeAnonymousType(customData, shape);
    }
}
