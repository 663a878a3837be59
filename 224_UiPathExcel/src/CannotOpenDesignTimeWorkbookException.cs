/*
 * Defines the exception raised when the design-time workbook cannot be opened, derived from
 * ExcelException and marked serializable.
 */
using System;

namespace UiPath.Excel
{
    /// <summary>
    /// Exception if the design time workbook cannot be opened
    /// </summary>
    [Serializable]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public class CannotOpenDesignTimeWorkbookException : ExcelException
    {
        public CannotOpenDesignTimeWorkbookException(string message) : base(message)
        {
        }

        /// <summary>
        /// Reuses the inner exception's message as its own, so a null innerException fails with a
        /// NullReferenceException before the base constructor runs.
        /// </summary>
        public CannotOpenDesignTimeWorkbookException(Exception innerException) : base(innerException.Message, innerException)
        {

        }

        public CannotOpenDesignTimeWorkbookException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, which the runtime calls when it rebuilds a [Serializable]
        /// exception.
        /// </summary>
        protected CannotOpenDesignTimeWorkbookException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        { 
        }
    }
}
