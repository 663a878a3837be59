/*
 * Declares one find-or-replace call that picks Find, Replace or ReplaceAll and returns a string.
 */
namespace UiPath.Excel.Contract;

public interface IFindReplaceOperations
{
    string FindOrReplace(FindReplaceOptions option, FindOrReplaceParams parameters);
}
