/*
 * Holds the outcome of evaluating or assigning an expression at a debugger break: either a value
 * with its type names, or an error message.
 */
using System;
using UiPath.Service.Api.Service.Models;

namespace UiPath.Studio.Plugin.Workflow.Robot.Models
{
    public sealed class ExpressionResult : IEquatable<ExpressionResult>
    {
        public string Value { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// A null or empty error counts as success, so ErrorOrValue then returns Value.
        /// </summary>
        public bool Success => string.IsNullOrEmpty(Error);

        public string ErrorOrValue =>
            Success ? Value : Error;

        public string TypeName { get; set; }

        public string TypeShortName { get; set; }

        /// <summary>
        /// A null description clears the value and both type names but leaves Error untouched.
        /// </summary>
        public void Update(ObjectDescription objectDescription)
        {
            Value = objectDescription?.Value;
            TypeName = objectDescription?.TypeName;
            TypeShortName = objectDescription?.TypeShortName;
        }

        /// <summary>
        /// Compares all four stored strings. A null argument is never equal.
        /// </summary>
        public bool Equals(ExpressionResult other)
        {
            if (other == null)
            {
                return false;
            }

            return Value == other.Value 
                   && Error == other.Error
                   && TypeName == other.TypeName
                   && TypeShortName == other.TypeShortName;
        }
    }
}
