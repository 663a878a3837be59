/*
 * Direction of a code argument: input, output, or both (0 to 2).
 */
namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

public enum CodeArgumentDirection
{
    In = 0,
    Out = 1,
    InOut = 2,
}
