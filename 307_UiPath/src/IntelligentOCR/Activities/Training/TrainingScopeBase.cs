using System;
using System.Activities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.DocumentClassification.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;
using Document = UiPath.DocumentProcessing.Contracts.Dom.Document;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;

namespace UiPath.IntelligentOCR.Activities.Training;

/// <summary>
///     Base activity used for the purpose of wrapping a particular "trainable" class of activities.
/// </summary>
/// <typeparam name="T">An <see cref="IPersistedActivity" /> type that is able to be extended and/or "trained".</typeparam>
public abstract class TrainingScopeBase<T> : AsyncTaskNativeActivity where T : IPersistedActivity
{
    private readonly Dictionary<T, ActivityAction<string, Document, string, ExtractionResult[]>> _actions;

    /// <summary>
    ///     Processes dependent arguments and composes an input for the child activities.
    /// </summary>
    /// <param name="context">Activity execution context.</param>
    /// <returns>Composed input of type <see cref="ExtractionResult" />[] for the child activities.</returns>
    protected abstract ExtractionResult[] PrepareTrainableInput(NativeActivityContext context);

    /// <summary>
    ///     Based on the provided input defines if the child activities should be invoked (computes
    ///     <paramref name="trainableActivityInput" />)
    /// </summary>
    /// <param name="trainableActivity">Trainable activity instance.</param>
    /// <param name="input">Input for the parent activity.</param>
    /// <param name="trainableActivityInput">
    ///     If the child activities should be invoked this will contain the processed (filtered)
    ///     they need.
    /// </param>
    /// <returns><b>True</b> children activities should be invoked, othervise <b>false</b>.</returns>
    protected abstract bool ShouldBeInvoked(T trainableActivity, ExtractionResult[] input,
        out ExtractionResult[] trainableActivityInput);

    /// <summary>
    ///     Gets a list of accepted types for activities that should be inherited from this instance (as prvate childrens)
    /// </summary>
    /// <returns>Array of acceptable types.</returns>
    protected abstract Type[] GetAcceptedPrivateChildrenTypes();

    /// <summary>
    ///     Gets a list of accepted types for activities that should be inherited from this instance (as public childrens).
    /// </summary>
    /// <returns>Array of acceptable types.</returns>
    protected abstract Type[] GetAcceptedPublicChildrenTypes();

    /// <summary>
    ///     Creates an activity action for a given trainable activity and metadata.
    /// </summary>
    /// <param name="trainable">Instance of trainable activity that we want to wrap in an activity action.</param>
    /// <param name="metadata">Current activity metadata to which the action will be added as a delegate.</param>
    /// <returns>Activity action (that has a bounded delegate reference)</returns>
    protected abstract ActivityAction<string, Document, string, ExtractionResult[]> CreateActivityAction(T trainable,
        NativeActivityMetadata metadata);

    /// <summary>
    ///     Gets or sets the text of the document.
    /// </summary>
    /// <value>
    ///     The document text, as a <see cref="string" />.
    /// </value>
    [RequiredArgument]
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.DocumentTextDisplayName))]
    [LocalizedDescription(nameof(Resources.DocumentTextDescription))]
    public InArgument<string> DocumentText { get; set; }

    /// <summary>
    ///     Gets or sets the document object model of the document.
    /// </summary>
    /// <value>
    ///     The document as a <see cref="Document" />.
    /// </value>
    [RequiredArgument]
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.DocumentObjectModelDisplayName))]
    [LocalizedDescription(nameof(Resources.DocumentObjectModelDescription))]
    public InArgument<Document> DocumentObjectModel { get; set; }

    /// <summary>
    ///     Gets or sets the path of the document.
    /// </summary>
    /// <value>
    ///     The document path, as a <see cref="string" />.
    /// </value>
    [RequiredArgument]
    [LocalizedCategory(nameof(Resources.Input))]
    [LocalizedDisplayName(nameof(Resources.DocumentPathDisplayName))]
    [LocalizedDescription(nameof(Resources.DocumentPathDescription))]
    public InArgument<string> DocumentPath { get; set; }

    /// <summary>
    ///     Gets or sets the taxonomy config stored in activity model
    /// </summary>
    /// <value>
    ///     The taxonomy config, as a serialized JSON <see cref="string" />
    /// </value>
    [Browsable(false)]
    public string TaxonomyConfiguration { get; set; }

    /// <summary>
    ///     The direct child activities of type <typeparamref name="T" /> contained within this <see cref="TrainingScopeBase{T}" />.
    /// </summary>
    [Browsable(false)]
    public Collection<T> Trainables { get; set; }

    private readonly Variable<Dictionary<Activity, TaskCompletionSource<bool>>> _tasks = new();

    internal TrainingScopeBase(IFileTaxonomyProvider fileTaxonomyProvider)
    {
        Trainables = new Collection<T>();
        TaxonomyConfiguration = SerializationUtils.SerializeToString(new ClassifierTaxonomyConfiguration());
        _actions = new();
    }

    protected TrainingScopeBase()
        : this(new FileTaxonomyProvider(Path.GetFullPath("DocumentProcessing\\taxonomy.json")))
    {
    }

    /// <inheritdoc />
    protected override void CacheMetadata(NativeActivityMetadata metadata)
    {
        base.CacheMetadata(metadata);

        metadata.SetArgumentsCollection(metadata.GetArgumentsWithReflection());
        metadata.AddImplementationVariable(_tasks);
        metadata.SetChildrenCollection(new Collection<Activity>());

        // CacheMetadata can run more than once for the same instance. Without clearing, re-adding
        // an existing trainable would throw on the duplicate key.
        _actions.Clear();

        // Without trainables, no actions are created and validation stops here. ExecuteAsync then
        // has nothing to schedule.
        if (!Trainables.Any())
        {
            metadata.AddValidationError(Resources.MissingTrainableException);
            return;
        }

        OnCacheMetadataValidate(metadata);

        foreach (var trainable in Trainables)
        {
            var action = CreateActivityAction(trainable, metadata);
            _actions.Add(trainable, action);
        }
    }

    /// <inheritdoc />
    protected override async Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context,
        CancellationToken cancellationToken)
    {
        // The completion sources are keyed by child activity. The callbacks look them up through
        // the workflow variable, because they receive only the context and the finished instance.
        var trainingResult = new Dictionary<Activity, TaskCompletionSource<bool>>();
        _tasks.Set(context, trainingResult);

        var documentText = GetText(context);
        var dom = GetDom(context);
        var originalFilePath = GetOriginalFile(context);

        // The document object model is tokenized once and reused for both the text check and every
        // bounds check below.
        var tokenizedDocument = DocumentMapper.Map(dom);

        // A text length that disagrees with the layout would make offsets in the results point at
        // the wrong words. The run therefore fails before any child is scheduled.
        if (!DataValidator.TextLengthMatches(tokenizedDocument, documentText))
        {
            throw new ArgumentException(Resources.DomTextMismatch);
        }

        var input = PrepareTrainableInput(context);

        foreach (var extractionResult in input)
        {
            // Null entries skip the bounds check. Any non-null result whose bounds do not fit the
            // document stops the whole run.
            if (extractionResult is not null && !DataValidator.AreResultsBoundsMatching(ResultsMapper.Map(extractionResult), tokenizedDocument))
            {
                throw new ArgumentException(Resources.HumanValidatedExtractionResultDomMismatch);
            }
        }

        foreach (var trainable in Trainables)
        {
            var isValidForTraining = ShouldBeInvoked(trainable, input, out var trainableInput);
            if (!isValidForTraining)
            {
                continue;
            }

            // The completion source is registered before scheduling, so a callback arriving for
            // this child always finds its entry.
            trainingResult.Add(trainable as Activity, new TaskCompletionSource<bool>());

            // Children are only scheduled here. They run after this method yields, which is why
            // the wait below is needed.
            ScheduleTrainActivity(context, _actions[trainable], documentText, dom, originalFilePath, trainableInput);
        }

        // This waits until every scheduled child has signalled through OnCompleted or OnFaulted.
        // When no child qualified, the set is empty and the wait ends at once.
        await Task.WhenAll(trainingResult.Values.Select(v => v.Task));

        // Nothing remains to do on the workflow thread once all children have finished.
        return _ =>
        {
        };
    }

    /// <summary>
    ///     Before cache metadata is completed, this function can potentially enrich the metadata with validation errors and
    ///     properties
    /// </summary>
    /// <param name="metadata">Current activity metadata</param>
    protected virtual void OnCacheMetadataValidate(NativeActivityMetadata metadata)
    {
        if (!Trainables.Any())
        {
            metadata.AddValidationError(Resources.MissingTrainableException);
            return;
        }
        // A persistence id must be either empty or start with "UI". Any other value set by hand is
        // reported.
        if (Trainables.Any(e => !string.IsNullOrEmpty(e.PersistenceId) && !e.PersistenceId.StartsWith("UI")))
        {
            metadata.AddValidationError(Resources.DoNotAssignAnyValueToPersistenceId);
        }

        var privateChildrenTypes = GetAcceptedPrivateChildrenTypes();
        var publicChildrenTypes = GetAcceptedPublicChildrenTypes();
        foreach (var trainable in Trainables)
        {
            // A child passes if it is an instance of any accepted public or private type. The
            // error message lists only the public types.
            if (publicChildrenTypes.Any(c => c.IsInstanceOfType(trainable)))
            {
                continue;
            }

            if (privateChildrenTypes.Any(c => c.IsInstanceOfType(trainable)))
            {
                continue;
            }

            var validTypes = string.Join(", ", publicChildrenTypes.Select(a => a.Name));
            metadata.AddValidationError(String.Format(Resources.TrainableMustDeriveFromAbstractClasses, trainable.GetType().Name, validTypes));
        }
    }

    /// <summary>
    ///     Wrapper/helper function for calling <see cref="NativeActivityContext.ScheduleAction" />, intended for overriding
    /// </summary>
    /// <param name="context">Current activity context</param>
    /// <param name="action">Prepared activity action</param>
    /// <param name="documentText">Document text</param>
    /// <param name="dom">Document object model</param>
    /// <param name="originalFilePath">Physical path where the source document is located</param>
    /// <param name="input">Human validated extraction result</param>
    /// <returns>Activity instance created by context</returns>
    protected virtual ActivityInstance ScheduleTrainActivity(NativeActivityContext context,
        ActivityAction<string, Document, string, ExtractionResult[]> action,
        string documentText,
        Document dom, string originalFilePath, ExtractionResult[] input)
    {
        // This is the default scheduling with the plain callbacks. TrainExtractorsScope overrides
        // it to wrap them with disposal.
        return context.ScheduleAction(action, documentText, dom, originalFilePath, input, OnCompleted, OnFaulted);
    }

    protected Document GetDom(ActivityContext context)
    {
        return DocumentObjectModel.Get(context) ?? throw new ArgumentException(Resources.MissingDomException);
    }

    protected void OnCompleted(NativeActivityContext context, ActivityInstance completedInstance)
    {
        SetResult(context, completedInstance);
    }

    protected void OnFaulted(NativeActivityFaultContext faultContext, Exception propagatedException,
        ActivityInstance propagatedFrom)
    {
        // Failures are only traced here. The child is still marked finished, so the wait in
        // ExecuteAsync does not block on it.
        Trace.TraceError($"Error encountered during training: {propagatedException}");

        faultContext.HandleFault();
        SetResult(faultContext, propagatedFrom);
    }

    private void SetResult(NativeActivityContext context, ActivityInstance activityInstance)
    {
        // TrySetResult tolerates a second signal for the same child without throwing. Faulted and
        // completed children both resolve to true.
        _tasks.Get(context)[activityInstance.Activity].TrySetResult(true);
    }

    private string GetText(ActivityContext context)
    {
        return DocumentText.Get(context) ?? throw new ArgumentException(Resources.MissingTextException);
    }

    private string GetOriginalFile(ActivityContext context)
    {
        return DocumentPath.Get(context) ?? throw new ArgumentException(Resources.MissingOriginalFilePathException);
    }
}
