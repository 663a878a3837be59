using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using UiPath.MobileAutomation.DesignTime.Selectors.Native;
using UiPath.MobileAutomation.Extensions;
using UiPath.MobileAutomation.Logger;
using UiPath.MobileAutomation.Models;
using Xunit;

namespace Enterprise.Tests.P131
{
    public class SelectorAndLoggerTests
    {
        private class Node : MobileElementTreeNode<Node>
        {
            public string Id;
        }

        private class TagBuild : SelectorTagBuildResult<Node>
        {
            private readonly IList<Node> _tree;

            public TagBuild(Node source, IList<Node> tree) : base(source)
            {
                _tree = tree;
            }

            public override void ComputeUniqueness()
            {
                Matches = _tree.Where(AllPredicates).ToList();
                IsUnique = Matches.Count == 1;
            }
        }

        [Fact]
        public void A_tag_grows_predicates_until_its_node_is_unique()
        {
            var root = new Node { Id = "list" };
            var item = new Node { Id = "item", Parent = root };
            var child = new Node { Id = "item", Parent = item };
            var other = new Node { Id = "item", Parent = root };
            var build = new TagBuild(item, new[] { root, item, child, other });

            Assert.Equal("mbl", build.SelectorTag.Tag);
            Assert.Same(item, build.TreeNode);
            Assert.False(build.NewPredicateUnique(n => n.Id == "item"));
            Assert.False(build.AllMatchesAreDescendants());
            Assert.True(build.NewPredicateUnique(n => n.Parent == root && n != other));
            Assert.True(build.AllMatchesAreDescendants());

            build.RemoveLastPredicate();
            build.RemoveLastPredicate();
            Assert.Throws<InvalidOperationException>(() => build.RemoveLastPredicate());
        }

        [Fact]
        public async Task Cancel_async_cancels_and_disposes_the_source()
        {
            var source = new CancellationTokenSource();
            var token = source.Token;

            await source.CancelAsync();
            await ((CancellationTokenSource)null).CancelAsync();

            Assert.True(token.IsCancellationRequested);
            Assert.Throws<ObjectDisposedException>(() => source.Token);
        }

        internal class Storage : IMessageIdStorage
        {
            public string Id;
            public string GetId() => Id;
            public void SetId(string id) => Id = id;
        }

        [ServiceContract]
        public interface IEcho
        {
            [OperationContract]
            string Echo();
        }

        public class EchoService : IEcho
        {
            internal static Storage ServerStorage;
            public string Echo() => ServerStorage.GetId();
        }

        [Fact]
        public void A_logged_action_id_travels_from_client_to_service()
        {
            var serverStorage = new Storage { Id = "earlier" };
            EchoService.ServerStorage = serverStorage;
            var address = new Uri($"http://127.0.0.1:{FreePort()}/echo");
            var host = new ServiceHost(typeof(EchoService), address);
            host.AddServiceEndpoint(typeof(IEcho), new BasicHttpBinding(), "")
                .EndpointBehaviors.Add(new LiveRunLoggerBehavior(serverStorage));
            host.Open();
            try
            {
                var clientStorage = new Storage { Id = "action-1" };
                var factory = new ChannelFactory<IEcho>(new BasicHttpBinding(), new EndpointAddress(address));
                factory.Endpoint.EndpointBehaviors.Add(new LiveRunLoggerBehavior(clientStorage));
                var channel = factory.CreateChannel();

                Assert.Equal("action-1", channel.Echo());

                clientStorage.Id = "";
                Assert.Equal("action-1", channel.Echo());
                factory.Abort();
            }
            finally
            {
                host.Abort();
            }
        }

        [Fact]
        public void A_request_without_the_header_leaves_the_stored_id()
        {
            var storage = new Storage { Id = "kept" };
            var request = Message.CreateMessage(MessageVersion.Soap11, "Echo");
            var inspector = new LiveRunDispatchMessageInspector(storage);

            inspector.AfterReceiveRequest(ref request, null, null);

            Assert.Equal("kept", storage.Id);
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
