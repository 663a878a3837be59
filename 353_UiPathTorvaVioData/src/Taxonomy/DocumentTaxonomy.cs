/*
 * Holds an immutable taxonomy: document types, groups that list categories, and supported
 * languages, each stored as an ImmutableArray assigned once in a constructor. DocumentTaxonomy
 * finds a type by id and flattens every field of every type, including nested components, into one
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class DocumentGroup
    {
        public readonly string Name;
        public readonly ImmutableArray<string> Categories;

        public DocumentGroup(string name, ImmutableArray<string> categories)
        {
            // Only the name is checked. Categories is stored as given and is not checked for
            // duplicates.
            Check.NotEmpty(name, nameof(name));

            Name = name;
            Categories = categories;
        }
    }

    /// <summary>
    /// This type supposed to be used for data-transfer purposes only
    /// and it should not be included in the Contracts package
    /// </summary>
    internal class DocumentTaxonomy
    {
        public readonly ImmutableArray<DocumentType> DocumentTypes;
        public readonly ImmutableArray<DocumentGroup> Groups;
        public readonly ImmutableArray<LanguageInfo> SupportedLanguages;

        public DocumentTaxonomy(
            ImmutableArray<DocumentType> documentTypes,
            ImmutableArray<DocumentGroup> groups,
            ImmutableArray<LanguageInfo> supportedLanguages)
        {
            Groups = groups;
            DocumentTypes = documentTypes;
            SupportedLanguages = supportedLanguages;
        }

        public DocumentType FindDocumentType(string documentTypeId)
        {
            // Ids are compared case-insensitively, so "Inv" matches "INV". If no id matches, the
            // result is null. If two ids differ only by case, the earlier one in DocumentTypes
            // wins.
            return DocumentTypes.FirstOrDefault(dt => dt.DocumentTypeId.Equals(documentTypeId, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<Field> EnumerateFields()
        {
            // Each type's top-level Fields are the roots, and TreeIterator descends through
            // Components. The result therefore holds nested columns as well as top-level fields,
            // for all types in array order.
            return DocumentTypes.SelectMany(docType => TreeIterator.EnumerateTree(docType.Fields, f => f.Components));
        }
    }
}
