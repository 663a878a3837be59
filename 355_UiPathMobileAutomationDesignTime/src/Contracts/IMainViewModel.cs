using UiPath.MobileAutomation.DesignTime.Models;

namespace UiPath.MobileAutomation.DesignTime.Contracts
{
    internal interface IMainViewModel
    {
        /// <summary>
        /// Removes and returns the connect options of the session, or null when it has none.
        /// </summary>
        ConnectOptions RemoveConnectOptions(string sessionId);
    }
}
