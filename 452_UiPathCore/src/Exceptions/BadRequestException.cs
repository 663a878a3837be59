/*
 * Business fault whose error code is always InvalidRequest; only the message varies.
 */
namespace UiPath.Core.Exceptions
{
    public class BadRequestException: BusinessFaultException
    {
        public BadRequestException(string message)
            : base(ErrorCode.InvalidRequest, message)
        {
        }
    }
}
