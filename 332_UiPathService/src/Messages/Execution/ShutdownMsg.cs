using UiPath.Service.Core;

namespace UiPath.Service.Messages.Execution
{
    /// <summary>
    /// Dispatched once when the service stops, before the dispatcher's thread ends.
    /// </summary>
    public class ShutdownMsg : IMessage
    {
    }
}
