/*
 * Auto-mock test base for WPF tests that, after the base registrations, registers the concrete
 * DispatcherService and CommandFactory for their interfaces.
 */
using System.IO.Abstractions;
using Autofac.Extras.Moq;
using JetBrains.Annotations;

using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shared.MVVM.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;

namespace UiPath.Studio.Tests.Common
{
    public class WpfAutoMockTestBase : AutoMockTestBase
    {
        public WpfAutoMockTestBase() : base(true)
        {
        }

        protected override void RegisterServices([NotNull] IServiceLocator serviceLocator)
        {
            base.RegisterServices(serviceLocator);
            serviceLocator.RegisterType<IDispatcherService, DispatcherService>();
            serviceLocator.RegisterType<ICommandFactory, CommandFactory>();
        }
    }
}
