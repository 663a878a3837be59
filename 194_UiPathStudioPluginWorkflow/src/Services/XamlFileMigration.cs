using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Edits a workflow file's TextExpression.NamespacesForImplementation and
    /// TextExpression.ReferencesForImplementation lists in place; the file is written only when
    /// something changed.
    /// </summary>
    internal class XamlFileMigration : IXamlFileMigration
    {
        private const string NamespacesElement = "TextExpression.NamespacesForImplementation";
        private const string ReferencesElement = "TextExpression.ReferencesForImplementation";

        public void ApplyMigration(string fileName, XamlMigrationArgs args)
        {
            if (args == null || !File.Exists(fileName))
            {
                return;
            }

            var document = XDocument.Load(fileName, LoadOptions.PreserveWhitespace);
            var root = document.Root;
            if (root == null)
            {
                return;
            }

            var changed = RemoveValues(root, NamespacesElement, args.NamespacesToRemove);
            changed |= RemoveValues(root, ReferencesElement, args.AssemblyReferencesToRemove);
            changed |= AddReferences(root, args.ImportReferenceToAdd);

            if (changed)
            {
                document.Save(fileName);
            }
        }

        private static IEnumerable<XElement> Items(XElement root, string listName) =>
            root.Elements().Where(e => e.Name.LocalName == listName)
                .SelectMany(list => list.Elements())
                .SelectMany(collection => collection.Elements());

        private static bool RemoveValues(XElement root, string listName, IEnumerable<string> values)
        {
            var toRemove = new HashSet<string>(values ?? Enumerable.Empty<string>(), StringComparer.InvariantCultureIgnoreCase);
            var items = Items(root, listName).Where(item => toRemove.Contains(item.Value.Trim())).ToList();
            items.ForEach(item => item.Remove());
            return items.Count > 0;
        }

        private static bool AddReferences(XElement root, IEnumerable<string> references)
        {
            var collection = root.Elements().Where(e => e.Name.LocalName == ReferencesElement)
                .SelectMany(list => list.Elements()).FirstOrDefault();
            if (collection == null)
            {
                return false;
            }

            var existing = new HashSet<string>(collection.Elements().Select(e => e.Value.Trim()), StringComparer.InvariantCultureIgnoreCase);
            var template = collection.Elements().FirstOrDefault();
            var changed = false;
            foreach (var reference in (references ?? Enumerable.Empty<string>()).Where(r => !string.IsNullOrWhiteSpace(r)))
            {
                if (!existing.Add(reference))
                {
                    continue;
                }

                var name = template?.Name ?? root.GetDefaultNamespace() + "AssemblyReference";
                collection.Add(new XElement(name, reference));
                changed = true;
            }

            return changed;
        }
    }
}
