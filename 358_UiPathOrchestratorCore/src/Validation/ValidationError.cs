/*
 * Holds one validation message with an optional property name. Both are set in the constructor and
 * read-only afterwards.
 */
namespace UiPath.Orchestrator.Core.Validation
{
    public class ValidationError
    {
        public ValidationError(string errorMessage)
            : this(errorMessage, propertyName: null)
        {
        }

        public ValidationError(string errorMessage, string propertyName)
        {
            ErrorMessage = errorMessage;
            PropertyName = propertyName;
        }

        public string ErrorMessage { get; }

        public string PropertyName { get; }

        /// <summary>
        /// A null or empty property name gives the bare message. Otherwise the name is prefixed
        /// with a colon, so Name and required give Name:required.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(PropertyName))
            {
                return ErrorMessage;
            }

            return PropertyName + ":" + ErrorMessage;
        }
    }
}
