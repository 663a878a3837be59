/*
 * Runs project-scoped prefix searches against a Lucene index. SearchAsync builds a query that must
 * match the project id, and GetSearchResults adds the parsed user token as a second required
 * clause and runs it on the searcher. The hits are then read back from that same searcher and
 * mapped to DTOs one by one. If the searcher could not be opened, the service stays unavailable
 * and each search fails with SearchNotAvailableException.
 */
using AutoMapper;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Customization;
using UiPath.TestManagementHub.WebApiCommon;
using Document = Lucene.Net.Documents.Document;

namespace UiPath.TestManagementHub.Search.Services.Impl;

/// <summary>
/// Answers prefix searches limited to one project. The searcher is opened once in the constructor,
/// so every search is served from that one searcher for the life of this instance, and closed with
/// it.
/// </summary>
public class SearchServiceRead : ISearchServiceRead, IDisposable
{
    private readonly IMapper _mapper;
    private readonly ILogger<SearchServiceRead> _logger;
    private readonly IIndexAccessorFactory _searchActorsFactory;
    private readonly IOperationContextAccessor _operationContextAccessor;

    private readonly SearchConfiguration _searchConfiguration;
    private readonly LuceneNetConfiguration _luceneNetConfiguration;

    /// <summary>
    /// Set only in SetupService, which runs once from the constructor, so a failed open leaves this
    /// false for the life of the instance.
    /// </summary>
    private bool _serviceAvailable;

    private IIndexAccessorFactory.IIndexSearcherWrapper _indexSearcher;

    // ReSharper disable once TooManyDependencies
    public SearchServiceRead(IOptions<LuceneNetConfiguration> luceneNetOptions, IMapper mapper, ILogger<SearchServiceRead> logger, IIndexAccessorFactory searchActorsFactory, IOperationContextAccessor operationContextAccessor, IOptions<SearchConfiguration> searchOptions)
    {
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _luceneNetConfiguration = luceneNetOptions?.Value ?? throw new ArgumentNullException(nameof(luceneNetOptions));
        _searchActorsFactory = searchActorsFactory ?? throw new ArgumentNullException(nameof(searchActorsFactory));
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        _searchConfiguration = searchOptions?.Value ?? throw new ArgumentNullException(nameof(searchOptions));

        _serviceAvailable = false;
        SetupService();
    }
    /// <summary>
    /// Falls back to CancellationToken.None when there is no current operation context.
    /// </summary>
    private CancellationToken CancellationToken => _operationContextAccessor.OperationContext?.CancellationToken ?? CancellationToken.None;

    public bool ServiceAvailable() => _serviceAvailable;

    public void Dispose() => _indexSearcher?.Dispose();

    public async IAsyncEnumerable<SearchResultDto> SearchAsync(SearchRequest searchRequest, Guid projectId)
    {
        // The query runs on the thread pool, and the token only stops the work from starting if it
        // is already cancelled. Any exception, including the unavailable-service one, surfaces
        // when the caller first advances the enumeration.
        var results = await Task.Run(() =>
        {
            // Each call needs a fresh BooleanQuery because GetSearchResults adds the token clause
            // to the query it is given.
            BooleanQuery firstQueryPart = CreateBooleanQueryWithProjectId(projectId);
            return GetSearchResults(searchRequest, projectId, _searchConfiguration.NumberSearchResults, firstQueryPart);
        }, CancellationToken);

        foreach (ScoreDoc scoreDoc in results)
        {
            // Stored fields are loaded one hit per iteration, from the same searcher that produced
            // the hit ids.
            Document doc = _indexSearcher.Doc(scoreDoc.Doc);
            yield return _mapper.Map<SearchResultDto>(doc);
        }
    }

    private void SetupService()
    {
        try
        {
            _indexSearcher = _searchActorsFactory.CreateSearcher(true);
            _serviceAvailable = true;
        }
        catch (Exception e)
        {
            // The failure is logged and swallowed so construction still succeeds. Callers learn of
            // it through ServiceAvailable or the exception thrown by searches.
            _logger.LogError($"Could not create LuceneNet Reader. Reason: {e.Message}");
        }
    }

    private void CheckServiceAvailableAndThrowException()
    {
        if (!ServiceAvailable())
        {
            throw new SearchNotAvailableException("Search index is missing. Create items to search in first or re-create index.");
        }
    }

    /// <summary>
    /// A token becomes a trailing-wildcard prefix, so "login" becomes "login*". A null or empty
    /// token becomes "*:*", which matches every document, leaving only the project clause to
    /// filter.
    /// </summary>
    private string ValidateAndPrepareSearchToken(SearchRequest searchRequest) => !string.IsNullOrEmpty(searchRequest.SearchToken) ? $"{searchRequest.SearchToken}{'*'}" : "*:*";

    private BooleanQuery CreateBooleanQueryWithProjectId(Guid projectId)
    {
        var query = new BooleanQuery();
        TermQuery projIndex = new(new Term("ProjectId", projectId.ToString()));
        query.Add(projIndex, Occur.MUST);
        return query;
    }

    /// <summary>
    /// Narrows the project query with an ObjectType term as a second required clause.
    /// </summary>
    private BooleanQuery CreateBooleanQueryWithObjectType(Guid projectId, string withObjectType)
    {
        var query = CreateBooleanQueryWithProjectId(projectId);
        TermQuery objectTypeQ = new(new Term("ObjectType", withObjectType));
        query.Add(objectTypeQ, Occur.MUST);
        return query;
    }

    private ScoreDoc[] GetSearchResults(SearchRequest searchRequest, Guid projectId, int numberOfResults, BooleanQuery query)
    {
        CheckServiceAvailableAndThrowException();
        var searchToken = ValidateAndPrepareSearchToken(searchRequest);

        return GetSearchResults(searchToken, projectId, numberOfResults, query);
    }

    private ScoreDoc[] GetSearchResults(string searchToken, Guid projectId, int numberOfResults, BooleanQuery query)
    {
        // Each term of the token is searched across all configured SearchFields, and with the AND
        // operator every term must match. For example, token "foo bar" is parsed as "foo bar*":
        // foo must match whole and bar as a prefix, each in some field.
        MultiFieldQueryParser mfqp = new(LuceneVersion.LUCENE_48, _luceneNetConfiguration.SearchFields, new CaseInsensitiveKeyWordAnalyzer())
        {
            DefaultOperator = Operator.AND
        };

        // Parse throws on syntax the classic parser rejects, such as an unbalanced quote, and
        // nothing here catches that exception.
        Query phraseQuery = mfqp.Parse(searchToken);

        query.Add(phraseQuery, Occur.MUST);

        _logger.LogInformation("Performing search with token: {SearchToken} on project: {ProjectId}. " +
                               "Query is: {SearchQuery}. Maximum number of results: {NumberOfResults}",
            searchToken, projectId, phraseQuery, numberOfResults);

        // Returns at most numberOfResults hits, highest score first.
        return _indexSearcher.Search(query, numberOfResults).ScoreDocs;
    }
}
