/*
 * And or Or for joining conditions; And is the default value.
 */
namespace UiPath.Excel
{
    public enum LogicalOperator
    {
        And,
        Or
    }
}
