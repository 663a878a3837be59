/*
 * Declares a factory that builds an ExcelAutoCompleteOption from a target type, an autocomplete
 * type and a context dictionary.
 */
using UiPath.Excel.Activities.Design.Services;

namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    internal interface IHostedToolOptionFactory
    {
        ExcelAutoCompleteOption CreateUserInputToolFor(Type targetType, Type autocompleteType, Dictionary<string, object> context);
    }
}
