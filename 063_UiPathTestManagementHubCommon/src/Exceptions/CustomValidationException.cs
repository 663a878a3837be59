/*
 * Turns a set of FluentValidation failures into one InvalidRequest exception with a fixed message,
 * keeping each failure object in Data.
 */
using System.Collections.Generic;
using FluentValidation.Results;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    public sealed class CustomValidationException : CustomException
    {
        public CustomValidationException(IEnumerable<ValidationFailure> validationFailures)
            : base(
                ApplicationErrorCode.InvalidRequest,
                ErrorCodes.Generic_ResponseError_ValidationException)
        {
            foreach (var validationFailure in validationFailures)
            {
                // Keyed by error message, so when two failures share a message only the last is
                // kept; the indexer overwrites instead of throwing as Add would.
                Data[validationFailure.ErrorMessage] = validationFailure;
            }
        }
    }
}
