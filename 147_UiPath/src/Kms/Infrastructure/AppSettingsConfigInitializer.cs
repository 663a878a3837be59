/*
 * Normalizes the database connection strings in a ConnectionStrings value by passing each
 * non-empty one through the connection-string helper, which adds an Encrypt setting when none is
 * present.
 */
using System.Data.Common;
using Azure;
using Azure.Core;
using Azure.Identity;
using Azure.Security.KeyVault.Keys;
using Azure.Security.KeyVault.Secrets;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog.Targets;
using UiPath.Kms.Infrastructure.Helpers;

namespace UiPath.Kms.Infrastructure
{
    public static class AppSettingsConfigInitializer
    {
        public static void HandleEncryptOption(ref ConnectionStrings dbConnection)
        {
            // Null or empty entries are left as they are, and each non-empty entry is replaced in
            // place so the caller sees the rebuilt strings.
            if (!string.IsNullOrEmpty(dbConnection.DefaultConnection))
            {
                dbConnection.DefaultConnection = dbConnection.DefaultConnection.HandleEncryptOptionForConnectionString();
            }

            if (!string.IsNullOrEmpty(dbConnection.ExternalAuditConnection))
            {
                dbConnection.ExternalAuditConnection = dbConnection.ExternalAuditConnection.HandleEncryptOptionForConnectionString();
            }
        }
    }
}
