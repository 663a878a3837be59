namespace UiPath.Driver.Shared.Logger;

/// <summary>
/// Ordered by verbosity, because Log compares levels numerically with &lt;.
/// </summary>
internal enum LogLevel
{
    Off = 0,
    Error = 1,
    Warning = 2,
    Info = 3,
    Debug = 4,
    Verbose = 5,
}
