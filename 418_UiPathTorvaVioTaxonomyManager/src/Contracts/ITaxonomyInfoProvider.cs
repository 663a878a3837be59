/*
 * Declares cancellable operations that return a grouped TaxonomyInfo view and flat per-field rows.
 * It also offers the same group, category and document type edits as ITaxonomyEditor.
 */
using UiPath.TorvaVio.TaxonomyManager.DTO;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.TaxonomyManager.Contracts
{
    interface ITaxonomyInfoProvider
    {
        Task<TaxonomyInfo> GetTaxonomyInfo(CancellationToken token);
        /// <summary>
        /// Each DocumentTypeFieldInfo pairs a field with the names of its document type, category
        /// and group. The rows come back in an immutable array.
        /// </summary>
        Task<ImmutableArray<DocumentTypeFieldInfo>> GetDocumentTypeFieldsInfo(CancellationToken token);

        /// <summary>
        /// The parameter is the contracts DocumentType, not the Data.Taxonomy one.
        /// </summary>
        Task<string> UpdateDocumentType(DocumentProcessing.Contracts.Taxonomy.DocumentType newDocumentType, CancellationToken token);
        Task DeleteDocumentType(string documentTypeId, CancellationToken token);

        Task AddGroup(string documentGroupName, CancellationToken token);
        Task EditGroupName(string oldGroupName, string newGroupName, CancellationToken token);
        Task DeleteGroup(string documentGroupName, CancellationToken token);

        Task AddCategory(string documentGroupName, string categoryName, CancellationToken token);
        Task EditCategory(string documentGroupName, string oldCategory, string newCategory, CancellationToken token);
        Task DeleteCategory(string documentGroupName, string categoryName, CancellationToken token);
    }
}
