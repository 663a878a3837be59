/*
 * Wraps a non-null IndexReader behind the factory's reader interface and exposes no members of its
 * own.
 */
using System;
using Lucene.Net.Index;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class LuceneIndexReaderWrapper : IIndexAccessorFactory.IIndexReaderWrapper
{
    private readonly IndexReader _reader;

    public LuceneIndexReaderWrapper(IndexReader reader)
    {
        _reader = reader ?? throw new ArgumentNullException(nameof(reader));
    }
}
