using System.Activities;
using System.Collections.Generic;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// This activity runs the macro with the specified macro arguments
    /// </summary>
    public class RunMacro : BaseParentActivityWithDescriptor<RunMacroArgument, RunMacroDescriptor>
    {
        #region Properties

        /// <summary>
        /// Presentation object from which the macro will be run from.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RunMacro_PresentationName))]
        [LocalizedDescription(nameof(Resources.RunMacro_PresentationNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.IsAutoFillTarget)]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Name of the macro to run.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RunMacro_MacroName))]
        [LocalizedDescription(nameof(Resources.RunMacro_MacroNameDescription))]
        [RequiredArgument]
        public InArgument<string> MacroName { get; set; }

        /// <summary>
        /// Result of macro execution
        /// </summary>
        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.RunMacro_MacroResult))]
        [LocalizedDescription(nameof(Resources.RunMacro_MacroResultDescription))]
        public OutArgument Result { get; set; }

        /// <summary>
        /// Display name for the Do activity
        /// </summary>
        protected override string DoDisplayName => Resources.Do;

        /// <summary>
        /// Message displayed when no macro arguments are specified
        /// </summary>
        protected override string NoChildActivitiesFoundError => Resources.NoChildActivitiesFound;

        #endregion

        #region Constructors

        /// <summary>
        /// The default contructor of the class
        /// </summary>
        public RunMacro() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// Passing false to the base constructor sets a flag whose meaning is defined in
        /// BaseParentActivityWithDescriptor.
        /// </summary>
        internal RunMacro(IConstraintsService constraintsService) : base(false)
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Result is a non-generic OutArgument, so it has to be registered with the metadata
        /// explicitly under its own name to be bound at run time.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // This registration must come after base.CacheMetadata, so that it adds to the
            // metadata the base has already set up.
            Result.AddNonGenericArgumentToMetadata(nameof(Result), metadata, ArgumentDirection.Out);
        }

        /// <summary>
        /// Validates the required Argument fields
        /// </summary>
        /// <param name="context">Workflow Context. Used to access inArguments</param>
        protected override void ValidateArguments(ActivityContext context)
        {
            // This check runs before the work starts. A null presentation or a null or empty macro
            // name fails with its own message.
            Presentation.GetNotNullOrThrow(context, Resources.RunMacro_Presentation_Null);
            MacroName.GetNotNullOrEmptyOrThrow(context, Resources.RunMacro_MacroName_Null);
        }

        /// <summary>
        /// The descriptor reaches this method holding the arguments that the RunMacroArgument
        /// children added. The macro receives them in the list's order.
        /// </summary>
        protected override void ExecuteDoWork(ActivityContext context, RunMacroDescriptor descriptor)
        {
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            var macroName = MacroName.Get(context);
            var result = presentation.RunMacro(macroName, descriptor.Arguments);
            // Whatever RunMacro returns, including null, is written to Result.
            Result.SetArgumentResult(context, result);
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// This helper is not called by ExecuteDoWork, which calls presentation.RunMacro directly.
        /// </summary>
        internal static object RunMacroInternal(IPresentation presentation, string macroName, IList<object> macroArguments)
        {
            return presentation.RunMacro(macroName, macroArguments);
        }

        #endregion
    }
}
