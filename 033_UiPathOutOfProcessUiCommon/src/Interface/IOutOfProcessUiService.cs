using System.ServiceModel;

namespace UiPath.OutOfProcessUi.Common.Interface
{
    /// <summary>
    /// The contract that the host process serves on its named pipe
    /// (<see cref="ServiceConfig.GetServiceHostEndPointAddress"/>): the UI call and the process control.
    /// </summary>
    [ServiceContract]
    public interface IOutOfProcessUiService : IUiStarter, IProcessControl
    {
    }
}
