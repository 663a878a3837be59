/*
 * Handles models whose type is exactly RunJob and that have a ProcessName parameter. The handler
 * asks the external inferrer for the job's input and output types and loads the assemblies that
 * hold them. It then types the Output and Input parameters to match. Every model is passed on to
 * NextHandler when one is set, whether or not it was a RunJob. When no job types are found, the
 * handler returns right after delegating, so no parameters are changed.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;

namespace UiPath.LanguageModel.Workflow.TypeInferrence;

internal class RunJobHandler : IRunJobHandler
{
    private readonly IExternalTypeInferrer _externalTypeInferrer;
    private readonly IAssemblyLoader _assemblyLoader;

    /// <summary>
    /// The next handler in the chain; it can only be set from outside, and when it is null the
    /// chain ends here.
    /// </summary>
    public IActivityModelHandler NextHandler { private get; set; }

    public RunJobHandler(IExternalTypeInferrer externalTypeInferrer, IAssemblyLoader assemblyLoader)
    {
        _externalTypeInferrer = externalTypeInferrer;
        _assemblyLoader = assemblyLoader;
    }

    public async Task Handle(ActivityModel model, WorkflowDeserializerContext context,
        TypeInferrerResult result)
    {
        if (model.Type == "UiPath.Activities.System.Jobs.RunJob" && HasExpectedParams(model))
        {
            model.Params.TryGetValue("ProcessName", out var processNameNode);
            // ProcessName must be a value parameter model; any other kind makes this cast throw
            // InvalidCastException.
            var inferenceResult = await _externalTypeInferrer.TryResolveJobTypes(((IValueParameterModel)processNameNode).Value, context);
            if (inferenceResult == null)
            {
                if (NextHandler != null)
                {
                    await NextHandler.Handle(model, context, result);
                }
                return;
            }

            // Both assemblies are loaded before their types are used to build argument type names
            // below.
            _assemblyLoader.LoadAssemblies(new []
            {
                inferenceResult.Value.InputType.Assembly.Location,
                inferenceResult.Value.OutputType.Assembly.Location
            });

            if (model.Params.TryGetValue("Output", out var outputNode))
            {
                // Output is cast to ExpressionModel, so an Output parameter of another kind throws
                // here.
                var outputVariableParameterModel = (ExpressionModel) outputNode;

                // Declares the output variable in the last variable scope only when no type is
                // known for it yet, so an existing declaration keeps its own type.
                if (!context.TryGetVariableType(outputVariableParameterModel.Value, out _))
                {
                    context.Variables.Last().Add(outputVariableParameterModel.Value, inferenceResult.Value.OutputType);
                }

                // Marks the expression as OutArgument of the output type; for example, an output
                // type T becomes the closed name of OutArgument<T>.
                outputVariableParameterModel.__type = SerializerUtils.GetClosedGenericTypeName(typeof(OutArgument<>).MakeGenericType(inferenceResult.Value.OutputType));
            }

            if (model.Params.TryGetValue("Input", out var inputNode))
            {
                // Only an object-shaped Input gets a __type entry of InArgument of the input type;
                // Input parameters of other kinds are left unchanged.
                if (inputNode is ObjectModel inputObjectModel)
                {
                    inputObjectModel.Properties.Add("__type", new StringLiteralModel { Value = SerializerUtils.GetClosedGenericTypeName(typeof(InArgument<>).MakeGenericType(inferenceResult.Value.InputType)) });
                }
            }
        }

        if (NextHandler != null)
        {
            await NextHandler.Handle(model, context, result);
        }
    }

    private static bool HasExpectedParams(ActivityModel model)
    {
        return model.Params.ContainsKey("ProcessName");
    }
}
