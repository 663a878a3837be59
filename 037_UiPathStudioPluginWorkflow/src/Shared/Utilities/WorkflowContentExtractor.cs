/*
 * Reads the arguments or assembly references of a workflow XAML file. The fast argument path
 * builds a small XAML document from the root Activity element's attributes plus its x:Members
 * block, loads it as a DynamicActivity and lists its properties as arguments. The full path loads
 * the entire workflow instead. The fast reference path copies the first
 * TextExpression.ReferencesForImplementation element and pulls each AssemblyReference value out
 * with a regular expression. Both fast paths stop scanning at a marker element, so the content
 * after it is not read.
 */
using System;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    public static class WorkflowContentExtractor
    {
        public static IEnumerable<WorkflowArgumentInfo> GetWorkflowArgumentsFast(string file)
        {
            // Null here means the file had no unprefixed Activity root, or the reduced document
            // did not load as a DynamicActivity.
            var fakeWorkflow = CreateActivity(file, ReadArgumentsXmlNode);
            if (fakeWorkflow == null)
            {
                return Enumerable.Empty<WorkflowArgumentInfo>();
            }
            return fakeWorkflow.Properties.EnumerateArguments();
        }

        /// <summary>
        /// Loads the whole workflow to read its arguments; an empty sequence when the file holds no
        /// workflow with arguments.
        /// </summary>
        public static IEnumerable<WorkflowArgumentInfo> GetWorkflowArguments(string file)
        {
            using (var reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                // ToList runs the enumeration while the reader is still open. A root that is not a
                // DynamicActivity gives the empty sequence.
                return (ActivityXamlServices.Load(reader) as System.Activities.DynamicActivity)?.Properties.EnumerateArguments().ToList()
                    ?? Enumerable.Empty<WorkflowArgumentInfo>();
            }
        }

        public static IEnumerable<string> GetWorkflowReferencesFast(string file)
        {
            var references = string.Empty;
            var sb = new StringBuilder();

            using (XmlReader reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                ReadReferencesXmlNode(reader, sb);
                references = sb.ToString();
            }

            if (string.IsNullOrEmpty(references))
            {
                return Enumerable.Empty<string>();
            }

            // The '.' pattern does not match line breaks, so each match is confined to one line.
            // For example, the line '<AssemblyReference>System.Data</AssemblyReference>' yields
            // 'System.Data'.
            return Regex.Matches(references, "<AssemblyReference>(?<reference>.*)</AssemblyReference>")
                    .OfType<Match>().Select(m => m.Groups["reference"].Value).ToList();
        }

        private static System.Activities.DynamicActivity CreateActivity(string file, Action<XmlReader, StringBuilder> filteredRead)
        {
            var xamlContent = XmlReaderExtensions.FilterReadWorkflowXaml(file, filteredRead);
            if (string.IsNullOrEmpty(xamlContent))
            {
                return null;
            }

            return ActivityXamlServices.Load(new StringReader(xamlContent)) as System.Activities.DynamicActivity;
        }

        private static void ReadArgumentsXmlNode(XmlReader reader, StringBuilder sb)
        {
            // Scanning stops at TextExpression.NamespacesForImplementation, so x:Members is found
            // only if it comes before that element.
            reader.FilterReadXmlNode(sb, "x:Members", 
                () => reader.Name == "TextExpression.NamespacesForImplementation");  
        }

        private static void ReadReferencesXmlNode(XmlReader reader, StringBuilder sb)
        {
            var rootNodes = new[]
            {
                "Sequence",
                "Flowchart",
                "StateMachine"
            };

            // Scanning stops at the first Sequence, Flowchart or StateMachine element, so a
            // references block placed after one of them is not found.
            reader.FilterReadXmlNode(sb, "TextExpression.ReferencesForImplementation", 
                () => rootNodes.Contains(reader.Name));   
        }
    }
}
