/*
 * Holds one usage-pattern string for a verb class. Only one instance is allowed per class, and
 * VerbSamplesText.Display prints it after "uipcli".
 */
using System;

namespace UiPath.CommandLine.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class VerbUsagePatternAttribute : Attribute
    {
        public string UsagePattern { get; }

        public VerbUsagePatternAttribute(string usagePattern)
        {
            UsagePattern = usagePattern;
        }
    }
}
