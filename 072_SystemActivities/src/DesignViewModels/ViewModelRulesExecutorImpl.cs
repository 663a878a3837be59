/*
 * Runs named rules for one model type and re-runs them as they are marked dirty, recording rule
 * failures as validation errors instead of throwing. Rules are registered under unique names and
 * looked up by name at run time. Property-change notifications add rule names to an immutable
 * dirty set. Execute then drains that set in passes under an async lock until a pass marks nothing
 * new. Rules marked always-dirty run in every pass, and a nesting counter stops runaway cascades.
 */
using Utils = System.Activities.ViewModels.Utils;
using System.Activities.ViewModels.Utils;
using System.Collections.Immutable;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace System.Activities.DesignViewModels;

internal class ViewModelRulesExecutorImpl : IViewModelRulesExecutor
{
    /// <summary>
    /// Upper bound on non-empty dirty passes within one Execute call; the eleventh such pass throws
    /// EndlessLoopException.
    /// </summary>
    private const int MaxExecutionNestLevel = 10;

    private readonly Type _modelType;
    private readonly object _rulesLock = new();
    /// <summary>
    /// Optional text per rule name, handed to the profiler when that rule runs.
    /// </summary>
    private readonly Dictionary<string, string> _ruleDebuggingInfo = new();
    private readonly AsyncLock _executionLock = new();
    /// <summary>
    /// Keeps registration order and the runOnInit flag for ExecuteAll, while _dict gives lookup by
    /// name; both are changed only under _rulesLock.
    /// </summary>
    private readonly List<RuleRegistration> _rules = new();
    private readonly Dictionary<string, Func<Task>> _dict = new();

    /// <summary>
    /// Counts the dirty passes of the current Execute call and is reset to 0 when the loop ends
    /// normally.
    /// </summary>
    private int _executionDepth;
    /// <summary>
    /// Rules waiting to run; swapped atomically for an empty set at the start of each pass, so
    /// marks made during a pass land in the next one.
    /// </summary>
    private ImmutableHashSet<string> _dirtyRules = ImmutableHashSet<string>.Empty;
    private ImmutableHashSet<string> _alwaysDirtyRules = ImmutableHashSet<string>.Empty;

    private readonly ExecutionResult _executionResult = new();

    private class ExecutionResult
    {
        public List<ValidationResult> Errors { get; init; } = new();

        /// <summary>
        /// Each failure becomes a ValidationResult with the exception message and the member name
        /// "Rule &lt;name&gt;", e.g. "Rule CheckTimeout".
        /// </summary>
        public void Add(string ruleName, Exception exception)
        {
            // better to expose error at runtime than crash inside rule which is implicitly called inside a setter.
            Errors.Add(new(exception.Message, new[] { $"Rule {ruleName}" }.ToList()));
        }

        public void Clear() => Errors.Clear();
    }

    /// <summary>
    /// Name of the rule running right now, so MarkDirtyRules can skip it.
    /// </summary>
    private string? _executingRuleName;

    public event EventHandler? ExecutionStarted;
    public event EventHandler? ExecutionFinished;

    public ViewModelRulesExecutorImpl(Type modelType)
    {
        _modelType = modelType;
    }

    public IEnumerable<ValidationResult> Errors => _executionResult.Errors;

    public IReadOnlyList<string> GetRuleNames()
    {
        lock (_rulesLock)
        {
            // Returns a copy, so callers can enumerate it while other threads register rules.
            return _dict.Keys.ToArray();
        }
    }

    public void RegisterRule(string name, Action action, bool runOnInit = true)
    {
        // Wraps a synchronous rule as one that returns an already completed task, so every rule
        // runs through the same async path.
        RegisterRule(name, () =>
        {
            action();
            return Task.CompletedTask;
        }, runOnInit);
    }

    public void RegisterRule(string name, Func<Task> asyncAction, bool runOnInit = true)
    {
        lock (_rulesLock)
        {
            try
            {
                // Dictionary.Add throws on a repeated name before _rules is touched, so a
                // duplicate leaves both collections unchanged.
                _dict.Add(name, asyncAction);
                _rules.Add(new RuleRegistration(name, asyncAction, runOnInit));
            }
            catch (ArgumentException e)
            {
                throw new ArgumentException($"Possible duplicate rule name: {name}", e);
            }
        }
    }

    private Func<Task> FindRule(string rule)
    {
        lock (_rulesLock)
        {
            // Unknown names throw InvalidOperationException; inside Execute this happens outside
            // SafeExecuteRule, so it ends the run rather than becoming a rule error.
            if (!_dict.TryGetValue(rule, out Func<Task>? action))
            {
                throw new InvalidOperationException($"Rule {rule} not found in rules collection");
            }

            return action;
        }
    }

    protected string GetDebuggingDetails(string ruleName)
    {
        if (!_ruleDebuggingInfo.TryGetValue(ruleName, out string? debuggingDetails))
        {
            return string.Empty;
        }

        return debuggingDetails;
    }

    public void AddRuleDebuggingDetails(string ruleName, string ruleDebuggingDetails)
    {
        // Overwrites any earlier details for the same rule.
        _ruleDebuggingInfo[ruleName] = ruleDebuggingDetails;
    }

    public virtual void MarkDirtyRules(INotificationSource source, IEnumerable<string> ruleNames)
    {
        string propValue = "not available";
        if (source.Source is DesignProperty designProperty)
        {
            string? propName = source.PropertyName;
            // Reads the changed property off DesignProperty by reflection just to log its new
            // value, e.g. PropertyName "Value" logs the current Value; other sources log "not
            // available".
            PropertyInfo? prop = typeof(DesignProperty).GetProperty(propName);
            if (prop != null)
            {
                propValue = prop.GetValue(source.Source)?.ToString() ?? "null";
            }
        }

        ViewModelLogger.Info?.WriteLine($"{source.Source}.{source.PropertyName} changed to [{propValue}]");

        foreach (string rule in ruleNames)
        {
            // A rule that changes a property it also listens to would otherwise mark itself dirty
            // and run again in the next pass.
            if (rule == _executingRuleName)
            {
                continue;
            }

            // ImmutableInterlocked.Update retries until its swap wins, so concurrent marks are not
            // lost, and the set stores a name only once however often it is marked.
            ImmutableInterlocked.Update(ref _dirtyRules, (hashset, item) => hashset.Add(item), rule);
        }
    }

    public virtual void MarkAlwaysDirtyRule(string ruleName)
    {
        ImmutableInterlocked.Update(ref _alwaysDirtyRules, (hashset, item) => hashset.Add(item), ruleName);
    }

    protected virtual async ValueTask ExecuteRule(string ruleName, Func<Task> asyncAction)
    {
        using var op = Utils.Profiler.Instance?.Operation(_modelType, $"Rule({ruleName})", GetDebuggingDetails(ruleName));
        // A rule that returns null instead of a task counts as finished.
        Task? task = asyncAction();
        if (task is not null)
        {
            await task;
        }
    }

    private void BeginExecuteSnapshot(ImmutableHashSet<string> snapshot)
    {
        // Only non-empty passes are counted; a pass that runs only always-dirty rules does not add
        // to the depth.
        _ = Interlocked.Increment(ref _executionDepth);
        if (_executionDepth > MaxExecutionNestLevel)
        {
            var currentRulesString = string.Join(", ", snapshot);
            throw new EndlessLoopException($"Possible endless loop in executing rules. Following rules [{currentRulesString}] are still executing in step {_executionDepth}.");
        }
    }

    /// <summary>
    /// The lock keeps Execute and ExecuteAll from running at once. Errors from the previous run are
    /// cleared first. Example: rule A changes a property that marks B; pass 1 runs A, pass 2 runs
    /// B, and the loop ends once a pass leaves the dirty set empty. Always-dirty rules run once per
    /// pass, including at least once when nothing was dirty.
    /// </summary>
    public virtual async Task Execute()
    {
        using var l = await _executionLock.Acquire();
        using var _ = Utils.Profiler.Instance?.Operation(_modelType, "ExecuteRules");
        _executionResult.Clear();

        try
        {
            OnExecutionStarted();

            ImmutableHashSet<string> currentRules = Interlocked.Exchange(ref _dirtyRules, ImmutableHashSet<string>.Empty);
            do
            {
                if (currentRules.IsEmpty == false)
                {
                    BeginExecuteSnapshot(currentRules);

                    foreach (string ruleName in currentRules)
                    {
                        Func<Task> asyncAction = FindRule(ruleName);
                        await SafeExecuteRule(ruleName, asyncAction);
                    }
                }

                // Snapshots the always-dirty set because it can grow while the rules await.
                string[] alwaysDirty = _alwaysDirtyRules.ToArray();
                foreach (string ruleName in alwaysDirty)
                {
                    Func<Task> asyncAction = FindRule(ruleName);
                    await SafeExecuteRule(ruleName, asyncAction);
                }

                currentRules = Interlocked.Exchange(ref _dirtyRules, ImmutableHashSet<string>.Empty);
            } while (!currentRules.IsEmpty);

            Interlocked.Exchange(ref _executionDepth, 0);
        }
        finally
        {
            // Listeners hear ExecutionFinished even when the run ends with an exception such as
            // EndlessLoopException.
            OnExecutionFinished();
        }
    }

    /// <summary>
    /// Runs every rule registered with runOnInit in registration order, once each, ignoring the
    /// dirty sets; errors are appended to the current list without clearing it first, and no start
    /// or finish events are raised.
    /// </summary>
    public virtual async Task ExecuteAll()
    {
        using var _ = Utils.Profiler.Instance?.Operation(_modelType, "ExecuteAllRules");
        using var l = await _executionLock.Acquire();

        foreach ((string? ruleName, Func<Task>? asyncAction, bool runOnInit) in _rules)
        {
            if (!runOnInit)
            {
                continue;
            }

            await SafeExecuteRule(ruleName, asyncAction);
        }
    }

    protected virtual void OnExecutionStarted()
    {
        ExecutionStarted?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnExecutionFinished()
    {
        ExecutionFinished?.Invoke(this, EventArgs.Empty);
    }

    private async Task SafeExecuteRule(string ruleName, Func<Task> asyncAction)
    {
        try
        {
            // Set for the duration of the rule so notifications it triggers do not re-mark it.
            _executingRuleName = ruleName;
            await ExecuteRule(ruleName, asyncAction);
        }
        catch (Exception e)
        {
            // Any exception from a rule is recorded in Errors instead of propagating, so the
            // remaining rules still run.
            _executionResult.Add(ruleName, e);
        }
        finally
        {
            _executingRuleName = null;
        }
    }
}
