using System;

namespace UiPath.CommandLine
{
    /// <summary>
    /// The one-line syntax of a verb, shown in its help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VerbUsagePatternAttribute : Attribute
    {
        public VerbUsagePatternAttribute(string usagePattern)
        {
            UsagePattern = usagePattern;
        }

        public string UsagePattern { get; }
    }
}
