/*
 * Classifies an indicated element's first image into detection types by posting its pages to a
 * remote classifier service. GetSourceType loads the pages and serializes them with the file type
 * into a JSON body. That body also serves as the cache key, and a cached result is returned when
 * one exists. Otherwise GetHttpRequest builds the request, the response is mapped through
 * GetDetectionType for the standard doc type and, when the LLM setting is on, again for the LLM
 * doc type. The response is then stamped with elapsed time, persisted and cached. Missing pages,
 * cancellation or an empty response return ClassifierSourceType.None and are not cached.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services;

internal class ClassifierService : IClassifierService
{
    private readonly IHttpClient _httpClient;
    private readonly IIndicatedDataService _indicatedDataService;
    private readonly IConfigService _configService;
    private readonly IPersistenceService _persistenceService;
    /// <summary>
    /// Results keyed by the full indented request body, base64 page content included, so only
    /// byte-identical pages and file type produce a hit.
    /// </summary>
    private readonly ConcurrentQueueCache<string, ClassifierSourceType> _cache = new(10);
    private readonly IPerformanceLogger _performanceLogger;

    public ClassifierService(IHttpClientBuilder clientBuilder, IIndicatedDataService indicatedDataService, IConfigService configService, IPersistenceService persistenceService, ITaggedLoggerFactory factory)
    {
        _httpClient = clientBuilder.Create("ClassifierService");
        _indicatedDataService = indicatedDataService;
        _configService = configService;
        _persistenceService = persistenceService;
        _performanceLogger = factory.Create<ClassifierService>().GetPerformanceLogger(nameof(GetSourceType));
    }

    public async Task<ClassifierSourceType> GetSourceType(IndicateElementData data, CancellationToken token)
    {
        var pages = await _indicatedDataService.GetFirstImageAsync(data, true, token);
        if (pages is null)
        {
            return ClassifierSourceType.None;
        }
        // The timer starts after the image fetch, so the elapsed time persisted later excludes
        // image loading.
        _performanceLogger.Start();
        _performanceLogger.Debug?.Write($"START GetSourceType on {pages.FirstOrDefault()?.Size.GetMegapixelsAsDouble()}mp");
        var content = new
        {
            pages = pages.Select(i => new { content = i.Base64 }),
            file_type = data.GetFileType()?.ToLowerInvariant()
        }.ToJson(enableIndentation: true);
        // A hit returns before any HTTP call, persistence or END log line.
        if (_cache.TryGetValue(content, out var sourceType))
        {
            return sourceType;
        }
        // Settings are read on each call, so toggling the LLM classifier affects the next uncached
        // request without recreating the service.
        var enableLLMClassifier = _configService.Get().Settings.EnableLLMClassifier;
        var request = GetHttpRequest(content, pages, enableLLMClassifier);
        // Cancellation here and after the send is reported as None rather than thrown.
        if (token.IsCancellationRequested)
        {
            return ClassifierSourceType.None;
        }
        using var response = await _httpClient.SendAsync(request, token).ConfigureAwait(false);
        // A non-success status throws, so nothing is persisted or cached for that request.
        response.EnsureSuccessStatusCode();
        if (token.IsCancellationRequested)
        {
            return ClassifierSourceType.None;
        }
        var stringResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        var document = JsonConvert.DeserializeObject<ClassifierResponse>(stringResult);
        if (document is null)
        {
            return ClassifierSourceType.None;
        }
        var classifierSourceType = new ClassifierSourceType
        {
            DetectionType = GetDetectionType(document, false),
            LLMDetectionType = enableLLMClassifier ? GetDetectionType(document, true) : DetectionType.None
        };
        _performanceLogger.Debug?.Write($"END GetSourceType result -> DetectionType: {classifierSourceType.DetectionType}, LLMDetectionType: {classifierSourceType.LLMDetectionType}");
        // Elapsed milliseconds since Start cover the request, the response read and
        // deserialization.
        document.Performance = _performanceLogger.ElapsedMilliseconds;
        await _persistenceService.SaveClassifierAsync(document).ConfigureAwait(false);
        _cache.AddOrUpdate(content, classifierSourceType);
        return classifierSourceType;
    }

    private static HttpRequestMessage GetHttpRequest(string content, ImageInfo[] pages, bool enableLLMClassifier)
    {
        var request = HttpRequest.CreatePostJson(content, "sourceType");
        // The first page's megapixels go into the computer-vision metadata and the sum over all
        // pages into the megapixel header; pages.First() requires at least one page.
        request.Headers
            .AddComputerVisionMetadata(pages.First().Size.GetMegapixelsAsDouble())
            .AddMegapixels(pages.Sum(p => p.Size.GetMegapixelsAsDouble()));
        if (enableLLMClassifier)
        {
            // Asks the service for both doc-type results, which GetDetectionType then reads as
            // DocType and DocTypeLLama2.
            request.Headers.Add("X-UIPATH-Doctype", "both");
        }
        return request;
    }

    /// <summary>
    /// "screen_form" maps to ComputerVision, and any type other than "document" or "screen_form"
    /// maps to GPT. For "document", the chosen doc type "unstructured" maps to GPT; other values go
    /// through FromDUType, falling back to QuestionAnswer when that yields None.
    /// </summary>
    private static DetectionType GetDetectionType(ClassifierResponse response, bool enableLLMClassifier)
    {
        if (response.ComputerVisionType == "screen_form")
        {
            return DetectionType.ComputerVision;
        }
        if (response.ComputerVisionType == "document")
        {
            var docType = enableLLMClassifier ? response.DocTypeLLama2 : response.DocType;
            if (docType == "unstructured")
            {
                return DetectionType.GPT;
            }
            var docTypeDetectionType = docType.FromDUType();
            return docTypeDetectionType == DetectionType.None ? DetectionType.QuestionAnswer : docTypeDetectionType;
        }
        return DetectionType.GPT;
    }
}
