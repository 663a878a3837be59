/*
 * Wraps the TextExpression accessors for namespaces and assembly references attached to a target.
 * The getters pass straight through, while each setter reads the target's current list, copies the
 * new items into it through WithSameReference and hands that same list back, so code already
 * holding that list sees the new contents.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;

namespace UiPath.Workflow.Operations
{
    public static class TextExpressionHelper
    {
        public static IList<string> GetNamespaces(object target) => TextExpression.GetNamespaces(target);

        public static IList<string> GetNamespacesInScope(Activity target) => TextExpression.GetNamespacesInScope(target);

        public static IList<string> GetNamespacesForImplementation(object target) => TextExpression.GetNamespacesForImplementation(target);

        public static IList<AssemblyReference> GetReferences(object target) => TextExpression.GetReferences(target);

        public static IList<AssemblyReference> GetReferencesInScope(Activity target) => TextExpression.GetReferencesInScope(target);

        public static IList<AssemblyReference> GetReferencesForImplementation(object target) => TextExpression.GetReferencesForImplementation(target);

        public static void SetNamespaces(object target, IList<string> namespaces)
        {
            // The four setters differ only in which getter and setter pair they use.
            TextExpression.SetNamespaces(target, WithSameReference(TextExpression.GetNamespaces(target), namespaces));
        }

        public static void SetNamespacesForImplementation(object target, IList<string> namespaces)
        {
            TextExpression.SetNamespacesForImplementation(target, WithSameReference(TextExpression.GetNamespacesForImplementation(target), namespaces));
        }

        public static void SetReferences(object target, IList<AssemblyReference> assemblies)
        {
            TextExpression.SetReferences(target, WithSameReference(TextExpression.GetReferences(target), assemblies));
        }

        public static void SetReferencesForImplementation(object target, IList<AssemblyReference> assemblies)
        {
            TextExpression.SetReferencesForImplementation(target, WithSameReference(TextExpression.GetReferencesForImplementation(target), assemblies));
        }

        // avoids new instance creation when this nothing is "set"
        private static IList<T> WithSameReference<T>(IList<T> reference, IList<T> values)
        {
            // Reference comparison: if the caller passes back the very list it got from the
            // getter, clearing it would also empty the items being copied, so it is returned
            // untouched.
            if (reference != values)
            {
                // Contents are replaced, not appended. For example, an existing [A, B] given
                // values [C] ends as [C], in the order the values enumerate.
                reference.Clear();
                foreach (var value in values)
                    reference.Add(value);
            }

            return reference;
        }
    }
}
