/*
 * Business fault whose error code is always ItemNotFound.
 */
namespace UiPath.Core.Exceptions
{
    public class NotFoundException : BusinessFaultException
    {
        public NotFoundException(string message)
            : base(ErrorCode.ItemNotFound, message)
        {
        }
    }
}
