using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;

namespace UiPath.Workflow.Operations.Handling
{
    /// <summary>
    /// The operations on a workflow's text expressions: the namespaces and assembly references that
    /// its expressions see, in an activity's scope or set for a workflow's implementation.
    /// </summary>
    public interface ITextExpressionClassMethods
    {
        IList<string> GetNamespacesInScope(Activity activity);

        IList<AssemblyReference> GetReferencesInScope(Activity activity);

        void SetNamespacesForImplementation(object target, IList<string> namespaces);

        void SetReferencesForImplementation(object target, IList<AssemblyReference> references);

        IList<string> GetNamespacesForImplementation(object target);

        IList<AssemblyReference> GetReferencesForImplementation(object target);
    }
}
