using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.WebApiCommon.DataProtection;
using UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;
using Xunit;

namespace Enterprise.Tests.P091;

public class DataProtectionStartupTests
{
    /// <summary>
    /// The database key store replaces the default startup service with the synchronized one, which
    /// creates the first key at start and stores it encrypted.
    /// </summary>
    [Fact]
    public async Task Key_ring_is_created_at_start_and_stored_encrypted_in_the_database()
    {
        using var connection = new SqliteConnection("DataSource=:memory:");
        connection.Open();
        var services = TmhTestServices.Create().AddSingleton<IKeyProvider>(new ConfigFileKeyProvider(
            Options.Create(new SecurityConfiguration { DataEncryptionKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)) })));
        DataProtectionExtensions.AddDbContext(services, new DbContextOptionsBuilder().UseSqlite(connection).Options);
        var provider = services.AddDatabaseDataProtection().BuildServiceProvider();
        using (var db = provider.GetRequiredService<DataProtectionDbContext>())
        {
            // The table as the part's migration makes it; its SQL Server id default becomes a SQLite one.
            db.Database.ExecuteSqlRaw("CREATE TABLE DataProtectionKeys (Id TEXT NOT NULL PRIMARY KEY DEFAULT (lower(hex(randomblob(16)))), Xml TEXT, FriendlyName TEXT)");
        }

        var startup = Assert.IsType<SynchronizedDataProtectionHostedService>(Assert.Single(provider.GetServices<IHostedService>()));
        await startup.StartAsync(default);

        using var check = provider.GetRequiredService<DataProtectionDbContext>();
        var key = Assert.Single(check.Keys.ToList());
        Assert.Contains("encryptedSecret", key.Xml);
        Assert.DoesNotContain("<masterKey", key.Xml);
    }
}
