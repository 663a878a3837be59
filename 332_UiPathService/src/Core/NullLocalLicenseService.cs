/*
 * Answers false to every license query, whatever the identity, without any lookup.
 */
using System.Threading.Tasks;

namespace UiPath.Service.Core
{
    public class NullLocalLicenseService : ILocalLicenseService
    {
        public async Task<bool> HasLicense(ImpersonableIdentity identity)
        {
            return false;
        }
    }
}
