/*
 * Orders toolbox tree items so that categories always come before every other item, and within
 * each group items rank by ascending Order, then by name. Activities sharing a display name fall
 * back to their class name, so same-named activities still get a definite order.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// Order by or name or class name
    /// </summary>
    internal sealed class ToolboxItemComparer : Comparer<ToolboxItemModel>
    {
        /// <inheritdoc />
        public override Int32 Compare(ToolboxItemModel x, ToolboxItemModel y)
        {
            bool isCategoryX = x is CategoryModel,
                 isCategoryY = y is CategoryModel;

            if (isCategoryX && isCategoryY)
            {
                return Compare(x, y, String.Compare(x.Name, y.Name));
            }
            else if (isCategoryX)
            {
                return -1;
            }
            else if (isCategoryY)
            {
                return 1;
            }

            // Two activities both named, for example, Click with equal Order are told apart by
            // ClassName; any other pair with equal Order compares by Name alone.
            if (x is ActivityModel xMolden && y is ActivityModel yModel && xMolden.Name == yModel.Name)
            {
                return Compare(x, y, String.Compare(xMolden.ClassName, yModel.ClassName));
            }
            // String.Compare is culture-sensitive, and a null name sorts before any non-null one.
            return Compare(x, y, String.Compare(x.Name, y.Name));
        }

        /// <summary>
        /// Order wins over the supplied tie-breaker: Order 1 against Order 2 gives -1 whatever the
        /// names, and only equal Orders return the name-based result.
        /// </summary>
        private static Int32 Compare(ToolboxItemModel first, ToolboxItemModel second, Int32 valueForEqualOrder)
        {
            if (first.Order == second.Order)
            {
                return valueForEqualOrder;
            }
            if (first.Order > second.Order)
            {
                return 1;
            }
            return -1;
        }
    }
}
