/*
 * Adds custom entries to an Actipro SyntaxEditor IntelliPrompt completion session. ApplyTo pulls
 * the trigger text, current line and current word from the session, and asks the menu provider for
 * auto-complete options with context items enabled. It maps each option to a CompletionItem and
 * puts the new items ahead of the session's existing ones. If extraction fails, the session is
 * left untouched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Extensions;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Completion;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor;

/// <summary>
/// This service is an entry point for modifying the results of an AutoComplete session from the Workflows.Business module.
/// </summary>
namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Autocomplete
{
    /// <inheritdoc />
    [SuppressMessage("Major Code Smell", "S1144:Unused private types or members should be removed", Justification = "AutoComplete functionality is currently disabled")]
    public sealed class BusinessAutoCompleteEnhancerService : IAutoCompleteEnhancerService
    {
        private readonly ResourceBrushImageSourceProvider _excelImageSourceProvider;
        private readonly IExpressionMenuProvider _menuProvider;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="factoryServices">the service that provides deps to factories for creating expression enhancer menu items</param>
        /// <param name="menuProvider">the provider that indexes the custom AutoComplete items</param>
        public BusinessAutoCompleteEnhancerService(IMenuFactoryServices factoryServices, IExpressionMenuProvider menuProvider)
        {
            _menuProvider = menuProvider;
            // One image source is created here and shared by every inserted item, so all of them
            // show the same icon.
            _excelImageSourceProvider = new ResourceBrushImageSourceProvider(factoryServices.IconsService, "DefaultExcelIcon");
        }

        /// <inheritdoc />
        public void ApplyTo(ICompletionSession session, ICustomCompletionProvider provider)
        {
            // The session is changed only when all three pieces of completion data could be
            // extracted.
            if (session.TryExtractCompletionData(out var triggerText, out var currentLine, out var currentWord))
            {
                var options = new ExpressionEditorMenuOptions
                {
                    ShowContextItems = true
                };

                try
                {
                    // Each option's Label becomes the displayed text and its Expression the
                    // pre-text. The Select is lazy, so errors from the provider can surface during
                    // InsertRange, which is still inside the try.
                    var items = _menuProvider.GetAutoCompleteOptions(options, provider.Context, triggerText, currentLine, currentWord)
                        .Select(ao => new CompletionItem(ao.Label, null)
                        {
                            AutoCompletePreText = ao.Expression,
                            ImageSourceProvider = _excelImageSourceProvider
                        });

                    // Inserting at index 0 places these items before the completion items the
                    // session already holds.
                    session.Items.InsertRange(0, items);
                }
                catch (Exception e)
                {
                    // Failures are only traced, so autocomplete continues with whatever items the
                    // session has.
                    e.Trace();
                }
            }
        }
    }
}
