using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Components
{
    /// <summary>
    /// Stands in, in the designer, for an activity whose type could not be loaded (its package is
    /// missing); the generic form for one that gives a result. It is never offered in the toolbox
    /// and has no implementation of its own.
    /// </summary>
    public class UnresolvedActivity : Activity
    {
    }

    /// <inheritdoc cref="UnresolvedActivity"/>
    public class UnresolvedActivity<TResult> : Activity<TResult>
    {
    }
}
