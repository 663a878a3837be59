using System.Collections.Generic;
using System.ServiceModel;
using UiPath.MobileAutomation.DesignTime.Contracts;
using UiPath.MobileAutomation.DesignTime.Models;
using UiPath.MobileAutomation.DesignTime.Services;
using Xunit;

namespace Enterprise.Tests.P355
{
    public class ChannelTrackerTests
    {
        [ServiceContract]
        public interface IPing
        {
            [OperationContract]
            void Ping();
        }

        private class MainViewModel : IMainViewModel
        {
            public readonly Dictionary<string, ConnectOptions> Options = new Dictionary<string, ConnectOptions>();
            public int Removals;

            public ConnectOptions RemoveConnectOptions(string sessionId)
            {
                Removals++;
                Options.TryGetValue(sessionId ?? "", out var options);
                Options.Remove(sessionId ?? "");
                return options;
            }
        }

        [Fact]
        public void A_closed_client_channel_stops_its_session_once()
        {
            var mainViewModel = new MainViewModel();
            var options = new ConnectOptions();
            var stopped = 0;
            options.SessionStopped += (sender, e) => stopped++;
            var factory = new ChannelFactory<IPing>(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:1/ping"));
            var channel = (IClientChannel)factory.CreateChannel();
            mainViewModel.Options[channel.SessionId ?? ""] = options;

            new LiveRunClientTrackerChannelInitializer(mainViewModel).Initialize(channel);
            channel.Abort();
            factory.Abort();

            Assert.Equal(1, stopped);
            Assert.Empty(mainViewModel.Options);
        }
    }
}
