// Stand-in for the auto-mocking container: see the project file.
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Features.ResolveAnything;
using Moq;

namespace Autofac.Extras.Moq
{
    public class AutoMock : IDisposable
    {
        private AutoMock(MockBehavior behavior, Action<ContainerBuilder> beforeBuild)
        {
            MockRepository = new MockRepository(behavior);
            var builder = new ContainerBuilder();
            builder.RegisterInstance(MockRepository);
            builder.RegisterSource(new MockRegistrationSource(MockRepository));
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Mock<>)));
            beforeBuild?.Invoke(builder);
            Container = builder.Build();
        }

        public MockRepository MockRepository { get; }

        public IContainer Container { get; }

        public static AutoMock GetLoose() => GetLoose(null);

        public static AutoMock GetLoose(Action<ContainerBuilder> beforeBuild) => new AutoMock(MockBehavior.Loose, beforeBuild);

        public static AutoMock GetStrict(Action<ContainerBuilder> beforeBuild = null) => new AutoMock(MockBehavior.Strict, beforeBuild);

        /// <summary>Resolves the type, building the class from the container when nothing registers it.</summary>
        public T Create<T>(params Parameter[] parameters) => Container.Resolve<T>(parameters);

        /// <summary>The mock that the container hands out for the type; the type must resolve to a mock.</summary>
        public Mock<T> Mock<T>(params Parameter[] parameters) where T : class => global::Moq.Mock.Get(Container.Resolve<T>(parameters));

        public void Dispose() => Container.Dispose();

        private sealed class MockRegistrationSource : IRegistrationSource
        {
            private readonly MockRepository _repository;

            public MockRegistrationSource(MockRepository repository)
            {
                _repository = repository;
            }

            public bool IsAdapterForIndividualComponents => false;

            public IEnumerable<IComponentRegistration> RegistrationsFor(Service service, Func<Service, IEnumerable<ServiceRegistration>> registrationAccessor)
            {
                if (!(service is IServiceWithType typed) || service is KeyedService || registrationAccessor(service).Any())
                {
                    return Enumerable.Empty<IComponentRegistration>();
                }

                var type = typed.ServiceType;
                var mockable = (type.IsInterface || type.IsAbstract && type.IsClass) && !type.IsSealed
                    && !(type.IsGenericType && typeof(System.Collections.IEnumerable).IsAssignableFrom(type));
                if (!mockable)
                {
                    return Enumerable.Empty<IComponentRegistration>();
                }

                var registration = RegistrationBuilder.ForDelegate(type, (context, parameters) => CreateMock(type).Object)
                    .As(service)
                    .SingleInstance()
                    .CreateRegistration();
                return new[] { registration };
            }

            private Mock CreateMock(Type type)
            {
                var create = typeof(MockRepository).GetMethod(nameof(MockRepository.Create), Type.EmptyTypes).MakeGenericMethod(type);
                return (Mock)create.Invoke(_repository, null);
            }
        }
    }
}
