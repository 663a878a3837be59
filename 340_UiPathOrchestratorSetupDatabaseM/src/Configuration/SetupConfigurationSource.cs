/*
 * Hands the configuration builder a new SetupConfigurationProvider over an empty in-memory source,
 * so each Build call starts with no keys.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Memory;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Configuration
{
    public class SetupConfigurationSource : IConfigurationSource
    {
        public IConfigurationProvider Build(IConfigurationBuilder builder)
        {
            return new SetupConfigurationProvider(new MemoryConfigurationSource());
        }
    }
}
