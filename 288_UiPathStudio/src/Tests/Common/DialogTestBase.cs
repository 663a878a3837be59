/*
 * Auto-mock test base for dialogs that adds a window factory mock, a dispatcher mock instance and
 * a singleton command factory to the container.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Tests.Common
{
    public class DialogTestBase : AutoMockTestBase
    {
        protected DispatcherServiceMock _dispatcherService = new();
        protected Moq.Mock<IWindowFactory> _windowFactory = new();

        public DialogTestBase() : base(registerFileSystemMocks: true)
        {
        }

        protected override void RegisterServices(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterInstance<IWindowFactory>(_windowFactory.Object);
            serviceLocator.RegisterInstance<IDispatcherService>(_dispatcherService.Object);
            serviceLocator.RegisterType<ICommandFactory, CommandFactory>(RegistrationType.Singleton);

            // Called after this class's entries. The base hook is empty, and the shared mocks were
            // already registered before this method ran.
            base.RegisterServices(serviceLocator);
        }
    }
}
