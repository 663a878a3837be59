/*
 * Declares the asynchronous editing operations for a taxonomy. They read the whole
 * DocumentTaxonomy, add, rename or delete groups, and add, rename or delete categories inside a
 * group. They also update or delete document types. Every call takes a cancellation token.
 */
using UiPath.TorvaVio.Data.Taxonomy;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.TaxonomyManager.Contracts
{
    interface ITaxonomyEditor
    {
        Task<DocumentTaxonomy> GetDocumentTaxonomy(CancellationToken token);

        Task AddGroup(string groupName, CancellationToken token);
        Task EditGroupName(string oldGroupName, string newGroupName, CancellationToken token);
        Task DeleteGroup(string groupName, CancellationToken token);

        Task AddCategory(string groupName, string categoryName, CancellationToken token);
        /// <summary>
        /// Categories are addressed through their group, so a rename needs the group name plus the
        /// old and new category names.
        /// </summary>
        Task EditCategory(string groupName, string oldCategory, string newCategory, CancellationToken token);
        Task DeleteCategory(string groupName, string categoryName, CancellationToken token);

        Task<string> UpdateDocumentType(UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentType documentTypeModel, CancellationToken token);
        Task DeleteDocumentType(string documentTypeId, CancellationToken token);
    }
}
