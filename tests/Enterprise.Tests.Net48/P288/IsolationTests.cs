using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Shouldly;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Models;
using UiPath.Studio.Tests.Common.IsolationUtils;
using UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils;
using Xunit;

namespace Enterprise.Tests.P288
{
    public sealed class Doubler : IRunInIsolation<int, int>
    {
        public int Run(int arg) => arg * 2;

        public BinaryValue Run(BinaryValue arg) => BinaryValueFactory.Create(Run((int)arg.Unwrap()));
    }

    public class IsolationTests
    {
        [Fact]
        public void BinaryValuesRoundTripThroughTheirBytesAndNullStaysNull()
        {
            var sent = BinaryValueFactory.Create(new List<string> { "a", "b" });
            var received = new BinaryValue { Blob = sent.Blob };

            received.Unwrap<List<string>>().ShouldBe(new[] { "a", "b" });
            received.Blob.ShouldBeNull();
            new BinaryValue { Blob = BinaryValueFactory.Create<string>(null).Blob }.Unwrap().ShouldBeNull();
        }

        [Fact]
        public async Task TheControllerStartsTheHostRunsTheRunnerThereAndClosesIt()
        {
            var host = new Host();
            var controller = new TestHostProcessController((name, callback, observer) => host);
            new IsolationHostCallback(controller);

            (await controller.Initialize()).ShouldBeTrue();
            controller.ProcessId.ShouldBe(42);
            host.InitializeArgs.Services.Values.ShouldContain(typeof(IIsolationHost).AssemblyQualifiedName);
            host.Connected.ShouldBe(1);

            var result = await controller.Run(new IsolationRunArgs
            {
                RunnerFullName = typeof(Doubler).FullName,
                RunnerAssemblyFullName = typeof(Doubler).Assembly.Location,
                Args = BinaryValueFactory.Create(21),
                Assemblies = new string[0],
            });
            result.Unwrap().ShouldBe(42);

            await controller.Close();
            host.Closed.ShouldBeTrue();
            controller.ProcessId.ShouldBeNull();
        }

        [Fact]
        public void AControllerThatCannotStartTheHostSaysSo()
        {
            var controller = new TestHostProcessController((name, callback, observer) => new Host { NoProcess = true });
            controller.Initialize().Result.ShouldBeFalse();
            controller.ShouldUnwrapRemoteException(null, out var inner).ShouldBeTrue();
            inner.ShouldBeNull();
        }

        /// <summary>The isolation host, in this process: it loads the runner from the sent location.</summary>
        private sealed class Host : ITestHostFactory, IIsolationHost
        {
            public bool NoProcess { get; set; }
            public InitializeMultiServiceProcessArgs InitializeArgs { get; private set; }
            public int Connected { get; private set; }
            public bool Closed { get; private set; }

            public Task<IIsolationHost> CreateProxy(string endpoint, string exeLocation = null, bool ownsRemoteProcess = true) =>
                Task.FromResult(NoProcess ? null : (IIsolationHost)this);

            public Task<T> ConnectService<T>(string endpoint) where T : class
            {
                Connected++;
                return Task.FromResult(this as T);
            }

            public Task<int> Initialize(InitializeMultiServiceProcessArgs args)
            {
                InitializeArgs = args;
                return Task.FromResult(42);
            }

            public Task<BinaryValue> Run(IsolationRunArgs args)
            {
                var runner = (IRunInIsolation)Activator.CreateInstance(Assembly.LoadFrom(args.RunnerAssemblyFullName).GetType(args.RunnerFullName));
                return Task.FromResult(BinaryValueFactory.Create(runner.Run(new BinaryValue { Blob = args.Args.Blob }).Unwrap()));
            }

            public Task Close()
            {
                Closed = true;
                return Task.CompletedTask;
            }

            public Task<bool> Handshake(UiPath.CoreIpc.Message<HandshakeArgs> message) => Task.FromResult(true);
            public Task OnConnectionEstablished() => Task.CompletedTask;
            public void ShutDownProxy() { }
            public void Dispose() { }
        }
    }
}
