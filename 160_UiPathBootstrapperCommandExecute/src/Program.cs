/*
 * Entry point. It parses the command line into one of four option types and builds the matching
 * command. It then points logging at the supplied log file, runs the command and exits with its
 * result. A parse failure logs the errors and exits with -1 before any command runs.
 */
using CommandLine;
using System;
using System.Collections.Generic;
using UiPath.Bootstrapper.CommandExecuter.Commands;
using UiPath.Bootstrapper.CommandExecuter.Options;
using NLog;

namespace UiPath.Bootstrapper.CommandExecuter
{
    class Program
    {
        private static readonly Logger _log = LogManager.GetLogger(nameof(Program), typeof(Program));

        private static void Main(string[] args)
        {
            // Null only when parsing failed, through HandleErrors.
            CommandBase commandToExecute = ParseParams(args);

            if (commandToExecute == null)
            {
                // Environment.Exit ends the process, so execution never reaches the logging setup
                // with a null command.
                Environment.Exit(-1);
            }

            // Must run before Run so that everything the command logs lands in the requested file.
            // The command's logger already exists at this point, hence the reconfiguration inside.
            ConfigureLogging(commandToExecute.LogFilePath);

            Environment.Exit(commandToExecute.Run());
        }

        private static CommandBase ParseParams(string[] args)
        {
            // Each options type maps to its own command, and the verb given on the command line
            // decides which lambda runs.
            return Parser.Default.ParseArguments<UninstallPackagesOptions, WriteRegistryVersionOptions, ManualBundleUninstallOptions, ValidateCertificatesOptions>(args)
                .MapResult(
                    (UninstallPackagesOptions options) => new UninstallPackagesCommand(options),
                    (WriteRegistryVersionOptions options) => new WriteRegistryVersionCommand(options),
                    (ManualBundleUninstallOptions options) => new ManualBundleUninstallCommand(options),
                    (ValidateCertificatesOptions options) => new ValidateCertificatesCommand(options),
                    (IEnumerable<Error> errors) => HandleErrors(errors)
                );
        }

        private static CommandBase HandleErrors(IEnumerable<Error> errors)
        {
            _log.Error("Errors in processing the command line arguments!");

            foreach (Error error in errors)
            {
                // Each error goes both to the predefined log and to standard error, since the
                // --logFile redirect has not been applied yet.
                _log.Error(error);
                Console.Error.WriteLine(error);
            }

            return null;
        }

        private static void ConfigureLogging(string logFilePath)
        {
            if (string.IsNullOrWhiteSpace(logFilePath))
            {
                _log.Warn("Supplied log file path is empty or absent, will continue to use the predefined one.");
                return;
            }

            // Example: C:\logs\setup.log becomes C:\logs\setup_CommandExecuter.log. Every ".log"
            // in the path is replaced, and a path without one is used unchanged.
            logFilePath = logFilePath.Replace(".log", "_CommandExecuter.log");

            // Relies on the NLog configuration defining a file target named logfile; only that
            // target's file name is changed.
            var target = (NLog.Targets.FileTarget)LogManager.Configuration.FindTargetByName("logfile");
            target.FileName = logFilePath;

            // Applies the new file name to loggers that already exist, including the one the
            // command created in its constructor.
            LogManager.ReconfigExistingLoggers();
        }
    }
}
