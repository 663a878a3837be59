/*
 * Defines a string-keyed state machine that fills in one form field. An entry state detects the
 * field's element type, the detected type picks a per-type state, and each per-type state declares
 * its strategies in order before exiting with success or failure. FormFieldExecutorStates holds
 * the state names and the bag key from which the detected type is read. FormFieldExecutor builds
 * the machine once in its constructor through the factory and starts every ExecuteAsync call from
 * the Init state. ExecutorBuilderExtensions supplies the fluent definition of each state.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Builders;
using UiPath.Semantic.Activities.Execution.Engine.Executor.Models;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Execution.Strategies;
using static UiPath.Semantic.Activities.Execution.Services.FormFieldExecutorStates;

namespace UiPath.Semantic.Activities.Execution.Services
{
    internal static class FormFieldExecutorStates
    {
        /// <summary>
        /// Entry state passed to ExecuteAsync; it is the state that runs type detection.
        /// </summary>
        public const string SemanticExecutorState = "Init";
        public const string DatepickerDetected = "DatepickerDetected";
        public const string CheckboxDetected = "CheckboxDetected";
        public const string RadioButtonDetected = "RadioButtonDetected";
        public const string DropdownDetected = "DropdownDetected";
        public const string InputDetected = "InputDetected";
        public const string Failed = "Failed";
        public const string Success = "Success";
        /// <summary>
        /// Key in the context's TypedBag under which the FormElementType is read by Is.
        /// </summary>
        public const string FormElementTypeKey = "FormElementType";
    }

    internal class FormFieldExecutor : IFormFieldExecutor
    {
        private readonly IExecutionStateMachine _executor;

        public FormFieldExecutor(IExecutionStateMachineFactory executorFactory)
        {
            // Built once and kept for the executor's lifetime, so every ExecuteAsync call reuses
            // this definition.
            _executor = CreateExecutor(executorFactory);
        }

        public Task<ExecutionResult> ExecuteAsync(
            IExecutionContext context,
            IExecutionOptions options,
            CancellationToken token)
        {
            return _executor.ExecuteAsync(SemanticExecutorState, context, options, token);
        }

        private static IExecutionStateMachine CreateExecutor(IExecutionStateMachineFactory executorFactory)
        {
            // Failed and Success map to the two exit results; every other state declared here
            // routes on to a per-type state, to Success or to Failed.
            return executorFactory.CreateExecutor(executorBuilder =>
                executorBuilder
                    .State(SemanticExecutorState)
                    .DetectElementType()
                    .State(DatepickerDetected)
                    .ExecuteDatePicker()
                    .State(CheckboxDetected)
                    .ExecuteCheckbox()
                    .State(RadioButtonDetected)
                    .ExecuteRadioButton()
                    .State(DropdownDetected)
                    .ExecuteDropdown()
                    .State(InputDetected)
                    .ExecuteInput()
                    .State(Failed)
                    .Exit(ExitExecutionResult.Failure)
                    .State(Success)
                    .Exit(ExitExecutionResult.Success)
            );
        }
    }

    internal static class ExecutorBuilderExtensions
    {
        public static IExecutorDefinitionBuilder DetectElementType(
            this IStateDefinitionBuilder stateBuilder)
        {
            // Conditions are listed with Input first. Because Is falls back to Input when no type
            // is stored, a missing bag entry routes to InputDetected. For example, a stored
            // Checkbox fails the first condition and matches the second, leading to
            // CheckboxDetected. Failed is declared after the strategy block.
            return stateBuilder
                .Execute<DetectElementTypeStrategy>()
                .On(ctx => Is(ctx, FormElementType.Input)).GoTo(InputDetected)
                .On(ctx => Is(ctx, FormElementType.Checkbox)).GoTo(CheckboxDetected)
                .On(ctx => Is(ctx, FormElementType.RadioButton)).GoTo(RadioButtonDetected)
                .On(ctx => Is(ctx, FormElementType.Datepicker)).GoTo(DatepickerDetected)
                .On(ctx => Is(ctx, FormElementType.Dropdown)).GoTo(DropdownDetected)
                .EndStrategy()
                .GoTo(Failed);
        }

        public static IExecutorDefinitionBuilder ExecuteDatePicker(
            this IStateDefinitionBuilder stateBuilder)
        {
            // Three date-picker strategies are declared in order, with the generic
            // TypeIntoDatepickerStrategy last; each carries an Always transition to Success, and
            // Failed follows the last one.
            return stateBuilder
                .Execute<NetSuiteTypeIntoDatepickerStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<WorkdayTypeIntoDatepickerStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<TypeIntoDatepickerStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .GoTo(Failed);
        }

        public static IExecutorDefinitionBuilder ExecuteCheckbox(
            this IStateDefinitionBuilder stateBuilder)
        {
            // A single strategy with the same Always-to-Success transition, followed by Failed.
            return stateBuilder
                .Execute<CheckStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .GoTo(Failed);
        }

        public static IExecutorDefinitionBuilder ExecuteRadioButton(
            this IStateDefinitionBuilder stateBuilder)
        {
            return stateBuilder
                .Execute<SelectRadioButtonStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .GoTo(Failed);
        }

        public static IExecutorDefinitionBuilder ExecuteInput(
            this IStateDefinitionBuilder stateBuilder)
        {
            // Input strategies in declared order, web before desktop, with the same
            // Always-to-Success pattern and Failed at the end.
            return stateBuilder
                .Execute<NetSuiteTypeIntoStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<TypeIntoWebInputStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<TypeIntoDesktopInputStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .GoTo(Failed);
        }

        public static IExecutorDefinitionBuilder ExecuteDropdown(
            this IStateDefinitionBuilder stateBuilder)
        {
            // Seven selection strategies in a fixed declaration order, starting with
            // NativeSelectItemStrategy and ending with GenericWebSelectItemStrategy and then
            // VisionSelectItemStrategy. Each one moves to Success through Always, and Failed
            // closes the chain.
            return stateBuilder
                .Execute<NativeSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<CoupaSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<NetSuiteSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<WorkdaySelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<DynamicsSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<GenericWebSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .Execute<VisionSelectItemStrategy>()
                .On(Always).GoTo(Success)
                .EndStrategy()
                .GoTo(Failed);
        }

        private static bool Is(IExecutionContext ctx, FormElementType type)
        {
            // The default argument makes an absent key compare as Input, so Is(ctx, Input) is true
            // both for a stored Input and for no entry at all.
            return ctx.TypedBag.Get(FormElementTypeKey, FormElementType.Input) == type;
        }

        private static bool Always(IExecutionContext ctx)
        {
            // Condition that accepts every context; attached after each execution strategy, it
            // sends the machine to Success.
            return true;
        }
    }
}
