/*
 * Reorders the expression popup menu in two passes. ArrangeItems sorts items by label and lifts
 * items tagged with workbook options or positioned Top above a separator.
 * SeparateAssistantsAndFloatToTop then lifts items whose tag resolves to an assistant on the stack
 * from the business extensions service, and adds another separator after them. Each pass copies
 * its input into a new list, and the second pass works on the first pass's output, so assistant
 * items end up above everything ArrangeItems lifted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class ExpressionMenuProviderOrderingService : IExpressionMenuProviderOrderingService
    {
        private readonly IBusinessExtensionsService _extensionsService;

        public ExpressionMenuProviderOrderingService(IBusinessExtensionsService extensionsService)
        {
            _extensionsService = extensionsService;
        }

        /// <summary>
        /// The order of the two passes matters because each one inserts at index 0, so the later
        /// pass takes the top slots.
        /// </summary>
        public List<NestedMenuItem> ReturnOrderedItems(List<NestedMenuItem> items, IMenuFactoryContext context)
        {
            items = ArrangeItems(items);
            items = SeparateAssistantsAndFloatToTop(items,
                _extensionsService.GetAssistantStack(context.TargetProperty, context.ComputeTargetType()));
            return items;
        }

        /// <summary>
        /// Assistant items are tagged either with the assistant itself or with a
        /// LinkPropertyItemTag wrapping it; any other tag yields null and the item stays where it
        /// is.
        /// </summary>
        private ExpressionAssistant GetAssistantFromTag(object tag)
        {
            if (tag is ExpressionAssistant expressionAssistant)
            {
                return expressionAssistant;
            }
            if (tag is LinkPropertyItemTag propertyItemTag)
            {
                return propertyItemTag.Assistant;
            }
            return null;
        }

        private List<NestedMenuItem> SeparateAssistantsAndFloatToTop(List<NestedMenuItem> items,
            Stack<ExpressionAssistant> assistants)
        {
            var count = 0;
            var newItems = new List<NestedMenuItem>(items);

            // Pops every entry, so the stack passed in is empty afterwards. Each match moves to
            // index 0, so assistants popped later sit above those popped earlier: with X on top of
            // Y, X's items go first, then Y's items are put in front of them.
            while (assistants.Any())
            {
                var popAssistant = assistants.Pop();

                foreach (var item in items)
                {
                    var assistant = GetAssistantFromTag(item.Tag);

                    if (assistant == null || !popAssistant.Equals(assistant))
                    {
                        continue;
                    }

                    newItems.Remove(item);
                    newItems.Insert(0, item);
                    count++;
                }
            }

            if (count > 0)
            {
                // The first count entries are now the moved items, so the separator lands right
                // after them; with no match no separator is added.
                newItems.Insert(count, new NestedMenuItem {IsSeparator = true});
            }

            return newItems;
        }

        private List<NestedMenuItem> ArrangeItems(List<NestedMenuItem> items)
        {
            var count = 0;

            // The loop walks the unsorted input while inserting at 0, so lifted items come out in
            // reverse input order. Input [C(Top), A, W(workspace), D] gives [W, C, A, D] with
            // count 2, then [W, C, separator, A, D].
            var newItems = new List<NestedMenuItem>(items.OrderBy(item => item.Label));
            NestedMenuItem workspaceMenuItem = null;
            foreach (var item in items)
            {
                var needsToFloatToTop = false;
                if (item.Tag is BusinessWorkbookOptions businessWorkbookOptions)
                {
                    if (businessWorkbookOptions.IsWorkspace)
                    {
                        workspaceMenuItem = item;
                    }
                    needsToFloatToTop = true;
                }

                if (item.Position == NestedMenuItemPosition.Top)
                {
                    needsToFloatToTop = true;
                }

                if (!needsToFloatToTop)
                {
                    continue;
                }

                newItems.Remove(item);
                newItems.Insert(0, item);
                count++;
            }

            // The workspace item is forced first even if another lifted item followed it in the
            // input; it was already counted, so the separator index stays right.
            if (workspaceMenuItem != null)
            {
                newItems.Remove(workspaceMenuItem);
                newItems.Insert(0, workspaceMenuItem);
            }

            if (count > 0)
            {
                newItems.Insert(count, new NestedMenuItem {IsSeparator = true});
            }

            return newItems;
        }
    }
}
