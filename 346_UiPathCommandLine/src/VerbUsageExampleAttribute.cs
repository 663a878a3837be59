using System;

namespace UiPath.CommandLine
{
    /// <summary>
    /// Sample command lines of a verb, shown in its help.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class VerbUsageExampleAttribute : Attribute
    {
        public VerbUsageExampleAttribute(params string[] usageExamples)
        {
            UsageExamples = usageExamples;
        }

        public string[] UsageExamples { get; }
    }
}
