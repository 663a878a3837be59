/*
 * Applies taxonomy edits to a file-backed store. Each operation reads the cached taxonomy, builds
 * a new immutable DocumentTaxonomy with changed groups or document types, and saves the whole
 * thing. DocumentGroupUpdater produces the changed group lists. Renames also rewrite the affected
 * document types so they carry the new name, and deletes are refused while any document type still
 * uses the group or category. Document type updates validate, generate missing ids, check field-id
 * uniqueness, map the contract model to the storage model and merge it through
 * DocumentTypeUpdater. Names are matched with OrdinalIgnoreCaseAndTrimSpacesComparer.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Data.Taxonomy;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.TaxonomyManager.Contracts;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Comparison;
using DocumentType = UiPath.TorvaVio.Data.Taxonomy.DocumentType;
using DocumentTaxonomy = UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy;
using DocumentGroup = UiPath.TorvaVio.Data.Taxonomy.DocumentGroup;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    internal class TaxonomyEditor : ITaxonomyEditor
    {
        /// <summary>
        /// Source of the cached taxonomy that every edit starts from, and the target of every save.
        /// </summary>
        private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

        public TaxonomyEditor(IFileTaxonomyProvider fileTaxonomyProvider)
        {
            Check.NotNull(fileTaxonomyProvider, nameof(fileTaxonomyProvider));
            _fileTaxonomyProvider = fileTaxonomyProvider;
        }

        /// <summary>
        /// Every edit method begins here, so each one works on whatever taxonomy the provider
        /// currently has cached.
        /// </summary>
        public async Task<DocumentTaxonomy> GetDocumentTaxonomy(CancellationToken token)
        {
            return await _fileTaxonomyProvider.GetCachedTaxonomyAsync(token).ConfigureAwait(false);
        }
        
        public async Task AddGroup(string groupName, CancellationToken token)
        {
            Check.NotEmpty(groupName, nameof(groupName));
            
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            
            // Only the group list changes; SaveGroups carries over the document types and
            // supported languages as they were.
            var newGroups = DocumentGroupUpdater.AddGroup(taxonomy.Groups, groupName);

            SaveGroups(newGroups, taxonomy);
        }

        public async Task EditGroupName(string oldGroupName, string newGroupName, CancellationToken token)
        {
            Check.NotEmpty(newGroupName, nameof(newGroupName));
            Check.NotEmpty(oldGroupName, nameof(oldGroupName));
            
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);

            var newGroups = DocumentGroupUpdater.EditGroupName(taxonomy.Groups, oldGroupName, newGroupName);

            // The document types are renamed together with the group, so types do not keep a group
            // name that is gone from Groups. A type whose Group is " invoices " still matches an
            // old name "Invoices", and it receives the new name exactly as passed.
            var newDocTypes = ChangeGroupNamesInDocumentTypes(taxonomy, oldGroupName, newGroupName);

            // Both the group list and the document types come from the edit, and supported
            // languages are copied over.
            var newTaxonomy = new DocumentTaxonomy(newDocTypes, newGroups, taxonomy.SupportedLanguages);
            _fileTaxonomyProvider.SaveTaxonomy(newTaxonomy);
        }

        public async Task DeleteGroup(string groupName, CancellationToken token)
        {
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            // Matches ignoring case and surrounding spaces, like renames, so the guard sees every
            // document type in the group however its name is spelled.
            var exists = taxonomy.DocumentTypes.Any(docType => OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docType.Group, groupName));
            
            // The exception is thrown before anything is saved, so a refused delete leaves the
            // stored taxonomy unchanged.
            if (exists)
            {
                throw new InvalidDocumentTaxonomyException(ErrorCodes.DocTaxonomy_CannotDeleteAssignedGroup, $"Group {groupName} has assigned document types and cannot be deleted.");
            }
            
            // Reached only when no document type uses the group under the case- and
            // space-insensitive comparison.
            var newGroups = DocumentGroupUpdater.DeleteGroup(taxonomy.Groups, groupName);
            SaveGroups(newGroups, taxonomy);
        }

        public async Task AddCategory(string groupName, string categoryName, CancellationToken token)
        {
            Check.NotEmpty(groupName, nameof(groupName));
            Check.NotEmpty(categoryName, nameof(categoryName));

            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            
            // As with groups, document types are untouched here, because a new category has no
            // types assigned yet.
            var newGroups = DocumentGroupUpdater.AddCategory(taxonomy.Groups, groupName, categoryName);

            SaveGroups(newGroups, taxonomy);
        }
        
        public async Task EditCategory(string groupName, string oldCategory, string newCategory, CancellationToken token)
        {
            Check.NotEmpty(groupName, nameof(groupName));
            Check.NotEmpty(oldCategory, nameof(oldCategory));
            Check.NotEmpty(newCategory, nameof(newCategory));

            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);

            var newGroups = DocumentGroupUpdater.EditCategory(taxonomy.Groups, groupName, oldCategory, newCategory);
            

            // Only types in the given group that have the old category are changed. The same
            // category name under another group keeps its value.
            var newDocTypes = ChangeCategoryInDocumentTypes(taxonomy, groupName, oldCategory, newCategory);
            
            var newTaxonomy = new DocumentTaxonomy(newDocTypes, newGroups, taxonomy.SupportedLanguages);
            _fileTaxonomyProvider.SaveTaxonomy(newTaxonomy);
        }
        
        public async Task DeleteCategory(string groupName, string categoryName, CancellationToken token)
        {
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            // A type blocks the delete only when both its group and its category match. The same
            // category name under a different group does not count.
            var exists = taxonomy.DocumentTypes.Any(
                docType => OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docType.Group, groupName) &&
                           OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docType.Category, categoryName));
            
            if (exists)
            {
                throw new InvalidDocumentTaxonomyException(ErrorCodes.DocTaxonomy_CannotDeleteAssignedGroup, $"Category {categoryName} has assigned document types and cannot be deleted.");
            }
            
            // Reached only when no document type in that group uses the category.
            var newGroups = DocumentGroupUpdater.DeleteCategory(taxonomy.Groups, groupName, categoryName);
            SaveGroups(newGroups, taxonomy);
        }

        /// <summary>
        /// The order of steps matters. The model is first checked against the existing taxonomy.
        /// Ids are then generated by writing into the caller's model object. Field-id uniqueness is
        /// checked only after generation, so new ids are included in the check. The returned id is
        /// the one taken from the mapped type, so it is the generated id when the model arrived
        /// without one.
        /// </summary>
        public async Task<string> UpdateDocumentType(DocumentProcessing.Contracts.Taxonomy.DocumentType documentTypeModel, CancellationToken token)
        {
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            DocumentTypeUpdater.CheckDocumentType(taxonomy, documentTypeModel);
            
            // This writes ids directly into documentTypeModel, so the caller's object comes back
            // with the generated ids filled in.
            TaxonomyIdGenerator.MakeIdsForNewObjects(documentTypeModel);
            DocumentTypeUpdater.CheckFieldIdsAreUnique(documentTypeModel);
            
            var docType = TaxonomyContractMapper.MapDocumentType(documentTypeModel);
            var newTaxonomy = DocumentTypeUpdater.UpdateDocumentType(taxonomy, docType);
            _fileTaxonomyProvider.SaveTaxonomy(newTaxonomy);

            return docType.DocumentTypeId;
        }
        
        public async Task DeleteDocumentType(string documentTypeId, CancellationToken token)
        {
            var taxonomy = await GetDocumentTaxonomy(token).ConfigureAwait(false);
            var newTaxonomy = DocumentTypeUpdater.DeleteDocumentType(taxonomy, documentTypeId);
            _fileTaxonomyProvider.SaveTaxonomy(newTaxonomy);
        }

        /// <summary>
        /// Rebuilds the taxonomy with new groups while keeping the current document types and
        /// languages, then saves it whole.
        /// </summary>
        private void SaveGroups(ImmutableArray<DocumentGroup> newGroups, DocumentTaxonomy existingTaxonomy)
        {
            var newTaxonomy = new DocumentTaxonomy(existingTaxonomy.DocumentTypes, newGroups, existingTaxonomy.SupportedLanguages);
            _fileTaxonomyProvider.SaveTaxonomy(newTaxonomy);
        }
        
        /// <summary>
        /// ToBuilder makes a copy, so the cached taxonomy's array is not altered. Each matching
        /// type is rebuilt with only Group replaced, and its position and id stay the same.
        /// </summary>
        private static ImmutableArray<DocumentType> ChangeGroupNamesInDocumentTypes(DocumentTaxonomy taxonomy, string oldGroupName, string newGroupName)
        {
            var docTypesBuilder = taxonomy.DocumentTypes.ToBuilder();
            for (var i = 0; i < docTypesBuilder.Count; i++)
            {
                if (OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docTypesBuilder[i].Group, oldGroupName))
                {
                    var originalDocType = docTypesBuilder[i];
                    docTypesBuilder[i] = new DocumentType(
                        originalDocType.DocumentTypeId,
                        newGroupName,
                        originalDocType.Category,
                        originalDocType.Name,
                        originalDocType.OptionalUniqueIdentifier,
                        originalDocType.TypeField,
                        originalDocType.Fields);
                }
            }

            return docTypesBuilder.ToImmutable();
        }
        
        /// <summary>
        /// Works the same way as the group rename, but a type must match both groupName and
        /// oldCategory to be changed, and only Category is replaced.
        /// </summary>
        private static ImmutableArray<DocumentType> ChangeCategoryInDocumentTypes(
            DocumentTaxonomy taxonomy,
            string groupName,
            string oldCategory,
            string newCategory)
        {
            var docTypesBuilder = taxonomy.DocumentTypes.ToBuilder();
            for (var i = 0; i < docTypesBuilder.Count; i++)
            {
                if (OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docTypesBuilder[i].Group, groupName) &&
                    OrdinalIgnoreCaseAndTrimSpacesComparer.Instance.Equals(docTypesBuilder[i].Category, oldCategory))
                {
                    var originalDocType = docTypesBuilder[i];
                    docTypesBuilder[i] = new DocumentType(
                        originalDocType.DocumentTypeId,
                        originalDocType.Group,
                        newCategory, 
                        originalDocType.Name,
                        originalDocType.OptionalUniqueIdentifier,
                        originalDocType.TypeField,
                        originalDocType.Fields);
                }
            }

            return docTypesBuilder.ToImmutable();
        }
    }
}
