/*
 * When output is simulated, rewrites the model type of a constructed generic activity whose type
 * arguments include a JIT type. Each JIT argument is replaced by the single constraint declared on
 * the matching generic parameter. Arguments that are not JIT types, or whose parameter has zero or
 * several constraints, stay as they are. The rebuilt closed type's name becomes the model's Type.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UiPath.LanguageModel.Workflow.Extensions;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class JitGenericArgVisitor : IJitGenericArgVisitor
{
    private readonly SerializationOptions _serializationOptions;

    public JitGenericArgVisitor(SerializationOptions serializationOptions)
    {
        _serializationOptions = serializationOptions;
    }

    public Task VisitAsync(Activity activity, ActivityModel result, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        Type type = activity.GetType();
        if (_serializationOptions.SimulateModelOutput && type.IsConstructedGenericType)
        {
            if (type.GetGenericArguments().Any(arg => arg.IsJitType()))
            {
                ReplaceJitGenericArg(result, type);
            }
        }

        return Task.CompletedTask;
    }

    private void ReplaceJitGenericArg(ActivityModel result, Type activityType)
    {
        Type genericActivity = activityType.GetGenericTypeDefinition();
        List<Type> genericArgs = [];
        // Actual arguments are paired by position with the definition's type parameters. For
        // example, Foo<JitX> with Foo<T> where T : IBase becomes Foo<IBase>.
        foreach (var (lhs, rhs) in activityType.GetGenericArguments().Zip(genericActivity.GetGenericArguments(), (lhs, rhs) => (lhs, rhs)))
        {
            var constraints = rhs.GetGenericParameterConstraints();
            if (lhs.IsJitType() && constraints.Length == 1)
            {
                genericArgs.Add(constraints[0]);
            }
            else
            {
                genericArgs.Add(lhs);
            }
        }
        // The collected arguments are closed back onto the generic definition to produce the name.
        result.Type = genericActivity.MakeGenericType([.. genericArgs]).GetClosedGenericTypeName();
    }
}
