/*
 * Gathers the context frames contributed by a target activity, its earlier siblings and its
 * ancestors, then resolves their arguments into expressions. GetContextTrace walks
 * BuildActivityTrace and looks up a context definition by each activity's type in a map built
 * lazily from the expression service. It asks that definition for frames and keeps only those that
 * ResolveFrame can resolve. Arguments without an expression get a generated out-binding and become
 * BindedContextArgument, which SaveBindings later writes back into the model. The binding context
 * is cached for one trace and cleared at the start of each GetContextTrace.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using Activity = System.Activities.Activity;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Services
{
    internal class ContextTraceService : IContextTraceService
    {
        /// <summary>
        /// Built on first use and never rebuilt, so definitions the expression service offers later
        /// are not seen. The keys are Type objects.
        /// </summary>
        private Dictionary<object, UiPath.Activities.Contracts.CommonScenarios.ContextDefinition> _contextDefinitionOverrides;
        private readonly IExpressionService _expressionService;
        private readonly IActivityBindingService _activityBindingService;

        public ContextTraceService(IExpressionService expressionService, IActivityBindingService activityBindingService)
        {
            _expressionService = expressionService;
            _activityBindingService = activityBindingService;
        }

        /// <summary>
        /// Writes only the arguments that ResolveContextArgument created as bindings. Each
        /// expression is set as text on the owner's property at the recorded path, and
        /// modelTreeManager is not used.
        /// </summary>
        public void SaveBindings(IScenarioInstance scenario, ModelTreeManager modelTreeManager)
        {
            foreach (var arg in scenario.MatchedArguments.Arguments.Where(a => a.Argument is BindedContextArgument))
            {
                arg.Owner.GetPropertyByPath(arg.Argument.PropertyPath).SetValueFromString(arg.Argument.ArgumentExpression);
            }
        }

        private Dictionary<object, UiPath.Activities.Contracts.CommonScenarios.ContextDefinition> GetContextDefinitionProvidersMap()
        {
            if (_contextDefinitionOverrides == null)
            {
                _contextDefinitionOverrides = new Dictionary<object, UiPath.Activities.Contracts.CommonScenarios.ContextDefinition>();

                var contextDefinitions = _expressionService.GetContextDefinitions();
                foreach (var contextDefinition in contextDefinitions)
                {
                    // Type names that cannot be resolved are skipped instead of throwing. A later
                    // definition for the same type replaces an earlier one.
                    var type = Type.GetType(contextDefinition.ActivityType, throwOnError: false);
                    if (type != null)
                    {
                        _contextDefinitionOverrides[type] = contextDefinition;
                    }
                }
            }

            return _contextDefinitionOverrides;
        }

        public ContextTrace GetContextTrace(Activity target, ModelTreeManager modelTreeManager)
        {
            var frames = new List<UiPath.Activities.Contracts.CommonScenarios.ContextFrame>();

            // The cached expression context belongs to whichever workflow the previous trace used,
            // so it is cleared before any new binding is generated.
            ResetBindingMechanism();

            var contextDefinitionLocators = GetContextDefinitionProvidersMap();

            foreach (var trace in BuildActivityTrace(target))
            {
                IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> results = null;

                var type = trace.Activity.GetType();
                // A generic activity is looked up by its open definition, so all closed versions
                // of one generic activity share one definition.
                if (type.IsGenericType)
                {
                    type = type.GetGenericTypeDefinition();
                }

                if (contextDefinitionLocators.TryGetValue(type, out var contextFramesProvider))
                {
                    var modelItem = modelTreeManager.GetModelItem(trace.Activity, true);
                    results = contextFramesProvider.GetContextFrames(modelItem, trace.ContextType);
                }

                // A missing definition and an empty result are treated alike: neither adds frames.
                if (results != null && results.Any())
                {
                    var resolvedFrames = ResolveContextFrames(results);
                    frames.AddRange(resolvedFrames);
                }
            }

            return new ContextTrace(frames);
        }

        public Activity[] GetParents(Activity target)
        {
            // Keeps only ancestors, nearest parent first. The target itself and any sibling along
            // the way are tagged Self and dropped.
            return BuildActivityTrace(target).Where(at => at.ContextType == UiPath.Activities.Contracts.CommonScenarios.ActivityContextType.Parent).Select(at => at.Activity).ToArray();
        }

        /// <summary>
        /// Yields the item, then its preceding siblings from nearest to farthest, then recursively
        /// the parent's trace with isParent set. For example, with A, B, C under P under R, tracing
        /// C gives C(Self), B(Self), A(Self), P(Parent), P's earlier siblings (Self), then
        /// R(Parent).
        /// </summary>
        private IEnumerable<(Activity Activity, UiPath.Activities.Contracts.CommonScenarios.ActivityContextType ContextType)> BuildActivityTrace(Activity item, bool isParent = false)
        {
            if (item == null)
            {
                yield break;
            }

            yield return (item, isParent ? UiPath.Activities.Contracts.CommonScenarios.ActivityContextType.Parent : UiPath.Activities.Contracts.CommonScenarios.ActivityContextType.Self);

            Activity parent = item.GetParent();

            if (parent != null)
            {
                // Siblings come from WorkflowInspectionServices. If the item is not among them, no
                // siblings are yielded, but the parent is still walked.
                var siblings = WorkflowInspectionServices.GetActivities(parent).ToArray();
                var index = Array.IndexOf(siblings, item);

                if (index >= 0)
                {
                    for (var i = index - 1; i >= 0; i--)
                    {
                        yield return (siblings[i], UiPath.Activities.Contracts.CommonScenarios.ActivityContextType.Self);
                    }
                }

                foreach (var parentTrace in BuildActivityTrace(parent, true))
                {
                    yield return parentTrace;
                }
            }
        }

        /// <summary>
        /// Cached for the current trace only, and cleared by ResetBindingMechanism at the start of
        /// each GetContextTrace.
        /// </summary>
        private TokenizableOutArgumentExpressionContext _expressionContext; //caching ref

        private void ResetBindingMechanism()
        {
            _expressionContext = null;
        }

        private string GenerateBindingExpression(ModelProperty modelProperty, string argName, Type argType)
        {
            var wf = modelProperty.Parent.Root;

            // Created from the root of the first property that needs a binding, then reused until
            // the next reset, so every binding in one trace shares this context.
            _expressionContext = _expressionContext ?? (_expressionContext = new TokenizableOutArgumentExpressionContext(wf, _expressionService));

            var bindedSyntax = _activityBindingService.GetBindingExpression(_expressionContext, argType, argName, ExpressionDirection.Out);

            return bindedSyntax.RawExpression;
        }

        private UiPath.Activities.Contracts.CommonScenarios.ContextArgument ResolveContextArgument(ModelProperty property, UiPath.Activities.Contracts.CommonScenarios.ContextArgument arg)
        {
            string argExpression;

            // For a delegate argument, the expression is the Name of the assigned delegate
            // argument rather than an expression string.
            if (property.PropertyType.IsSubclassOfRawGeneric(typeof(DelegateInArgument<>)))
            {
                argExpression = property.Value.Properties["Name"].GetExpressionString();
            }
            else
            {
                argExpression = property.GetExpressionString();
            }

            // The definition's declared type takes precedence; otherwise the property's first
            // generic argument is used, for example String for InArgument<String>.
            var type = arg.Type ?? property.PropertyType.GenericTypeArguments?.FirstOrDefault();

            // An empty property gets a generated out-binding and is returned as
            // BindedContextArgument so SaveBindings can write it later. If no binding is produced,
            // null drops the argument.
            if (string.IsNullOrWhiteSpace(argExpression))
            {
                argExpression = GenerateBindingExpression(property, arg.ArgumentName, type);

                if (argExpression != null)
                {
                    return new BindedContextArgument(arg.PropertyPath, arg.ArgumentName, argExpression, type, arg.TypeMetadata);
                }
            }
            else
            {
                // A property that is already set is used as it is, and its expression also serves
                // as the name when the definition gave none.
                return new UiPath.Activities.Contracts.CommonScenarios.ContextArgument(arg.ArgumentName ?? argExpression, argExpression, type, arg.TypeMetadata);
            }

            return null;
        }

        private UiPath.Activities.Contracts.CommonScenarios.ContextFrame ResolveFrame(UiPath.Activities.Contracts.CommonScenarios.ContextFrame frame)
        {
            // The check is for null only, so a frame whose expressions are all non-null, even
            // empty ones, is returned unchanged. A frame with no arguments falls through and
            // resolves to null.
            if (frame.Arguments.Any() && frame.Arguments.All(f => f.ArgumentExpression != null))
            {
                //if all of it is resolved, return directly
                return frame;
            }

            var args = new List<UiPath.Activities.Contracts.CommonScenarios.ContextArgument>();

            foreach (var arg in frame.Arguments)
            {
                // Arguments that already have an expression are kept. The others need a property
                // path that leads to an existing property, or they are dropped.
                if (!string.IsNullOrWhiteSpace(arg.ArgumentExpression))
                {
                    args.Add(arg);
                }
                else if (!string.IsNullOrWhiteSpace(arg.PropertyPath))
                {
                    var property = frame.Owner.GetPropertyByPath(arg.PropertyPath);

                    if (property != null)
                    {
                        var result = ResolveContextArgument(property, arg);

                        if (result != null)
                        {
                            args.Add(result);
                        }
                    }
                }
            }

            // Returning null tells ResolveContextFrames to drop this frame entirely.
            if (!args.Any())
            {
                return null;
            }

            return new UiPath.Activities.Contracts.CommonScenarios.ContextFrame(frame.Owner, args);
        }

        private IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> ResolveContextFrames(IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> frames)
        {
            // ToArray runs every ResolveFrame now, while this trace's expression context is
            // current, and runs each one only once however often the result is read.
            return
                frames.Select(f => ResolveFrame(f)).Where(result => result != null).ToArray();
        }

        /// <summary>
        /// Marks an argument whose expression was generated, and keeps its property path so
        /// SaveBindings can find the property to write to.
        /// </summary>
        private class BindedContextArgument : UiPath.Activities.Contracts.CommonScenarios.ContextArgument
        {
            public BindedContextArgument(string propertyPath,
                string argumentName, string argumentExpression, Type type, string typeMetadata) : base(argumentName, argumentExpression, type, typeMetadata)
            {
                PropertyPath = propertyPath;
            }
        }
    }
}
