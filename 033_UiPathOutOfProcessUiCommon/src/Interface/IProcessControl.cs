/*
 * WCF service contract for initializing and shutting down a host process.
 */
using System.ServiceModel;

namespace UiPath.OutOfProcessUi.Common.Interface
{
    [ServiceContract]
    public interface IProcessControl
    {
        [OperationContract]
        void InitializeProcess(string[] nugetPaths, int studioProcessId);
        [OperationContract]
        void Shutdown();
    }
}
