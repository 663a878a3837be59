/*
 * Declares the internal operations for reading, storing and erasing the locally held license and
 * reporting its registration and summary.
 */
using System.Threading.Tasks;
using UiPath.Licensing.Library.Extended.Models;

namespace UiPath.Licensing.Library.Extended.Implementation;

internal interface ILicenseHandler
{
    Task<string> GetActivationIdAsync();
    Task StoreLicenseAsync(string rawData);
    Task EraseLocalLicenseAsync();
    Task<bool> IsRegisteredAsync();
    Task<LicenseSummary> GetLicenseSummaryAsync();
}
