using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Moq;
using Shouldly;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Tests.Common;
using Xunit;

namespace Enterprise.Tests.P288
{
    public interface IPublisher
    {
        string Publish(string name);
    }

    public class ManualMockTestBaseTests : ManualMockTestBase
    {
        public sealed class Registry : IStudioPluginServiceRegistry
        {
            public bool Register(IServiceLocator serviceLocator, IProfile profile)
            {
                if (profile.ProfileKey == "Business")
                {
                    return false;
                }

                serviceLocator.RegisterType<IPublisher, EchoPublisher>();
                return true;
            }
        }

        private sealed class EchoPublisher : IPublisher
        {
            public string Publish(string name) => name;
        }

        protected override void RegisterServices() => new Registry().Register(_serviceLocator, new TestProfile { ProfileKey = "Development" });

        [Fact]
        public void Services_registered_on_the_real_locator_are_resolved_as_their_implementation()
        {
            var publisher = CreateService<IPublisher, EchoPublisher>();

            Assert.Equal("x", publisher.Publish("x"));
            Dispose();
            Dispose();
        }

        public class RegistrationTests : ServiceRegistrationTestBase<Registry>
        {
            protected override void AssertRegistrations(IProfile profile)
                => _serviceLocator.Verify(l => l.RegisterType<IPublisher, EchoPublisher>(RegistrationType.Singleton), Times.Once);
        }
    }

    public class TestProfileTests
    {
        [Fact]
        public void A_flag_that_the_profile_does_not_set_reads_as_off()
            => Assert.False(new TestProfile { ProfileKey = "Development" }.GetFlag("EnableWorkflowFix"));
    }

    public class TestDispatcherServiceTests
    {
        [Fact]
        public void The_test_dispatcher_runs_work_at_once_and_reports_what_ran()
        {
            var dispatcher = new TestDispatcherService();
            var ran = 0;
            TestDispatcherOperation? seen = null;
            dispatcher.DispatcherBeforeActionInvoked += (s, e) => seen = dispatcher.State.Operation;

            ((IDispatcherService)dispatcher).BeginInvoke(() => ran += dispatcher.CurrentThreadIsDispatcher() ? 1 : 0);

            Assert.Equal(1, ran);
            Assert.Equal(TestDispatcherOperation.BeginInvoke, seen);
            Assert.Null(dispatcher.State);
            Assert.False(dispatcher.CurrentThreadIsDispatcher());
        }

        [Fact]
        public async Task An_async_begin_invoke_keeps_its_task_until_the_test_waits_for_it()
        {
            var dispatcher = new TestDispatcherService();
            var gate = new TaskCompletionSource<bool>();
            dispatcher.BeginInvokeAsync(() => (Task)gate.Task);

            Assert.False(dispatcher.State.Task.IsCompleted);
            gate.SetResult(true);
            await dispatcher.State.Task;
            await dispatcher.WaitActiveAsyncInvokes();
            Assert.Null(dispatcher.State);
        }
    }
}
