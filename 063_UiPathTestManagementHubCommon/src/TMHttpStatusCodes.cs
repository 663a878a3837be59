/*
 * Non-standard HTTP status 499, a client closing its connection.
 */
namespace UiPath.TestManagementHub.Common;

public static class TMHttpStatusCodes
{
    public const int Status499ClientClosedConnection = 499;
}
