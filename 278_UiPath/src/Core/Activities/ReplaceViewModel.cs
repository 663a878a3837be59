/*
 * Sets the property panel order for a regex replace activity, with Replacement placed between
 * Pattern and RegexOption and Result last.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    internal class ReplaceViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<string> Input { get; set; }
        public DesignInArgument<string> Pattern { get; set; }
        public DesignInArgument<string> Replacement { get; set; }
        public DesignProperty<System.Text.RegularExpressions.RegexOptions> RegexOption { get; set; }
        public DesignOutArgument<string> Result { get; set; }

        public override async ValueTask InitializeAsync(IEnumerable<DisplayPropertyValue> activityProperties = null)
        {
            await base.InitializeAsync(activityProperties);
            // This runs after base initialization so the properties exist; the five properties
            // receive indices 1 to 5, which puts Replacement at 3 and Result at 5.
            var indexOrder = 1;
            Input.OrderIndex = indexOrder++;
            Pattern.OrderIndex = indexOrder++;
            Replacement.OrderIndex = indexOrder++;
            RegexOption.OrderIndex = indexOrder++;
            Result.OrderIndex = indexOrder++;
        }
    }
}
