/*
 * Names the two global hot keys: stop, and pause or resume.
 */
namespace UiPath.Agent
{
    public enum GlobalHotKeyNames
    {
        StopGlobalHotKey,
        PauseResumeGlobalHotKey,
    }
}
