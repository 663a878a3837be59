using System.Activities;

namespace UiPath.Core
{
    /// <summary>
    /// The activity that stands in a workflow for one whose type can't be loaded (its package is missing), so the
    /// workflow still opens; the designer keeps it editable so that it can be removed or replaced.
    /// </summary>
    public sealed class UnknownType : Activity
    {
    }
}
