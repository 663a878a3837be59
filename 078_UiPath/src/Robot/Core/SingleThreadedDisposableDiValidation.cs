/*
 * Checks that every disposable service registered for dependency injection either derives from
 * SingleThreadedDisposable or matches an exempt name prefix, and throws otherwise. Registrations
 * with a concrete implementation type are checked at once. Factory registrations can only be
 * checked once they produce an object, so each one is replaced in place by a wrapper factory that
 * checks the runtime type of what it returns. Call EnsureSingleThreadedDisposables after all
 * registrations are added, because descriptors added later are not checked or wrapped.
 */
namespace UiPath.Robot.Core;

public static class SingleThreadedDisposableDiValidation
{
    private static readonly Type Disposable = typeof(IDisposable);
    private static readonly Type AsyncDisposable = typeof(IAsyncDisposable);

    private static readonly Type SingleThreadedDisposable = typeof(Robot.Core.SingleThreadedDisposable);

    /// <summary>
    /// Each prefix is compared with StartsWith against the full name of the type and of every one
    /// of its base types, so a type declared elsewhere that derives from a Microsoft. class is also
    /// exempt.
    /// </summary>
    internal static string[] ExemptedTypePrefixes = new[]
    {
        "Microsoft.",
        "UiPath.Rdp.NativeLoggingForwarder",
        "UiPath.Ipc.", // - this has ValidateServices methods, let it handle its own services
        "UiPath.RobotJS.Shared.Implementation.HttpListenerBase", // - doesn't support dispose
        "UiPath.Robot.Core.RobotLoggerFactory" // - created even outside DI
    };

    public static void EnsureSingleThreadedDisposables(this IServiceCollection services)
    {
        ValidateSimpleRegistrations(services);
        OverwriteFactoryRegistrations(services);
    }

    private static void ValidateSimpleRegistrations(IServiceCollection services)
    {
        // The query is lazy and runs inside the foreach, so the first failing type throws and
        // stops the rest of the check.
        var serviceDescriptors = services.Where(s => s.ImplementationType is not null);
        foreach (var descriptor in serviceDescriptors)
        {
            ValidateTypeIsNotUnsafeDisposable(descriptor.ImplementationType!);
        }
    }

    private static void ValidateTypeIsNotUnsafeDisposable(Type type)
    {
        // A type implementing neither IDisposable nor IAsyncDisposable passes at once. A type
        // implementing either one goes on to the next checks.
        if (Disposable.IsAssignableFrom(type) is false &&
            AsyncDisposable.IsAssignableFrom(type) is false)
            return;

        // Single threaded guarantees safety
        if (SingleThreadedDisposable.IsAssignableFrom(type))
            return;

        if (ExemptedTypePrefixes.Any(prefix => MatchesAnyBaseType(type, prefix)))
            return;

        // A plain Exception is thrown, so registration fails at startup for a type-based
        // descriptor, or at first resolution for a factory-based one.
        throw new Exception($"Detected unsafe disposable service {type.FullName}");

        static bool MatchesAnyBaseType(Type type, string prefix)
        {
            for (Type? t = type; t is not null; t = t.BaseType)
            {
                if (t.FullName!.StartsWith(prefix))
                    return true;
            }

            return false;
        }
    }

    private static void OverwriteFactoryRegistrations(IServiceCollection services)
    {
        // ToArray takes a snapshot because the loop removes and inserts descriptors, and changing
        // a collection while it is being enumerated would throw.
        var factoryDescriptors = services
            .Where(s => s.ImplementationFactory is not null)
            .ToArray();

        foreach (var factoryDescriptor in factoryDescriptors)
        {
            // The replacement goes back at the same index. When several registrations share a
            // service type, a single resolution uses the last one and IEnumerable resolution
            // follows their order, so the order must be kept.
            var descriptorIndex = services.IndexOf(factoryDescriptor);
            var replacementDescriptor = new ServiceDescriptor(
                factoryDescriptor.ServiceType,
                FactoryWrapper(factoryDescriptor.ImplementationFactory!),
                factoryDescriptor.Lifetime);

            services.RemoveAt(descriptorIndex);
            services.Insert(descriptorIndex, replacementDescriptor);
        }


        static Func<IServiceProvider, object> FactoryWrapper(Func<IServiceProvider, object> getService)
        {
            return s =>
            {
                var service = getService(s);
                // The check uses the runtime type of the produced object, since a factory's
                // declared return type is only object.
                ValidateTypeIsNotUnsafeDisposable(service.GetType());
                return service;
            };
        }
    }
}
