using System.ServiceModel;

namespace UiPath.Models
{
    /// <summary>
    /// The robot service's contract for clients that receive callbacks: the jobs contract, and
    /// package, server connection, setting and licence operations.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IUiPathRemoteDuplexCallback))]
    public interface IUiPathRemoteDuplexContract : IUiPathRemoteContract
    {
        [OperationContract(IsOneWay = true)]
        void ResumeJob(string jobId);

        [OperationContract]
        void InstallPackage(string packageId, string packageVersion);

        [OperationContract]
        string GetAssociatedProcesses();

        [OperationContract]
        bool CanConnectToServer();

        [OperationContract]
        void ConnectToServer(string jsonConnectionInfo);

        [OperationContract]
        void DisconnectFromServer();

        [OperationContract]
        string GetServiceState();

        [OperationContract]
        object GetSettingValue(SettingsName settingName);

        [OperationContract]
        void SetSettingValue(SettingsName settingName, object settingValue);

        [OperationContract]
        void AcquireServerLicense(int autoReleaseProcessId);

        [OperationContract]
        void ReleaseServerLicense();
    }
}
