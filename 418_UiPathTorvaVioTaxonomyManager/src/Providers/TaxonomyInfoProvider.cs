/*
 * Reads the document taxonomy through an editor and reshapes it into view models: document types
 * nested by group and then by category, the selectable value types, and a flat list of fields
 * tagged with their owning document type. Each read awaits a fresh fetch from the editor and keeps
 * no state of its own between calls. Every mutating call is forwarded unchanged, with the same
 * arguments and token, to the editor, which does all validation and saving.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFieldType = UiPath.DocumentProcessing.Contracts.Taxonomy.FieldType;
using UiPath.TorvaVio.TaxonomyManager.Contracts;
using UiPath.TorvaVio.TaxonomyManager.DTO;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.TaxonomyManager.Providers
{
    internal class TaxonomyInfoProvider : ITaxonomyInfoProvider
    {
        /// <summary>
        /// The only dependency; every read and every write in this class goes through it.
        /// </summary>
        private readonly ITaxonomyEditor _taxonomyEditor;

        internal TaxonomyInfoProvider(ITaxonomyEditor taxonomyEditor)
        {
            Check.NotNull(taxonomyEditor, nameof(taxonomyEditor));
            _taxonomyEditor = taxonomyEditor;
        }

        public async Task<TaxonomyInfo> GetTaxonomyInfo(CancellationToken token)
        {
            // ConfigureAwait(false) lets the rest of the mapping run without returning to the
            // caller's synchronization context.
            var documentTaxonomy = await _taxonomyEditor.GetDocumentTaxonomy(token).ConfigureAwait(false);
            
            // Enum.GetValues lists the members in order of their underlying values. Composite is
            // filtered out, so it never appears among the offered value types.
            var valueTypes = Enum
                .GetValues(typeof(DocumentFieldType))
                .Cast<DocumentFieldType>()
                .Where(ft => ft != DocumentFieldType.Composite) // do not show Composite field type
                .ToArray();

            //mapping to DTO model
            var taxonomyInfo = new TaxonomyInfo
            {
                ValueTypes = valueTypes,
                Groups = documentTaxonomy.Groups,
                Taxonomy = documentTaxonomy.DocumentTypes.GroupBy(g => g.Group).Select(
                    g =>
                        new TaxonomyDocumentTypeInfo
                        {
                            Group = g.Key,
                            Categories = g.GroupBy(c => c.Category).Select(
                                c => new TaxonomyDocumentTypeCategoryInfo
                                {
                                    Category = c.Key,
                                    DocumentTypes = c.ToArray()
                                }).ToArray()
                        }).ToArray()
            };

            // The nested Taxonomy is built only from document types, so a group or category listed
            // in Groups but used by no document type has no entry there. GroupBy keeps
            // first-appearance order and uses default case-sensitive string equality. For example,
            // types A(G1,C1), B(G1,C2) and C(G2,C1) give G1 → [C1:[A], C2:[B]] and G2 → [C1:[C]].
            // Names differing only in case or spaces form separate entries here, while the editor
            // treats them as equal.
            return taxonomyInfo;
        }

        /// <summary>
        /// Yields one entry per top-level field of each document type, in taxonomy order. A type
        /// with no fields contributes nothing. The type field and nested Components are not
        /// included.
        /// </summary>
        public async Task<ImmutableArray<DocumentTypeFieldInfo>> GetDocumentTypeFieldsInfo(CancellationToken token)
        {
            var documentTaxonomy = await _taxonomyEditor.GetDocumentTaxonomy(token).ConfigureAwait(false);
            
            return documentTaxonomy.DocumentTypes
                .SelectMany(t => t.Fields, (t, f) =>
                    new DocumentTypeFieldInfo
                    {
                        FieldId = f.FieldId,
                        FieldName = f.FieldName,
                        DocumentTypeId = t.DocumentTypeId,
                        DocumentTypeName = t.Name,
                        DocumentCategory = t.Category,
                        DocumentGroup = t.Group,
                    }).ToImmutableArray();
        }
        
        /// <summary>
        /// Returns the editor's result, which is the stored type's id. That id is generated by the
        /// editor when the incoming model has none.
        /// </summary>
        public Task<string> UpdateDocumentType(DocumentProcessing.Contracts.Taxonomy.DocumentType newDocumentType, CancellationToken token)
        {
            return _taxonomyEditor.UpdateDocumentType(newDocumentType, token);
        }
        
        public Task DeleteDocumentType(string documentTypeId, CancellationToken token)
        {
            return _taxonomyEditor.DeleteDocumentType(documentTypeId, token);
        }

        public Task AddGroup(string documentGroupName, CancellationToken token)
        {
            return _taxonomyEditor.AddGroup(documentGroupName, token);
        }
        
        public Task EditGroupName(string oldGroupName, string newGroupName, CancellationToken token)
        {
            return _taxonomyEditor.EditGroupName(oldGroupName, newGroupName, token);
        }
        
        public Task DeleteGroup(string documentGroupName, CancellationToken token)
        {
            return _taxonomyEditor.DeleteGroup(documentGroupName, token);
        }

        public Task AddCategory(string documentGroupName, string categoryName, CancellationToken token)
        {
            return _taxonomyEditor.AddCategory(documentGroupName, categoryName, token);
        }
        
        public Task EditCategory(string documentGroupName, string oldCategory, string newCategory, CancellationToken token)
        {
            return _taxonomyEditor.EditCategory(documentGroupName, oldCategory, newCategory, token);
        }
        
        public Task DeleteCategory(string documentGroupName, string categoryName, CancellationToken token)
        {
            return _taxonomyEditor.DeleteCategory(documentGroupName, categoryName, token);
        }
    }
}
