/*
 * Declares asynchronous creation of a data protector for one partition.
 */
using System.Threading.Tasks;

namespace UiPath.DataProtection
{
    public interface IUiPathDataProtectionProvider
    {
        Task<IUiPathDataProtector> CreateProtectorAsync(int partitionId);
    }
}
