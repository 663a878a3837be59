/*
 * Exception whose text is produced on demand from a localizable resource in the current UI
 * culture. Message wraps the translated text with the numeric error code and, when set, Details;
 * UserFriendlyMessage is the translated text alone. Translation falls back from the requested
 * culture to the invariant culture and then to a generic message naming the resource, and each
 * missing translation is logged.
 */
using System;
using System.Globalization;
using System.Text;
using Abp.Logging;
using Abp.UI;
using ServerResources = UiPath.Orchestrator.Resources.Server;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.Exceptions
{
    [Serializable]
    public class LocalizedException : UserFriendlyException
    {
        public LocalizedException(ErrorCode errorCode, LocalizableMessage message)
        {
            Code = errorCode;
            LocalizableMessage = message;
        }

        public LocalizedException(ErrorCode errorCode, LocalizableMessage message, Exception innerException)
            : base((string) null, innerException)
        {
            Code = errorCode;
            LocalizableMessage = message;
        }

        /// <summary>
        /// This is recomputed on every read, so the text follows whatever UI culture is current at
        /// that moment.
        /// </summary>
        public override string Message => GetMessage(CultureInfo.CurrentUICulture);

        public string UserFriendlyMessage => GetUserFriendlyMessage(CultureInfo.CurrentUICulture);

        public string Details { get; set; }

        /// <summary>
        /// Shadows the base integer Code with the ErrorCode enum, storing the enum's integer value.
        /// </summary>
        public new ErrorCode Code
        {
            get { return (ErrorCode)base.Code; }
            set { base.Code = (int)value; }
        }

        protected LocalizableMessage LocalizableMessage { get; set; }

        private string GetMessage(CultureInfo cultureInfo)
        {
            var userFriendlyMessage = GetUserFriendlyMessage(cultureInfo);

#pragma warning disable CA1307 // Add a StringComparison parameter (or equivalent) to make the intent clear
            // With code 42 and the text "Not found", this gives "<ErrorCode label> - 42, <Message
            // label> - 'Not found'", where both labels come from server resources.
            var message = new StringBuilder(string.Format(
                "{0} - {1}, {2} - '{3}'",
                ServerResources.Resource.ErrorCode,
                (int)Code,
                ServerResources.Resource.Message,
                userFriendlyMessage));
#pragma warning restore CA1307 // Add a StringComparison parameter (or equivalent) to make the intent clear

            if (!string.IsNullOrEmpty(Details))
            {
#pragma warning disable CA1307 // Add a StringComparison parameter (or equivalent) to make the intent clear
                message.Append(", " + ServerResources.Resource.Details + " - '" + Details + "'");
#pragma warning restore CA1307 // Add a StringComparison parameter (or equivalent) to make the intent clear
            }

            return message.ToString();
        }

        private string GetUserFriendlyMessage(CultureInfo cultureInfo)
        {
            var message = LocalizableMessage.ToString(cultureInfo);

            // An empty translation falls back to the invariant culture, and the missing
            // translation for the requested culture is logged.
            if (string.IsNullOrEmpty(message))
            {
                message = LocalizableMessage.ToString(CultureInfo.InvariantCulture);
                LogHelper.LogException(new Exception(string.Format(ServerResources.Resource.TranslationNotFound, LocalizableMessage.Resource, cultureInfo.Name)));
            }

            // If the invariant culture also yields nothing, a generic message naming the resource
            // key is used.
            if (string.IsNullOrEmpty(message))
            {
                message = string.Format(ServerResources.Resource.TranslationErrorMessage, LocalizableMessage.Resource);
                LogHelper.LogException(new Exception(string.Format(ServerResources.Resource.TranslationNotFound, LocalizableMessage.Resource, CultureInfo.InvariantCulture.Name)));
            }
            return message;
        }
    }
}
