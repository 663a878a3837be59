/*
 * Collects validation errors in a list, and the result is valid exactly when that list is empty.
 * Static From helpers wrap strings, exceptions or single errors. Add and AddError append to an
 * existing result, and Join merges two results into a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Orchestrator.Core.Validation
{
    public class ValidationResult
    {
        private readonly List<ValidationError> _errors = new List<ValidationError>();

        public ValidationResult()
        {
        }

        public ValidationResult(IEnumerable<ValidationError> errors)
        {
            // Replaces the field initializer's list with a copy of the given errors; a null
            // sequence throws.
            _errors = errors.ToList();
        }

        /// <summary>
        /// Each access returns a new empty result, so adding errors to it never affects other
        /// callers.
        /// </summary>
        public static ValidationResult Success => new ValidationResult();

        public IEnumerable<ValidationError> Errors => _errors;

        public bool IsValid => !_errors.Any();

        public static ValidationResult From(IEnumerable<string> errors)
        {
            return new ValidationResult(errors.Select(x => new ValidationError(x)));
        }

        public static ValidationResult From(ValidationError error)
        {
            return new ValidationResult(new[] { error });
        }

        public static ValidationResult From(Exception exception)
        {
            return From(new ValidationError(exception.Message));
        }

        public static ValidationResult From(string error)
        {
            return From(new ValidationError(error));
        }

        public void Add(ValidationError error)
        {
            _errors.Add(error);
        }

        public void AddError(Exception exception)
        {
            Add(new ValidationError(exception.Message));
        }

        public void AddError(string error)
        {
            Add(new ValidationError(error));
        }

        /// <summary>
        /// string.Format fills the placeholders, so "{0} is missing" with Name gives "Name is
        /// missing". A malformed format string throws.
        /// </summary>
        public void AddError(string error, params object[] args)
        {
            Add(new ValidationError(string.Format(error, args)));
        }

        /// <summary>
        /// Union drops duplicates only by reference, since ValidationError does not override
        /// equality. Neither input result is changed.
        /// </summary>
        public ValidationResult Join(ValidationResult other)
        {
            return new ValidationResult(Errors.Union(other.Errors));
        }
    }
}
