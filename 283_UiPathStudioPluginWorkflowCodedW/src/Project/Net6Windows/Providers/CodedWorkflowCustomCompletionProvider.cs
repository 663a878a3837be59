/*
 * Moves UiPath service properties, then in-scope variables and parameters, to the top of the C#
 * completion list. When a session opens, the items are sorted first. Service names are then
 * gathered by using Roslyn to parse a base class file under the local install folder. A property
 * counts if its type ends with a known service type or its name starts with a known prefix.
 * Matching items are moved to the front, every filter is switched on, and matching becomes
 * case-insensitive.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Resolution;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers
{
    internal class CodedWorkflowCustomCompletionProvider : CSharpCompletionProvider
    {
        private const string CodedWorkflowBaseClassFileName = "CodedWorkflow.cs";
        /// <summary>
        /// A relative path, .local joined with install, under which the base class file is read.
        /// </summary>
        private readonly string LocalInstallFolderName;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Matched with EndsWith against the property's type text, so a namespace-qualified type
        /// name still matches.
        /// </summary>
        private List<string> KnownTypesToSearch = new List<string>()
        {
            "ISystemService",
            "ITestingService",
            "UiAutomationService",
        };
        /// <summary>
        /// Matched with a case-sensitive StartsWith against property names.
        /// </summary>
        private List<string> KnownNamesToSearch = new List<string>()
        {
            "testing",
            "system",
            "uiAutomation",
            "mobile"
        };

        public ICompletionSession Session { get; private set; }

        public CodedWorkflowCustomCompletionProvider(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            LocalInstallFolderName = _fileSystem.Path.Combine(".local", "install");
        }

        protected override bool OnSessionOpening(ICompletionSession session)
        {
            Session = session;
            if (!session.Filters.Any())
            {
                return false;
            }
            // Sorting first keeps the untouched items sorted, and the moved items keep their
            // sorted order relative to each other.
            session.SortItems();

            var uiPathServices = GetUiPathServiceNames();

            var foundTypeItems = new Queue<ICompletionItem>();
            var knownDependenciesItems = new Queue<ICompletionItem>();
            // Walking from the end stops RemoveAt from shifting the indices not yet visited. A
            // service-name match is checked before the variable or parameter test.
            for (var index = session.Items.Count - 1; index >= 0; index--)
            {
                var item = session.Items[index];
                if (uiPathServices.Contains(item.Text))
                {
                    session.Items.RemoveAt(index);
                    foundTypeItems.Enqueue(item);
                    continue;
                }
                if (item.Tag is IVariableResolverResult || item.Tag is IParameterResolverResult)
                {
                    session.Items.RemoveAt(index);
                    knownDependenciesItems.Enqueue(item);
                    continue;
                }
            }
            // Each dequeued item is inserted at index 0, which undoes the reversed order of the
            // scan. If A, B and C match, the queue holds C, B, A and the inserts give A, B, C.
            // Dependencies go in first, so the service items inserted afterwards end up ahead of
            // them.
            while (knownDependenciesItems.Count > 0)
            {
                session.Items.Insert(0, knownDependenciesItems.Dequeue());
            }
            while (foundTypeItems.Count > 0)
            {
                session.Items.Insert(0, foundTypeItems.Dequeue());
            }

            session.Filters.ForEach(x => x.IsActive = true);

            if (session is CompletionSession completionSession)
            {
                completionSession.MatchOptions = CompletionMatchOptions.IgnoreCase;
                completionSession.CanFilterUnmatchedItems = true;
            }

            return true;
        }

        private HashSet<string> GetUiPathServiceNames()
        {
            // The file is read and parsed again on every session opening.
            var tree = CSharpSyntaxTree.ParseText(_fileSystem.File.ReadAllText(_fileSystem.Path.Combine(LocalInstallFolderName, CodedWorkflowBaseClassFileName)));
            var properties = tree.GetRoot()
                .DescendantNodes()
                .OfType<PropertyDeclarationSyntax>();
            var filterPropertiesByType = properties.Where(p => KnownTypesToSearch.FirstOrDefault(s => p.Type.ToString().EndsWith(s)) != null);
            var filterPropertiesByName = properties.Where(p => KnownNamesToSearch.FirstOrDefault(s => p.Identifier.Text.StartsWith(s)) != null);

            // Taking the union means a property that matches both by type and by name appears only
            // once.
            return filterPropertiesByType.Select(p => p.Identifier.Text).ToHashSet()
                .Union(filterPropertiesByName.Select(p => p.Identifier.Text).ToHashSet())
                .ToHashSet();
        }
    }
}
