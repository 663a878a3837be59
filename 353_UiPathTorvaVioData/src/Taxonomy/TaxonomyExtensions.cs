using System;
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal static class TaxonomyExtensions
    {
        /// <summary>
        /// Add new document type and necessary groups and categories to the registry
        /// </summary>
        /// <param name="originalTaxonomy">Taxonomy to modify</param>
        /// <param name="documentTypesToAdd">Document type to add</param>
        /// <returns>Updated document taxonomy</returns>
        internal static DocumentTaxonomy AddDocumentTypesToTaxonomy(this DocumentTaxonomy originalTaxonomy, DocumentType[] documentTypesToAdd)
        {
            var taxonomy = originalTaxonomy;

            foreach (var type in documentTypesToAdd)
            {
                var groups = AddGroupsAndCategory(taxonomy.Groups, type.Group, type.Category);
                // Each pass builds on the previous result, so groups added by an earlier type are
                // seen by later ones.
                taxonomy = new DocumentTaxonomy(taxonomy.DocumentTypes.Add(type), groups, taxonomy.SupportedLanguages);
            }
            return taxonomy;
        }

        /// <summary>
        /// Checks if the <paramref name="category"/> belongs to <paramref name="group"/> group, adds it if not.
        /// Adds <paramref name="group"/> group if it doesn't exist.
        /// </summary>
        /// <param name="groups">Array of existing groups.</param>
        /// <param name="group">Expected group.</param>
        /// <param name="category">Expected category.</param>
        /// <returns>Updated array of groups</returns>
        private static ImmutableArray<DocumentGroup> AddGroupsAndCategory(ImmutableArray<DocumentGroup> groups, string group, string category)
        {
            // Group names compare case-insensitively; an existing group keeps its original casing.
            var documentGroup = groups.FirstOrDefault(g => string.Equals(g.Name, group, System.StringComparison.OrdinalIgnoreCase));
            if (documentGroup == null)
            {
                // A type with a null group creates a group named null, which the DocumentGroup
                // check rejects.
                return groups.Add(new DocumentGroup(group, new[] { category }.ToImmutableArray()));
            }

            if (!documentGroup.Categories.Contains(category, System.StringComparer.OrdinalIgnoreCase))
            {
                // Replace uses reference equality, which holds because documentGroup was taken
                // from this same array.
                return groups.Replace(documentGroup, new DocumentGroup(group, documentGroup.Categories.Add(category)));
            }

            return groups;
        }
    }
}
