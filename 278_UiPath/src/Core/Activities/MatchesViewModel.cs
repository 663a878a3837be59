/*
 * Sets the property panel order for a regex activity that outputs the collection of matches:
 * Input, Pattern, RegexOption, then Result.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class MatchesViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<string> Input { get; set; }
        public DesignInArgument<string> Pattern { get; set; }
        public DesignProperty<System.Text.RegularExpressions.RegexOptions> RegexOption { get; set; }
        public DesignOutArgument<IEnumerable<Match>> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // This runs after base initialization so the properties exist; the counter hands out
            // indices 1 to 4 in the order shown.
            var indexOrder = 1;
            Input.OrderIndex = indexOrder++;
            Pattern.OrderIndex = indexOrder++;
            RegexOption.OrderIndex = indexOrder++;
            Result.OrderIndex = indexOrder++;
        }
    }
}
