/*
 * Search backends; None is zero, so an unset value means None.
 */
namespace UiPath.TestManagementHub.Common.Configurations;

public enum SearchProvider
{
    None,

    LuceneNet,

    SqlServer
}
