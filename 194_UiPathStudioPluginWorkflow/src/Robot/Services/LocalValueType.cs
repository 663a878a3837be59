/*
 * Kind of a local value: variable, property or argument.
 */
namespace UiPath.Studio.Plugin.Workflow.Robot.Services
{
    internal enum LocalValueType
    {
        Variable,
        Property,
        Argument
    }
}
