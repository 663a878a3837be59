/*
 * Converts to UTC and formats with the round-trip "O" pattern for Orchestrator timestamps.
 */
using System;

namespace UiPath.OrchestratorClient.Utilities
{
    public static class DateTimeExtensionMethods
    {
        public static string ToOrchestratorTimestamp(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToString("O");
        }
    }
}
