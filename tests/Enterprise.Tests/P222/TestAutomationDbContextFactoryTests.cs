using System;
using System.Collections.Generic;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.DataAccess.Common;
using UiPath.Orchestrator.TestAutomation.EntityFramework;
using UiPath.Orchestrator.TestAutomation.EntityFramework.Migrations;
using Xunit;

namespace Enterprise.Tests.P222
{
    // The factory writes the process-wide data-masking switch, as part 259's tests do.
    [Collection(Enterprise.Tests.P372.FlavorSettingsCollection.Name)]
    public class TestAutomationDbContextFactoryTests
    {
        [Fact]
        public void Design_time_context_takes_the_test_automation_connection_string_of_the_registered_settings()
        {
            var settings = new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["connectionStrings:Default"] = "Data Source=main;Initial Catalog=Orchestrator",
                ["connectionStrings:TestAutomation"] = "Data Source=tests;Initial Catalog=TestAutomation",
            }).Build());
            var iocManager = new IocManager();
            iocManager.IocContainer.Register(Component.For<ISettingsProvider>().Instance(settings));
            DbContextFactory<TestAutomationDbContext>.LocalIocManager = iocManager;
            try
            {
                using var context = new TestAutomationDbContextFactory().Create();

                Assert.Equal("Data Source=tests;Initial Catalog=TestAutomation", context.Database.Connection.ConnectionString);
                // Data masking is off in these settings, so the database was not asked about it.
                Assert.False(ApplicationContext.DataMaskingEnabled("Default"));
            }
            finally
            {
                DbContextFactory<TestAutomationDbContext>.LocalIocManager = null;
                iocManager.Dispose();
            }
        }
    }
}
