/*
 * Sets the property panel order for a regex match-test activity: Input, Pattern, RegexOption, then
 * the boolean Result.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class IsMatchViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<string> Input { get; set; }
        public DesignInArgument<string> Pattern { get; set; }
        public DesignProperty<System.Text.RegularExpressions.RegexOptions> RegexOption { get; set; }
        public DesignOutArgument<bool> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // This runs after base initialization, which the code relies on to have set the four
            // properties; each property receives the next index, from 1 to 4.
            var indexOrder = 1;
            Input.OrderIndex = indexOrder++;
            Pattern.OrderIndex = indexOrder++;
            RegexOption.OrderIndex = indexOrder++;
            Result.OrderIndex = indexOrder++;
        }
    }
}
