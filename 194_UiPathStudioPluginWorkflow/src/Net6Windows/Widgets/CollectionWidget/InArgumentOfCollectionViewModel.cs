/*
 * Edits a collection-typed InArgument as a list of per-item expression editors and writes it back
 * as one collection expression. Initialize reads the current argument's expression text, splits it
 * into item texts with the injected parser and creates one item per text. Save reverses this: it
 * gathers each item's expression text, joins them through the parser and sets the result as an
 * InArgument of the collection type. Each item's SimpleExpressionWidget error event makes the save
 * command re-query, and saving is refused while any such widget has errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Activities;
using System.Activities.Expressions;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Widgets.NetCoreWindows.ViewModels.CollectionDialog;
using UiPath.Studio.Workflow.Shared.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public class InArgumentOfCollectionViewModel : CollectionViewModelBase<ArgumentItemViewModel>
    {
        private readonly ICollectionExpressionParser _collectionExpressionParser;
        private readonly Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> _argumentItemViewModelFactory;

        public delegate InArgumentOfCollectionViewModel Factory(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, ICollectionExpressionParser collectionExpressionParser);

        /// <summary>
        /// Property name read from each item's bound model item to reach the InArgument it holds.
        /// </summary>
        protected static readonly string ArgumentName = "Argument";

        public InArgumentOfCollectionViewModel(Type collectionType, Type defaultItemType, IWidgetViewModel modernPropertyViewModel, ICollectionExpressionParser collectionExpressionParser, Func<IWidgetViewModel, ArgumentPropertyWrapper, ArgumentItemViewModel> argumentItemViewModelFactory) : base(collectionType, defaultItemType, modernPropertyViewModel)
        {
            _collectionExpressionParser = collectionExpressionParser;
            _argumentItemViewModelFactory = argumentItemViewModelFactory;
        }

        public override async Task Initialize()
        {
            // Only a text expression is parsed; any other value, or a non-text expression, leaves
            // the list empty.
            if (await _modernPropertyViewModel.GetValue() is InArgument inArgument && inArgument.Expression is ITextExpression textExpression)
            {
                // The parse result is not checked: with the Visual Basic parser a failed parse
                // still yields an empty token list, so nothing is added.
                _collectionExpressionParser.TryParse(textExpression.ExpressionText, out var tokens);
                foreach (var token in tokens)
                {
                    // Items are awaited one by one, so they are added in token order.
                    await AddItem(token);
                }
            }
        }

        public override bool IsExpression => true;

        public override bool IsTypeBrowserVisible => false;

        /// <summary>
        /// Adds an editor for an InArgument of the default item type; unlike AddItem it sets no
        /// initial expression.
        /// </summary>
        public override void Add()
        {
            var innerArgumentTypeVariant = TypeVariantFactory.CreateTypeVariant(typeof(InArgument<>).MakeGenericType(_defaultItemType));
            var argumentWrapper = new ArgumentPropertyWrapper(innerArgumentTypeVariant);
            var argumentViewModel = _argumentItemViewModelFactory(_modernPropertyViewModel, argumentWrapper);
            SubscribeToErrorStateChanged(argumentViewModel);
            Items.Add(argumentViewModel);
        }

        public override async Task Save()
        {
            // Raising CanExecuteChanged makes the command re-query CanExecuteSave, which now
            // reports false, and the dialog stays open.
            if (!CanSave())
            {
                SaveCommand.RaiseCanExecuteChanged();
                return;
            }

            // Items whose text comes back empty (no InArgument, no type variant or no expression)
            // are dropped, so blank rows never become empty elements.
            var tokens = Items.Select(i => GetExpressionTextFromItem(i)).Where(i => !string.IsNullOrEmpty(i));
            string serializedValue = _collectionExpressionParser.GetCollectionExpression(_collectionType, tokens);
            // The whole collection is stored as one InArgument, e.g. InArgument<string[]> when the
            // collection type is string[].
            var serializedType = typeof(InArgument<>).MakeGenericType(_collectionType);
            await _modernPropertyViewModel.SetExpressionAsync(serializedValue, serializedType, true);
            RaiseRequestClose();
        }

        public override Task<bool> CanExecuteSave() => Task.FromResult(CanSave());

        /// <summary>
        /// Unsubscribing first stops a removed item's widget from still triggering save
        /// re-evaluation.
        /// </summary>
        protected override void RemoveItem(ArgumentItemViewModel collectionItem)
        {
            var widget = GetExpressionWidget(collectionItem);
            if (widget != null)
            {
                widget.HasErrorsChanged -= Widget_HasErrorsChanged;
            }
            Items.Remove(collectionItem);
        }

        private void SubscribeToErrorStateChanged(ArgumentItemViewModel argumentViewModel)
        {
            var widget = GetExpressionWidget(argumentViewModel);
            if (widget != null)
            {
                widget.HasErrorsChanged += Widget_HasErrorsChanged;
            }
        }

        private async Task AddItem(string itemValue = null)
        {
            var innerArgumentTypeVariant = TypeVariantFactory.CreateTypeVariant(typeof(InArgument<>).MakeGenericType(_defaultItemType));
            var argumentWrapper = new ArgumentPropertyWrapper(innerArgumentTypeVariant);
            var argumentViewModel = _argumentItemViewModelFactory(_modernPropertyViewModel, argumentWrapper);

            // The token text becomes the item's expression; a null value becomes an empty
            // expression.
            await argumentViewModel.InnerPropertyViewModel.SetExpressionAsync(itemValue ?? string.Empty, autoSave: true);

            SubscribeToErrorStateChanged(argumentViewModel);
            Items.Add(argumentViewModel);
        }

        private void Widget_HasErrorsChanged(object sender, EventArgs e)
        {
            SaveCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns null when any link in the chain is missing or the widget is of another kind.
        /// </summary>
        private SimpleExpressionWidget GetExpressionWidget(ArgumentItemViewModel argumentViewModel)
        {
            if (argumentViewModel?.InnerPropertyViewModel?.Widget?.Widget is SimpleExpressionWidget widget)
            {
                return widget;
            }
            return null;
        }

        /// <summary>
        /// Only SimpleExpressionWidget errors count, so items with other widgets never block
        /// saving, and an empty list can always be saved.
        /// </summary>
        private bool CanSave()
        {
            foreach (var item in Items)
            {
                if (item.InnerPropertyViewModel?.Widget?.Widget is SimpleExpressionWidget widget && widget.HasErrors)
                {
                    return false;
                }
            }
            return true;
        }

        private string GetExpressionTextFromItem(ArgumentItemViewModel item)
        {
            // An empty string comes back when the bound Argument property is not an InArgument or
            // the item has no type variant to convert with.
            if (item.ModelItemForBinding?.Properties[ArgumentName]?.ComputedValue is not InArgument inArg || item.InnerPropertyViewModel?.TypeVariant == null)
            {
                return string.Empty;
            }
            var expression = inArg.Expression;
            if (expression == null)
            {
                return string.Empty;
            }
            return ArgumentHelper.GetExpressionText(expression, item.InnerPropertyViewModel.TypeVariant) ?? string.Empty;
        }
    }
}
