/*
 * Serves as the entry point of the extensions validation tool. It parses Options and then either
 * runs the validator or reports the parse errors. Each outcome maps to exit code 0 for success or
 * -1 for any failure. Success text goes to standard output and errors go to standard error. Any
 * exception escaping parsing or validation is caught in Main and printed as its message followed
 * by its full details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommandLine;
using UiPath.Orchestrator.Setup.ExtensionsValidation;

namespace UiPath.Orchestrator.Setup.ExtensionsValidation
{
    internal static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            try
            {
                return await Parser.Default
                    .ParseArguments<Options>(args)
                    .MapResult(HandleAsync, HandleErrorsAsync);
            }
            catch(Exception ex)
            {
                await WriteErrorAsync($"Extensions validation failed: {ex.Message}");
                await WriteErrorAsync(ex.ToString());
                return -1;
            }
        }

        private static async Task<int> HandleAsync(Options options)
        {
            AppDomain domain = AppDomain.CurrentDomain;
            // These values are set on the current domain before the validator is created. When the
            // hidden options are omitted, they are stored as null.
            domain.SetData("UiPath:Orchestrator:Flavor", options.Flavor);
            domain.SetData("UiPath:Orchestrator:FlavorsPath", options.FlavorsPath);

            // An empty list is turned into null, so the validator gets null whether the option was
            // absent or empty.
            var excluded = options.ExcludedExtensions?.Any() == true
                ? options.ExcludedExtensions
                : null;

            // The using declaration disposes the validator when HandleAsync returns, after the
            // result line has been written.
            using var validator = new ExtensionsValidator(
                options.ConfigurationPath,
                options.NLogExtensionsPath,
                options.PluginsPath,
                excluded);

            // When validation fails, the out error is the message written to standard error.
            if (validator.TryValidate(out var error))
            {
                await WriteInfoAsync("Extensions validation complete.");
                return 0;
            }

            await WriteErrorAsync(error);
            return -1;
        }

        /// <summary>
        /// This path also runs for help and version requests, which CommandLine reports as errors,
        /// so those requests also exit with -1.
        /// </summary>
        private static async Task<int> HandleErrorsAsync(IEnumerable<Error> errors)
        {
            foreach (var error in errors)
            {
                await WriteErrorAsync($"{error}");
            }

            await WriteErrorAsync("Invalid arguments.");
            return -1;
        }

        private static Task WriteInfoAsync(string message) 
            => Console.Out.WriteLineAsync(message);

        private static Task WriteErrorAsync(string message) 
            => Console.Error.WriteLineAsync(message);
    }
}
