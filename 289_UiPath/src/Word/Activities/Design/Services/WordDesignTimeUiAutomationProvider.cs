/*
 * Gives Studio the window handle and process id of the Word document behind a Word application
 * scope activity, or an error text instead. GetInfo builds a context from the model item's current
 * value and the shared expander. ExtractDocumentPath resolves the card's file path from that
 * context, and the helper attaches to that document or, when there is no path, to the active one.
 * Every failure, whether thrown or a null document, ends up as an error entry in the returned
 * dictionary; only a null model item throws.
 */
using System;
using System.Collections.Generic;
using System.Activities.Presentation.Model;

using UiPath.Word;
using UiPath.Word.Properties;
using UiPath.Shared.Activities.Design.Business;

using UiPath.Activities.Contracts.Services;
using UiPath.Word.Activities.Design.Business;
using UiPath.Word.Activities.Design.Services.Helpers;

namespace UiPath.Word.Activities.Design.Services
{
    /// <summary>
    /// Word Application Scope UI Automation Provider
    /// </summary>
    public class WordDesignTimeUiAutomationProvider : IDesignTimeUiAutomationProvider
    {
        private readonly IWordDesignTimeHelper _designTimeWordHelper;

        /// <summary>
        /// Default constructor
        /// </summary>
        public WordDesignTimeUiAutomationProvider()
        {
            _designTimeWordHelper = new WordDesignTimeHelper();
        }

        /// <summary>
        /// Constructor with an instance of helper for UI details
        /// </summary>
        internal WordDesignTimeUiAutomationProvider(IWordDesignTimeHelper helper)
        {
            // Lets callers inside the assembly supply their own helper instead of
            // WordDesignTimeHelper.
            _designTimeWordHelper = helper;
        }

        /// <inheritdoc/>
        public Dictionary<string, object> GetInfo(ModelItem modelItem)
        {
            if (modelItem == null)
                throw new ArgumentNullException(nameof(modelItem));

            var info = new Dictionary<string, object>();
            // ExtractDocumentPath reads both of these keys back, so the key names must match the
            // ones it looks up.
            var context = new Dictionary<string, object>()
            {
                { AutoCompleteService.ContextKeys.DataSource, modelItem.GetCurrentValue() },
                { "StringExpanderFunction",  SmartPathsHelper.DesignTimeExpanderFunction }
            };

            try
            {
                IWordDocumentInternal? document;
                if (ExtractDocumentPath(context, out var documentPath))
                {
                    // The info entry is added before attaching, so a failed attach returns both an
                    // info entry and an error entry.
                    info.Add("info", string.Format(UiPath_Word.WordApplicationScope_UiAutomationProvider_WordDocumentInfo, documentPath));
                    document = _designTimeWordHelper.AttachToSpecificDocument(documentPath!);
                }
                else
                {
                    document = _designTimeWordHelper.AttachToAnyDocument();
                }

                if (document != null)
                {
                    document.SetActiveDocument();
                    info.Add("hwnd", document.Hwnd);
                    info.Add("pid", document.Pid);
                }
                else
                {
                    info.Add("error", UiPath_Word.WordApplicationScope_UiAutomationProvider_FailedToAttachToWord);
                }
            }
            catch (Exception e)
            {
                // This also catches the NotSupportedException that ExtractDocumentPath throws for
                // a non-Word data source, and returns its message as the error.
                info.Add("error", e.Message);
            }

            return info;
        }

        private static bool ExtractDocumentPath(IReadOnlyDictionary<string, object> context, out string? path)
        {
            if (context == null || !context.ContainsKey(AutoCompleteService.ContextKeys.DataSource))
                throw new NotSupportedException("Data source key is missing from the autocomplete context");

            // Falls back to the identity function when the context has no expander or holds one of
            // another type.
            Func<string, string> StringExpanderFunction = x => x;
            if (context.TryGetValue("StringExpanderFunction", out var stringExpanderFunc) && stringExpanderFunc is Func<string, string> function)
                StringExpanderFunction = function;

            // A null data source is not an error; it means there is no path, so GetInfo attaches
            // to the active document instead.
            if (context[AutoCompleteService.ContextKeys.DataSource] == null)
            {
                path = null;
                return false;
            }

            if (context[AutoCompleteService.ContextKeys.DataSource] is WordApplicationScope word)
            {
                // If the card's file path cannot be read, or it resolves to null, the method
                // returns false and GetInfo falls back to the active document.
                if (WordCardHelpers.TryGetPropertyValueFromCard(word, word => word.FilePath?.Expression, StringExpanderFunction, out path) &&
                    path != null)
                {
                    return true;
                }
            }
            else
            {
                throw new NotSupportedException($"Invalid context type {context[AutoCompleteService.ContextKeys.DataSource]?.GetType()}");
            }

            return false;
        }
    }
}
