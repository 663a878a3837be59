/*
 * Prints a verb's help block to the console from two kinds of attribute on its options class.
 * First comes the single usage pattern. Then come the example strings from all
 * VerbUsageLocalExample attributes, flattened into one list. Each printed line is prefixed with
 * "uipcli" and the group name.
 */
using CommandLine;
using System;
using System.Reflection;
using UiPath.CommandLine.Core.Attributes;

namespace UiPath.CommandLine.Core.Arguments
{
    public static class VerbSamplesText
    {
        public static void Display(Type verbType, string groupName = null)
        {
            string verbName = verbType.GetCustomAttribute<VerbAttribute>()?.Name;

            // Display usage pattern
            var usagePattern = verbType.GetCustomAttribute<VerbUsagePatternAttribute>();
            if (usagePattern != null)
            {
                // A null groupName becomes empty, which leaves a double space. With groupName
                // "test" the line reads "uipcli test parallel <orchestrator_url> ...".
                Console.WriteLine($"  Usage:\r\n    uipcli {groupName ?? string.Empty} {usagePattern.UsagePattern}");
            }

            var usageExamples = verbType.GetCustomAttributes<VerbUsageLocalExampleAttribute>().SelectMany(a => a.UsageExamples).ToArray();
            if (usageExamples.Length > 0)
            {
                Console.WriteLine("");
                Console.WriteLine("");
                Console.WriteLine("  Minimal command examples:");
                foreach (var examples in usageExamples)
                {
                    Console.WriteLine("");
                    Console.WriteLine($@"    uipcli {groupName ?? string.Empty} {examples}");
                }
            }
            Console.WriteLine("");

        }
    }
}
