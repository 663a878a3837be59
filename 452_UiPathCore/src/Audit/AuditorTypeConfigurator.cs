/*
 * Creates the fallback type configurator for any entity type that has no explicit audit
 * configuration.
 */
using System;
using UiPath.Core.Audit.Interfaces;

namespace UiPath.Core.Audit
{
    internal static class AuditorTypeConfigurator
    {
        internal static IAuditorTypeConfigurator Default(Type type)
        {
            // Closes the generic configurator over the runtime type through reflection; the as
            // cast gives null if the result does not implement the interface.
            return Activator.CreateInstance(typeof(AuditorTypeConfigurator<>).MakeGenericType(type)) as IAuditorTypeConfigurator;
        }
    }
}
