/*
 * Small static helpers that classify an Orchestrator URL, write the embedded telemetry config to a
 * file for TelemetryService, and build "Cli."-prefixed operation names.
 */
using System;
using System.IO;
using System.Reflection;
using UiPath.CommandLine.Core.Telemetry.Data.Enums;

namespace UiPath.CommandLine.Core.Telemetry
{
    public static class TelemetryHelpers
    {
        /// <summary>
        /// Runs case-sensitive substring checks in a fixed order, and the first hit wins; null or
        /// empty gives Unknown, and anything unmatched counts as OnPrem.
        /// </summary>
        public static OrchestratorType GetOrchestratorType(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return OrchestratorType.Unknown;
            }
            if (url.Contains("cloud.uipath"))
            {
                return OrchestratorType.Cloud;
            }
            if (url.Contains("staging.uipath"))
            {
                return OrchestratorType.Staging;
            }
            if (url.Contains("alpha.uipath"))
            {
                return OrchestratorType.Alpha;
            }

            return OrchestratorType.OnPrem;
        }
        public static string GetTelemetryEmbeddedResourceFile(string tempFile)
        {
            var reader = Assembly.GetExecutingAssembly()
                .GetManifestResourceStream("UiPath.CommandLine.Core.Telemetry.telemetry.config");
            // AppendText creates the file if it is absent, and the resource bytes are copied to
            // the underlying stream unchanged, bypassing the writer's encoding.
            using (StreamWriter configWriter = File.AppendText(tempFile))
            {
                reader.CopyTo(configWriter.BaseStream);
            }
            return tempFile;
        }

        /// <summary>
        /// Strips one trailing "Service": "PackService" and "Pack" both give "Cli.Pack".
        /// </summary>
        public static string GetOperationName(string typeName) => $"Cli.{(typeName.EndsWith("Service")
            ? typeName.Remove(typeName.Length - "Service".Length)
            : typeName)}";
    }
}
