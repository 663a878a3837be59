using System;
using System.Activities.XamlIntegration;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Adds support for dynamically loading collectible assemblies to <see cref="XamlSchemaContext"/>.
    /// </summary>
    /// <remarks>
    /// <see cref="XamlSchemaContext"/> has a private handler to the AppDomain.AssemblyLoad static event,
    /// which adds to the <see cref="XamlSchemaContext"/> any namespaces and them types in the loaded assembly.
    ///
    /// Since this handler is never removed, <see cref="XamlSchemaContext"/> also keeps a strong reference
    /// to the loaded assembly.
    ///
    /// In order to facilitate loading collectible assemblies, we handle this from a separate object,
    /// which also outlives the schema context, but instead of a direct reference to it, holds a weak reference to the
    /// schema context. This enables the schema context to be garbage collected, even if an assembly remains loaded.
    /// </remarks>
    public class CollectibleAssemblyLoadHandler
    {
        /// <summary>
        /// Resolved once by name through reflection; if the private method is renamed this becomes
        /// null and later invocation throws.
        /// </summary>
        private static readonly MethodInfo _schemaContextAssemblyLoadEventHandler;

        static CollectibleAssemblyLoadHandler()
        {
            _schemaContextAssemblyLoadEventHandler = typeof(XamlSchemaContext)
                .GetMethod("SchemaContextAssemblyLoadEventHandler", BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Enables collectible assembly loading for the specified <see cref="XamlSchemaContext"/>.
        /// </summary>
        /// <param name="schemaContext">The schema context to add support to.</param>
        /// <remarks>
        /// This method is feature-complete, but does not support collectibility itself;
        /// the assembly will be collectible, however, the classes and schemas generated will still
        /// keep a strong reference to the <see cref="XamlSchemaContext"/>.
        /// </remarks>
        public static void AddCollectibleAssemblySupport(XamlSchemaContext schemaContext)
        {
            // The instance is not stored; it stays reachable only through its AssemblyLoad
            // subscription.
            new CollectibleAssemblyLoadHandler(schemaContext);
        }

        private WeakReference _schemaContextRef;

        internal CollectibleAssemblyLoadHandler(XamlSchemaContext schemaContext)
        {
            // Weak, so this handler, which lives as long as its event subscription, does not keep
            // the schema context alive.
            _schemaContextRef = new WeakReference(schemaContext);

            // Private field names are looked up by string, so a change in System.Xaml makes these
            // calls fail with a null reference.
            var handlerField = typeof(XamlSchemaContext).GetField("_assemblyLoadHandler", BindingFlags.Instance | BindingFlags.NonPublic);

            MethodInfo unhookMethod = handlerField.FieldType.GetMethod("Unhook", BindingFlags.Instance | BindingFlags.Public);
            // The _assemblyLoadHandler in XamlSchemaContext is a private struct with the Unhook method,
            // get the current value as an object and invoke the unhook method
            var handlerFieldValue = handlerField.GetValue(schemaContext);
            // Detaches the context's own handler before attaching ours, otherwise both would
            // process every load.
            unhookMethod.Invoke(handlerFieldValue, new object[0]);
            // Set the _assemblyLoadHandler to null so the local instance method (OnAssemblyLoad) can be hooked
            handlerField.SetValue(schemaContext, null);

            // Subscribing an instance method makes the event hold this object, not the schema
            // context.
            Hook();
        }

        /// <summary>
        /// A handler that gets attached to the AppDomain.AssemblyLoad event instead of the XamlSchemaContext.SchemaContextAssemblyLoadEventHandler.
        /// Unlike the SchemaContextAssemblyLoadEventHandler, which is a static method (and thus has a fixed, strong reference to the schema context),
        /// this method is an instance method, and we can consider it has a weak reference to the schema context.
        /// </summary>
        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            // Null means the handler already detached itself after the context was collected.
            if (_schemaContextRef == null)
            {
                return;
            }

            // Once the context is gone the subscription is removed to stop further work; during
            // shutdown it is left alone.
            if (!_schemaContextRef.IsAlive && !Environment.HasShutdownStarted)
            {
                Unhook();
                _schemaContextRef = null;
                return;
            }

            // We don't handle collectible assemblies here, since, because it will keep the assembly loaded,
            // and the schema context will still keep a strong reference to the loaded types
            if (args.LoadedAssembly.IsCollectible)
            {
                // Collectible assemblies are skipped so the context holds no types that would keep
                // them loaded.
                return;
            }

            if (_schemaContextRef.IsAlive)
            {
                // The target can be collected between the IsAlive check and this read, so the type
                // test is required.
                if (_schemaContextRef.Target is XamlSchemaContext schemaContext)
                {
                    _schemaContextAssemblyLoadEventHandler.Invoke(schemaContext, new object[] { sender, args });
                }
            }
        }

        internal void Hook()
        {
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
        }

        internal void Unhook()
        {
            AppDomain.CurrentDomain.AssemblyLoad -= OnAssemblyLoad;
        }

        internal static void PatchActivityXamlServicesContext()
        {
            // The private static context used for dynamic activity reading is reached by name
            // through reflection.
            const string fieldName = "s_dynamicActivityReaderSchemaContext"; //Since we can not patch the C# code, we reference the string via Reflection

            // Only applied when the field currently holds a context; a null value is ignored.
            if (typeof(ActivityXamlServices).GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) is XamlSchemaContext obj)
            {
                AddCollectibleAssemblySupport(obj);
            }
        }
    }
}
