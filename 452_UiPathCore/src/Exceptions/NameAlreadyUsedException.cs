/*
 * Business fault whose code is fixed to ErrorCode.NameAlreadyUsed, so callers supply only the
 * message.
 */
using System.Web;

namespace UiPath.Core.Exceptions
{
    public class NameAlreadyUsedException : BusinessFaultException
    {
        public NameAlreadyUsedException(string message) : base(ErrorCode.NameAlreadyUsed, message)
        {
        }
    }
}
