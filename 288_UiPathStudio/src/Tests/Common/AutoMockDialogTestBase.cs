/*
 * Extends the auto-mock base for dialog tests. After the shared registrations, it adds a
 * dispatcher mock instance and a real command factory. It then registers the test dispatcher type
 * under the same dispatcher interface.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Tests.Common
{
    public class AutoMockDialogTestBase : AutoMockTestBase
    {
        protected DispatcherServiceMock _dispatcherService = new();

        public AutoMockDialogTestBase() : base(registerFileSystemMocks: true)
        {
        }

        protected override void RegisterServices(IServiceLocator serviceLocator)
        {
            base.RegisterServices(serviceLocator);
            // The base hook runs first, so every entry below is added after it.
            serviceLocator.RegisterInstance<IDispatcherService>(_dispatcherService.Object);
            serviceLocator.RegisterType<ICommandFactory, CommandFactory>();
            serviceLocator.RegisterType<IDispatcherService, TestDispatcherService>();
        }
    }
}
