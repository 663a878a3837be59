using UiPath.Models.Service;
using UiPath.Service.Core;

namespace UiPath.Service.Messages.Remote
{
    /// <summary>
    /// Asks the service to connect the robot to a server with the given connection (the user host's
    /// interactive connect flow sends it).
    /// </summary>
    public class ConnectToServerMsg : ValueMessage<IConnectionInfo>
    {
        public ConnectToServerMsg(IConnectionInfo connectionInfo) : base(connectionInfo)
        {
        }
    }
}
