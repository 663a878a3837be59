/*
 * Distinguishes application from business exceptions; ApplicationException is explicitly 0, the
 * default.
 */
namespace UiPath.Core.Model.Queues.Enums
{
    public enum ProcessingExceptionType
    {
        ApplicationException = 0,
        BusinessException
    }
}
