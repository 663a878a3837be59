/*
 * Keeps configuration keys in memory and lets callers set, replace or drop one key at a time after
 * the provider has been built.
 */
using Microsoft.Extensions.Configuration.Memory;

namespace UiPath.Orchestrator.Setup.DatabaseMigration.Configuration
{
    public class SetupConfigurationProvider : MemoryConfigurationProvider
    {
        public SetupConfigurationProvider(MemoryConfigurationSource source) : base(source)
        {
        }

        public void AddOrUpdate(string key, string value)
        {
            if (Data.ContainsKey(key))
            {
                Data[key] = value;
            }
            else
            {
                Data.Add(key, value);
            }
        }

        /// <summary>
        /// Removing a key that is absent does nothing.
        /// </summary>
        public void Remove(string key)
        {
            if (Data.ContainsKey(key))
            {
                Data.Remove(key);
            }
        }
    }
}
