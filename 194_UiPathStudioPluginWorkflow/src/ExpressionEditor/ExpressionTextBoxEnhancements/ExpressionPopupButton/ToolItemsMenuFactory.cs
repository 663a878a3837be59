/*
 * Builds the "tools" section of the expression popup menu and opens the matching editor dialog
 * when an item is chosen. CreateMenuItems yields nothing unless ShowTools is set. It then yields
 * items in a fixed order, each gated by its own flag: text composer, condition builder, color
 * picker, the date group and the numeric builder. Each command builds a view model around the
 * current editor and shows it as a dialog through the window factory. The two composers write a
 * confirmed result back through the ExpressionAction callback, while the date, time span, offset
 * and condition editors receive the editor itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.OffsetEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TimeSpanEditor;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ToolItemsMenuFactory : BaseExpressionMenuFactory
    {
        /// <summary>
        /// Used only when the condition builder is opened, to build the parser that turns the
        /// current expression into condition view models.
        /// </summary>
        private readonly IConditionTokenizer _conditionTokenizer;

        public ToolItemsMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context, IConditionTokenizer conditionTokenizer) : base(factoryServices, editor, callbacks, context)
        {
            _conditionTokenizer = conditionTokenizer;
        }
        
        /// <summary>
        /// This is an iterator, so the option flags are read when the menu is enumerated, not when
        /// the factory is constructed.
        /// </summary>
        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (!Context.Options.ShowTools)
            {
                yield break;
            }

            if (Context.Options.ShowTextComposer)
            {
                yield return new NestedMenuItem(KnownUIElements.TextComposerMenuItem)
                {
                    Label = strings.OpenInTextComposer,
                    Command = Services.CommandFactory.CreateCommand(() => OpenTextComposer(Editor, Callbacks.ExpressionAction)),
                    IconBrush = Services.IconsService.GetBrushFromKey("TextComposerIcon")
                };
            }

            if (Context.Options.ShowConditionBuilder)
            {
                yield return new NestedMenuItem(KnownUIElements.ConditionBuilderMenuItem)
                {
                    Label = strings.OpenInConditionBuilder,
                    Command = Services.CommandFactory.CreateCommand(() => OpenConditionBuilder(Editor)),
                    IconBrush = Services.IconsService.GetBrushFromKey("ConditionBuilder")
                };
            }

            if (Context.Options.ShowColorPicker)
            {
                yield return new NestedMenuItem()
                {
                    Label = strings.OpenInColorPicker,
                    Command = Services.CommandFactory.CreateCommand(() => { }),
                    IconBrush = Services.IconsService.GetBrushFromKey("ColorPickerIcon")
                };
            }

            // The date, time span and offset pickers are merged into one entry, or a group of
            // entries, by TryGetDateMenuItem.
            if (TryGetDateMenuItem(Context.Options, out var dateMenuItem))
            {
                yield return dateMenuItem;
            }

            if (Context.Options.ShowNumericEditor)
            {
                yield return new NestedMenuItem(KnownUIElements.NumericEditorMenuItem)
                {
                    Label = strings.OpenInCalculationBuilder,
                    Command = Services.CommandFactory.CreateCommand(() => OpenNumericFormulaBuilder(Editor, Callbacks.ExpressionAction)),
                    IconBrush = Services.IconsService.GetBrushFromKey("NumberPickerIcon")
                };
            }
        }

        public override IEnumerable<AutoCompleteOption> CreateAutoCompleteOptions(string variableName, string memberName, string memberArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        /// <summary>
        /// Collects the picker items enabled by the options, in the order date-time, time span,
        /// offset, and decides how to present them. It returns false only when no picker is
        /// enabled.
        /// </summary>
        private bool TryGetDateMenuItem(ExpressionEditorMenuOptions options, out NestedMenuItem dateMenuItem)
        {
            var submenuItems = new List<NestedMenuItem>();
            if (options.ShowDateTimePicker)
            {
                submenuItems.Add(new NestedMenuItem(KnownUIElements.DateTimeEditorMenuItem)
                {
                    Label = strings.OpenInDateTimePicker,
                    Command = Services.CommandFactory.CreateCommand(() => OpenDateTimeEditor(Editor)),
                    IconBrush = Services.IconsService.GetBrushFromKey("DateTimePickerIcon")
                });
            }
            
            if (options.ShowTimeSpanPicker)
            {
                submenuItems.Add(new NestedMenuItem(KnownUIElements.TimeSpanEditorMenuItem)
                {
                    Label = strings.OpenInTimeSpanPicker,
                    Command = Services.CommandFactory.CreateCommand(() => OpenTimeSpanEditor(Editor)),
                    IconBrush = Services.IconsService.GetBrushFromKey("NumberPickerIcon")
                });
            }
            
            if (options.ShowOffSetPicker)
            {
                submenuItems.Add(new NestedMenuItem(KnownUIElements.OffSetEditorMenuItem)
                {
                    Label = strings.OpenInOffSetPicker,
                    Command = Services.CommandFactory.CreateCommand(() => OpenOffSetEditor(Editor)),
                    IconBrush = Services.IconsService.GetBrushFromKey("OffSetPickerIcon")
                });
            }

            // Example: with only ShowDateTimePicker on, the one item is returned as a top-level
            // entry. With date-time and offset on, both items become children of a "date options"
            // parent that has no command of its own.
            switch (submenuItems.Count)
            {
                case 0:
                    dateMenuItem = null;
                    return false;
                case 1:
                    dateMenuItem = submenuItems.First();
                    break;
                default:
                    dateMenuItem = new NestedMenuItem(KnownUIElements.DateOptionsEditorMenuItem)
                    {
                        Label = strings.DateOptionsMenu,
                        IconBrush = Services.IconsService.GetBrushFromKey("DateTimeOptionsIcon"),
                        Children = submenuItems
                    };
                    break;
            }

            return true;
        }

        /// <summary>
        /// The view model is built around the editor, so the picker works on the editor's
        /// expression directly rather than through a callback.
        /// </summary>
        private void OpenDateTimeEditor(IExpressionEditorWrapper editor)
        {
            var viewModel = new DateTimeEditorViewModel(editor, Services.ExpressionService);
            ShowEditorWindow<DateTimeEditorWindow>(viewModel);
        }
        
        private void OpenTimeSpanEditor(IExpressionEditorWrapper editor)
        {
            var viewModel = new TimeSpanEditorViewModel(editor, Services.ExpressionService);
            ShowEditorWindow<TimeSpanEditorWindow>(viewModel);
        }
        
        private void OpenOffSetEditor(IExpressionEditorWrapper editor)
        {
            var viewModel = new OffsetEditorViewModel(editor, Services.ExpressionService);
            ShowEditorWindow<OffsetEditorWindow>(viewModel);
        }

        private void OpenConditionBuilder(IExpressionEditorWrapper editor)
        {
            // A new condition-builder pipeline is built each time the builder opens. The view
            // model factory and the parser share the same editor and options, so parsed conditions
            // become view models tied to this editor.
            var conditionBuilderOptions = new ConditionBuilderPopupButtonOptions();
            var conditionViewModelFactory = new ConditionViewModelFactory(editor, conditionBuilderOptions);
            var conditionParserService = new ConditionParserService(_conditionTokenizer, conditionViewModelFactory);
            var conditionBuilderViewModel = new ConditionBuilderViewModel(editor, conditionViewModelFactory, conditionParserService, Services.CommandFactory);

            // An expression that cannot be parsed into conditions is not shown in the builder. The
            // advanced editor opens instead, so the user can still edit the raw text.
            if (conditionBuilderViewModel.InitialExpressionIsParsable)
            {
                ShowEditorWindow<ConditionBuilderWindow>(conditionBuilderViewModel);
            }
            else
            {
                editor.OpenAdvancedEditor();
            }
        }

        /// <summary>
        /// Reuses the text composer window, but with a calculation composer view model and the
        /// numeric formula parser in place of the text parser.
        /// </summary>
        private void OpenNumericFormulaBuilder(IExpressionEditorWrapper editor, Action<string, Type, ExpressionActionType> setValueCallback)
        {
            var options = new CalculationComposerPopupButtonOptions(Services.WorkbookService);
            var popupButtonViewModel = new CalculationComposerPopupButtonViewModel((IExpressionMenuProvider)Services, options, editor);
            var textComposerViewModel = new CalculationComposer.CalculationComposerViewModel(editor, popupButtonViewModel, Services.NumericFormulaExpressionParser, Services.ExpressionService);

            // The result is read from the view model after the window call returns. Only a
            // confirmed session writes back, as a string-typed expression interpreted according to
            // InterpretAs.
            ShowEditorWindow<TextComposer.TextComposerWindow>(textComposerViewModel);

            if (textComposerViewModel.IsConfirmed)
            {
                setValueCallback(textComposerViewModel.ResultingStringExpression, typeof(string), textComposerViewModel.InterpretAs);
            }
        }

        /// <summary>
        /// Follows the same flow as the numeric builder, but uses the text composer options, view
        /// model and parser.
        /// </summary>
        private void OpenTextComposer(IExpressionEditorWrapper editor, Action<string, Type, ExpressionActionType> setValueCallback)
        {
            var options = new TextComposerPopupButtonOptions(Services.WorkbookService);
            var popupButtonViewModel = new TextComposerPopupButtonViewModel((IExpressionMenuProvider)Services, options, editor);
            var textComposerViewModel = new TextComposer.TextComposerViewModel(editor, popupButtonViewModel, Services.TextComposerExpressionParser, Services.ExpressionService);

            ShowEditorWindow<TextComposer.TextComposerWindow>(textComposerViewModel);

            if (textComposerViewModel.IsConfirmed)
            {
                setValueCallback(textComposerViewModel.ResultingStringExpression, typeof(string), textComposerViewModel.InterpretAs);
            }
        }

        /// <summary>
        /// The new() constraint lets the window factory create the window type itself. All tool
        /// dialogs go through this one helper, so they share the same window factory.
        /// </summary>
        private void ShowEditorWindow<T>(Editors.BaseExpressionToolWindowViewModel viewModel)
            where T : Editors.ExpressionToolWindow, new()
        {
            Services.WindowFactory.ShowDialog<T>(viewModel);
        }
    }
}
