/*
 * Runs a console tool that encrypts or decrypts a JSON settings file, either in place or to
 * another path. Main creates a console logger and stores it in the static Logger that the other
 * methods use, then parses the arguments into CryptoOptions. When parsing succeeds, RunOptions
 * checks the file, builds a ConfigCryptoProvider from sections of that same file and passes it to
 * ConfigCryptoService. Exceptions thrown during parsing or the run reach Main's catch, are logged
 * by message, and give exit code -1.
 */
namespace ConfigProtector
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using CommandLine;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json.Linq;
    using UiPath.IdentityServer.Application.Settings;
    using UiPath.IdentityServer.Web.Extensions.Utils;

    public class Program
    {
        private const int DefaultSuccessCode = 0;
        private const int DefaultFailureCode = -1;

        /// <summary>
        /// Protected so the class cannot be created directly; every other member is static.
        /// </summary>
        protected Program()
        {
        }

        public static ILogger Logger { get; set; }

        private static int Main(string[] args)
        {
            // The using declaration disposes the factory when Main returns, which is after all
            // logging from the handlers.
            using var loggerFactory = LoggerFactory.Create(builder =>
            {
                builder.AddConsole();
            });

            Logger = loggerFactory.CreateLogger<Program>();

            try
            {
                // Parse errors are logged by HandleParseError; bad arguments end with the failure
                // code, while help and version requests still end with the success code.
                var parseResult = Parser.Default.ParseArguments<CryptoOptions>(args)
                    .WithNotParsed(HandleParseError)
                    .WithParsed(RunOptions);
                if (parseResult is NotParsed<CryptoOptions> notParsed
                    && notParsed.Errors.Any(error => !(error is CommandLine.HelpRequestedError
                        || error is CommandLine.VersionRequestedError)))
                {
                    return DefaultFailureCode;
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, so the stack trace and any inner exceptions are not
                // shown.
                Logger.LogError($"Crypto operation failed: {e.Message}");
                return DefaultFailureCode;
            }

            return DefaultSuccessCode;
        }

        public static void RunOptions(CryptoOptions encryptOptions)
        {
            if (!File.Exists(encryptOptions.Filename))
            {
                throw new ArgumentException($"Could not find file {encryptOptions.Filename}");
            }

            // Encryption is refused when the file already has a top-level ConfigEncryptionSettings
            // key, and decryption skips this check. The file is parsed here as raw JSON, apart
            // from the configuration load in InitConfigDecryptor.
            if (encryptOptions.Pe && JObject.Parse(File.ReadAllText(encryptOptions.Filename))["ConfigEncryptionSettings"] != null)
            {
               throw new InvalidOperationException($"Config file {encryptOptions.Filename} is already encrypted");
            }

            // Example: --pe -f appsettings.json with no -o sets OutputFile to appsettings.json, so
            // the result replaces the input file.
            if (string.IsNullOrWhiteSpace(encryptOptions.OutputFile))
            {
                encryptOptions.OutputFile = encryptOptions.Filename;
            }

            var creatorService = new ConfigCryptoService(
                InitConfigDecryptor(encryptOptions.Filename),
                Logger);

            // Pe is checked first, so passing both --pe and --de encrypts, and passing neither
            // throws below.
            if (encryptOptions.Pe)
            {
                Logger.LogInformation($"Encrypting {encryptOptions.Filename}");
                creatorService.CrytoOp(encryptOptions, true);
            }
            else if (encryptOptions.De)
            {
                Logger.LogInformation($"Decrypting {encryptOptions.Filename}");
                creatorService.CrytoOp(encryptOptions, false);
            }
            else
            {
                throw new ArgumentException("Either pe (encryption) or de (decryption) operation has to be specified");
            }

            Logger.LogInformation($"Success updated file: {encryptOptions.OutputFile}");
        }

        private static void HandleParseError(IEnumerable<Error> errors)
        {
            foreach (var error in errors)
            {
                if (error is CommandLine.HelpRequestedError
                    || error is CommandLine.VersionRequestedError)
                {
                    // This error are handled internally by parser but the error handler need to be called,
                    // otherwise the builtin processing would not be executed
                    continue;
                }

                Logger.LogError($"{error}");
            }
        }

        private static ConfigCryptoProvider InitConfigDecryptor(string appsettingsFileName)
        {
            // GetFullPath resolves a relative name against the current directory, the same way
            // File.Exists did above. Given to AddJsonFile alone, a relative path would resolve
            // against the builder's default base path. Setting optional to false makes a missing
            // file throw.
            IConfigurationRoot configuration = new ConfigurationBuilder()
                .AddJsonFile(Path.GetFullPath(appsettingsFileName), optional: false, reloadOnChange: false)
                .Build();

            var configSettings = new SigningCredentialSettings();
            // Bind leaves the default-constructed settings unchanged when a section is absent, so
            // a file without that section gives default values instead of an error.
            configuration.GetSection("AppSettings:SigningCredentialSettings").Bind(configSettings);


            var encryptionSettings = new ConfigEncryptionSettings();
            configuration.GetSection("ConfigEncryptionSettings").Bind(encryptionSettings);
            return new ConfigCryptoProvider(Logger, configSettings, encryptionSettings);
        }
    }
}
