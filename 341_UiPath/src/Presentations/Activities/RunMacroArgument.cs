/*
 * Defines a child activity that runs under a RunMacro parent. It reads one non-null value and
 * appends it to the shared descriptor's Arguments list, which RunMacro's ExecuteDoWork passes to
 * the macro.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Child activity of Run Macro Activity defining the arguments to be passed to the macro
    /// </summary>
    [Browsable(false)]
    public class RunMacroArgument : BaseChildActivityWithDescriptor<RunMacro, RunMacroDescriptor>
    {
        #region Properties

        /// <summary>
        /// Value of the argument to passed to the macro.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RunMacro_ArgumentValue))]
        [LocalizedDescription(nameof(Resources.RunMacro_ArgumentValueDescription))]
        [RequiredArgument]
        public InArgument<object> ArgumentValue { get; set; }

        protected override string ActivityInScopeValidationMessage => Resources.ValidationMessage;
        #endregion

        #region Protected Methods

        protected override void ExecuteDoWork(ActivityContext context, RunMacroDescriptor descriptor)
        {
            var argumentValue = ArgumentValue.GetNotNullOrThrow(context, Resources.RunMacro_Argument_ValueNull);
            // The list keeps insertion order, so the macro receives the values in the order these
            // child activities add them.
            descriptor.Arguments.Add(argumentValue);
        }

        protected override void ValidateArguments(ActivityContext context)
        {
            // Uses the same null check as ExecuteDoWork and discards the value, so a null argument
            // is reported without changing the descriptor.
            ArgumentValue.GetNotNullOrThrow(context, Resources.RunMacro_Argument_ValueNull);
        }

        #endregion
    }
}
