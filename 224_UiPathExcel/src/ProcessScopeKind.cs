/*
 * Tells a global process scope apart from one opened by a scope activity.
 */
namespace UiPath.Excel
{
    internal enum ProcessScopeKind
    {
        Global,
        ProcessScopeActivity
    }
}
