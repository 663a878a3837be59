/*
 * Fluent extension methods for building System.CommandLine commands. Each With method changes the
 * Command it is given by adding an option, an argument, a handler or a subcommand, then returns
 * that same instance so calls can be chained. Every predefined option pairs a long alias with a
 * short one and takes a single string argument. It stays optional unless the caller passes true
 * for its required flag, in which case parsing fails when the option is missing. A handler
 * attached here receives the parsed values, bound by name into its TParams.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Threading.Tasks;

namespace UiPath.TestManager.Provisioner.Cli.Commands.Options
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Adds --connectionString or -cs. A handler sees the value as a string, for example
        /// through a TParams member named ConnectionString.
        /// </summary>
        public static Command WithConnectionString(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] {"--connectionString", "-cs" }, "The connection string of the database.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        /// <summary>
        /// This parameter is named required rather than isRequired, so a caller using named
        /// arguments must spell it this way.
        /// </summary>
        public static Command WithAppSettingsPath(this Command cmd, bool required = false)
        {
            cmd.AddOption(new Option(new[] { "--appSettingsPath", "-asp" }, "The absolute path to the app settings configuration file.")
            {
                Argument = new Argument<string>(),
                IsRequired = required
            });

            return cmd;
        }

        /// <summary>
        /// The argument is a string, not a bare switch, so a value must follow the alias, as in
        /// -tsc true.
        /// </summary>
        public static Command WithTrustServerCertificate(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--trustServerCertificate", "-tsc" }, "Set TrustServerCertificate parameter in db connection string")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        /// <summary>
        /// The token value is taken as plain text from the command line.
        /// </summary>
        public static Command WithIdentityInstallationToken(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--identityInstallationToken", "-iit" }, "The authentication token for provisioning clients in Identity Server.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        public static Command WithTestManagerUrl(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--testManagerUrl", "-tmu" }, "The absolute URL where Test Manager is located.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        public static Command WithIdentityUrl(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--identityUrl", "-iu" }, "The absolute URL where Identity Server is located.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        /// <summary>
        /// The long alias is --oidcClientSecret, even though the method name says Interactive.
        /// </summary>
        public static Command WithInteractiveOidcClientSecret(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--oidcClientSecret", "-oidcsecret" }, "The client secret used for OIDC client registration.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        public static Command WithOrchestratorUrl(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--orchestratorUrl", "-ou" }, "The absolute URL where Orchestrator is located.")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired

            });

            return cmd;
        }

        /// <summary>
        /// Uses --version and -v for a version id, which the parser keeps as a string.
        /// </summary>
        public static Command WithDatabaseVersion(this Command cmd, bool required = false)
        {
            cmd.AddOption(new Option(new[] { "--version", "-v" }, "The version id")
            {
               Argument = new Argument<string>(),
               IsRequired = required
            });

            return cmd;
        }

        /// <summary>
        /// Holds a file path, where WithConnectionString holds the connection string itself.
        /// </summary>
        public static Command WithConnectionStringFile(this Command cmd, bool required = false)
        {
            cmd.AddOption(new Option(new[] { "--connectionStringFile", "-csf" }, "Read connection string from this file path")
            {
                Argument = new Argument<string>(),
                IsRequired = required
            });

            return cmd;
        }

        /// <summary>
        /// The long alias is --bucketFile, but the short alias is -dbf.
        /// </summary>
        public static Command WithDestinationBucketFile(this Command cmd, bool required = false)
        {
            cmd.AddOption(new Option(new[] { "--bucketFile", "-dbf" }, "Read destination bucket from this file path")
            {
                Argument = new Argument<string>(),
                IsRequired = required
            });

            return cmd;
        }

        /// <summary>
        /// The bucket name is given directly, where WithDestinationBucketFile gives a path to read
        /// it from.
        /// </summary>
        public static Command WithDestinationBucket(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--bucket", "-b" }, "Target bucket to be used for migration")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;
        }

        /// <summary>
        /// Like --trustServerCertificate, --force takes a string value after it instead of acting
        /// as a bare switch.
        /// </summary>
        public static Command WithForceApply(this Command cmd, bool isRequired = false)
        {
            cmd.AddOption(new Option(new[] { "--force", "-f" }, $"Perform the operation forcibly")
            {
                Argument = new Argument<string>(),
                IsRequired = isRequired
            });

            return cmd;

        }

        /// <summary>
        /// Adds an option the caller has built, for cases the predefined string options do not
        /// cover.
        /// </summary>
        public static Command WithOption(this Command cmd, Option option)
        {
            cmd.AddOption(option);

            return cmd;
        }

        /// <summary>
        /// Adds a positional argument rather than a named option.
        /// </summary>
        public static Command WithArgument(this Command cmd, Argument arg)
        {
            cmd.AddArgument(arg);
            return cmd;
        }

        /// <summary>
        /// Assigning Handler replaces any handler set earlier. The int that the task completes with
        /// becomes the command's exit code.
        /// </summary>
        public static Command WithAsyncHandler<TParams>(this Command cmd, Func<TParams, Task<int>> handler)
        {
            cmd.Handler = CommandHandler.Create(handler);

            return cmd;
        }

        /// <summary>
        /// Synchronous counterpart of WithAsyncHandler. The returned int is the exit code.
        /// </summary>
        public static Command WithHandler<TParams>(this Command cmd, Func<TParams, int> handler)
        {
            cmd.Handler = CommandHandler.Create(handler);
            return cmd;
        }

        /// <summary>
        /// Nests a subcommand, so the child runs as "parent child" on the command line.
        /// </summary>
        public static Command WithCommand(this Command cmd, Command childCommand)
        {
            cmd.AddCommand(childCommand);

            return cmd;
        }
    }
}
