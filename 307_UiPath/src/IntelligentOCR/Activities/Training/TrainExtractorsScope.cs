/*
 * Trains each child extractor activity on one human-validated extraction result. The base scope
 * checks the text against the DOM and then calls PrepareTrainableInput. For each trainable it then
 * asks ShouldBeInvoked, which clones the result, retargets its document type, filters its fields
 * through the taxonomy configuration and keeps only that extractor's payloads.
 * ScheduleTrainActivity may first remap the document through a DocumentBoundsHandler kept in an
 * implementation variable. The schedule callbacks dispose that handler before handing control back
 * to the base completion logic.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Training;
using UiPath.IntelligentOCR.Activities.DataExtraction;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.DataExtraction.Validation;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Training.Filtering;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using Document = UiPath.DocumentProcessing.Contracts.Dom.Document;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.Training;

/// <summary>
///     Activity used for training of all the extractor(s) in the context of a data extraction workflow.
///     All the direct childen of type <see cref="TrainableExtractorCodeActivity" /> and/or
///     <see cref="TrainableExtractorAsyncCodeActivity" /> and/or <see cref="TrainableExtractorNativeActivity" />
///     will be automatically triggered for all the extraction results where the matching field group has at least one
///     mapped and trainable data field.
/// </summary>
[LocalizedDisplayName(nameof(Resources.TrainExtractorsScopeDisplayName))]
[LocalizedDescription(nameof(Resources.TrainExtractorsScopeDescription))]
public class TrainExtractorsScope : TrainingScopeBase<ITrainableExtractorActivity>
{
    /// <summary>
    /// Read at design-time validation for the cached taxonomy, and registered as the storage
    /// prerequisite in the constructor.
    /// </summary>
    private readonly IFileTaxonomyProvider _fileTaxonomyProvider;

    /// <summary>
    /// Set in ScheduleTrainActivity and read by both schedule callbacks so they can dispose the
    /// handler once the child ends.
    /// </summary>
    private readonly Variable<DocumentBoundsHandler> _documentBoundsHandlerVariable = new();

    /// <summary>
    /// The only training input: PrepareTrainableInput wraps it in a one-element array, and a null
    /// value raises ArgumentException at execution.
    /// </summary>
    [RequiredArgument]
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.HumanValidatedDataDisplayName))]
    [LocalizedDescription(nameof(Resources.HumanValidatedDataDescription))]
    public InArgument<ExtractionResult> HumanValidatedData { get; set; }

    /// <summary>
    /// The storage prerequisite is initialized with the same provider that validation later reads
    /// from.
    /// </summary>
    internal TrainExtractorsScope(IFileTaxonomyProvider fileTaxonomyProvider)
    {
        _fileTaxonomyProvider = fileTaxonomyProvider;
        ActivityPrerequisites.Initialize(new TaxonomyStoragePrerequisite(_fileTaxonomyProvider));
    }

    /// <summary>
    /// Path.GetFullPath resolves the relative taxonomy path against the process's current
    /// directory.
    /// </summary>
    public TrainExtractorsScope()
        : this(new FileTaxonomyProvider(Path.GetFullPath("DocumentProcessing\\taxonomy.json")))
    {
    }

    /// <inheritdoc />
    protected override Type[] GetAcceptedPrivateChildrenTypes()
    {
        // With no private types, a child passes the base type check only by matching one of the
        // public types below.
        return Array.Empty<Type>();
    }

    /// <inheritdoc />
    protected override Type[] GetAcceptedPublicChildrenTypes()
    {
        return new[]
        {
            typeof(TrainableExtractorCodeActivity),
            typeof(TrainableExtractorAsyncCodeActivity),
            typeof(TrainableExtractorNativeActivity)
        };
    }

    /// <inheritdoc />
    protected override ActivityAction<string, Document, string, ExtractionResult[]>
        CreateActivityAction(ITrainableExtractorActivity trainable, NativeActivityMetadata metadata)
    {
        // Each delegate argument is bound to both the child's property and the action, so values
        // given to ScheduleAction arrive as the child's inputs.
        var documentText = new DelegateInArgument<string>("DocumentText");
        var dom = new DelegateInArgument<Document>("DocumentObjectModel");
        var path = new DelegateInArgument<string>("DocumentPath");
        var humanValidatedData = new DelegateInArgument<ExtractionResult[]>(nameof(HumanValidatedData));

        trainable.DocumentText = documentText;
        trainable.DocumentObjectModel = dom;
        trainable.DocumentPath = path;
        trainable.HumanValidatedData = humanValidatedData;

        var action = new ActivityAction<string, Document, string, ExtractionResult[]>
        {
            Argument1 = documentText,
            Argument2 = dom,
            Argument3 = path,
            Argument4 = humanValidatedData,
            Handler = trainable as Activity
        };

        // Registering the delegate lets the runtime schedule it later; the base keeps the returned
        // action keyed by trainable.
        metadata.AddDelegate(action);

        return action;
    }

    /// <inheritdoc />
    protected override ActivityInstance ScheduleTrainActivity(NativeActivityContext context,
        ActivityAction<string, Document, string, ExtractionResult[]> action,
        string documentText,
        Document dom, string originalFilePath, ExtractionResult[] input)
    {
        // The base only schedules when ShouldBeInvoked returned a non-empty array, so First cannot
        // fail here. That array comes from a single validated result.
        var dataExtractionParams = input.First().ResultsDocument.Bounds;
        // When mapping applies, the child receives the handler's DOM, text and path instead of the
        // originals.
        if (DocumentBoundsHandler.ShouldMap(dataExtractionParams, dom))
        {
            var documentBoundsHandler = DocumentBoundsHandler.Create(
                dataExtractionParams,
                dom,
                documentText,
                originalFilePath,
                Path.GetFileNameWithoutExtension(originalFilePath));

            // Stored before the remapping so the callbacks can dispose it; if remapping throws,
            // the catch disposes it instead and rethrows.
            _documentBoundsHandlerVariable.Set(context, documentBoundsHandler);
            try
            {
                dom = documentBoundsHandler.NewDom;
                documentText = documentBoundsHandler.NewText;
                originalFilePath = documentBoundsHandler.NewOriginalFilePath;
                // Mutates the clone made in ShouldBeInvoked, not the HumanValidatedData value
                // itself.
                documentBoundsHandler.MapBoundsToExtractionResult(input.First());
            }
            catch (Exception)
            {
                documentBoundsHandler?.Dispose();
                throw;
            }
        }

        // These callbacks replace the base ones so the handler is disposed. They still call
        // OnCompleted or OnFaulted, which completes this child's task so ExecuteAsync's WhenAll
        // can finish.
        return context.ScheduleAction(action, documentText, dom, originalFilePath, input, OnScheduleCompleted, OnScheduleFaulted);
    }

    private void OnScheduleFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
    {
        // OnFaulted marks the fault handled, so a failing extractor is traced and its task
        // completed rather than faulting the scope.
        _documentBoundsHandlerVariable.Get(faultContext)?.Dispose();
        OnFaulted(faultContext, propagatedException, propagatedFrom);
    }

    private void OnScheduleCompleted(NativeActivityContext context, ActivityInstance completedInstance)
    {
        _documentBoundsHandlerVariable.Get(context)?.Dispose();
        OnCompleted(context, completedInstance);
    }

    /// <inheritdoc />
    protected override ExtractionResult[] PrepareTrainableInput(NativeActivityContext context)
    {
        return new[] { GetHumanValidatedData(context) };
    }

    /// <inheritdoc />
    protected override void OnCacheMetadataValidate(NativeActivityMetadata metadata)
    {
        base.OnCacheMetadataValidate(metadata);
        // Runs after the base has already added its own variable.
        metadata.AddImplementationVariable(_documentBoundsHandlerVariable);

        var cfg = GetConfiguration();
        foreach (var extractor in Trainables)
        {
            // Reports, by display name, any extractor with a blank PersistenceId or with no entry
            // in the taxonomy mappings.
            if (string.IsNullOrWhiteSpace(extractor.PersistenceId) || !cfg.TaxonomyMappings.ContainsKey(extractor.PersistenceId))
            {
                metadata.AddValidationError(string.Format(Resources.PleaseConfigureAllExtractors, ((Activity)extractor).DisplayName));
            }
        }

        var taxonomy = _fileTaxonomyProvider.GetCachedTaxonomy();
        // Checks the whole configuration against the taxonomy file, independently of the
        // per-extractor check.
        if (!TaxonomyConfigurationValidator.IsValid(cfg, taxonomy, out var error))
        {
            metadata.AddValidationError(error);
        }
    }

    private ExtractorTaxonomyConfiguration GetConfiguration() => SerializationUtils.DeserializeFromString<ExtractorTaxonomyConfiguration>(TaxonomyConfiguration);

    /// <inheritdoc />
    protected override bool ShouldBeInvoked(ITrainableExtractorActivity trainableActivity, ExtractionResult[] input,
        out ExtractionResult[] trainableActivityInput)
    {
        var config = GetConfiguration();
        var results = new List<ExtractionResult>();
        var alias = GetAlias(trainableActivity);

        foreach (var result in input)
        {
            // The original type id is kept for the mapping lookup and field filtering, even after
            // the clone is renamed below.
            var documentId = result.ResultsDocument.DocumentTypeId;
            var documentTypeMapping = config.GetDocumentTypeMappingOrDefault(trainableActivity.PersistenceId, documentId);
            if (documentTypeMapping != null)
            {
                // A mapped type with no field marked ShouldExtract contributes nothing to this
                // extractor.
                var hasAcceptedFields = documentTypeMapping.FieldMappings.Values
                    .Where(f => f.ShouldExtract)
                    .Any();
                if (hasAcceptedFields)
                {
                    var clonedResult = SerializationUtils.Clone(result);

                    // Example: ExtractorDocumentTypeId set gives the normalized extractor id,
                    // while an empty value keeps the original id.
                    clonedResult.ResultsDocument.DocumentTypeId = !string.IsNullOrEmpty(documentTypeMapping.ExtractorDocumentTypeId)
                        ? ExtractorTaxonomyConfiguration.NormalizeId(documentTypeMapping.ExtractorDocumentTypeId)
                        : documentId;

                    clonedResult.ResultsDocument.Fields = DataPointsFilter.FilterByTaxonomyConfiguration(trainableActivity.PersistenceId, documentId,
                        clonedResult.ResultsDocument.Fields, config);

                    // Keeps payloads whose Id equals the alias; with no alias only payloads with a
                    // null Id survive, and null payloads become an empty array.
                    clonedResult.ExtractorPayloads = clonedResult.ExtractorPayloads
                        ?.Where(ep => ep.Id == alias).ToArray()
                        ?? Array.Empty<ExtractorPayload>();

                    results.Add(clonedResult);
                }
            }
        }

        trainableActivityInput = results.ToArray();
        // False makes the base skip this child without adding a task for it.
        return results.Any();
    }

    private string GetAlias(ITrainableExtractorActivity trainableActivity)
    {
        var config = GetConfiguration();
        string alias = null;
        // Alias stays null when there is no alias dictionary or no entry for this PersistenceId.
        config.ExtractorsAliases?.TryGetValue(trainableActivity.PersistenceId, out alias);
        return alias;
    }

    private ExtractionResult GetHumanValidatedData(ActivityContext context)
    {
        return HumanValidatedData.Get(context) ?? throw new ArgumentException(Resources.MissingHumanValidatedData);
    }
}
