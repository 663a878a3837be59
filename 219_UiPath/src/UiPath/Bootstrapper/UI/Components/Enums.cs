/*
 * Dialog kinds and button sets that callers pass when requesting message boxes.
 */
namespace UiPath.Bootstrapper.UI.Components
{
    public enum DialogBoxType
    {
        Info,
        Warning,
        Error
    }

    public enum DialogBoxButtons
    {
        Ok,
        OkLogs,
        OkCancel,
        YesNo
    }
}
