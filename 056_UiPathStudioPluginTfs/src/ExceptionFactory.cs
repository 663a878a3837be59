/*
 * Turns Team Foundation errors into exceptions that the Studio host shows to the user.
 * GetRecognizedExceptionMessage maps a known error type to readable text.
 * WrapAndThrowRecognizedException throws a displayable exception only when such text exists.
 * GetItemExistsFailure picks an item-exists failure out of a TfsOperationException.
 */
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.VersionControl.Client;
using System;
using System.Linq;
using UiPath.Studio.Plugin.Tfs.LocalizationResources;
using UiPath.Studio.Plugin.Tfs.Session;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Tfs
{
    public static class ExceptionFactory
    {
        #region Public Methods

        public static Exception CreateDisplayableException(string message, Exception exception = null)
        {
            // When message is null, the inner exception's message is used instead; if both are
            // null, a null message is passed on.
            var ex = new Studio.Contracts.RecoverableException(message ?? exception?.Message, Resources.TFS, exception);
            ex.SetShouldDisplayMessage(true);
            return ex;
        }

        /// <summary>
        /// Returns a user friendly message for recognized exceptions, or null otherwise.
        /// Recognized exceptions are:
        /// TeamFoundationServiceUnavailableException
        /// </summary>
        public static string GetRecognizedExceptionMessage(Exception exception)
        {
            if (exception is TeamFoundationServiceUnavailableException tfsUnavailableEx)
            {
                // The service's own message is appended in parentheses on a new line after the
                // localized text.
                return string.Format(Resources.TfsServiceUnavailableError + Environment.NewLine + "(" + tfsUnavailableEx.Message + ")", tfsUnavailableEx);
            }

            return null;
        }

        public static void WrapAndThrowRecognizedException(Exception exception)
        {
            var message = GetRecognizedExceptionMessage(exception);
            // Unrecognized exceptions are not thrown here; the method returns and the caller keeps
            // handling the original exception.
            if (!string.IsNullOrEmpty(message))
                throw CreateDisplayableException(message, exception);
        }

        public static Failure GetItemExistsFailure(Exception ex)
        {
            // Returns the first failure with code "ItemExistsException". Any other exception type,
            // or a failure list without that code, gives null.
            if (ex is TfsOperationException tex &&
                tex.Failures.FirstOrDefault(fail => fail.Code == "ItemExistsException") is Failure itemExistsFailure)
                return itemExistsFailure;

            return null;
        }

        #endregion
    }
}
