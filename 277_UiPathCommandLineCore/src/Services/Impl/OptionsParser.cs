/*
 * Turns command-line arguments into an options object and runs the service registered for that
 * options type in the Autofac container. Parsing has two levels: the first argument picks a group
 * options type, and the remaining arguments are parsed against the options types in that group's
 * namespace. The run group instead reads a type name and its options from a JSON file, looked up
 * in a verb map built at construction. Once parsed, the options can be written to JSON instead of
 * running, or the culture is set and the service call is wrapped in telemetry, business-trace and
 * dependency-trace layers.
 */
using Autofac;
using CommandLine;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Arguments.Run;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.Properties;
using UiPath.CommandLine.Core.Telemetry;
using UiPath.CommandLine.Core.Telemetry.Data;
using UiPath.CommandLine.Core.Trace;
using UiPath.CommandLine.Core.TraceSources;

namespace UiPath.CommandLine.Core.Services.Impl
{
    internal class OptionsParser : IOptionsParser
    {
        #region Fields

        private readonly Parser _parser;

        private readonly IContainer _container;
        private readonly Assembly[] _optionsAssemblies;
        /// <summary>
        /// Maps the simple type name of each concrete exported IOptions type, except
        /// RunGroupOptions, to its type. Two exported types with the same simple name would make
        /// ToDictionary throw in the constructor.
        /// </summary>
        private readonly Dictionary<string, Type> _verbMap;

        private readonly ITelemetryService _telemetryService;
        private readonly BusinessTraceSource _businessTraceSource;

        #endregion

        #region Constructors

        public OptionsParser(Parser parser, IContainer container, Assembly[] optionsAssemblies)
        {
            _parser = parser;

            _container = container;
            _optionsAssemblies = optionsAssemblies;

            // Both are resolved once, at construction, so the container must already register them
            // when the parser is created.
            _telemetryService = container.Resolve<ITelemetryService>();
            _businessTraceSource = container.Resolve<BusinessTraceSource>();

            _verbMap = _optionsAssemblies
                .SelectMany(t => t.GetExportedTypes())
                .Where(t => !t.IsAbstract && typeof(IOptions).IsAssignableFrom(t) && t != typeof(RunGroupOptions))
                .ToDictionary(t => t.Name, t => t);
        }

        #endregion

        /// <summary>
        /// Telemetry is on unless the variable parses as false or the options disable it. For
        /// example, an unset variable becomes "True" and gives true, "false" gives false, and "abc"
        /// fails to parse and falls back to true.
        /// </summary>
        private static bool TelemetryIsEnabled(IOptions options)
            => (Boolean.TryParse(Environment.GetEnvironmentVariable("UIPATH_EXTENSIONS_CLI_TELEMETRY_ENABLED") ?? "True", out var enabledValue) ? enabledValue : true)
                && !options.DisableTelemetry;

        #region Public Methods

        public async Task<int> RunOptions(string[] args, Func<ParserResult<object>, string, int> notParsedFunc)
        {
            var topLevelOptionsType = typeof(IGroupOptions);
            var allOptions = _optionsAssemblies
               .SelectMany(x => x.GetExportedTypes()).ToImmutableArray();
            var topLevelOptions = allOptions
               .Where(t => topLevelOptionsType.IsAssignableFrom(t) && !t.IsAbstract)
               .OrderBy(t => t.Name)
               .ToArray();

            // Only the group name goes to the first-level parse. The exception is exactly two
            // arguments whose first is "run" (trimmed, any case), so the JSON path reaches
            // RunGroupOptions. For example, ["run","a.json"] is passed whole, while
            // ["run","a.json","-x"] passes only "run".
            string[] firstLevelArgs = args.Length == 2 && args[0].Trim().ToLower() == "run" ? args : args.Take(1).ToArray();
            ParserResult<object> parsedFirstLevelArgs = _parser.ParseArguments(firstLevelArgs, topLevelOptions);

            if (!(parsedFirstLevelArgs is Parsed<object> parsedFirstLevel))
            {
                // No group was recognised, so the callback gets null for the group name.
                return notParsedFunc(parsedFirstLevelArgs, null);
            }

            IOptions parsedOptions;
            if (parsedFirstLevel.Value is RunGroupOptions runGroup)
            {
                parsedOptions = GetOptions(runGroup.ArgumentsJsonPath);
            }
            else
            {
                // Drops the group name, leaving the verb and its switches for the second-level
                // parse.
                var secondLevelArgs = args.ToList();
                secondLevelArgs.RemoveAt(0);
                var groupNamespace = parsedFirstLevel.Value.GetType().Namespace;
                var secondLevelOptionsType = typeof(IOptions);
                // The namespace match is a prefix test, so options types in nested namespaces of
                // the group are offered too.
                var secondLevelOptions = allOptions
                    .Where(t => t.Namespace != null && t.Namespace.StartsWith(groupNamespace) && secondLevelOptionsType.IsAssignableFrom(t) && !t.IsAbstract)
                    .OrderBy(t => t.Name)
                    .ToArray();
                ParserResult<object> parsedSecondLevelArgs = _parser.ParseArguments(secondLevelArgs.ToArray(), secondLevelOptions);
                if (!(parsedSecondLevelArgs is Parsed<object> parsedSecondLevel))
                {
                    // Passes the group name so the callback can report errors for that group.
                    return notParsedFunc(parsedSecondLevelArgs, args[0]);
                }

                parsedOptions = (IOptions)parsedSecondLevel.Value;
            }

            // Capturing returns 0 before the culture, connection data, service or telemetry are
            // touched.
            if (!string.IsNullOrEmpty(parsedOptions.CaptureCommandToJsonFile))
            {
                CaptureCommand(parsedOptions);
                return 0;
            }

            SetLanguage(parsedOptions);

            try
            {
                var orchestratorConnectionData = _container.Resolve<IOrchestratorConnectionData>();
                // The connection data gets the options before the service is resolved.
                orchestratorConnectionData.SetOptions(parsedOptions);

                // Closes IService<> over the runtime options type. For example, options of type
                // FooOptions resolve IService<FooOptions>.
                Type serviceType = typeof(IService<>).MakeGenericType(parsedOptions.GetType());

                IService service = (IService)_container.Resolve(serviceType);

                var traceConfiguration = _container.Resolve<ITraceConfiguration>();

                // Each wrapper encloses the previous one. At run time the trace-logging scope, if
                // added, opens first, then business tracing, then telemetry, and the service runs
                // innermost.
                Func<IOptions, Task<int>> runService = (options) => service.Run(options);
                if (TelemetryIsEnabled(parsedOptions))
                {
                    runService = WithTelemetry(service, runService);
                }
                runService = WithBusinessTraces(runService);

                // Tracing is configured before runService is invoked, so the wrappers and the
                // service run with it in place.
                if (parsedOptions.TraceLevel != global::UiPath.CommandLine.Core.Trace.TracingLevel.None)
                {
                    traceConfiguration.ConfigureDependenciesTrace(parsedOptions.TraceLevel);
                    traceConfiguration.ConfigureBusinessTrace(parsedOptions.TraceLevel);
                    _container.Resolve<IBusinessTraceService>().AddBussinessTracePrinter();
                    runService = WithTraceLogging(runService);
                }


                return await runService(parsedOptions);

            }
            catch (Exception ex)
            {
                // Only HTTP operation failures are converted. Missing response or request parts
                // become null, and the original exception is kept as the inner exception.
                if (ex is HttpOperationException httpOperationException)
                {
                    throw new ServerOperationFailedException(
                        httpOperationException?.Response?.Content,
                        httpOperationException?.Response?.StatusCode,
                        httpOperationException?.Request?.RequestUri?.AbsoluteUri,
                        ex);
                }

                // A bare throw keeps the original stack trace for every other exception.
                throw;
            }
        }

        /// <summary>
        /// Writes a wrapper holding the options type name and its options. The camel-case resolver
        /// turns these into "type" and "options" keys, the shape GetOptions reads back. Enums are
        /// written as strings and nulls are omitted, and an existing file at the path is
        /// overwritten.
        /// </summary>
        private static void CaptureCommand(IOptions parsedOptions)
        {
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("Warning: Do not use `--captureCommandToJsonFile` for production purposes.");
            Console.ResetColor();
            var capturedCommand = new CapturedCommand()
            {
                Type = parsedOptions.GetType().Name,
                Options = parsedOptions
            };

            var settings = new JsonSerializerSettings()
            {
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore,
                Converters = new List<JsonConverter> { new StringEnumConverter() },
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            var serializedCommand = JsonConvert.SerializeObject(capturedCommand, settings);
            File.WriteAllText(parsedOptions.CaptureCommandToJsonFile, serializedCommand);
            Console.WriteLine($"Command captured successfully to file: {parsedOptions.CaptureCommandToJsonFile}\r\nYou can execute the captured command with: uipcli run \"{parsedOptions.CaptureCommandToJsonFile}\"");
        }

        private Func<IOptions, Task<int>> WithTraceLogging(Func<IOptions, Task<int>> run)
        {
            // The dependencies trace service is disposed after the wrapped call finishes, whether
            // it returns or throws.
            return async (IOptions options) =>
            {
                using (var dependenciesTrace = _container.Resolve<IDependenciesTraceService>())
                {
                    return await run(options);
                }
            };
        }

        private Func<IOptions, Task<int>> WithBusinessTraces(Func<IOptions, Task<int>> run)
        {
            // The business trace service is disposed after the wrapped call finishes, whether it
            // returns or throws.
            return async (IOptions options) =>
            {
                using (var businessTrace = _container.Resolve<IBusinessTraceService>())
                {
                    return await run(options);
                }
            };
        }

        /// <summary>
        /// Starts a telemetry operation keyed by the service's telemetry data before running. Any
        /// exception is recorded as an event and rethrown. The operation is saved in finally, and a
        /// null operation is skipped.
        /// </summary>
        public Func<IOptions, Task<int>> WithTelemetry(IService service, Func<IOptions, Task<int>> run)
        {
            return async (IOptions options) =>
            {
                Console.WriteLine("uipcli: Data collection is enabled. For more information, please visit https://docs.example/automation-ops/user-guide/command-line-interface");
                // Tracking is switched on before the service runs, so its business traces can be
                // tracked.
                _container.Resolve<IBusinessTraceService>().AddBussinessTraceTracking();
                var data = service.GetTelemetryData(options);
                var telemetryOperation = _telemetryService.TrackOperation(data, data.Key);

                try
                {
                    return await run(options);
                }
                catch (Exception ex)
                {
                    _telemetryService.TrackEvent(ex.AsTelemetryException(out var message), message);
                    throw;
                }
                finally
                {
                    telemetryOperation?.Save();
                }
            };
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads a command file of the form {"type": "...", "options": {...}}. Each validation step
        /// throws a CommandException built from a resource message: missing file, malformed JSON,
        /// missing keys, or an unknown type.
        /// </summary>
        private IOptions GetOptions(string jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                throw new Exceptions.CommandException(string.
                    Format(Properties.UiPath_Extensions_CommandLine_Core.NoArgumentsFileFoundError, jsonPath));
            }

            using (JsonTextReader reader = new JsonTextReader(File.OpenText(jsonPath)))
            {
                JObject jObject;
                try
                {
                    jObject = JObject.Load(reader);
                }
                catch (JsonReaderException jre)
                {
                    throw new Exceptions.CommandException(string.
                        Format(Properties.UiPath_Extensions_CommandLine_Core.UnableToParseArgumentsFileError, jre.Message));
                }

                if (!jObject.ContainsKey("type") || !jObject.ContainsKey("options"))
                {
                    throw new Exceptions.CommandException(string.
                        Format(Properties.UiPath_Extensions_CommandLine_Core.RunArgumentsFormatError));
                }
                // The lookup is an exact, case-sensitive match against the simple type names in
                // _verbMap.
                string optionsType = jObject["type"].Value<string>();
                if (!_verbMap.ContainsKey(optionsType))
                {
                    // The error lists every accepted type name, joined with commas.
                    var validTypes = string.Join(", ", _verbMap.Keys);
                    throw new Exceptions.CommandException(string.
                        Format(Properties.UiPath_Extensions_CommandLine_Core.RunArgumentsInvalidTypeError, optionsType, validTypes));
                }

                try
                {
                    // Re-serialises the options object and deserialises it into the mapped type.
                    // Unknown properties raise errors, which go to HandleDeserializationError.
                    return (IOptions)JsonConvert.DeserializeObject(jObject["options"].ToString(), _verbMap[optionsType],
                        new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Error, Error = HandleDeserializationError });
                }
                catch (JsonReaderException jre)
                {
                    throw new Exceptions.CommandException(string.
                        Format(Properties.UiPath_Extensions_CommandLine_Core.UnableToParseArgumentsFileError, jre.Message));
                }
            }
        }

        /// <summary>
        /// Decides per error whether deserialization continues.
        /// </summary>
        private void HandleDeserializationError(object a, Newtonsoft.Json.Serialization.ErrorEventArgs errorArgs)
        {
            // Errors raised from PopulateObject become business-trace warnings and are marked
            // handled, so deserialization goes on.
            if (errorArgs.ErrorContext.Error.TargetSite.Name.Equals("PopulateObject"))
            {
                _businessTraceSource.TraceWarning(string.
                    Format(Properties.UiPath_Extensions_CommandLine_Core.UnableToParseArgumentsFileError, errorArgs.ErrorContext.Error.Message));
                errorArgs.ErrorContext.Handled = true;
                return;
            }

            // Any other deserialization error stops the load with a CommandException carrying the
            // serializer's message.
            throw new Exceptions.CommandException(string.Format(
                Properties.UiPath_Extensions_CommandLine_Core.UnableToParseArgumentsFileError,
                    errorArgs.ErrorContext.Error.Message));
        }

        /// <summary>
        /// Only authenticated options with a non-null Language change the culture.
        /// </summary>
        private static void SetLanguage(IOptions options)
        {
            if (options is BaseAuthenticatedOptions authenticatedOptions)
            {
                if (authenticatedOptions.Language != null)
                {
                    // An unrecognised culture name makes this constructor throw before any culture
                    // is changed.
                    var cultureInfo = new System.Globalization.CultureInfo(authenticatedOptions.Language);
                    // Sets both the UI and formatting cultures on the current thread and as the
                    // defaults for new threads, so work on other threads uses the same language.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;

                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = cultureInfo;
                }
            }
        }
        #endregion
    }
}
