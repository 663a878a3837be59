/*
 * A dictionary keyed by analytics event property, holding string values.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Analytics.Contracts
{
    public class AnalyticsPropertiesDictionary : Dictionary<AnalyticsEventsProperties, string>
    { }
}
