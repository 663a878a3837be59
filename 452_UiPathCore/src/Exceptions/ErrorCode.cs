/*
 * Error codes with fixed numbers from 1000 to 1003, so reordering the members keeps their values.
 */
namespace UiPath.Core.Exceptions
{
    public enum ErrorCode
    {
        InvalidRequest = 1000,
        NameAlreadyUsed = 1001,
        ItemNotFound = 1002,
        ServerConflict = 1003
    }
}
