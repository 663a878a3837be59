namespace UiPath.Common.Wix
{
    /// <summary>
    /// Values match the Windows Installer UI level numbers and are cast directly.
    /// </summary>
    public enum MsiUiLevel
    {
        // see https://msdn.microsoft.com/en-us/library/aa370564(v=vs.85).aspx

        // just complete the install, don't show progress
        None = 2,

        // simplified UI with just progress with cancel
        Basic = 3,

        // equals basic, used only if costom actions want to show dialogs
        Reduced = 4,

        // full UI
        Full = 5,
    }
}
