/*
 * Builds a System.Activities workflow tree from parsed models: steps, step lists, delegate
 * objects, expressions and string literals. TrySetNewActivityFromModel dispatches on the model
 * kind. For a step it resolves the activity type through the type name resolver, instantiates it,
 * sets each parameter by reflection, and then attaches it to a named property of the parent.
 * Nested steps and delegate handlers recurse back through the same entry point. A
 * WorkflowGeneratorContext travels down the tree and carries variable types, replaced variable
 * names and one shared error list. Depending on DeserializationOptions flags, failures are either
 * thrown or recorded. When ReplaceInvalidSequences is on and the NApplicationCard type is
 * loadable, runs of parameterless Sequence-like steps are merged into one card activity.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow
{
    /// <summary>
    /// Stateless apart from the resolver and options passed in, so one instance can configure many
    /// activities, provided each call gets its own context or shares one deliberately.
    /// </summary>
    internal class ActivityConfigurator : IActivityConfigurator
    {
        /// <summary>
        /// Maps model activity names to CLR types. It is used both to build steps and to test
        /// whether a step is an invalid sequence.
        /// </summary>
        private readonly ITypeNameResolver _typeNameResolver;
        /// <summary>
        /// Flags read here: AbortOnTypeError, AbortOnParameterError, ReplaceInvalidSequences and
        /// ExpressionLanguage.
        /// </summary>
        private readonly DeserializationOptions _deserializationOptions;
        /// <summary>
        /// Resolved once per process and cached by Lazy, including a null result. Assemblies loaded
        /// after the first access are never searched. The code tries the assembly-qualified name
        /// first, then scans every loaded assembly whose full name starts with "UiPath". The loop
        /// does not break, so a match in a later assembly replaces an earlier one.
        /// </summary>
        private static Lazy<Type> _nApplicationCardType = new(() =>
        {
            string activityTypeName = "UiPath.UIAutomationNext.Activities.NApplicationCard";
            var type = Type.GetType(activityTypeName + ", UiPath.UIAutomationNext.Activities");

            if (type == null)
            {
                // try to get it from all UiPath assemblies
                var uipathAssemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(asm => asm.FullName.StartsWith("UiPath"));

                foreach (var asm in uipathAssemblies)
                {
                    var exportedTypes = Enumerable.Empty<Type>();
                    // Any exception while reading the exported types skips just that assembly; the
                    // scan goes on with the rest.
                    try { // exported types might not exist when assembly is invalid
                        exportedTypes = asm.ExportedTypes.Where(t => t.FullName == activityTypeName);
                    }
                    catch (Exception) {
                        continue;
                    }

                    if (exportedTypes.Any())
                    {
                        //there should never be more than 1 matching type
                        type = exportedTypes.First();
                    }
                }
            }
            return type;
        });

        public ActivityConfigurator(
            ITypeNameResolver typeNameResolver,
            DeserializationOptions deserializationOptions)
        {
            _typeNameResolver = typeNameResolver;
            _deserializationOptions = deserializationOptions;
        }

        /// <summary>
        /// Catches every exception from building this model and appends its full text to
        /// context.Errors, so one broken step does not stop its siblings from being processed.
        /// </summary>
        public void TrySetNewActivityFromModel(ParameterModel model, Activity targetActivity, string targetProperty,
            WorkflowGeneratorContext context)
        {
            try
            {
                SetNewActivityFromModel(model, targetActivity, targetProperty, context);
            }
            catch (Exception ex)
            {
                context.Errors.Add(ex.ToString());
            }
        }

        /// <summary>
        /// Same catch-and-record wrapper as TrySetNewActivityFromModel, used for delegate-valued
        /// parameters.
        /// </summary>
        private void TrySetNewActivityDelegateFromModel(ObjectModel model, Activity targetActivity, string targetProperty,
            WorkflowGeneratorContext context)
        {
            try
            {
                SetNewActivityDelegateFromModel(model, targetActivity, targetProperty, context);
            }
            catch (Exception ex)
            {
                context.Errors.Add(ex.ToString());
            }
        }

        /// <summary>
        /// Expects an object with a "Handler" entry and an optional "variables" list. It reuses or
        /// creates the delegate on the target property, collects the delegate argument types into
        /// innerTypes, and then builds the handler body under a context that can see those
        /// arguments.
        /// </summary>
        private void SetNewActivityDelegateFromModel(ObjectModel model, Activity targetActivity, string targetProperty,
            WorkflowGeneratorContext context)
        {
            if (!model.Properties.ContainsKey("Handler"))
            {
                throw new ArgumentException(
                    $"Invalid activity delegate model to be set on {targetActivity.GetType().FullName}");
            }

            // No parent is passed, so the property must exist on the target activity itself.
            var targetPropertyInfo = GetPropertyInfo(null, targetActivity, targetProperty);
            if (targetPropertyInfo == null)
            {
                throw new InvalidOperationException(
                    $"Failed to set {targetProperty} on {targetActivity.GetType().FullName}");
            }

            var targetDelegate = targetPropertyInfo?.GetValue(targetActivity) as ActivityDelegate;
            if (targetDelegate is null)
            {
                // An abstract property type such as ActivityDelegate cannot be instantiated, so a
                // plain ActivityAction is used instead.
                if (targetPropertyInfo.PropertyType.IsAbstract)
                {
                    targetDelegate = new ActivityAction();
                }
                else
                {
                    targetDelegate =
                        (ActivityDelegate)Activator.CreateInstance(targetPropertyInfo!.PropertyType)!;
                }
                targetPropertyInfo?.SetValue(targetActivity, targetDelegate);
            }


            // Delegate argument name to type map. It stays empty when there is no "variables"
            // list, and child contexts then just copy the outer variables.
            Dictionary<string, Type> innerTypes = new Dictionary<string, Type>();
            if (model.Properties.TryGetValue("variables", out var allVariablesModel) &&
                allVariablesModel is ParameterListParamModel listModel)
            {
                // Each entry must be an object with "name" and "type". A missing key throws
                // KeyNotFoundException, which the wrapper records.
                var parsedArguments = listModel.Values
                    .OfType<ObjectModel>()
                    .Select(v => new VariableModel
                    {
                        Name = v.Properties["name"].ToString(),
                        Type = v.Properties["type"].ToString()
                    })
                    .ToArray();

                // OfType silently drops entries that are not objects, so a count difference here
                // means the list held other kinds of values.
                if (parsedArguments.Length != listModel.Values.Count())
                {
                    throw new InvalidOperationException(
                        $"Invalid activity delegate ({targetProperty}) parameter list");
                }

                var genericArguments = targetPropertyInfo.PropertyType.GetGenericArguments();
                // For a non-generic property type, GetGenericArguments is empty, so any declared
                // variable fails this check. For ActivityAction<string,int>, exactly two entries
                // are required.
                if (parsedArguments.Length != genericArguments.Length)
                {
                    throw new InvalidOperationException(
                        $"Parameter count mismatch for activity delegate {targetProperty} in activity {targetActivity.DisplayName} of type {targetActivity.GetType().FullName}.");
                }

                ProcessDelegateArguments(targetPropertyInfo, targetDelegate, innerTypes, parsedArguments, genericArguments, context);
            }


            var newArgument = model.Properties["Handler"];
            // A list handler becomes a new Sequence and each step in it is appended to Activities.
            // Entries that are not steps are skipped by OfType.
            if (newArgument is ParameterListParamModel listParamModel)
            {
                targetDelegate.Handler = new Sequence();
                foreach (var parameter in listParamModel.Values.OfType<StepModel>())
                {
                    // Each step gets a fresh context that extends the outer variables with the
                    // delegate arguments. It shares the same error list. If a delegate argument
                    // has the same name as an outer variable, the delegate argument shadows it.
                    TrySetNewActivityFromModel(parameter, targetDelegate.Handler, "Activities",
                        new WorkflowGeneratorContext(
                            context.WorkflowDefinition,
                            context.Variables.Where(v => !innerTypes.ContainsKey(v.Key)).Concat(innerTypes).ToDictionary(d => d.Key, d => d.Value),
                            context.Errors,
                            null));
                }
            }

            // A single step is built into the Then property of a throwaway If, because Then is
            // Activity-typed and so takes a direct assignment. The result is then moved to the
            // Handler. If building fails, Then stays null and the Handler becomes null.
            if (newArgument is StepModel stepModel)
            {
                var ifActivity = new If();
                TrySetNewActivityFromModel(stepModel, ifActivity, "Then",
                    new WorkflowGeneratorContext(
                        context.WorkflowDefinition,
                        context.Variables.Where(v => !innerTypes.ContainsKey(v.Key)).Concat(innerTypes).ToDictionary(d => d.Key, d => d.Value),
                        context.Errors,
                        null));
                targetDelegate.Handler = ifActivity.Then;
            }
        }

        /// <summary>
        /// Lists and single steps are handled in the two blocks below. Other model kinds are
        /// ignored here.
        /// </summary>
        private void SetNewActivityFromModel(
            ParameterModel newParam,
            Activity targetActivity,
            string targetProperty,
            WorkflowGeneratorContext context
        )
        {
            if (newParam is ParameterListParamModel listParamModel)
            {
                // This is null when the property does not exist. In that case the list falls to
                // the per-item branch, and SetPropertyFromNewActivity reports each failure.
                var targetParameterType = GetPropertyInfo(null, targetActivity, targetProperty)?.PropertyType;

                // Merging must happen before any child is built, so that a run of invalid steps
                // yields one activity instead of several.
                listParamModel.Values = CoalesceConsecutiveInvalidSequences(listParamModel.Values.ToList(), context);

                // An Activity- or Sequence-typed slot can hold only one child, so the items are
                // wrapped in a single new Sequence. Any other property receives each item in turn.
                // A list property such as Activities appends them all, while a scalar property
                // keeps only the last successful item.
                if (targetParameterType == typeof(Activity) || targetParameterType == typeof(Sequence))
                {
                    var sequence = new Sequence();

                    // The Sequence is attached before its children are built. Children added
                    // afterwards go into its already existing Activities collection.
                    SetPropertyFromNewActivity(targetActivity, targetProperty, sequence, context);

                    foreach (var parameter in listParamModel.Values)
                    {
                        TrySetNewActivityFromModel(parameter, sequence, "Activities", context);
                    }
                }
                else
                {
                    foreach (var parameter in listParamModel.Values)
                    {
                        TrySetNewActivityFromModel(parameter, targetActivity, targetProperty, context);
                    }
                }
            }

            if (newParam is StepModel stepModel)
            {
                var activityType = stepModel.Activity;
                // With AbortOnTypeError set, ThrowOrAddError throws, and the calling wrapper
                // catches and records it. Either way the step is not added.
                if (!_typeNameResolver.TryFindType(activityType, null, out var type))
                {
                    var message = $"Could not resolve activity of type {activityType}";
                    SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                    return;
                }

                Activity newActivity = null;
                // An open generic activity is closed by picking one type per parameter. The first
                // constraint is used if there is one; for an abstract or interface constraint, the
                // first concrete exported type in the constraint's assembly is used instead. With
                // no constraint the type is object, so Foo<T> becomes Foo<object>. The
                // invalid-sequence replacement is not considered on this path.
                if (type.ContainsGenericParameters)
                {
                    var genericArgumentTypes = new List<Type>();
                    foreach (var genericType in type.GetGenericArguments())
                    {
                        var genericConstraints = genericType.GetGenericParameterConstraints();
                        if (genericConstraints.Any())
                        {
                            // use the first constraint as the generic arg type
                            var genericParameterConstraint = genericConstraints.First();
                            if (genericParameterConstraint.IsAbstract || genericParameterConstraint.IsInterface)
                            {
                                // Which implementation is chosen depends only on the order of the
                                // assembly's exported type list.
                                var matchingTypes = genericParameterConstraint.Assembly.GetExportedTypes()
                                    .Where(t => genericParameterConstraint.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);
                                var firstMatchingType =
                                    matchingTypes.FirstOrDefault();

                                if (firstMatchingType == null)
                                {
                                    var message = $"Could not resolve activity of type {activityType}. Did not find any implementations of {genericParameterConstraint.FullName}.";
                                    SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                                    return;
                                }

                                genericArgumentTypes.Add(firstMatchingType);
                            }
                            else
                            {
                                genericArgumentTypes.Add(genericParameterConstraint);
                            }
                        }
                        else
                        {
                            // if the generic arg has no constraint, just use object
                            genericArgumentTypes.Add(typeof(object));
                        }
                    }

                    newActivity = Activator.CreateInstance(type.MakeGenericType(genericArgumentTypes.ToArray())) as Activity;
                }
                else if (_deserializationOptions.ReplaceInvalidSequences && IsInvalidSequence(stepModel, context) && _nApplicationCardType.Value is not null)
                {
                    // The card's prompt is the step's thought with the "(invalid activity)" marker
                    // removed. For example, "Open the report (invalid activity)" becomes "Open the
                    // report". Merged steps already had the marker stripped during coalescing.
                    newActivity = CreateNApplicationCardActivity(stepModel.DisplayName, stepModel.Thought.Replace("(invalid activity)", "").TrimEnd());
                }
                else
                {
                    newActivity = Activator.CreateInstance(type) as Activity;
                }

                // DisplayName takes precedence and Thought is the fallback. When both are empty,
                // the activity keeps its own default name.
                if (!string.IsNullOrEmpty(stepModel.DisplayName) || !string.IsNullOrEmpty(stepModel.Thought))
                {
                    newActivity.DisplayName = string.IsNullOrEmpty(stepModel.DisplayName) ? stepModel.Thought : stepModel.DisplayName;
                }

                // Parameters are set before the activity is attached. The outer activity is passed
                // as the parent, so a parameter name missing on the new activity is looked up on
                // the parent's type instead. A rethrow under AbortOnParameterError skips the
                // attach below.
                SetActivityProperties(stepModel.Params, targetActivity, newActivity, context);
                SetPropertyFromNewActivity(targetActivity, targetProperty, newActivity, context);
            }
        }

        /// <summary>
        /// Solves issues arising in the implicit steps when composing a future model
        /// in the scenario in which one of the actions in said future model is a
        /// step that is unable to be defined in the library, and uses default properties, or worse
        /// uses input composed of variables that are undefined.
        /// </summary>
        /// <example>Input LLM generated steps
        /// - Copy a file path stored in variable filePath
        /// - Retrieve the Recursive setting of that file path
        /// - Set the Recursive setting to true
        /// - Copy the file path with the Recursive setting set to true to the clipboard
        /// </example>
        public IEnumerable<ParameterModel> CoalesceConsecutiveInvalidSequences(List<ParameterModel> activityList, WorkflowGeneratorContext context)
        {
            // When the feature is off or no card type can be loaded, the list is returned
            // untouched.
            if (!_deserializationOptions.ReplaceInvalidSequences || _nApplicationCardType.Value is null)
                return activityList;

            // Go through the list and coalesce consecutive invalid sequence activities into a single step
            for (int i = 0; i < activityList.Count - 1; i++)
            {
                // The bound is re-read on each pass because RemoveRange shrinks the list. The
                // merged StepModel objects are mutated in place. For example, thoughts "Copy path.
                // (invalid activity)" and "Set flag. (invalid activity)" build "Copy path.
                // (invalid activity), set flag. (invalid activity)", which ends up as "Copy path,
                // set flag.". The display names are joined the same way, with each later one
                // lowercased.
                var coalescedStep = activityList[i];
                if (IsInvalidSequence(coalescedStep, context))
                {
                    var next = activityList[i + 1];
                    if (IsInvalidSequence(next, context))
                    {
                        var j = i + 1;
                        var step = coalescedStep as StepModel;
                        var thoughtStringBuilder = new StringBuilder(step.Thought);
                        var applicationCardThoughtStringBuilder = new StringBuilder(step.DisplayName);
                        // Coalesce consecutive invalid sequence activities
                        while (j < activityList.Count && IsInvalidSequence(activityList[j], context))
                        {
                            var currentStep = activityList[j] as StepModel;

                            thoughtStringBuilder.Append(", ").Append(currentStep.Thought.ToLowerInvariant());
                            applicationCardThoughtStringBuilder.Append(", ").Append(currentStep.DisplayName.ToLowerInvariant());
                            j++;
                        }

                        // Remove coalesced activities from list and update coalesced activity
                        activityList.RemoveRange(i + 1, j - i - 1);
                        step.Thought = thoughtStringBuilder.ToString().Replace(". (invalid activity)", "").TrimEnd();
                        step.Thought += ".";
                        step.DisplayName = applicationCardThoughtStringBuilder.ToString();
                    }
                }

            }

            return activityList;
        }

        /// <summary>
        /// A step counts as invalid when it has no parameters and its resolved type is Sequence or
        /// a type that Sequence derives from or implements. Non-step models and unresolvable types
        /// return false; an unresolvable type also reports an error.
        /// </summary>
        private bool IsInvalidSequence(ParameterModel model, WorkflowGeneratorContext context)
        {
            if (model is not StepModel)
                return false;

            var stepModel = model as StepModel;
            if (!_typeNameResolver.TryFindType(stepModel.Activity, null, out Type type))
            {
                var message = $"Could not resolve activity of type {stepModel.Activity}";
                SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                return false;
            }

            return stepModel.Params.Count == 0 && type.IsAssignableFrom(typeof(Sequence));
        }

        /// <summary>
        /// Prompt is found by name at runtime, because the card type is known only through
        /// reflection. If the property is absent, the card keeps its default prompt.
        /// </summary>
        private Activity CreateNApplicationCardActivity(string displayName, string promptValue)
        {
            var newActivity = (Activity)Activator.CreateInstance(_nApplicationCardType.Value);
            newActivity.DisplayName = displayName;

            var activityType = newActivity.GetType();
            var promptProperty = activityType.GetProperty("Prompt");
            if (promptProperty != null)
            {
                promptProperty.SetValue(newActivity, promptValue);
            }

            return newActivity;
        }

        /// <summary>
        /// Each parameter is set independently and failures are recorded. Under
        /// AbortOnParameterError the first failure is rethrown, the remaining parameters are
        /// skipped, and TrySetNewActivityFromModel records the exception.
        /// </summary>
        private void SetActivityProperties(IDictionary<string, ParameterModel> newParams, Activity targetParent,
            Activity targetActivity, WorkflowGeneratorContext context)
        {
            foreach (var newParam in newParams)
            {
                try
                {
                    SetNewActivityPropertyFromParam(targetParent, targetActivity, newParam, context);
                }
                catch (Exception ex)
                {
                    if (_deserializationOptions.AbortOnParameterError)
                        throw;
                    context.Errors.Add(ex.ToString());
                }
            }
        }

        /// <summary>
        /// The value kind decides the route. Expressions become Arguments, literals are converted,
        /// and steps or lists become child activities. Objects are accepted only for
        /// ActivityDelegate properties. Anything else is assigned as is.
        /// </summary>
        private void SetNewActivityPropertyFromParam(Activity targetParent,
            Activity targetActivity,
            KeyValuePair<string, ParameterModel> newParam, WorkflowGeneratorContext context)
        {
            var newParamKey = newParam.Key;
            var targetActivityPropertyInfo = GetPropertyInfo(targetParent, targetActivity, newParamKey);

            if (targetActivityPropertyInfo == null)
            {
                throw new InvalidOperationException(
                    $"Failed to set {newParamKey} on {(targetActivity ?? targetParent)?.GetType().FullName}");
            }

            if (newParam.Value is ExpressionModel expressionModel)
            {
                // The PropertyInfo's ToString text is what gets passed as the type name argument.
                SetPropertyFromExpression(expressionModel, targetActivity, newParamKey, targetActivityPropertyInfo.ToString(), targetActivityPropertyInfo.PropertyType, context);
                return;
            }

            if (newParam.Value is StringLiteralModel stringLiteralModel)
            {
                SetPropertyFromStringLiteral(targetActivity, targetActivityPropertyInfo,
                    stringLiteralModel.Value, context);
                return;
            }

            if (newParam.Value is StepModel || newParam.Value is ParameterListParamModel)
            {
                // The child activity is attached to the property named by the parameter key on the
                // new activity, not on the parent.
                TrySetNewActivityFromModel(newParam.Value, targetActivity, newParamKey, context);
                return;
            }

            if (newParam.Value is ObjectModel objectModel)
            {
                if (typeof(ActivityDelegate).IsAssignableFrom(
                        targetActivityPropertyInfo.PropertyType)) //activity delegates
                {
                    TrySetNewActivityDelegateFromModel(objectModel, targetActivity, newParamKey, context);
                }
                else
                {
                    // This is recorded rather than thrown, so AbortOnParameterError does not apply
                    // to it.
                    context.Errors.Add($"Failed to set {targetActivityPropertyInfo.Name} on {targetActivity.GetType().FullName}. Only ActivityDelegate fields are supported.");
                }
                return;
            }

            //for remaining values just set them
            targetActivityPropertyInfo.SetValue(targetActivity, newParam.Value);
        }


        /// <summary>
        /// The first character is upper-cased to match CLR property names: "activities" becomes
        /// "Activities". The parent type is searched only when a parent is given and the target
        /// lacks the property. An empty name throws IndexOutOfRangeException at propertyName[0].
        /// </summary>
        private static PropertyInfo GetPropertyInfo(Activity parentActivity, Activity targetActivity,
            string propertyName)
        {
            var targetActivityPropertyInfo = targetActivity.GetType().GetProperty(
                $"{char.ToUpper(propertyName[0])}{(propertyName.Length > 1 ? propertyName.Substring(1) : "")}");

            if (targetActivityPropertyInfo == null)
            {
                if (parentActivity == null)
                {
                    return null;
                }
                targetActivityPropertyInfo = parentActivity.GetType().GetProperty(
                    $"{char.ToUpper(propertyName[0])}{(propertyName.Length > 1 ? propertyName.Substring(1) : "")}");
            }

            return targetActivityPropertyInfo;
        }

        /// <summary>
        /// Attaches in one of three ways. It appends to an IList&lt;Activity&gt; property such as
        /// Sequence.Activities, which must already be non-null. For an ActivityDelegate property it
        /// uses the activity as the delegate's Handler, creating the delegate if needed. Any other
        /// property is assigned directly, as with If.Then.
        /// </summary>
        private void SetPropertyFromNewActivity(Activity targetActivity, string targetProperty,
            Activity newActivity, WorkflowGeneratorContext context)
        {
            var targetActivityPropertyInfo = GetPropertyInfo(null, targetActivity, targetProperty);
            if (targetActivityPropertyInfo == null)
            {
                var message = $"Failed to set {targetProperty} on {targetActivity?.GetType().FullName}";
                SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                return;
            }

            if (typeof(IList<Activity>).IsAssignableFrom(
                    targetActivityPropertyInfo
                        .PropertyType)) //for "containers" when the target is a list we can add the new activity to the final list instead of setting it
            {
                var propertyValue = targetActivityPropertyInfo.GetValue(targetActivity);
                if (propertyValue == null)
                {
                    var message = $"Failed to add {newActivity.GetType().FullName} activity to {targetActivity.GetType().FullName}. Expected {targetActivityPropertyInfo.Name} to be an already existing collection.";
                    SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                    return;
                }
                ((IList<Activity>)propertyValue).Add(newActivity);
            }
            else if (typeof(ActivityDelegate).IsAssignableFrom(targetActivityPropertyInfo
                         .PropertyType)) //for "delegate" activities
            {
                //if already populated, then add
                if (targetActivityPropertyInfo.GetValue(targetActivity) is ActivityDelegate currentDelegate)
                {
                    // An existing delegate has its Handler replaced, so a second step targeting
                    // the same delegate property overwrites the first.
                    currentDelegate.Handler = newActivity;
                }
                else if (Activator.CreateInstance(targetActivityPropertyInfo.PropertyType) is ActivityDelegate newDelegate)
                {
                    newDelegate.Handler = newActivity;
                    targetActivityPropertyInfo.SetValue(targetActivity, newDelegate);
                }
                else
                {
                    var message = $"Failed to set {targetActivityPropertyInfo.Name}({targetActivityPropertyInfo.GetType().FullName}) on {targetActivity.GetType().FullName}";
                    SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnTypeError, context.Errors);
                }
            }
            else
            {
                targetActivityPropertyInfo.SetValue(targetActivity, newActivity);
            }
        }

        /// <summary>
        /// Conversion runs outside the try block, so conversion exceptions reach
        /// SetActivityProperties. Only a failing SetValue goes through ThrowOrAddError with
        /// AbortOnParameterError.
        /// </summary>
        internal void SetPropertyFromStringLiteral(Activity targetActivity,
            PropertyInfo targetProperty,
            string propertyValue,
            WorkflowGeneratorContext context)
        {
            object targetValue;

            var targetPropertyType = targetProperty.PropertyType;

            // The route is chosen by DeserializerUtils.IsSupportedArgumentType and by whether the
            // property type is generic.
            if (DeserializerUtils.IsSupportedArgumentType(targetPropertyType) && targetPropertyType.IsGenericType)
            {
                targetValue = DeserializerUtils.GetGenericArgumentFromValue(targetPropertyType, propertyValue);
            }
            else if (DeserializerUtils.IsSupportedArgumentType(targetPropertyType))
            {
                targetValue = DeserializerUtils.GetArgumentFromValue(targetPropertyType, propertyValue);
            }
            else
            {
                targetValue = DeserializerUtils.ConvertStringToType(propertyValue, targetPropertyType);
            }

            try
            {
                targetProperty.SetValue(targetActivity, targetValue);
            }
            catch
            {
                var message = $"Failed to set {targetProperty.Name}({targetProperty.GetType().FullName}) on {targetActivity.GetType().FullName}";
                SerializerUtils.ThrowOrAddError(message, _deserializationOptions.AbortOnParameterError, context.Errors);
            }
        }

        /// <summary>
        /// A non-generic argument property type is closed over a concrete type first. If the whole
        /// expression, after name replacement, is a known variable, the variable's type is used.
        /// For example, "count" typed int gives InArgument&lt;int&gt;. Anything else, such as
        /// "count + 1", gives InArgument&lt;object&gt;.
        /// </summary>
        internal void SetPropertyFromExpression(ExpressionModel model, Activity targetActivity,
            string targetPropertyName, string targetPropertyTypeName, Type argumentType, WorkflowGeneratorContext context)
        {
            Argument targetValue;

            var expressionValue = model.Value;

            if (!string.IsNullOrEmpty(expressionValue))
            {
                if (argumentType == typeof(OutArgument) ||
                    argumentType == typeof(InArgument) ||
                    argumentType == typeof(InOutArgument))
                {
                    // On a miss, TryGetValue leaves the out value null, so the raw expression is
                    // used as the variable name.
                    context.ReplacedVariableNames.TryGetValue(expressionValue, out var expressionVariableName);
                    if (expressionVariableName == null)
                        expressionVariableName = expressionValue;

                    if (context.Variables.TryGetValue(expressionVariableName, out var variableType))
                    {
                        argumentType =
                            argumentType == typeof(OutArgument) ? typeof(OutArgument<>).MakeGenericType(variableType) :
                            argumentType == typeof(InArgument) ? typeof(InArgument<>).MakeGenericType(variableType) :
                            argumentType == typeof(InOutArgument) ? typeof(InOutArgument<>).MakeGenericType(variableType) :
                            argumentType;
                    }
                    else
                    {
                        argumentType =
                            argumentType == typeof(OutArgument) ? typeof(OutArgument<object>) :
                            argumentType == typeof(InArgument) ? typeof(InArgument<object>) :
                            argumentType == typeof(InOutArgument) ? typeof(InOutArgument<object>) :
                            argumentType;
                    }
                }

                if (argumentType.IsAssignableTo(typeof(Argument)))
                {
                    // Allow to reference variables like [ListArgument] or [Requirements] instead of [ListArgument_if_true] or [Requirements_if_true]
                    if (context.ReplacedVariableNames.Keys.Any(expressionValue.Contains))
                    {
                        var oldName = context.ReplacedVariableNames.Keys.Where(expressionValue.Contains).First();
                        expressionValue = expressionValue.Replace(oldName,
                            context.ReplacedVariableNames[oldName]);
                    }

                    targetValue = DeserializerUtils.CreateArgumentFromExpression(targetPropertyTypeName, argumentType,
                        expressionValue, _deserializationOptions.ExpressionLanguage);
                }
                else
                {
                    // The property is left unset; only an error is recorded.
                    context.Errors.Add($"Attempted to assign the expression '{expressionValue}' (of type {argumentType.FullName} to the non-argument property {targetActivity.GetType().FullName}.{targetPropertyName} for activity {targetActivity.DisplayName}.");
                    return;
                }
            }
            else
            {
                // An empty expression still sets an argument instance with no expression. Base
                // argument types become their object-typed generic form.
                targetValue = (Argument)Activator.CreateInstance(
                    argumentType == typeof(OutArgument) ? typeof(OutArgument<object>) :
                    argumentType == typeof(InArgument) ? typeof(InArgument<object>) :
                    argumentType == typeof(InOutArgument) ? typeof(InOutArgument<object>) :
                    argumentType);
            }

            // The property is looked up again by name on the target activity, so a property found
            // only on the parent type cannot be set here.
            GetPropertyInfo(null, targetActivity, targetPropertyName).SetValue(targetActivity, targetValue);
        }

    }
}
