/*
 * Scope of execution settings, global or per robot; Global is the default value.
 */
namespace UiPath.Core.Settings
{
    public enum ExecutionSettingsConfigScope
    {
        Global,
        Robot
    }
}
