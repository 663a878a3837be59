using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;

namespace UiPath.Studio.Workflow.Shared.Utilities
{
    /// <summary>
    /// The imports of a workflow's text expressions: the namespaces and assembly references that a
    /// workflow (its activity builder or root activity) declares for its expressions, and those in
    /// scope at an activity.
    /// </summary>
    public static class TextExpressionHelper
    {
        public static IList<string> GetNamespacesForImplementation(this object target)
        {
            return TextExpression.GetNamespacesForImplementation(target);
        }

        public static void SetNamespacesForImplementation(this object target, IList<string> namespaces)
        {
            TextExpression.SetNamespacesForImplementation(target, namespaces);
        }

        public static IList<AssemblyReference> GetReferencesForImplementation(this object target)
        {
            return TextExpression.GetReferencesForImplementation(target);
        }

        public static void SetReferencesForImplementation(this object target, IList<AssemblyReference> references)
        {
            TextExpression.SetReferencesForImplementation(target, references);
        }

        public static IList<string> GetNamespacesInScope(Activity activity)
        {
            return TextExpression.GetNamespacesInScope(activity);
        }

        public static IList<AssemblyReference> GetReferencesInScope(Activity activity)
        {
            return TextExpression.GetReferencesInScope(activity);
        }
    }
}
