/*
 * Selection choice: All is explicitly zero, and None follows implicitly as one.
 */
namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public enum SelectParam
    {
        All = 0,
        None
    }
}
