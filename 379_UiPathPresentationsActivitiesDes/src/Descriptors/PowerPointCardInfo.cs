/*
 * Card metadata for IPresentationQuickHandle. The variable name is the scope's Body argument name,
 * and it is null when the activity is not a PowerPointApplicationScope or has no body or argument.
 * The default name is "PowerPoint".
 */
using System.Activities;
using System.Activities.Presentation;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Presentations.Activities.Design.Descriptors
{
    internal class PowerPointCardInfo : BaseCardInfo<IPresentationQuickHandle>
    {
        public override string DefaultVariableName => "PowerPoint";

        public override string GetVariableName(Activity card) => (card as PowerPointApplicationScope)?.Body?.Argument?.Name;

        protected override bool HasArgumentDelegate { get; } = true;
    }
}
