/*
 * User-friendly exception logged at Error severity. Its integer code is exposed as the ErrorCode
 * enum and converted both ways through the base Code.
 */
using Abp.UI;

namespace UiPath.Core.Exceptions
{
    public class BusinessFaultException : UserFriendlyException
    {
        public BusinessFaultException(ErrorCode code, string message)
            : base((int)code, message)
        {
            Severity = Abp.Logging.LogSeverity.Error;
        }

        public new ErrorCode Code
        {
            get { return (ErrorCode)base.Code; }
            set { base.Code = (int)value; }
        }
    }
}
