/*
 * Runs msiexec quietly, either to uninstall a product or to remove one of its features. It blocks
 * until msiexec exits and returns its exit code. Each run writes a log to the temp folder, named
 * from the current time and the product code. Arguments are wrapped in double quotes after any
 * quotes inside them are stripped. The class also reads the Orchestrator install directory from
 * the registry.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;

namespace UiPath.Bootstrapper.CommandExecuter
{
    public class MsiTools
    {
        /// <summary>
        /// {0} receives the already quoted product code; /q runs msiexec without UI.
        /// </summary>
        private const string MsiexecUninstallArgumentsTemplate = "/x {0} /q ";
        private const string MsiexecRemoveFeatureArgumentsTemplate = "/i {0} REMOVE={1} /q ";
        /// <summary>
        /// /L* sends msiexec logging to the quoted file path.
        /// </summary>
        private const string LoggingTemplate = "/L* \"{0}\"";
        private const string LogFileNameTemplate = "Uninstall_{0}_{1}.log";
        private const string DateTimeFormat = "yyyyMMddHHmmss";

        private const string ProcessFileName = "msiexec.exe";

        private const string OrchestratorInstallLocationKey = @"SOFTWARE\WOW6432Node\UiPath\UiPath Orchestrator";
        private const string OrchestratorInstallLocationValue = "InstallDir";

        public static int UninstallProductCode(string productCode)
        {
            string uninstallArguments = string.Format(MsiexecUninstallArgumentsTemplate, QuoteArgument(productCode));
            return ExecuteMsi(productCode, uninstallArguments);
        }

        /// <summary>
        /// CreateSubKey creates the key when it is absent; a missing or non-string InstallDir value
        /// yields null.
        /// </summary>
        internal static string GetOrchestratorInstallationPath()
        {
            return Registry.LocalMachine
                .CreateSubKey(OrchestratorInstallLocationKey)
                ?.GetValue(OrchestratorInstallLocationValue) as string;
        }

        public static int RemoveFeature(string productCode, string featureName)
        {
            // Example: product {P} and feature F give /i "{P}" REMOVE="F" /q, followed by the
            // logging switch.
            string uninstallArguments = string.Format(MsiexecRemoveFeatureArgumentsTemplate, QuoteArgument(productCode), QuoteArgument(featureName));
            return ExecuteMsi(productCode, uninstallArguments);
        }

        private static int ExecuteMsi(string productCode, string msiexecArguments)
        {
            // Quotes are stripped so the product code can sit in the file name. Example: "{P}"
            // gives Uninstall_<yyyyMMddHHmmss timestamp>_{P}.log in the temp folder.
            string logFileName = string.Format(LogFileNameTemplate, DateTime.Now.ToString(DateTimeFormat), RemoveQuotes(productCode));
            string logFilePath = Path.Combine(Path.GetTempPath(), logFileName);
            string loggingArguments = string.Format(LoggingTemplate, logFilePath);

            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = ProcessFileName,
                    Arguments = msiexecArguments + " " + loggingArguments
                };
                // Blocks until msiexec exits; its exit code becomes the command result, and
                // callers treat 0 as success.
                process.Start();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string QuoteArgument(string value)
        {
            // Example: "{P}" and {P} both become "{P}", so input that is already quoted is not
            // quoted twice.
            return "\"" + RemoveQuotes(value) + "\"";
        }

        private static string RemoveQuotes(string value)
        {
            // Returns null for null input, which QuoteArgument then turns into a pair of empty
            // quotes.
            return value?.Replace("\"", string.Empty);
        }
    }
}
