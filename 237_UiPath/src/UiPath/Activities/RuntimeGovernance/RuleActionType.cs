/*
 * Lists the four rule actions, numbered 0 to 3, which LogHelpers maps to trace levels.
 */
namespace UiPath.Activities.RuntimeGovernance
{
    public enum RuleActionType
    {
        Verbose = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }
}
