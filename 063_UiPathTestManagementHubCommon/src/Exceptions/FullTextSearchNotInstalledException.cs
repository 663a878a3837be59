/*
 * Exception with a fixed error code and a fixed message stating that Full-Text Search is not
 * installed on SQL Server.
 */
namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class FullTextSearchNotInstalledException : CustomException
    {
        public FullTextSearchNotInstalledException()
            : base(ApplicationErrorCode.FullTextSearchNotInstalled, "Full-Text Search not installed on Sql Server.")
        {
        }
    }
}
