using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.DataProtection.AzureKeyVault.Common;
using Xunit;

namespace Enterprise.Tests.P172
{
    public class EncKeysMigrationOptionsTests
    {
        private static EncryptionKeysMigrationOptions Configure(Dictionary<string, string> settings)
        {
            var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();
            var options = new EncryptionKeysMigrationOptions();
            new ConfigureEncKeysMigrationOptions(configuration).Configure(options);
            return options;
        }

        [Fact]
        public void Reads_the_batch_settings_from_app_settings_and_defaults_the_missing_ones()
        {
            var options = Configure(new Dictionary<string, string>
            {
                ["appSettings:EncryptionKeyPerTenant.ReadBatch.Size"] = "100",
                ["EncryptionKeyPerTenant.UpdateBatch.Size"] = "7",
            });

            Assert.Equal(100, options.ReadBatchSize);
            Assert.Equal(500, options.UpdateBatchSize);
            Assert.Equal(1000, options.AKVThrottleLimit);
        }
    }
}
