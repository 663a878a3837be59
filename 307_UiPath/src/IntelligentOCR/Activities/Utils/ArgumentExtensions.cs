/*
 * Argument helpers that either turn a missing activity input into an ArgumentException with a
 * formatted message, or replace a missing extraction result with an empty one.
 */
using System;
using System.Activities;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal static class ArgumentExtensions
    {
        /// <summary>
        /// Rejects only null; an empty string or a default value type passes through unchanged.
        /// </summary>
        internal static T Get<T>(this InArgument<T> argument, ActivityContext context, string errorMessage, params object[] errorMessageArgs) 
        {
            var value = argument.Get(context);
            if (value is null)
            {
                throw new ArgumentException(string.Format(errorMessage, errorMessageArgs));
            }
            
            return value;
        }
        
        /// <summary>
        /// Rejects both null and empty strings, but a whitespace-only path passes.
        /// </summary>
        internal static string GetPath(this InArgument<string> argument, CodeActivityContext context, string errorMessage, params object[] errorMessageArgs) 
        {
            var value = argument.Get(context);
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException(string.Format(errorMessage, errorMessageArgs));
            }
            
            return value;
        }

        /// <summary>
        /// A null input becomes a new result carrying the given document id, no results document
        /// and version 0, so callers always receive an object to work with.
        /// </summary>
        internal static ExtractionResult GetValueOrEmpty(this InArgument<ExtractionResult> argument, string documentId, AsyncCodeActivityContext context)
        {
            var value = argument.Get(context);
            if (value is null)
            {
                value = new ExtractionResult
                {
                    DocumentId = documentId, 
                    ResultsDocument = null,
                    ResultsVersion = 0
                };
            }

            return value;
        }
    }
}
