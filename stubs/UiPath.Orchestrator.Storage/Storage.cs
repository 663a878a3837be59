// Stand-in for the orchestrator's storage module: the storage client that the host registers
// (a provider's client from part 004, 036 or 110) serves every tenant, and a tenant's bucket is
// named by its storage key.
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Modules;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Storage
{
    public interface IStorageManager
    {
        Task<IStorageClient> GetTenantClientAsync(int? tenantId);

        StorageBucket GetTenantBucket(string tenantKey);
    }

    public class OrchestratorStorageConfiguration
    {
        /// <summary>
        /// The storage key of the host, which has no tenant.
        /// </summary>
        public string HostKey { get; set; } = "host";
    }

    public sealed class StorageManager : IStorageManager
    {
        private readonly IStorageClient _client;

        public StorageManager(IStorageClient client)
        {
            _client = client;
        }

        public Task<IStorageClient> GetTenantClientAsync(int? tenantId) => Task.FromResult(_client);

        public StorageBucket GetTenantBucket(string tenantKey) => new StorageBucket(tenantKey);
    }

    /// <summary>
    /// Registers the storage manager and its configuration; the host registers the
    /// <see cref="IStorageClient"/> of its storage provider.
    /// </summary>
    [DependsOn(typeof(AbpKernelModule))]
    public sealed class OrchestratorStorageModule : AbpModule
    {
        public override void PreInitialize()
        {
            IocManager.Register<OrchestratorStorageConfiguration>();
        }

        public override void Initialize()
        {
            IocManager.Register<IStorageManager, StorageManager>();
        }
    }
}
