using System;
using Abp.UI;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class ExceptionMessageExtensions
    {
        /// <summary>
        /// The text a user may read about a failure: a user-friendly exception's own message (the
        /// first one among the inner exceptions), else the innermost exception's message.
        /// </summary>
        public static string GetUserFriendlyMessage(this Exception exception)
        {
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (current is UserFriendlyException)
                {
                    return current.Message;
                }
            }

            return exception?.GetBaseException().Message;
        }
    }
}
