using Lucene.Net.Index;
using Lucene.Net.Documents;
using Lucene.Net.Search;

namespace UiPath.TestManagementHub.Search.Services;

public partial interface IIndexAccessorFactory
{
    /// <summary>
    /// When applyAllDeletes is true, the view reflects pending deletes before searching or reading,
    /// at some extra cost.
    /// </summary>
    IIndexSearcherWrapper CreateSearcher(bool applyAllDeletes);
    IIndexReaderWrapper CreateReader(bool applyAllDeletes);
    IIndexWriterWrapper CreateWriter();
    bool ServiceAvailable();
    void DropIndex(Guid userId);

    //Lucene industry level interfaces (IndexSearch, IndexReader, IndexWriter) are final (unable to create extensions from them) and without interface (unable to produce mocks), so we must wrap everything we need around us for mocking in unit tests.
    /// <summary>
    /// Disposing closes the reader the searcher was opened on, so the index files it holds can be
    /// removed.
    /// </summary>
    public interface IIndexSearcherWrapper : IDisposable
    {
        Document GetDocumentById(Guid id);
		/// <summary>
		/// Returns at most numberSearchResults top hits; map each hit to its stored fields through
		/// Doc.
		/// </summary>
		TopDocs Search(Query bq, int numberSearchResults);
		Document Doc(int docId);
    }

    public interface IIndexWriterWrapper
    {
        /// <summary>
        /// In Lucene, updating deletes every document matching the term and then adds newDoc, so
        /// the term must identify one document.
        /// </summary>
        void UpdateDocument(Term term, Document newDoc);
        void DeleteDocument(Term term);
        void Flush(bool triggerMerge, bool applyAllDeletes);
        /// <summary>
        /// Changes become durable and visible to newly opened readers only after Commit.
        /// </summary>
        void Commit();
        void AddDocument(Document doc);
    }
}
