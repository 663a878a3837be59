/*
 * UserFriendlyException subclass whose single constructor passes the message straight to the base.
 */
using Abp.Events.Bus.Exceptions;
using Abp.UI;

namespace UiPath.Core.Exceptions
{
    public class AuthorizationException : UserFriendlyException
    {
        public AuthorizationException(string message) : base(message)
        {
        }
    }
}
