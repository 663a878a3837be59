/*
 * Defines a placeholder drop-down entry with no element, shown for a pending query. The query text
 * fills Key, Query and DisplayKey, IsLoading is true and the help text reads "<query>:
 * Loading...".
 */
using UiPath.ClipboardAI.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class LoadingDropDownEntryViewModel : DropDownEntryViewModel
    {
        public LoadingDropDownEntryViewModel(string query, ISchemaMatchingViewModel schemaMatchingViewModel) : base(null, schemaMatchingViewModel)
        {
            Key = query;
            Query = query;
            DisplayKey = query ?? "";
            ErrorMessage = string.Empty;
        }

        public override bool IsLoading => true;

        protected override string GetAutomationHelpText() => $"{DisplayKey}: Loading...";
    }
}
