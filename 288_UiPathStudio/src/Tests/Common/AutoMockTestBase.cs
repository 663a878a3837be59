/*
 * Base class for tests that build services through an Autofac AutoMock container with loose mocks,
 * so dependencies a test does not register are filled by automatic mocks returning defaults. The
 * constructor builds the container once. During that build the configure callback first registers
 * shared mocks (message box, user message, performance log and, optionally, file system), then
 * calls the virtual hook that subclasses override. Tests obtain the object under test through
 * Create, ResolveType or CreateService, and set up or verify dependencies through Mock and MockOf,
 * all backed by the same container.
 */
using Autofac;
using Autofac.Core;
using Autofac.Extras.Moq;
using Moq;
using System;
using System.IO.Abstractions;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.Tests.Common
{
    public class AutoMockTestBase
    {
        /// <summary>
        /// After construction this holds the same AutoMock instance as _serviceLocatorMock.
        /// </summary>
        protected readonly AutoMock _serviceLocator;
        protected readonly AutoMock _serviceLocatorMock;
        /// <summary>
        /// The lambda reads _serviceLocator when first evaluated, which is after the constructor
        /// has assigned it, so the field order in the constructor is harmless.
        /// </summary>
        protected Lazy<IServiceLocator> _realServiceLocator;
        
        protected readonly ExtendedFileSystemMock _extendedFileSystem = new();
        protected readonly FileSystemMock _fileSystemMock = new();
        
        protected Mock<IMessageBoxBuilder> _messageBoxBuilder;
        protected Mock<IMessageBoxService> _messageBoxService;

        protected Mock<UiPath.Studio.Contracts.Interfaces.IUserMessageService> _userMessageService;
        protected Mock<UiPath.Studio.Contracts.Interfaces.IUserMessage> _userMessage;

        protected Mock<IPerformanceLog> _performanceLog;

        private readonly bool _registerFileSystemMocks;

        public AutoMockTestBase(bool registerFileSystemMocks = true)
        {
            // This flag must be stored before GetLoose, because the container is configured inside
            // that call and RegisterServicesInternal reads it.
            _registerFileSystemMocks = registerFileSystemMocks;
            // ConfigureAutofac runs synchronously here, so overrides of RegisterServices run
            // inside this base constructor. Derived field initializers have already run by then,
            // but derived constructor bodies have not.
            _serviceLocatorMock = AutoMock.GetLoose(ConfigureAutofac);
            _realServiceLocator = new Lazy<IServiceLocator>(() => new ServiceLocatorAutofac().WithContainer(_serviceLocator.Container));
            _serviceLocator = _serviceLocatorMock;
        }

        public FileSystemMock FileSystem => _fileSystemMock;
        public ExtendedFileSystemMock ExtendedFileSystem => _extendedFileSystem;

        public T ResolveType<T>(params Parameter[] parameters)
            where T : class
        {
            return _serviceLocator.Create<T>(parameters);
        }

        private void ConfigureAutofac(ContainerBuilder autofacContainer)
        {
            var serviceLocator = new ServiceLocatorAutofac(autofacContainer);

            // Shared mocks are registered before the subclass hook, so subclass registrations come
            // after them.
            RegisterServicesInternal(serviceLocator);
            RegisterServices(serviceLocator);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public T Create<T>(params Parameter[] parameters)
            where T : class
        {
            return _serviceLocatorMock.Create<T>(parameters);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public Mock<T> Mock<T>()
            where T : class
        {
            return _serviceLocatorMock.Mock<T>();
        }

        [System.Diagnostics.DebuggerStepThrough]
        public T MockOf<T>()
            where T : class
        {
            return _serviceLocatorMock.Mock<T>().Object;
        }

        protected virtual TImpl CreateService<TService, TImpl>(params Parameter[] parameters)
            where TService : class
            where TImpl : class
        {
            // Resolves by the service type and casts to the implementation, returning null when
            // the resolved object is not a TImpl.
            return _serviceLocator.Create<TService>(parameters) as TImpl;
        }

        /// <summary>
        /// Registers the common mocked services that tests might need.
        /// </summary>
        private void RegisterServicesInternal(IServiceLocator serviceLocator)
        {
            (_messageBoxService, _messageBoxBuilder) = TestMessageBoxUtils.CreateMocks(true);

            serviceLocator.RegisterInstance<IMessageBoxService>(_messageBoxService.Object);
            serviceLocator.RegisterInstance<IMessageBoxBuilder>(_messageBoxBuilder.Object);

            _userMessage = new Mock<UiPath.Studio.Contracts.Interfaces.IUserMessage>();
            _userMessageService = new Mock<UiPath.Studio.Contracts.Interfaces.IUserMessageService>();
            // Any priority and text return the single _userMessage mock, so tests can verify calls
            // on one object.
            _userMessageService.Setup(a => a.NewMessage(It.IsAny<UiPath.Studio.Contracts.Interfaces.MessagePriority>(), It.IsAny<string>()))
                .Returns(_userMessage.Object);
            serviceLocator.RegisterInstance<UiPath.Studio.Contracts.Interfaces.IUserMessage>(_userMessage.Object);
            serviceLocator.RegisterInstance<UiPath.Studio.Contracts.Interfaces.IUserMessageService>(_userMessageService.Object);

            // When false, file system interfaces are left to the auto-mocked defaults.
            if (_registerFileSystemMocks)
            {
                serviceLocator.RegisterInstance<IExtendedFileSystem>(_extendedFileSystem.Object);
                serviceLocator.RegisterInstance<IFileSystem>(_fileSystemMock.Object);
            }

            _performanceLog = new Mock<IPerformanceLog>();
            // Only non-null log names match this setup, so a null name gets the loose mock's
            // default of null. Each matching call asks the container for the session mock.
            _performanceLog.Setup(s => s.GetLog(It.IsNotNull<string>()))
                .Returns(() => MockOf<IPerformanceLogSession>());

            serviceLocator.RegisterInstance<IPerformanceLog>(_performanceLog.Object);
        }

        /// <summary>
        /// Hook for subclasses, called once during construction after the shared registrations.
        /// </summary>
        protected virtual void RegisterServices(IServiceLocator serviceLocator)
        {
        }
    }
}
