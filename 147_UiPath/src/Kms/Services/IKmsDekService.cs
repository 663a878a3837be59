using System;
using System.Threading.Tasks;

namespace UiPath.KMS.Services
{
    /// <summary>
    /// Data encryption keys of the service.
    /// </summary>
    public interface IKmsDekService
    {
        /// <summary>
        /// The key stored under the given key id, or null when there is none.
        /// </summary>
        Task<KmsDek> GetKmsDekByKmsKeyIdAsync(Guid kmsKeyId);
    }
}
