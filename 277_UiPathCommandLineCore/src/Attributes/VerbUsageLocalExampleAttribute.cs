/*
 * Carries example command lines for a verb class. AllowMultiple lets several instances sit on one
 * class, and VerbSamplesText.Display flattens all of them.
 */
using System;

namespace UiPath.CommandLine.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class VerbUsageLocalExampleAttribute : Attribute
    {
        public string[] UsageExamples { get; }

        public VerbUsageLocalExampleAttribute(params string[] usageExamples)
        {
            UsageExamples = usageExamples;
        }
    }
}
