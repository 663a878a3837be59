/*
 * Holds the shared "Connection" string constant for connection-service contracts.
 */
using System.Text.Json.Serialization;

namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    internal static class ConnectionConstants
    {
        public const string Connection = "Connection";
    }
}
