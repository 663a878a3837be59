/*
 * Builds contexts through Entity Framework's IDbContextFactory for migration tooling. Create
 * resolves an ISettingsProvider from the IoC container. If none is registered, it reads settings
 * from the Web.Host app.config under the application base directory and registers that provider so
 * that later calls reuse it. It then applies the application switches and hands the settings to
 * the subclass's CreateContext.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common
{
    public abstract class DbContextFactory<TContext> : IDbContextFactory<TContext>
        where TContext : DbContext
    {
        /// <summary>
        /// The field is static in a generic class, so each closed TContext type has its own
        /// override. Unless a manager is assigned, it falls back to the global IocManager.Instance.
        /// </summary>
        private static IIocManager _iocManager;

        protected abstract TContext CreateContext(ISettingsProvider settingsProvider);

        public static IIocManager LocalIocManager
        {
            get => _iocManager ?? IocManager.Instance;
            set => _iocManager = value;
        }

        public TContext Create()
        {
            // Required for migrations
            var localIocManager = LocalIocManager;
            ISettingsProvider settingsProvider;
            if (localIocManager.IsRegistered<ISettingsProvider>())
            {
                settingsProvider = localIocManager.Resolve<ISettingsProvider>();
            }
            else
            {
                var filePath = Path.GetFullPath(Path.Combine(ApplicationContext.GetBaseDirectory(), "src\\Web\\Web.Host\\app.config"));
                settingsProvider = new ConfigurationSettingsProvider(filePath);

                localIocManager
                    .IocContainer
                    .Register(Component
                    .For<ISettingsProvider>()
                    .Instance(settingsProvider)
                    );
            }

            // The switches are set on every Create, before the subclass builds the context.
            ApplicationContext.SetSwitches(settingsProvider, new DatabaseFeaturesFactory(settingsProvider));

            return CreateContext(settingsProvider);
        }
    }
}
