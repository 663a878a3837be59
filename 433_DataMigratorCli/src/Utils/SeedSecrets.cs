/*
 * Saves the seed secrets, meaning the client configuration and the identity secrets, as indented
 * JSON with Newtonsoft.Json, and reads them back from disk.
 */
using Newtonsoft.Json;

namespace DataMigrator.Cli.Utils
{
    public class SeedSecrets
    {
        public OrchestratorClientsConfig OrchestratorClientsConfig { get; set; }
        public IdentitySecrets IdentitySecrets { get; set; }
    }

    public static class SeedSecretsSerializer
    {
        public static async Task<SeedSecrets> ReadAsync(string file)
        {
            if (!File.Exists(file))
            {
                throw new ArgumentException($"Seed secrets file does not exist at path [{file}]");
            }

            try
            {
                return JsonConvert.DeserializeObject<SeedSecrets>(await File.ReadAllTextAsync(file));
            }
            catch (Exception e)
            {
                // Any read or parse failure surfaces as ArgumentException, with the original error
                // kept as its inner exception.
                throw new ArgumentException("Error reading seed secrets file.", e);
            }
        }

        public static async Task WriteAsync(string file, SeedSecrets secrets)
        {
            await File.WriteAllTextAsync(file, JsonConvert.SerializeObject(secrets, Formatting.Indented));
        }
    }
}
