/*
 * Abstraction for reading a typed option value by its key name.
 */
namespace UiPath.Excel.Activities
{
    internal interface IOptionGetter
    {
        T GetOption<T>(string keyName);
    }
}
