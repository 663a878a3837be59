/*
 * The form process exits with one of these: success or canceled.
 */
using System;

namespace UiPath.Core.Activities.CustomInputForm {
    [Flags]
    public enum ExitCodes {
        Success = 0,
        Canceled = 1
    }
}
