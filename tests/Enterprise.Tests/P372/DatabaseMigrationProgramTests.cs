using System;
using System.IO;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Setup.DatabaseMigration.DatabaseOperations;
using Xunit;

namespace Enterprise.Tests.P372
{
    // The flavor settings live in the AppDomain's data, which part 259's tests set too; the program's
    // run swaps the process's console, and 340's migrator factory swaps the AppDomain's config file (its
    // DomainConfigReseter empties ConfigurationManager's state, which a parallel reader could see half
    // rebuilt), so the collection runs alone.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FlavorSettingsCollection
    {
        public const string Name = "Orchestrator flavor settings";
    }

    [Collection(FlavorSettingsCollection.Name)]
    public class DatabaseMigrationProgramTests : IDisposable
    {
        // Nothing listens on port 1, so the connection is refused at once.
        private const string UnreachableServer = "Server=127.0.0.1,1;Database=Orchestrator;User Id=sa;Password=x;Connect Timeout=3";

        private readonly string _dir = Directory.CreateTempSubdirectory("p372").FullName;

        private string WebConfig => Path.Combine(_dir, "web.config");

        public void Dispose()
        {
            AppDomain.CurrentDomain.SetData(FlavorDiscoverer.Prefix + ":Flavor", null);
            AppDomain.CurrentDomain.SetData(FlavorDiscoverer.Prefix + ":FlavorsPath", null);
            Directory.Delete(_dir, true);
        }

        private void WriteWebConfig(string connectionStrings = "") =>
            File.WriteAllText(WebConfig, $"<configuration><connectionStrings>{connectionStrings}</connectionStrings></configuration>");

        // The compiled entry point: the same Main that `dotnet run` starts.
        private static (int ExitCode, string Output, string Errors) Run(params string[] args)
        {
            var (output, errors) = (new StringWriter(), new StringWriter());
            var (oldOutput, oldErrors) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(errors);
            try
            {
                var exitCode = (int)typeof(DatabaseOperationsManager).Assembly.EntryPoint!.Invoke(null, new object[] { args })!;
                return (exitCode, output.ToString(), errors.ToString());
            }
            finally
            {
                Console.SetOut(oldOutput);
                Console.SetError(oldErrors);
            }
        }

        private static void AssertServerNotReached((int ExitCode, string Output, string Errors) result)
        {
            Assert.Equal(-1, result.ExitCode);
            Assert.StartsWith("Migration failed: A network-related or instance-specific error occurred while establishing a connection to SQL Server", result.Errors);
            Assert.DoesNotContain("Database upgrade complete.", result.Output);
        }

        [Fact]
        public void A_command_without_the_configuration_path_is_refused()
        {
            var result = Run("get-latest-migration");

            Assert.Equal(-1, result.ExitCode);
            Assert.Contains("Invalid arguments.", result.Errors);
        }

        // The Default database's migrator waits at least two minutes for a server, so the commands
        // are shown on Insights, whose connection string keeps its own timeout.
        [Theory]
        [InlineData("get-latest-migration")]
        [InlineData("get-pending-migrations", "--with-downtime")]
        [InlineData("upgrade-database", "-m", "201901011200000_AddJobs")]
        [InlineData("validate-database")]
        public void Each_command_goes_to_the_configured_server_and_fails_with_its_error_when_it_cannot_be_reached(params string[] command)
        {
            WriteWebConfig($"<add name=\"Insights\" connectionString=\"{UnreachableServer}\" />");

            AssertServerNotReached(Run([.. command, "-d", "Insights", "-c", WebConfig]));
        }

        [Fact]
        public void The_connection_string_option_stands_in_for_the_configured_one_of_every_database_type()
        {
            WriteWebConfig();

            var withoutOption = Run("get-latest-migration", "-d", "Insights", "-c", WebConfig);
            Assert.Equal(-1, withoutOption.ExitCode);
            Assert.StartsWith("Migration failed: No connection string 'Insights' is configured.", withoutOption.Errors);
            Assert.StartsWith("Migration failed: No connection string 'Default' is configured.", Run("get-latest-migration", "-c", WebConfig).Errors);

            AssertServerNotReached(Run("get-latest-migration", "-d", "Insights", "-c", WebConfig, "--connection-string", UnreachableServer));
            AssertServerNotReached(Run("get-latest-migration", "-d", "TestAutomation", "-c", WebConfig, "--connection-string", UnreachableServer));
        }

        [Fact]
        public void The_flavor_options_add_the_flavor_s_connection_strings()
        {
            WriteWebConfig();
            var flavors = Path.Combine(_dir, "Flavors.json");
            File.WriteAllText(flavors, $"{{\"Dev\":{{\"connectionStrings\":{{\"TestAutomation\":\"{UnreachableServer}\"}}}}}}");

            // A relative path (as the README writes it) is read from the working folder.
            AssertServerNotReached(Run("get-latest-migration", "-d", "TestAutomation", "-c", WebConfig, "-f", "Dev", "--flavors-path", Path.GetRelativePath(Environment.CurrentDirectory, flavors)));
        }

        [Fact]
        public void Database_types_are_matched_exactly_and_internal_jobs_take_only_the_default_one()
        {
            WriteWebConfig($"<add name=\"Default\" connectionString=\"{UnreachableServer}\" />");

            var unknown = Run("get-latest-migration", "-d", "insights", "-c", WebConfig);
            Assert.Equal(-1, unknown.ExitCode);
            Assert.Contains("Database type 'insights' not supported", unknown.Errors);

            var internalJobs = Run("recreate-internal-jobs", "-d", "Insights", "-c", WebConfig);
            Assert.Equal(-1, internalJobs.ExitCode);
            Assert.StartsWith("Migration failed: The only supported database type for this operation is 'Default'", internalJobs.Errors);
        }
    }
}
