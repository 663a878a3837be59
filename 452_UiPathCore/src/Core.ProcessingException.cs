using System;

namespace UiPath.Core
{
    /// <summary>
    /// Holds data such as 'Reason' and 'More' for an exception.
    /// </summary>
    public class ProcessingException
    {
        /// <summary>
        /// Gets or sets more information about the failing reason.
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Gets or sets details about the cause of the failure. Used to populate the item's ErrorMessage field.
        /// </summary>
        public string Details { get; set; }

        /// <summary>
        /// Gets or sets the type of this ProcessingException.
        /// </summary>
        public ProcessingExceptionType Type { get; set; }

        /// <summary>
        /// No more is shown for these two values than their types.
        /// </summary>
        public string AssociatedImageFilePath { get; set; }
        public long Id { get; set; }

        public ProcessingException()
        {

        }
    }
}
