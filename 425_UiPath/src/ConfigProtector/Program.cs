/*
 * Parses the arguments into CryptoOptions, runs CryptoHandler.Handle when parsing succeeds, and
 * turns the outcome into an exit code. Any exception from parsing or handling is logged and gives
 * -1.
 */
using System;
using System.Collections.Generic;
using CommandLine;
using Microsoft.Extensions.Logging;
using UiPath.ConfigCrypto;

namespace UiPath.ConfigProtector
{
    public class Program
    {
        private const int DefaultSuccessCode = 0;
        private const int DefaultFailureCode = -1;

        private static ILogger Logger { get; set; }

        /// <summary>
        /// HandleParseError sets this during ParseArguments, before Main reads it. Main resets it
        /// first on each run.
        /// </summary>
        private static bool ParseFailed { get; set; }

        public static int Main(string[] args)
        {
            using ILoggerFactory loggerFactory = LoggerFactory.Create(builder => builder.AddConsole());
            Logger = loggerFactory.CreateLogger<Program>();
            ParseFailed = false;
            try
            {
                // WithNotParsed acts only on a failed parse and WithParsed only on a successful
                // one, so Handle never runs with bad arguments.
                Parser.Default.ParseArguments<CryptoOptions>(args)
                    .WithNotParsed(HandleParseError)
                    .WithParsed(CryptoHandler.Handle);
            }
            catch (Exception e)
            {
                Logger.LogError("Crypto operation failed: " + e.Message);
                return DefaultFailureCode;
            }

            // A failed parse also reaches here; bad arguments exit with -1, help and version with 0.
            return ParseFailed ? DefaultFailureCode : DefaultSuccessCode;
        }

        private static void HandleParseError(IEnumerable<Error> errors)
        {
            foreach (var error in errors)
            {
                // Help and version requests arrive as parse errors but are not logged, which keeps
                // the exit code at 0.
                if (error is not (HelpRequestedError or VersionRequestedError))
                {
                    Logger.LogError(error.ToString());
                    ParseFailed = true;
                }
            }
        }
    }
}
