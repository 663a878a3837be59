using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Detects the schema of an indication with the extractor of its detection type: the document understanding
/// models, question answering, GPT, the key-value (Textract) extractor, the PDF reader, computer vision; without a
/// type, a browser page is read through its DOM and anything else by computer vision. A failed detection gives a
/// context holding the exception (a cancelled one is thrown); a detected schema gets its indication, node and times.
/// </summary>
internal class SchemaDetectionService : ISchemaDetectionService
{
    private readonly IDOMExtractorService _domExtractorService;
    private readonly ICVExtractorService _cvExtractorService;
    private readonly IPdfService _pdfService;
    private readonly IDocumentUnderstandingService _documentUnderstandingService;
    private readonly IQuestionAnswerService _questionAnswerService;
    private readonly IGPTService _gptService;
    private readonly IAmazonTextractService _amazonTextractService;

    public SchemaDetectionService(
        IDOMExtractorService domExtractorService,
        ICVExtractorService cvExtractorService,
        IPdfService pdfService,
        IDocumentUnderstandingService documentUnderstandingService,
        IQuestionAnswerService questionAnswerService,
        IGPTService gptService,
        IAmazonTextractService amazonTextractService)
    {
        _domExtractorService = domExtractorService;
        _cvExtractorService = cvExtractorService;
        _pdfService = pdfService;
        _documentUnderstandingService = documentUnderstandingService;
        _questionAnswerService = questionAnswerService;
        _gptService = gptService;
        _amazonTextractService = amazonTextractService;
    }

    public async Task<ISchemaContext> RunDetectionAsync(IDetectSchemaRequest request, CancellationToken token)
    {
        var data = request.IndicateElement;
        var startTime = DateTime.UtcNow;
        try
        {
            var schema = await DetectAsync(data, request.DetectionTypeData ?? DetectionTypeData.None, token);
            token.ThrowIfCancellationRequested();
            if (schema == null)
            {
                return SchemaContext.From(data, null, new EmptySchemaException("No fields were found.", request.IsSource));
            }

            schema.IndicateElementData ??= data;
            schema.Node ??= data?.Node;
            schema.DetectionStartTime = startTime;
            schema.DetectionEndTime = DateTime.UtcNow;
            schema.DetectionTime = (schema.DetectionEndTime.Value - startTime).TotalSeconds;
            return SchemaContext.From(data, schema);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            return SchemaContext.From(data, null, e);
        }
    }

    /// <summary>
    /// Fills a lazy schema: with the answers to the queries, or with the fields that the destination asks for.
    /// </summary>
    public async Task<ISchemaContext> LoadLazySchemaAsync(LoadLazySchemaRequests.LoadLazySchemaRequest request, CancellationToken token)
    {
        var lazySchema = request.LazySchema;
        try
        {
            var schema = request switch
            {
                LoadLazySchemaRequests.LoadLazySchemaFromQueriesRequest fromQueries =>
                    await _questionAnswerService.GetSchemaAsync(lazySchema, fromQueries.Queries ?? Array.Empty<string>(), token),
                LoadLazySchemaRequests.LoadLazySchemaFromSchemaRequest fromSchema =>
                    await _gptService.GetSchemaAsync(lazySchema, fromSchema.DestinationSchema.GetAll().Select(e => e.GetQuery() ?? e.GetIdentifier()).ToArray(), token),
                _ => throw new NotSupportedException(request.GetType().Name)
            };
            if (schema != null)
            {
                schema.IndicateElementData ??= lazySchema.IndicateElementData;
                schema.Node ??= lazySchema.Node;
            }

            return SchemaContext.From(lazySchema.IndicateElementData, schema);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception e)
        {
            return SchemaContext.From(lazySchema.IndicateElementData, null, e);
        }
    }

    /// <summary>
    /// The PDF reader needs a PDF file; the extractors that read an image need one (or a file); the others need
    /// nothing more.
    /// </summary>
    public Task<DetectionPrerequisitesResponse> EnsureDetectionPrerequisitesAsync(IndicateElementData elementData, DetectionType detectionType, CancellationToken token)
    {
        if (detectionType == DetectionType.Pdf && !string.Equals(System.IO.Path.GetExtension(elementData?.FilePath), ".pdf", StringComparison.OrdinalIgnoreCase))
        {
            return Task.FromResult(DetectionPrerequisitesResponse.Fail("Only a PDF file can be read as a PDF."));
        }

        if (IsImageBased(detectionType) && string.IsNullOrEmpty(elementData?.ImageBase64) && string.IsNullOrEmpty(elementData?.FilePath))
        {
            return Task.FromResult(DetectionPrerequisitesResponse.Fail("There is no image of the indicated content to read."));
        }

        return Task.FromResult(DetectionPrerequisitesResponse.Success());
    }

    private Task<Schema> DetectAsync(IndicateElementData data, DetectionTypeData detectionTypeData, CancellationToken token)
    {
        var detectionType = detectionTypeData.DetectionType;
        if (detectionType.IsDocumentUnderstanding())
        {
            return _documentUnderstandingService.GetSchemaAsync(ToRequest<DocumentUnderstandingRequest>(data) with { Type = detectionTypeData }, token);
        }

        return detectionType switch
        {
            DetectionType.QuestionAnswer => _questionAnswerService.GetSchemaAsync(ToRequest<QuestionAnswerRequest>(data), token),
            DetectionType.GPT => _gptService.GetSchemaAsync(data, token),
            DetectionType.KeyValue => _amazonTextractService.GetSchemaAsync(ToRequest<AmazonTextractRequest>(data), token),
            DetectionType.Pdf => _pdfService.GetSchemaAsync(data.FilePath, data.Node, token),
            DetectionType.ComputerVision => _cvExtractorService.GetSchemaAsync(new ComputerVisionRequest { IndicateElement = data }, token),
            _ when data.BrowserType != NBrowserType.None && data.BrowserType != NBrowserType.Unknown =>
                _domExtractorService.GetSchemaAsync(new ExtractDOMRequest { IndicateData = data }, token),
            _ => _cvExtractorService.GetSchemaAsync(new ComputerVisionRequest { IndicateElement = data }, token)
        };
    }

    private static T ToRequest<T>(IndicateElementData data) where T : IndicatedData, new() => new T
    {
        Node = data.Node,
        FilePath = data.FilePath,
        FilePageIndex = data.FilePageIndex,
        ImageBase64 = data.ImageBase64,
        ImageSize = data.ImageSize,
        ImageScale = data.ImageScale,
        ImageScaledBase64 = data.ImageScaledBase64
    };

    private static bool IsImageBased(DetectionType detectionType) =>
        detectionType.IsDocumentUnderstanding() || detectionType is DetectionType.QuestionAnswer or DetectionType.KeyValue or DetectionType.ComputerVision;
}
