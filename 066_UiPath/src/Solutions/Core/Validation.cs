/*
 * Builds a FluentValidation failure from property, code and message, leaving the other fields at
 * their defaults.
 */
using FluentValidation.Results;

namespace UiPath.Solutions.Core;

public static class Validation
{
    public static ValidationFailure Failure(string property, string errorCode, string message)
    {
        return new()
        {
            PropertyName = property,
            ErrorCode = errorCode,
            ErrorMessage = message
        };
    }
}
