/*
 * Stores an optionally named async rule action and whether it runs on initialization.
 */
using System.Threading.Tasks;

namespace System.Activities.DesignViewModels;

internal sealed record RuleRegistration(string? RuleName, Func<Task> AsyncAction, bool RunOnInit);
