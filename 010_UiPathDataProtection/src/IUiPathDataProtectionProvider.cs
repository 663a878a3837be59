/*
 * Asynchronously creates a string protector for a given integer partition ID.
 */
using System.Threading.Tasks;

namespace UiPath.DataProtection;

public interface IUiPathDataProtectionProvider
{
    Task<IUiPathDataProtector> CreateProtectorAsync(int partitionId);
}
