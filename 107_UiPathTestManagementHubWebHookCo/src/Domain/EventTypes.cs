/*
 * Bit flags for event categories; All is Defect | Execution, which is 3.
 */
using System;

namespace UiPath.TestManagementHub.WebHook.Connector.Domain;

[Flags]
public enum EventTypes
{
    None = 0,
    Defect = 1 << 0,
    Execution = 1 << 1,
    All = Defect | Execution
}
