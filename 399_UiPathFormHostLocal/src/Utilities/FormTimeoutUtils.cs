/*
 * Process-wide static flag, false at start, that any code may read or set.
 */
using UiPath.Form.ActivityLibrary.Contracts;

namespace UiPath.Form.Host.Local.Utilities
{
    public static class FormTimeoutUtils
    {
        public static bool IsFormTimeElapsed { get; set; } = false;
    }
}
