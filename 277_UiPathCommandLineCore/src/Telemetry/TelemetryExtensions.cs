/*
 * Turns CLI state into telemetry payloads and closes operations. Exceptions become ExceptionData
 * trimmed to fit a 7000-character message, with LengthToFitInJson counting characters that gain a
 * backslash in JSON. Command options fill OperationData and OrchestratorData, and
 * DetermineAuthenticationMethod picks the login kind. Save marks an operation successful only when
 * no event has the exception key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TelemetryClient.Contracts;
using TelemetryClient.Util;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Extensions;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;
using UiPath.CommandLine.Core.Telemetry.Data.Operation;

namespace UiPath.CommandLine.Core.Telemetry
{
    public static class TelemetryExtensions
    {
        public const int InsightsMessageSize = 7000;
        /// <summary>
        /// Matches characters that JSON writes with a leading backslash; each match costs one extra
        /// character.
        /// </summary>
        private static readonly Regex regex = new Regex(@"[\n\r\t\b\f\\""]", RegexOptions.Compiled);
        private const int ExceptionDefaultJsonLength = 132;
        /// <summary>
        /// 7000 - 132 = 6868 characters for the event name, type name and stack trace.
        /// </summary>
        private const int ExceptionMaxDataLength = InsightsMessageSize - ExceptionDefaultJsonLength;
        
        /// <summary>
        /// Returns how many leading characters of original to keep within length, and returns
        /// through additionalEscapes the escapes counted among them. Example: a, quote, b with
        /// length 3 has one match at index 1; 1+1+0 &lt; 3 gives one escape and a result of 3-1-1 =
        /// 1.
        /// </summary>
        internal static int LengthToFitInJson(this string original, int length, out int additionalEscapes)
        {
            additionalEscapes = 0;
            var matches = regex.Matches(original);
            var occ = matches.Count;
            // The whole string fits even after escaping; additionalEscapes stays 0 on both early
            // returns.
            if (length > original.Length + occ)
            {
                return original.Length;
            }
            if (matches.Count == 0)
            {
                return length > original.Length ? original.Length : length;
            }

            // Counts matches in order while their escaped position stays below length; the first
            // one that does not stops the scan.
            foreach (Match match in matches)
            {
                if (match.Index + 1 + additionalEscapes >= length)
                {
                    break;
                }
                additionalEscapes++;
            }
            return length - additionalEscapes - 1;
        }

        public static bool NoEventIsException(this IReadOnlyCollection<IEvent> events)
        {
            return events.FirstOrDefault(ev => ev.Name.Equals(TelemetryConstants.CliExceptionName)) == null;
        }

        /// <summary>
        /// eventName returns the data key. With the 13-character key, 6855 characters remain: the
        /// type name is cut first and its escapes subtracted, then the stack trace is cut to the
        /// rest, staying empty when null or empty.
        /// </summary>
        public static ExceptionData AsTelemetryException(this Exception e, out string eventName)
        {
            var data = new ExceptionData();
            eventName = data.Key;

            var remainingLength = ExceptionMaxDataLength - eventName.Length;
            var typeLength = e.GetType().Name.LengthToFitInJson(remainingLength, out var typeAdditionalEscapes);
            data.ExceptionType = e.GetType().Name.Substring(0, typeLength);
            remainingLength -= typeLength + typeAdditionalEscapes;
            if (!string.IsNullOrEmpty(e.StackTrace))
            {
                var traceLength = e.StackTrace.LengthToFitInJson(remainingLength, out var traceAdditionalEscapes);
                data.StackTrace = e.StackTrace.Substring(0, traceLength);
            }

            return data;
        }

        public static void Save(this IOperation operationData)
        {
            // Success is set from the recorded events before Dispose, while the operation is still
            // open.
            operationData.Success = operationData.Events.NoEventIsException();
            operationData.Dispose();
        }

        /// <summary>
        /// The key is "Cli." plus typeName, so "Pack" gives "Cli.Pack"; only the authentication
        /// method and Orchestrator type are set, not the organization, tenant or username fields.
        /// </summary>
        public static OrchestratorData ToOrchestratorData(
            this BaseAuthenticatedOptions options, string typeName)
            => new($"{TelemetryConstants.CliOperationPrefix}{typeName}")
            {
                AuthenticationMethod = DetermineAuthenticationMethod(options).ToString(),
                OrchestratorType = TelemetryHelpers.GetOrchestratorType(options.OrchestratorUrl).ToString()
            };

        public static void PopulateOrchestratorData(
            this OrchestratorData orchestratorData, BaseAuthenticatedOptions options)
        {
            orchestratorData.AuthenticationMethod = DetermineAuthenticationMethod(options).ToString();
            orchestratorData.OrchestratorType = TelemetryHelpers.GetOrchestratorType(options.OrchestratorUrl).ToString();
            orchestratorData.UiPathOrganizationHash = options.AccountForApp.HashOut();
            orchestratorData.UiPathTenantHash = options.OrchestratorTenant.HashOut();
            orchestratorData.UiPathUsername = options.Username.HashOut();
        }

        public static void PopulateOperationData(
            this OperationData operationData, BaseAuthenticatedOptions options)
        {
            operationData.ExtensionClientOrganizationId = options.ExtensionClientOrganizationId.HashOut();
            operationData.ExtensionClientProjectId = options.ExtensionClientProjectId;
            operationData.PipelineCorrelationId = options.PipelineCorrelationId.HashOut();
            operationData.TraceLevel = options.TraceLevel;
            operationData.Origin = options.TelemetryOrigin;
            operationData.OriginVersion = options.TelemetryOriginVersion;
            operationData.CliGetFlow = options.CliGetFlow;
        }

        /// <summary>
        /// An application id wins over a refresh token; with neither, the method is Basic.
        /// </summary>
        private static AuthenticationMethod DetermineAuthenticationMethod(BaseAuthenticatedOptions options)
        {
            if (options.ApplicationId.HasContent())
            {
                return AuthenticationMethod.ExternalApp;
            }
            if (options.RefreshToken.HasContent())
            {
                return AuthenticationMethod.TokenBased;
            }

            return AuthenticationMethod.Basic;
        }
    }
}
