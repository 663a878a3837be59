/*
 * Serializes a state machine into a list of state models and a list of transition models, which
 * are added to the activity model as the states and transitions parameters. States are ordered by
 * a pre-order walk from the initial state over transition targets. Each state gets a reference id
 * built from a per-context state machine index and its position in that order, and transitions use
 * these ids as their source and destination. Entry, exit, trigger and action activities go through
 * the activity serializer, while conditions become expression models. Scope variables are pushed
 * onto the context's stack while the states are serialized.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;
using ExpressionModel = UiPath.LanguageModel.Workflow.Models.ExpressionModel;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class StateMachineVisitor : IStateMachineVisitor
{
    /// <summary>
    /// Invoked again at each use to obtain the serializer for nested activities.
    /// </summary>
    private readonly Func<IActivitySerializer> _activitySerializer;
    private readonly ICodeConverterService _codeConverterService;
    private readonly SerializationOptions _serializationOptions;

    public StateMachineVisitor(
        Func<IActivitySerializer> activitySerializer, ICodeConverterService codeConverterService, SerializationOptions serializationOptions)
    {
        _activitySerializer = activitySerializer;
        _codeConverterService = codeConverterService;
        _serializationOptions = serializationOptions;
    }

    public async Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context)
    {
        // A machine without an initial state gets no states or transitions parameters.
        if (activity is StateMachine stateMachine && stateMachine.InitialState is not null)
        {
            var stateMachineVariables = WorkflowUtils.CollectScopeActivityVariables(activity);
            if (!stateMachineVariables.IsEmpty)
            {
                context.ScopedVariables.Push(stateMachineVariables);
            }

            var statesModels = new List<ParameterModel>();
            var transitionsModels = new List<ParameterModel>();
            var sortedStates = GetPreOrderSortedStates(stateMachine);
            var stateMachineIndex = context.GetNextStateMachineIndex();
            // Example: if the context returns index 2, the initial state, first in pre-order, gets
            // StateMachine2_State0 and the next state gets StateMachine2_State1.
            var stateReferenceIds = sortedStates
                .Select((state, index) => (state, index))
                .ToDictionary(t => t.state, t => $"StateMachine{stateMachineIndex}_State{t.index}");

            // A pop happens only when the matching push did, so the scope stack returns to its
            // earlier depth after each state and again after the machine.
            foreach (var state in sortedStates)
            {
                var stateVariables = WorkflowUtils.CollectScopeActivityVariables(activity);
                if (!stateVariables.IsEmpty)
                {
                    context.ScopedVariables.Push(stateVariables);
                }

                statesModels.Add(await GetStateModelAsync(state, stateReferenceIds[state], context)); 
                transitionsModels.AddRange(await GetStateTransitionsModelsAsync(state, stateReferenceIds, context));

                if (!stateVariables.IsEmpty)
                {
                    context.ScopedVariables.TryPop(out _);
                }
            }

            if (!stateMachineVariables.IsEmpty)
            {
                context.ScopedVariables.TryPop(out _);
            }

            activityModel.Params.Add("states", ParameterListModel.From([.. statesModels]));
            activityModel.Params.Add("transitions", ParameterListModel.From([.. transitionsModels]));
        }
    }

    private static List<State> GetPreOrderSortedStates(StateMachine stateMachine)
    {
        // The initial state is added when it is missing from States, so it is always a key and the
        // walk starts from it; for example, States {A, B} with initial state C gives the keys A, B
        // and C.
        IEnumerable<State> states = stateMachine.States?.AsEnumerable() ?? [];
        if (!states.Contains(stateMachine.InitialState))
        {
            states = states.Union([stateMachine.InitialState]);
        }

        // Only states reachable from the initial state are returned, so states outside the result
        // get no reference id.
        return SortingUtils.SortInPreOrder(
            states.ToDictionary(
                s => s,
                s => s.Transitions?.Select(t => t.To).ToList() ?? [])
            , stateMachine.InitialState);
    }

    private async Task<StateModel> GetStateModelAsync(State state, string referenceId, LMYamlSerializerContext context)
    {
        var stateModel = new StateModel
        {
            Thought = state.DisplayName,
            Reference = referenceId,
            IsFinal = state.IsFinal
        };

        if (state.Entry != null)
        {
            stateModel.Entry = await _activitySerializer.Invoke().SerializeActivityAsync(state.Entry, context);
        }
        if (state.Exit != null)
        {
            stateModel.Exit = await _activitySerializer.Invoke().SerializeActivityAsync(state.Exit, context);
        }

        return stateModel;
    }

    private async Task<IReadOnlyList<StateTransitionModel>> GetStateTransitionsModelsAsync(State state, Dictionary<State, string> stateReferenceIds, LMYamlSerializerContext context)
    {
        var transitionsModels = new List<StateTransitionModel>();
        foreach (var transition in state.Transitions)
        {
            var transitionModel = new StateTransitionModel
            {
                Thought = transition.DisplayName,
                Source = stateReferenceIds[state],
                Destination = stateReferenceIds[transition.To]
            };

            if (transition.Condition != null)
            {
                // When VB conversion is enabled, the code converter service rewrites the
                // condition; in both cases only the resulting text is kept, as an expression
                // model.
                var conditionModel = _serializationOptions.ConvertVBExpressions 
                    ? await SerializerUtils.ConvertToParamModelAsync(transition.Condition, context, _codeConverterService)
                    : await SerializerUtils.ConvertToParamModelAsync(transition.Condition, context);
                transitionModel.Condition = new ExpressionModel { Value = conditionModel.Value };
            }

            if (transition.Trigger != null)
            {
                transitionModel.PreCheckAction = await _activitySerializer.Invoke()
                    .SerializeActivityAsync(transition.Trigger, context);
            }

            if (transition.Action != null)
            {
                transitionModel.OnConditionSatisfiedAction =
                    await _activitySerializer.Invoke().SerializeActivityAsync(transition.Action, context);
            }

            transitionsModels.Add(transitionModel);
        }

        return transitionsModels;
    }
}
