using System;
using System.Threading.Tasks;
using UiPath.CoreIpc;

namespace UiPath.MainSessionServer.Shared
{
    /// <summary>
    /// The service contract for obtaining marshaled data.
    /// </summary>
    public interface IMainSessionService
    {
        /// <summary>
        /// Returns the base64 marshaled data and specific release pointer required for marshaling back.
        /// </summary>
        /// <returns>
        /// The marshaled data as base64 and the pointer to release once the data was unmarshaled.
        /// </returns>
        Task<MarshalResult> TryMarshalData(string marshalInfo);

        /// <summary>
        /// Releases a previous marshaled result
        /// </summary>
        Task<bool> Release(IntPtr relseasePtr);
    }
}
