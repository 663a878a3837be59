/*
 * Ranks validation severity; an unset Severity defaults to Error, value zero.
 */
namespace FluentValidation.Results;

public enum Severity
{
    Error = 0,
    Warning = 1,
    Info = 2,
}
