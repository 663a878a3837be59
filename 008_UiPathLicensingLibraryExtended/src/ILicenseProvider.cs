using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.OperationStatus;
using UiPath.Licensing.Library.Extended.Models;

namespace UiPath.Licensing.Library.Extended;

/// <summary>
/// Public entry point for online and offline license operations; online calls need the license
/// server, offline ones exchange strings by hand.
/// </summary>
public interface ILicenseProvider
{
    /// <summary>
    /// Retrieves the registration state of the machine
    /// </summary>
    Task<RegistrationState> GetRegistrationStateAsync();

    /// <summary>
    /// Retrieves what the machine is licensed with if the machine is licensed
    /// </summary>
    Task<LicenseSummary> GetLicenseSummaryAsync();
        
    /// <summary>
    /// Activate a license online
    /// </summary>
    /// <param name="licenseCode">License code</param>
    /// <param name="email">Email</param>
    /// <param name="userMetadata">An optional dictionary containing tenant-specific license information</param>
    Task ActivateOnlineLicenseAsync(string licenseCode, string email, IDictionary<string, string> userMetadata);
        
    /// <summary>
    /// Allocate an Unattended seat to the provided email address, then store the signed certificate locally
    /// 
    /// This method is obsolete. Please use the <see cref="AllocateOnlineLicenseAsync(string, LicenseAllocationRequest)" />.
    /// </summary>
    /// <param name="email">Email</param>
    /// <param name="type">License type to be allocated</param>
    [System.Obsolete("License allocation using <type> parameter is obsolete. Call the new method with <licenseAllocationRequest> parameter instead.")]
    Task<string> AllocateOnlineLicenseAsync(string email, string type);
        
    /// <summary>
    /// Allocate an Unattended seat to the provided email address, then store the signed certificate locally
    /// </summary>
    /// <param name="email">Email</param>
    /// <param name="licenseAllocationRequest">License allocation request to be sent with the license allocation request</param>
    Task<string> AllocateOnlineLicenseAsync(string email, LicenseAllocationRequest licenseAllocationRequest);

    /// <summary>
    /// Release the seat currently used by the machine
    /// </summary>
    Task ReleaseOnlineLicenseAsync();

    /// <summary>
    /// Allows the user to update the user metadata on the license server
    /// </summary>
    Task UpdateOnlineLicenseAsync(IDictionary<string,string> userMetadata);
        
    /// <summary>
    /// Activate a license certificate locally
    /// </summary>
    /// <param name="certificate">Certificate</param>
    Task ActivateOfflineLicenseAsync(string certificate);

    /// <summary>
    /// Get an activation request that can be sent to an administrator to receive a signed certificate that can be used to activate the machine.
    /// </summary>
    /// <param name="licenseCode">License code</param>
    /// <param name="email">Email</param>
    /// <param name="userMetadata">A dictionary of label-value pairs used as tenant-specific user data. It will be ignored if provided value is null or empty.</param>
    Task<string> GetOfflineActivationRequestAsync(string licenseCode, string email, IDictionary<string, string> userMetadata);

    /// <param name="userMetadata">User metadata to be sent to the license server in order to update it</param>
    Task<string> GetOfflineUpdateRequestAsync(IDictionary<string, string> userMetadata);
        
    /// <summary>
    /// Get a deactivation token signed by the license server that allows deallocation of the license from the server side.
    /// </summary>
    Task<string> GetOfflineDeactivationTokenAsync();

    /// <summary>
    /// Get operation status description
    /// </summary>
    /// <param name="code">Operation status code</param>
    OperationStatusDescription GetOperationStatusDescription(OperationStatus code);

    /// <summary>
    /// Get license content
    /// </summary>
    Task<LicensePayload> GetLicenseContentAsync();
}
