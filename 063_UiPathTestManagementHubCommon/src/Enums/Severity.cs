/*
 * Severity levels: Sev0 to Sev4 are 0 to 4, named levels start at 5. Numbers jump from 11 to 20,
 * so they are not contiguous; stored numbers depend on each value staying as written.
 */
namespace UiPath.TestManagementHub.Common.Enums;

public enum Severity
{
    Sev0 = 0,
    Sev1 = 1,
    Sev2 = 2,
    Sev3 = 3,
    Sev4 = 4,

    /// <summary>
    /// Named severities that endpoints give; telemetry records the name.
    /// </summary>
    Important = 5,
    Subpar = 6,
    Failure = 7,
    Informative = 8,
    Error = 9,
    Warning = 10,
    INF = 11,
    Debug = 20,
    None = 21,
    Documentation = 22,
    Critical = 23,
    High = 24,
    LowCritical = 25,
    Low = 26,
    Info = 27,
    Verbose = 28,
    Log = 29,
    Silent = 30,
    Labs = 31,
    Egale = 32,
    ReadEvents_Unfiltered = 33,
    WriteEvents_Unfiltered = 34,
    Trace = 35,
    Basic = 36,
    Response = 37
}
