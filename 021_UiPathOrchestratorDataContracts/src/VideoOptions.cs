/*
 * Defines bit flags for video options that can be combined, so LiveStream | RemoteControl gives 3.
 */
using System;

namespace UiPath.Orchestrator.DataContracts
{
    [Flags]
    public enum VideoOptions
    {
        /// <summary>
        /// Zero means no option is set.
        /// </summary>
        None = 0,
        LiveStream = 1,
        RemoteControl = 2
    }
}
