/*
 * Entry point. It chooses JSON or colored console logging from the first argument, parses the
 * arguments and runs the generator synchronously, turning every outcome into exit code 0 or -1.
 * RunGenerator attaches the console trace listener only for the run and removes it in finally.
 * Main passes the resulting code to Environment.Exit after the logging scope finishes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using CommandLine;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.CommandLine.Options;
using UiPath.CodedWorkflowsApiGenerator.Interfaces;
using UiPath.CodedWorkflowsApiGenerator.Logging;
using UiPath.CodedWorkflowsApiGenerator.Properties;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.CommandLine.Common;

namespace UiPath.CodedWorkflowsApiGenerator.CommandLine
{
    internal static class Program
    {
        private const int ErrorExitCode = -1;
        private const int SuccessExitCode = 0;
        
        private static void Main(string[] args)
        {
            // Set inside the logging lambda and read once it returns.
            var exitCode = 0;

            LoggingManager.ExecuteMain(scope =>
            {
                try
                {
                    // Setting the encoding can throw IOException; the error is logged and startup
                    // continues.
                    Console.OutputEncoding = Encoding.UTF8;
                }
                catch (IOException e)
                {
                    scope.Logger.WriteError(e.Message);
                }

                // The null check and ToLower let "Generate" or "GENERATE" match, and a null first
                // argument selects the non-JSON branch.
                if (args.Length > 0 && (args[0] ?? "").ToLower() == CommandLineVerbs.Generate)
                {
                    // cannot use UiPath.WorkflowProcessor.CommandLine.Common.Logging.Logger here because generate only writes json
                    Logger.LogJsonMessages = true;
                }
                else
                {
                    Trace.AutoFlush = true;
                    Logger.UseColorsForConsoleMessages = true;
                }

                // Disposed when the lambda ends, after RunGenerator has already removed it from
                // Trace.Listeners.
                using var consoleTracer = new WorkflowProcessorConsoleTraceListener { TraceOutputOptions = TraceOptions.None };
                var fileSystem = new System.IO.Abstractions.FileSystem();
                var apiGeneratorService = CodedWorkflowsApiGeneratorServiceFactory.CreateApiGeneratorService();

                exitCode = RunGenerator(consoleTracer, scope, new CodedWorkflowsApiGenerator(apiGeneratorService, fileSystem), args);
            });
            Environment.Exit(exitCode);
        }

        internal static int RunGenerator(TraceListener consoleTracer, LoggingScope scope, ICodedWorkflowsApiGenerator apiGenerator, string[] args)
        {
            try
            {
                Trace.Listeners.Add(consoleTracer);
                var parser = Parser.Default.ParseArguments<CommandLineOptions>(args);
                // A successful parse runs the generator; parse errors, including help requests, go
                // to HandleParseError, so both paths return an exit code.
                return parser.MapResult(
                    (CommandLineOptions opts) =>
                    {
                        // If the task faults, Wait throws an AggregateException, which the catch
                        // below unwraps into one log entry per inner exception.
                        apiGenerator.Run(scope, opts).Wait();
                        return SuccessExitCode;
                    },
                    err => HandleParseError(scope, err));
            }
            catch (UiPathLocalizedException localizedException)
            {
                scope.Logger.WriteError(localizedException.Message);
                return ErrorExitCode;
            }
            catch (AggregateException e)
            {
                foreach (var ex in e.InnerExceptions)
                {
                    LogException(scope.Logger, ex);
                }

                return ErrorExitCode;
            }
            catch (Exception e)
            {
                LogException(scope.Logger, e);
                return ErrorExitCode;
            }
            finally
            {
                // Trace.Listeners is process-wide, so removing the listener keeps repeated calls
                // from adding duplicate listeners.
                Trace.Listeners.Remove(consoleTracer);
            }
        }

        private static void LogException(Logger logger, Exception e)
        {
            logger.WriteError(Resources.Program_Main_Unexpected_Exception + Environment.NewLine + e.Message);
        }

        private static int HandleParseError(LoggingScope scope, System.Collections.Generic.IEnumerable<Error> errorsList)
        {
            // Each parser error becomes its string form, and the list is formatted without error
            // codes.
            var errMsg = scope.Logger.FormatErrorList(Resources.Program_ValidateArguments_InvalidArguments, errorsList.Select(error => error.ToString()).ToList(), showErrCode: false);
            // An empty message skips logging, but the result is still a failure exit code.
            if (string.IsNullOrEmpty(errMsg))
            {
                return ErrorExitCode;
            }

            scope.Logger.WriteError(errMsg, logCategory: Categories.Initialization);
            
            return ErrorExitCode;
        }
    }
}
