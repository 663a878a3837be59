/*
 * Hooks each WCF client channel it is given so that, when the channel faults or closes, the
 * connect options for its session id are removed from the main view model and the removed entry is
 * told its session stopped.
 */
using System;
using UiPath.MobileAutomation.DesignTime.Contracts;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;

namespace UiPath.MobileAutomation.DesignTime.Services
{
    internal class LiveRunClientTrackerChannelInitializer: IChannelInitializer
    {
        private readonly IMainViewModel _mainViewModel;

        public LiveRunClientTrackerChannelInitializer(IMainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public void Initialize(IClientChannel channel)
        {
            channel.Faulted += ClientDisconnected;
            channel.Closed += ClientDisconnected;
        }

        private void ClientDisconnected(object sender, EventArgs e)
        {
            var channel = sender as IClientChannel;
            // A sender that is not a channel passes a null session id, and a null result from the
            // removal skips the stop notification.
            _mainViewModel.RemoveConnectOptions(channel?.SessionId)?.OnSessionStopped();
        }
    }
}
