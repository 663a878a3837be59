/*
 * Contracts for design view models: service lookup, designer data queries for choice sets and
 * entities, dispatchers that run mutations, change notification, script execution, rule execution
 * and validation. Two mutation shapes appear: a plain Action and a function returning a list of
 * property names. The internal interfaces hold update, validation and rule machinery that stays
 * inside the assembly.
 */
using System.Activities.DesignViewModels.Interfaces;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

public interface IDesignServices
{
    /// <summary>
    /// Resolves a service by type T.
    /// </summary>
    T GetService<T>();
}

public interface IDesignerDataService
{
    ValueTask<GetChoiceSetResult> GetChoiceSetById(Guid id, CancellationToken cancellationToken = default);
    ValueTask<GetChoiceSetsResult> GetChoiceSets(CancellationToken cancellationToken = default);
    ValueTask<GetEntityResult> GetEntityById(Guid id, CancellationToken cancellationToken = default);
    ValueTask<GetEntitiesResult> GetEntities(CancellationToken cancellationToken = default);
    /// <summary>
    /// Unlike the queries above, this takes no cancellation token.
    /// </summary>
    ValueTask RequestMorphActivity(Activity activity, string entityName);
}

internal interface IDesignerPropertiesViewModelInternal
{
    /// <summary>
    /// The mutation itself returns a list of property names, and the call gives back such a list
    /// asynchronously.
    /// </summary>
    ValueTask<IReadOnlyList<string>> UpdateAsyncInternal(ViewModelMutationDelegate mutation);

    ValueTask ExecuteValidationAsync();

    IReadOnlyList<string> GetChangedPropertyNames();

    int ValidationExecutionCount { get; }
    IDesignServices Services { get; }
}

public interface IExpressionManagement
{
    Argument Create(string expression, Type argumentType, Activity parent);
    string GetExpression(object expression);
}

internal interface IInternalDataSourceConfigured<in T>
{
    void SetNullValue(T nullValue);
}

internal interface IInternalPropertyGridProvider
{
    Designer.BackEnd.Property[] GetPropertyGrid();
}

public interface INotificationSource
{
    INotifyPropertyChanged Source { get; }
    string PropertyName { get; }
}

public interface IRemoteScriptExecutor
{
    /// <summary>
    /// Runs a script and returns a typed result; the timeout, in milliseconds, is 0 when omitted.
    /// </summary>
    Task<T> ExecuteAsync<T>(string scriptContent, uint timeoutInMilliseconds = 0);
    Task Load(string scriptContent);
}

public interface IUIConnectionService
{
    Task<string> StartAsync(long folderId, string url = null, string connectionId = null);
}

public interface IViewModelBaseDispatcher
{
    /// <summary>
    /// Unlike IViewModelDispatcher.Invoke, the mutation here returns a list of property names.
    /// </summary>
    void Invoke(Func<IReadOnlyList<string>> mutation);
}

public interface IViewModelBaseDispatcherFactory
{
    IViewModelBaseDispatcher CreateDispatcher(IDesignServices services);
}

public interface IViewModelChangesService
{
    ValueTask NotifyChanges(IEnumerable<ViewModelChange> changes);
    ValueTask NotifyReplace(IEnumerable<ViewModelReplace> replaceRequest);
    ValueTask NotifyRefresh(IEnumerable<string> idRefsToRefresh);
}

public interface IViewModelDispatcher
{
    void Invoke(Action mutation);
}

public interface IViewModelDispatcherFactory
{
    IViewModelDispatcher CreateDispatcher(IDesignServices services);
}

internal interface IViewModelMediatorDispatcher
{
    /// <summary>
    /// Posts a mutation without returning a result.
    /// </summary>
    void PostUpdate(ViewModelMutationDelegate mutation);
}

internal interface IViewModelRulesExecutor
{
    IReadOnlyList<string> GetRuleNames();

    void RegisterRule(string name, Action action, bool runOnInit);
    /// <summary>
    /// Rules may be synchronous or task-returning, and runOnInit is set when each one is
    /// registered.
    /// </summary>
    void RegisterRule(string name, Func<Task> asyncAction, bool runOnInit);

    void AddRuleDebuggingDetails(string ruleName, string ruleDebuggingDetails);

    /// <summary>
    /// The source pairs an INotifyPropertyChanged object with a property name.
    /// </summary>
    void MarkDirtyRules(INotificationSource source, IEnumerable<string> ruleNames);

    Task Execute();

    Task ExecuteAll();

    void MarkAlwaysDirtyRule(string ruleName);

    IEnumerable<ValidationResult> Errors { get; }

    event EventHandler ExecutionStarted;
    event EventHandler ExecutionFinished;
}

public interface IViewModelValidator
{
    IEnumerable<ValidationResult> ValidationResults { get; }

    /// <summary>
    /// Property checks can be joined by optional synchronous and asynchronous model-level
    /// validation callbacks, both null by default.
    /// </summary>
    ValueTask ValidateAsync(IReadOnlyList<ReadOnlyDesignProperty> properties, Func<IEnumerable<ValidationResult>> modelValidation = null, Func<ValueTask<ICollection<ValidationResult>>> modelValidationAsync = null);

    void AddExternalValidations(IEnumerable<ValidationResult> externalValidations);

    IEnumerable<ValidationResult> GetValidationResults(string propName);
}

public interface IWasmCommunicationChannel
{
    event EventHandler<WasmMessageEventArgs> WasmMessageReceived;
    ValueTask SendMessageAsync(string message);
    /// <summary>
    /// Incoming messages are passed in through OnMessageReceived; listeners subscribe to
    /// WasmMessageReceived.
    /// </summary>
    void OnMessageReceived(string message);
}
