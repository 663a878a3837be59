/*
 * A user-friendly exception for validation failures that can carry the individual ValidationError
 * objects behind its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.UI;

namespace UiPath.Orchestrator.Core.Validation
{
    [Serializable]
    public class ValidationException : UserFriendlyException
    {
        public ValidationException()
        {
        }

        public ValidationException(string message)
            : base(message)
        {
        }

        public ValidationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// The message joins each error's ToString with newlines, so errors a and Age:b give two
        /// lines. Only this constructor sets ValidationErrors; the others leave it null.
        /// </summary>
        public ValidationException(ValidationError[] validationErrors)
            : base(string.Join(Environment.NewLine, validationErrors.Select(x => x.ToString())))
        {
            this.ValidationErrors = validationErrors;
        }

        public IReadOnlyCollection<ValidationError> ValidationErrors { get; }
    }
}
