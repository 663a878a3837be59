/*
 * Passes index writes straight to one Lucene IndexWriter through the factory's writer interface.
 * It has no Dispose, so the IndexWriter's lifetime stays with its creator, here the factory's
 * static fields.
 */
using System;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Support;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class LuceneIndexWriterWrapper : IIndexAccessorFactory.IIndexWriterWrapper
{
    private readonly IndexWriter _writer;

    public LuceneIndexWriterWrapper(IndexWriter writer)
    {
        _writer = writer ?? throw new ArgumentNullException(nameof(writer));
    }

    public void AddDocument(Document doc)
    {
        _writer.AddDocument(doc);
    }

    public void Commit()
    {
        _writer.Commit();
    }

    public void DeleteDocument(Term term)
    {
        _writer.DeleteDocuments(term);
    }

    public void Flush(bool triggerMerge, bool applyAllDeletes)
    {
        _writer.Flush(triggerMerge, applyAllDeletes);
    }

    /// <summary>
    /// Lucene deletes every document matching the term and then adds newDoc.
    /// </summary>
    public void UpdateDocument(Term term, Document newDoc)
    {
        _writer.UpdateDocument(term, newDoc);
    }
}
