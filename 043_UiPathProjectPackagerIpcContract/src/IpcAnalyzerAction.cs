/*
 * Bit flags that can be combined, so Validate|Analyze equals 3.
 */
using System;

namespace UiPath.ProjectPackager.IpcContracts;

[Flags]
public enum IpcAnalyzerAction : int
{
    Validate = 1 << 0,
    Analyze = 1 << 1,
    Metadata = 1 << 2
}
