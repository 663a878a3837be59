/*
 * The callback contract that the service invokes on a connected client for job completion,
 * tracking records, log lines and package updates.
 */
using System.ServiceModel;

namespace UiPath.Models
{
    public interface IUiPathRemoteDuplexCallback
    {
        [OperationContract]
        void OnJobCompleted(string invokeCompletedInfo);

        /// <summary>
        /// This is two-way, so the service waits for the client's bool reply, while OnLog returns
        /// at once.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        bool OnTrackReceived(string trackRecord);

        [OperationContract(IsOneWay = true)]
        void OnLog(string LogMessage);

        [OperationContract]
        void OnPackagesUpdated();
    }
}
