/*
 * Exposes an IndexSearcher through the factory's searcher interface: stored-document fetch, lookup
 * by Id and arbitrary queries. Disposing it disposes the underlying reader.
 */
using System;
using System.Linq;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Query = Lucene.Net.Search.Query;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class LuceneIndexSearcherWrapper : IIndexAccessorFactory.IIndexSearcherWrapper
{
    private readonly IndexSearcher _searcher;

    public LuceneIndexSearcherWrapper(IndexSearcher searcher)
    {
        _searcher = searcher ?? throw new ArgumentNullException(nameof(searcher));
    }

    public Document Doc(int docId)
    {
        return _searcher.Doc(docId);
    }

    public Document GetDocumentById(Guid id)
    {
        // A one-term MultiPhraseQuery matches Id as an exact term; only the top hit is read, and
        // null is returned when nothing matches.
        var query = new MultiPhraseQuery();
        query.Add(new Term("Id", id.ToString()));
        var document = _searcher.Search(query, 1).ScoreDocs.FirstOrDefault();
        if (document != null)
        {
            return _searcher.Doc(document.Doc);
        }
        return null;
    }

    public TopDocs Search(Query query, int numberSearchResults)
    {
        return _searcher.Search(query, numberSearchResults);
    }

    public void Dispose()
    {
        _searcher.IndexReader.Dispose();
    }
}
