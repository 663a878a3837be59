/*
 * Builds Windows Workflow activity delegates from a parsed model and attaches them, through
 * reflection, to a named property of a target activity. The public Try method wraps the private
 * configuration method, so any exception ends up as text in context.Errors instead of propagating.
 * Configuration turns the model's parameter list into DelegateInArgument or DelegateOutArgument
 * objects via ProcessDelegateArguments and records their names and types in a fresh scope on
 * context.Variables. Only then are the handler activities built by the core activity configurator,
 * so their expressions can see those parameters. SetActivityDelegate is a separate path that
 * attaches a handler activity that has already been built.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using UiPath.Shared.Extensions;

namespace UiPath.LanguageModel.Workflow.Configurators;

/// <summary>
/// Implements activity delegate related methods of <see cref="IActivityDelegateConfigurator"/>
/// </summary>
internal partial class ActivityDelegateConfigurator : IActivityDelegateConfigurator
{
    /// <summary>
    /// Its AbortOnParameterError flag is passed to WorkflowUtils.ThrowOrAddError, which uses it to
    /// choose between throwing on parameter problems and only recording them in context.Errors.
    /// </summary>
    private readonly DeserializationOptions _deserializationOptions;

    private readonly ICoreActivityConfigurator _coreActivityConfigurator;
    private readonly ITypeNameResolver _typeNameResolver;

    /// <summary>
    /// Constructor of ActivityDelegateConfigurator
    /// </summary>
    public ActivityDelegateConfigurator(
        DeserializationOptions deserializationOptions,
        ICoreActivityConfigurator coreActivityConfigurator,
        ITypeNameResolver typeNameResolver)
    {
        _deserializationOptions = deserializationOptions;
        _coreActivityConfigurator = coreActivityConfigurator;
        _typeNameResolver = typeNameResolver;
    }

    /// <summary>
    /// The target property may already hold a newly created delegate when an exception is caught
    /// here, because the delegate is assigned before its handler is built.
    /// </summary>
    public async Task TrySetNewActivityDelegateFromModelAsync(ObjectModel model, object target, string targetProperty, WorkflowGeneratorContext context)
    {
        try
        {
            await ConfigureActivityDelegateFromModelAsync(model, target, targetProperty, context);
        }
        catch (Exception ex)
        {
            context.Errors.Add(ex.ToString());
        }
    }

    /// <summary>
    /// Takes a model and maps it (if valid) to an activity delegate ActivityAction/ActivityAction&lt;x&gt;
    /// </summary>
    private async Task ConfigureActivityDelegateFromModelAsync(ObjectModel model, object target, string targetProperty, WorkflowGeneratorContext context)
    {
        // A model without a Handler entry is rejected before the target is touched.
        if (!model.Properties.ContainsKey("Handler"))
        {
            throw new ArgumentException("Invalid activity delegate model to be set on " + target.GetType().FullName + ".");
        }

        var propertyInfo = target.GetType().GetPropertyInfo(targetProperty);
        if (propertyInfo == null)
        {
            throw new InvalidOperationException($"Missing {targetProperty} on {target.GetType().FullName}.");
        }

        Type propertyType;

        try
        {
            // Calling the getter gives the runtime type of the current value, which can be a
            // closed generic such as ActivityAction<string> even when the declared type is
            // abstract. If the getter throws or returns null, GetType fails and the declared
            // property type is used instead.
            propertyType = propertyInfo.GetMethod!.Invoke(target, Array.Empty<object>()).GetType();
        }
        catch
        {
            propertyType = propertyInfo.PropertyType;
        }

        var targetDelegate = propertyInfo.GetValue(target) as ActivityDelegate;
        if (targetDelegate == null)
        {
            // the underlying type can be ActivityAction<TResult>, ActivityAction<TResult, T1 ... T16> and this is why we are checking if it is abstract or not
            targetDelegate = propertyType.IsAbstract ? new ActivityAction() : (ActivityDelegate?)Activator.CreateInstance(propertyType);

            // The new delegate is stored on the target now, so the handler built below lands on
            // the same object.
            propertyInfo?.SetValue(target, targetDelegate);
        }

        try
        {
            // Pushes a fresh variable scope and rename scope. The finally block pops both, which
            // keeps the stacks balanced even when building the handler throws.
            var newVariables = new Dictionary<string, Type>();
            context.Variables.Push(newVariables);
            context.RenamedVariables.Push(new Dictionary<string, string>());
            // Defined parameters need to be added to expressions
            if (model.Properties.TryGetValue("variables", out var variables) &&
                variables is ParameterListParamModel variablesListModel)
            {
                var variableModels = variablesListModel
                    .Values
                    .OfType<ObjectModel>()
                    .Where(o => o.Properties["name"] != null && o.Properties["type"] != null)
                    .Select(v => new VariableModel()
                    {
                        Name = v.Properties["name"].ToString(),
                        Type = v.Properties["type"].ToString()
                    })
                    .ToArray();

                if (variableModels.Length != variablesListModel.Values.Count())
                {
                    throw new InvalidOperationException($"Invalid activity delegate ({targetProperty}) parameter list.");
                }

                // For example, ActivityFunc<int,string> yields [int, string], where the last entry
                // is the result type. A non-generic runtime type yields an empty array.
                var targetDelegateArgumentTypes = propertyType.GetGenericArguments();
                if (variableModels.Length != targetDelegateArgumentTypes.Length)
                {
                    string displayName = DeserializerUtils.GetDisplayName(target);
                    WorkflowUtils.ThrowOrAddError(
                        $"Parameter count mismatch for activity delegate" +
                        $" {targetProperty} in activity {displayName} of type {target.GetType().FullName}.", 
                        _deserializationOptions.AbortOnParameterError, context.Errors);
                }

                // Fills the delegate's argument slots and records each parameter name with its
                // type in newVariables, the scope pushed above.
                ProcessDelegateArguments(propertyInfo, targetDelegate, newVariables, variableModels, targetDelegateArgumentTypes, context);
            }

            var handlerModel = model.Properties["Handler"];
            // Parameter types are added to context.ScopedTypes so that expressions in the handler
            // can use them.
            context.ScopedTypes.AddRange(newVariables.Select(variable => variable.Value));

            if (handlerModel is ParameterListParamModel arrayModel)
            {
                // A list handler is wrapped in a new Sequence whose DisplayName comes from the
                // model, or is empty when none is given. Only ActivityModel entries in the list
                // are added to its Activities; other entries are skipped.
                targetDelegate.Handler = new Sequence()
                {
                    DisplayName = model.Properties.ContainsKey("DisplayName") ? ((IValueParameterModel)model.Properties["DisplayName"]).Value : ""
                };
                foreach (var model1 in arrayModel
                             .Values.OfType<ActivityModel>())
                {
                    await _coreActivityConfigurator.TrySetNewActivityFromModelAsync(model1, targetDelegate.Handler, propertyName: "Activities");
                }

            }
            else if (handlerModel is ActivityModel activityModel)
            {
                // The core configurator sets an activity on a named property of a parent. So a
                // single activity is built into the Then slot of a throwaway If and then moved to
                // the delegate's Handler.
                var tempActivity = new If();
                await _coreActivityConfigurator.TrySetNewActivityFromModelAsync(activityModel, tempActivity, propertyName: "Then");
                targetDelegate.Handler = tempActivity.Then;
            }
        }
        finally
        {
            context.RenamedVariables.Pop();
            context.Variables.Pop();
        }
    }

    /// <summary>
    /// Reuses the delegate already on the property if there is one. Otherwise it creates an
    /// instance of the declared property type. If that object is not an ActivityDelegate, the error
    /// is thrown or recorded according to AbortOnParameterError.
    /// </summary>
    public void SetActivityDelegate(PropertyInfo targetProperty, Activity target, Activity handler, WorkflowGeneratorContext context)
    {
        if (targetProperty.GetValue(target) is ActivityDelegate targetValue)
        {
            targetValue.Handler = handler;
        }
        else
        {
            if (Activator.CreateInstance(targetProperty.PropertyType) is ActivityDelegate actionValue)
            {
                actionValue.Handler = handler;
                targetProperty.SetValue(target, actionValue);
            }
            else
            {
                WorkflowUtils.ThrowOrAddError(
                    $"Failed to set {targetProperty.Name}({targetProperty.GetType().FullName})" +
                    $" on {target.GetType().FullName} as a delegate.", 
                    _deserializationOptions.AbortOnParameterError, context.Errors);
            }
        }
    }

    private static void ProcessDelegateArguments(PropertyInfo targetProperty, ActivityDelegate targetDelegate, Dictionary<string, Type> innerTypes, VariableModel[] parsedArguments, Type[] genericArguments, WorkflowGeneratorContext context)
    {
        // ActivityFunc is recognised by the declared property type's name, not by the runtime
        // type.
        var isActivityFunc = targetProperty.PropertyType.Name.StartsWith("ActivityFunc");
        for (int i = 0; i < genericArguments.Length; i++)
        {
            var isLastDelegateArgument = isActivityFunc && i == genericArguments.Length - 1;
            var isActivityActionArgument = !isActivityFunc && i == 0 && genericArguments.Length == 1;
            var isActivityFuncSingleInArgument = isActivityFunc && i == 0 && genericArguments.Length == 2;
            // For example, ActivityFunc<int,string> maps i=0 to Argument and i=1 to Result.
            // ActivityAction<int> maps to Argument. ActivityAction<int,string> maps to Argument1
            // and Argument2. ActivityFunc<int,int,string> maps to Argument1, Argument2 and Result.
            string propertyName =
                isLastDelegateArgument ? "Result" :
                isActivityActionArgument ? "Argument" :
                isActivityFuncSingleInArgument ? "Argument" :
                $"Argument{i + 1}";
            var targetArgumentProperty = targetDelegate.GetType().GetProperty(propertyName);
            // Only empty slots are filled. An argument the delegate already has is kept, because
            // its name may differ from the model's, and an error is recorded instead.
            if (targetArgumentProperty.GetValue(targetDelegate) == null)
            {
                var parsedArgument = parsedArguments[i];
                if (isLastDelegateArgument)
                {
                    // The result slot gets a DelegateOutArgument<T> of the last generic type,
                    // named as in the model. Dictionary.Add throws if two parameters share a name.
                    var delegateOutArgument = (DelegateOutArgument)Activator.CreateInstance(
                        typeof(DelegateOutArgument<>).MakeGenericType(genericArguments[i]));
                    delegateOutArgument.Name = parsedArgument.Name;

                    targetArgumentProperty.SetValue(targetDelegate, delegateOutArgument);
                    innerTypes.Add(parsedArgument.Name, genericArguments[i]);
                }
                else
                {
                    // Every other slot gets a DelegateInArgument<T> of the matching generic type,
                    // under the model's name.
                    var delegateInArgument = (DelegateInArgument)Activator.CreateInstance(
                        typeof(DelegateInArgument<>).MakeGenericType(genericArguments[i]));
                    delegateInArgument.Name = parsedArgument.Name;

                    targetArgumentProperty.SetValue(targetDelegate, delegateInArgument);
                    innerTypes.Add(parsedArgument.Name, genericArguments[i]);
                }
            }
            else
            {
                // The loop goes on after this entry, so the remaining slots are still processed.
                context.Errors.Add(
                    $"Variable renaming is not supported yet, e.g. when the model uses a different variable name than the one the instantiated activity uses inside a scoped block.");
            }
        }
    }
}
