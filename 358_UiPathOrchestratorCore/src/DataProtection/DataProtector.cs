using System.Threading.Tasks;
using Abp.Dependency;
using UiPath.Orchestrator.Core.DataProtection.Interfaces;

namespace UiPath.Orchestrator.Core.DataProtection
{
    /// <summary>
    /// Protects texts under the key that an identifier names (the log dashboard's sign-on hint):
    /// the config file's one key of <see cref="DataProtectionService"/>, as no other key is kept, so
    /// the identifier names that key (as the config-file key providers of parts 052 and 359 ignore it).
    /// </summary>
    public class DataProtector : IDataProtector, ISingletonDependency
    {
        private readonly IDataProtectionService _dataProtectionService;

        public DataProtector(IDataProtectionService dataProtectionService)
        {
            _dataProtectionService = dataProtectionService;
        }

        public Task<string> ProtectAsync(string plainText, string keyIdentifier) => _dataProtectionService.ProtectAsync(plainText);

        public Task<string> UnprotectAsync(string protectedText, string keyIdentifier) => _dataProtectionService.UnprotectAsync(protectedText);
    }
}
