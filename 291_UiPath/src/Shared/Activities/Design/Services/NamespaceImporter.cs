/*
 * Adds a type's namespace to the imports of a workflow designer session, once per namespace and
 * EditingContext. A per-context cache of namespace sets filters out repeats. The import itself
 * goes through a static AddImport method on a type looked up by name in the designer assembly,
 * compiled once into a delegate. Cache entries are removed when their context is disposed.
 */
using System;
using System.Collections.Generic;
using System.Activities.Presentation;
using System.Linq.Expressions;
using System.Reflection;

namespace UiPath.Shared.Activities.Design.Services
{
    internal class NamespaceImporter
    {
        private static readonly Dictionary<EditingContext, HashSet<string>> s_importedNamespaces = new Dictionary<EditingContext, HashSet<string>>();
        static Action<string, EditingContext> s_addImport = null;

        internal static void AddImportedNamespace(Type type, EditingContext context)
        {
            // The namespace is cached before the import is tried, so a failed or skipped import is
            // not retried for that context.
            if (!AddToCache(s_importedNamespaces, context, type.Namespace))
                return;

            var addImport = EnsureAddImportMethod();
            try
            {
                // When AddImport was not found the delegate is null and nothing happens; a
                // KeyNotFoundException from the call is ignored.
                addImport?.Invoke(type.Namespace, context);
            }
            catch (KeyNotFoundException)
            { }
        }

        private static Action<string, EditingContext> EnsureAddImportMethod()
        {
            if (s_addImport == null)
            {
                var assembly = typeof(System.Activities.Presentation.View.DesignerView).Assembly;
                var method = assembly.GetType("System.Activities.Presentation.View.ImportDesigner")
                            .GetMethod("AddImport", BindingFlags.Public | BindingFlags.Static);

                if (method == null)
                {
                    return null;
                }

                var namespaceValue = Expression.Parameter(typeof(string));
                var ownerEditingContext = Expression.Parameter(typeof(EditingContext));
                var expression = Expression.Call(method, namespaceValue, ownerEditingContext);
                // Compiling once yields a plain delegate, so later imports avoid reflective
                // invocation.
                s_addImport = Expression.Lambda<Action<string, EditingContext>>(expression, namespaceValue, ownerEditingContext).Compile();
            }

            return s_addImport;
        }

        private static bool AddToCache<TValue>(IDictionary<EditingContext, HashSet<TValue>> cache, EditingContext context, TValue value)
        {
            // The Disposing handler is attached only when a context is first seen, so each context
            // registers one handler.
            if (!cache.TryGetValue(context, out var namespaceSet))
            {
                // this is not pretty, but there is no other notification that our session for a specific
                // editingContext is ending. It's important not to hold any strong referecens after the session ends, to enable GC
                context.Disposing += delegate { cache.Remove(context); };
            }

            namespaceSet = namespaceSet ?? new HashSet<TValue>();

            if (namespaceSet.Contains(value))
            {
                return false;
            }

            namespaceSet.Add(value);
            // Registers a newly created set; for an existing set it stores the same reference
            // again.
            cache[context] = namespaceSet;
            return true;
        }

    }
}
