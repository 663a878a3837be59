using System;
using System.Linq;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Validation;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Extensions.Validation
{
    public static class ValidationResultExtensions
    {
        /// <summary>
        /// Throws a bad request with the given code and message when the result holds errors; the
        /// errors' texts go with it as the inner exception.
        /// </summary>
        public static void ThrowBadRequestIfInvalid(this ValidationResult result, ErrorCode errorCode, LocalizableMessage message)
        {
            if (result.IsValid)
            {
                return;
            }

            throw new BadRequestException(errorCode, message, new Exception(string.Join(Environment.NewLine, result.Errors.Select(x => x.ToString()))));
        }
    }
}
