using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Abp;
using Abp.Dependency;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Microsoft.Extensions.Configuration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.PluginBootstrap;
using Xunit;

namespace Enterprise.Tests.P097
{
    public class PluginBootstrapTests
    {
        private sealed class Recorder : IPluginRegister
        {
            public readonly List<Assembly> Registered = new List<Assembly>();

            public void Register(Assembly pluginAssembly)
            {
                if (Path.GetFileName(pluginAssembly.Location) == "Refused.dll")
                    throw new InvalidOperationException("refused");
                Registered.Add(pluginAssembly);
            }
        }

        [Fact]
        public void Module_loads_the_configured_secure_store_plugins_and_skips_the_bad_ones()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p097-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var library = typeof(ISettingsProvider).Assembly.Location;
            File.Copy(library, Path.Combine(folder, "Store.dll"));
            File.WriteAllText(Path.Combine(folder, "NotAnAssembly.dll"), "text");
            var settings = new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["appSettings:Plugins.SecureStores"] = " Store.dll ;Missing.dll, NotAnAssembly.dll;;",
                ["appSettings:Plugins.SecureStores.Path"] = folder,
            }).Build());
            var register = new Recorder();
            var log = new MemoryStream();

            var iocManager = new IocManager();
            iocManager.IocContainer.Register(
                Component.For<ISettingsProvider>().Instance(settings),
                Component.For<IPluginRegister>().Instance(register),
                Component.For<ILogger>().Instance(new StreamLogger("plugins", log)));
            using (var bootstrapper = AbpBootstrapper.Create<PluginBootstrapModule>(o => o.IocManager = iocManager))
            {
                bootstrapper.Initialize();
            }

            var loaded = Assert.Single(register.Registered);
            Assert.Equal(Path.Combine(folder, "Store.dll"), loaded.Location);
            var text = Encoding.UTF8.GetString(log.ToArray());
            Assert.Contains("Missing.dll' was not found", text);
            Assert.Contains("NotAnAssembly.dll' is not a valid assembly", text);
        }

        [Fact]
        public void Locator_finds_nothing_without_the_setting_and_uses_the_default_plugins_folder()
        {
            ISettingsProvider Settings(string stores) => new ConfigurationSettingsProvider(new ConfigurationBuilder().AddInMemoryCollection(
                stores == null ? new Dictionary<string, string>() : new Dictionary<string, string> { ["appSettings:Plugins.SecureStores"] = stores }).Build());

            Assert.Empty(new SecureStorePluginsLocator(string.Empty, Settings(null)).GetPluginFiles());
            Assert.Equal(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins", "A.dll") },
                new SecureStorePluginsLocator(string.Empty, Settings("A.dll")).GetPluginFiles());
            Assert.Equal(new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "own", "A.dll") },
                new SecureStorePluginsLocator("own", Settings("A.dll")).GetPluginFiles());
        }

        [Fact]
        public void Bootstrap_logs_a_plugin_that_fails_to_register_and_goes_on()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p097-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var library = typeof(ISettingsProvider).Assembly.Location;
            var refused = Path.Combine(folder, "Refused.dll");
            File.Copy(typeof(PluginBootstrap).Assembly.Location, refused);
            var locator = new Locator(refused, library);
            var register = new Recorder();
            var log = new MemoryStream();

            new PluginBootstrap(new[] { locator }, register, new AssemblyValidator(), new AssemblyLoader(), new StreamLogger("plugins", log)).Register();

            Assert.Equal(library, Assert.Single(register.Registered).Location);
            Assert.Contains(refused, Encoding.UTF8.GetString(log.ToArray()));
        }

        private sealed class Locator : IPluginsLocator
        {
            private readonly string[] _files;

            public Locator(params string[] files) => _files = files;

            public IEnumerable<string> GetPluginFiles() => _files;
        }
    }
}
