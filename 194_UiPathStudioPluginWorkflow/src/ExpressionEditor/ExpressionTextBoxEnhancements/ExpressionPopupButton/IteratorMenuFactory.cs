/*
 * Menu factory for loop-related assistants. It looks up assistants in the generic iterator
 * category and four activity-specific loop categories, and drops those for which
 * CreateAssistantMenuItemWithDirectMatchCheck returns null. It marks each item context as a loop
 * and falls back to category icons when the base class supplies none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class IteratorMenuFactory : LinkPropertyAssistantMenuFactory
    {
        public const string OutlookForEachMailAssistantCategory = "Outlook/ForEach/Mail";
        public const string SystemForEachFileAssistantCategory = "System/ForEach/File";
        public const string RepeatNumberOfTimesMenuFactoryCategory = "System/Repeat/NumberOfTimes";
        public const string ExcelForEachRowAssistantCategory = "Excel/ForEach/Row";

        public const string IteratorAssistantCategory = "Generic/Iterator";

        public IteratorMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context) : base(factoryServices, editor, callbacks, context)
        {
        }

        protected override DrawingBrush GetDefaultIcon(ExpressionAssistant assistant)
        {
            // The base icon wins; otherwise the category picks an icon key, and a null assistant
            // or a category with no case, such as IteratorAssistantCategory, gives null.
            var brush = base.GetDefaultIcon(assistant);
            if (brush != null)
            {
                return brush;
            }
            switch (assistant?.Category)
            {
                case OutlookForEachMailAssistantCategory:
                    return Services.IconsService.GetBrushFromKey("SelectFromOutlookIcon");
                case RepeatNumberOfTimesMenuFactoryCategory:
                    return Services.IconsService.GetBrushFromKey("CurrentIndexIcon");
                case ExcelForEachRowAssistantCategory:
                    return Services.IconsService.GetBrushFromKey("ExcelCardIcon");
                case SystemForEachFileAssistantCategory:
                    return Services.IconsService.GetBrushFromKey("SelectFileIcon");
            }

            return null;
        }

        protected override IEnumerable<string> GetAssistantCategories()
        {
            yield return IteratorAssistantCategory;
            yield return OutlookForEachMailAssistantCategory;
            yield return SystemForEachFileAssistantCategory;
            yield return RepeatNumberOfTimesMenuFactoryCategory;
            yield return ExcelForEachRowAssistantCategory;
        }

        protected override MenuItemContext GetMenuItemContext(NestedMenuItem nestedMenuItem)
        {
            var context = base.GetMenuItemContext(nestedMenuItem);
            // IsLoop is added as true only when Data exists and lacks the key. A null Data makes
            // the ?. check yield null, which is not equal to false, so nothing is added; an
            // existing IsLoop value is kept.
            if (context.Data?.ContainsKey(AutoCompleteService.ContextKeys.IsLoop) == false)
            {
                context.Data.Add(AutoCompleteService.ContextKeys.IsLoop, true);
            }
            return context;
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            // With ShowIterator off, no assistants are looked up. The query is lazy, so assistants
            // are found and items created only when the caller enumerates the result.
            if (!Context.Options.ShowIterator)
            {
                return Enumerable.Empty<NestedMenuItem>();
            }

            return FindAllSuitableAssistantAndCreateItem().Select(CreateAssistantMenuItemWithDirectMatchCheck).Where(mi => mi != null);
        }
    }
}
