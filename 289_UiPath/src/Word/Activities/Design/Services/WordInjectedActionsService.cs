/*
 * Supplies design-time actions for a Word application scope card: one opens its file, and another
 * opens the containing folder when the host passes a folder-opening callback. GetActions is a lazy
 * iterator, so the context is read only when the result is enumerated. It yields nothing unless
 * the context holds a string expander and a Word card whose file path resolves to a non-null
 * value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using UiPath.Activities.Contracts.Services;

using UiPath.Word.Activities.Design.Business;
using UiPath.Word.Activities.Design.Properties;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities.Design.Services
{
    internal class WordInjectedActionsService : InjectedActionsService
    {
        private const string OpenFileLocationFuncKey = "OpenFileLocationFunc";
        private readonly WordFileService _wordFileService;

        public WordInjectedActionsService()
        {
            _wordFileService = new WordFileService();
        }

        public override IEnumerable<InjectedAction> GetActions(Dictionary<string, object> context)
        {
            if (!context.ContainsKey("StringExpanderFunction") ||
                !context.ContainsKey(AutoCompleteService.ContextKeys.DataSource) ||
                context["StringExpanderFunction"] is not Func<string, string> expander ||
                context[AutoCompleteService.ContextKeys.DataSource] is not WordApplicationScope word)
            {
                yield break;
            }

            // The expander turns the card's file path expression into a concrete path; a failure
            // or a null result means no actions are returned.
            if (!(WordCardHelpers.TryGetPropertyValueFromCard(word,
                  w => w.FilePath?.Expression,
                  expander,
                  out string? path)
                  && path != null))
            {
                yield break;
            }

            // Tasks are created unstarted, so the file opens only when something starts the task.
            yield return new WordInjectedAction(label: UiPath_Word_Activities_Design.WordInjectedActions_OpenFileLabel,
                                                 iconBrushUri: null,
                                                 execute: new Task(() => _wordFileService.OpenWordFile(path)));

            // The location action is optional and needs an Action<string> stored under this key.
            if (context.ContainsKey(OpenFileLocationFuncKey) &&
                context[OpenFileLocationFuncKey] is Action<string> openFileLocation)
            {
                yield return new WordInjectedAction(label: UiPath_Word_Activities_Design.WordInjectedActions_OpenFileLocationLabel,
                                                     iconBrushUri: null,
                                                     execute: new Task(() =>
                                                     {
                                                         // A local path gives its folder, for example
                                                         // C:\Docs\a.docx gives C:\Docs. Any other path
                                                         // raises a WordException when the task runs.
                                                         if (path.IsLocalWordFile())
                                                             openFileLocation(Path.GetDirectoryName(Path.GetFullPath(path))!);
                                                         else
                                                             throw new WordException(UiPath_Word_Activities_Design.Exception_OpenLocationNotSupportedWithUrls);
                                                     }));
            }
        }
    }
}
