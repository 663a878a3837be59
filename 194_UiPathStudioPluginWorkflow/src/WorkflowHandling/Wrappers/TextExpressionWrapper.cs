/*
 * Instance wrapper that forwards each call unchanged to the static TextExpression methods, so
 * callers depend on the ITextExpressionClassMethods interface instead of static calls. It has no
 * logic of its own and is excluded from code coverage.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Workflow.Operations.Handling;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Wrappers
{
    [ExcludeFromCodeCoverage]
    public class TextExpressionWrapper : ITextExpressionClassMethods
    {
        /// <summary>
        /// The two scope getters read the namespaces and assembly references visible to the given
        /// activity.
        /// </summary>
        public IList<string> GetNamespacesInScope(Activity activity)
        {
            return TextExpression.GetNamespacesInScope(activity);
        }
        
        public IList<AssemblyReference> GetReferencesInScope(Activity activity)
        {
            return TextExpression.GetReferencesInScope(activity);
        }

        /// <summary>
        /// The implementation setters and getters attach namespace and reference lists to an
        /// arbitrary target object and read them back.
        /// </summary>
        public void SetNamespacesForImplementation(object target, IList<string> namespaces)
        {
            TextExpression.SetNamespacesForImplementation(target, namespaces);
        }

        public void SetReferencesForImplementation(object target, IList<AssemblyReference> references)
        {
            TextExpression.SetReferencesForImplementation(target, references);
        }

        public IList<string> GetNamespacesForImplementation(object target)
        {
            return TextExpression.GetNamespacesForImplementation(target);
        }

        public IList<AssemblyReference> GetReferencesForImplementation(object target)
        {
            return TextExpression.GetReferencesForImplementation(target);
        }
    }
}
