/*
 * Adds context-specific entries to the top of an editor completion list. It does this only when
 * the session yields a selected file, sheet and cell reference. The entries come from the
 * expression menu provider. Each becomes a completion item that shows the option's label, inserts
 * the option's expression, and carries one icon shared by all items. A failure while producing the
 * entries is traced and leaves the session's other items in place.
 */
using System;
using System.Linq;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Extensions;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Autocomplete
{
    public class BusinessAutoCompleteEnhancerService : IAutoCompleteEnhancerService
    {
        /// <summary>
        /// Created once in the constructor and reused for every inserted item.
        /// </summary>
        private readonly ResourceBrushImageSourceProvider _excelImageSourceProvider;
        private readonly IExpressionMenuProvider _menuProvider;

        public BusinessAutoCompleteEnhancerService(IMenuFactoryServices factoryServices, IExpressionMenuProvider menuProvider)
        {
            _menuProvider = menuProvider;

            _excelImageSourceProvider = new ResourceBrushImageSourceProvider(factoryServices.IconsService, "DefaultExcelIcon");
        }

        public void ApplyTo(ICompletionSession session, ICustomCompletionProvider provider)
        {
            // If any of the three values cannot be extracted, the method returns without touching
            // the session.
            if (CompletionSessionHelper.TryExtractCompletionData(session, out var selectedFile, out var selectedSheet, out var inputCellReference))
            {
                var options = new ExpressionEditorMenuOptions
                {
                    ShowContextItems = true
                };
                try
                {
                    // The Select is lazy, so the provider's options are only turned into items
                    // while InsertRange enumerates them. That still happens inside the try block.
                    // The label is what the list shows, and the expression is what completion
                    // inserts.
                    var completionItems = _menuProvider.GetAutoCompleteOptions(options, provider.Context, selectedFile, selectedSheet, inputCellReference).Select(ao => new CompletionItem(ao.Label, null)
                    {
                        AutoCompletePreText = ao.Expression,
                        ImageSourceProvider = _excelImageSourceProvider
                    });

                    // Inserting at index 0 places these entries ahead of the session's existing
                    // items.
                    session.Items.InsertRange(0, completionItems);
                }
                catch (Exception ex)
                {
                    // Swallowing the exception after tracing it lets the completion list still
                    // open with its other items.
                    ex.Trace();
                }
            }
        }
    }
}
