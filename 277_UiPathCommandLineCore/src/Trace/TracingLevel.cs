/*
 * Apart from None, each value is a power of two, and the names match the --traceLevel choices.
 */
namespace UiPath.CommandLine.Core.Trace;
public enum TracingLevel
{
    None = 0,
    Critical = 1,
    Error = 2,
    Warning = 4,
    Information = 8,
    Verbose = 16
}
