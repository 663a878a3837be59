/*
 * Defines five kinds of activity information, each numbered explicitly from zero to four.
 */
namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

public enum ActivityInfoType
{
    Scope = 0,
    Activity_With_Output = 1,
    Output = 2,
    Variable = 3,
    Custom = 4,
}
