/*
 * Menu factory for assistants in the Outlook account and generic card categories. It contributes
 * nothing when ShowCard is off and otherwise defers to the assistant base, adding an Outlook icon
 * fallback.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class CardMenuFactory : AssistantMenuFactory
    {
        public const string OutlookAccountAssistantCategory = "Outlook/Account";
        
        public const string GenericCardAssistantCategory = "Generic/Card";

        public CardMenuFactory(IMenuFactoryServices services, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context) :
            base(services, editor, callbacks, context)
        {
        }

        public override IEnumerable<NestedMenuItem> CreateMenuItems()
        {
            if (!Context.Options.ShowCard)
            {
                return Enumerable.Empty<NestedMenuItem>();
            }

            return base.CreateMenuItems();
        }

        /// <summary>
        /// Any icon the base supplies is kept. Otherwise only Outlook account assistants get a
        /// fallback brush, and generic cards or a null assistant yield null.
        /// </summary>
        protected override DrawingBrush GetDefaultIcon(ExpressionAssistant assistant)
        {
            var iconBrush = base.GetDefaultIcon(assistant);
            if (iconBrush != null)
            {
                return iconBrush;
            }

            if (assistant?.Category == OutlookAccountAssistantCategory)
            {
                return Services.IconsService.GetBrushFromKey("OutlookApplicationCardIcon");
            }

            return null;

        }

        /// <summary>
        /// A lazy iterator yielding exactly two categories, Outlook account first.
        /// </summary>
        protected override IEnumerable<string> GetAssistantCategories()
        {
            yield return OutlookAccountAssistantCategory;
            yield return GenericCardAssistantCategory;
        }
    }
}
