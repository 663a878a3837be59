/*
 * RFC field and table names used by the transport analysis call. Each value equals a literal in
 * the RfcEntityProperty attributes of the SapAnalyseTransport models, so edit both together.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.Constants;

   public static class RfcEntityConstants
    {
        public const string TransportNumber = "TRANSPORT_NUMBER";
        public const string TCode = "TCODE";
        public const string TCodeDesc = "TCODE_DESC";

        public const string TCodesImpacted = "TCODES_IMPACTED";
        public const string GetTransports = "GET_TRANSPORTS";
        public const string SendImpactedUsers = "SEND_IMPACTED_USERS";
    }
