/*
 * Two values naming the source of a recording: Executor or Mdm.
 */
namespace UiPath.MobileAutomation.Logger
{
    public enum RecordingSource
    {
        Executor,
        Mdm
    }
}
