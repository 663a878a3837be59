/*
 * Builds the workflow designer's metadata for the built-in workflow activities and reports which
 * activities the toolbox offers for a given profile. Three static dictionaries map activity types
 * to dotted category paths built from localized names. GetDefaultActivities,
 * GetNonOverridableActivities and TryGetPathForClassName read those dictionaries, and a profile
 * key equal to "Business" switches to a smaller set. RegisterDefaultAttributes fills two
 * AttributeTableBuilder instances, one for names, descriptions, generic defaults and metadata
 * hints and one for designers, and hands each finished table to MetadataStore. The profile steers
 * both tables through its ProfileKey and through GetFlag switches that turn designer overrides on.
 */
using System;
using System.Activities;
using System.Activities.Core.Presentation;
using System.Activities.Core.Presentation.Factories;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Metadata;
using System.Activities.Statements;
using Parallel = System.Activities.Statements.Parallel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.CSharp.Activities;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Components;
using UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.Sequence;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners;
using UiPath.Studio.Plugin.Workflow.Extensions;
using System.Activities.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    /// <summary>
    /// The class keeps no mutable state. The dictionaries are built once during type
    /// initialization, and every registration method creates its own builder, so each call to a
    /// Register method adds one or more new tables to MetadataStore.
    /// </summary>
    internal static class DefaultActivities
    {
        /// <summary>
        /// A category path is two localized segments joined by a dot: if CategoryWorkflow resolves
        /// to "Workflow" and CategoryControl to "Control", the path is "Workflow.Control". Static
        /// initializers run in textual order, so these fields must stay above the dictionaries that
        /// read them; moved below, the dictionary values would be null.
        /// </summary>
        private static readonly string _workflowControlCategoryName =
            $"{LocalizationResources.strings.CategoryWorkflow}.{LocalizationResources.strings.CategoryControl}";
        private static readonly string _workflowFlowchartCategoryName =
            $"{LocalizationResources.strings.CategoryWorkflow}.{LocalizationResources.strings.CategoryFlowchart}";
        private static readonly string _workflowStateMachineCategoryName =
            $"{LocalizationResources.strings.CategoryWorkflow}.{LocalizationResources.strings.CategoryStateMachine}";
        private static readonly string _workflowErrorHandlingCategoryName =
            $"{LocalizationResources.strings.CategoryWorkflow}.{LocalizationResources.strings.CategoryErrorHandling}";
        private static readonly string _programmingCollectionCategoryName =
            $"{LocalizationResources.strings.CategoryProgramming}.{LocalizationResources.strings.CategoryCollection}";

        /// <summary>
        /// These seven activity types are listed for non-Business profiles separately from the
        /// overridable set. This is also the only table TryGetPathForClassName searches, so adding
        /// a type here makes it resolvable by assembly-qualified name. FlowSwitch is stored as the
        /// open generic FlowSwitch&lt;&gt;.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> _nonOverridableActivitiesDevelopment =
            new Dictionary<Type, string>
            {
                { typeof(Flowchart), _workflowFlowchartCategoryName },
                { typeof(FlowDecision), _workflowFlowchartCategoryName },
                { typeof(FlowSwitch<>), _workflowFlowchartCategoryName },
                { typeof(StateMachine), _workflowStateMachineCategoryName },
                { typeof(State), _workflowStateMachineCategoryName },
                { typeof(FinalState), _workflowStateMachineCategoryName },
                { typeof(PickBranch), _workflowControlCategoryName }
            };

        /// <summary>
        /// Toolbox set for every profile key other than "Business", exposed through
        /// GetDefaultActivities. The parallel loop appears as
        /// ParallelForEachWithBodyFactory&lt;&gt;, while ParallelForEach&lt;&gt; itself is given
        /// only labels further down. Open generics such as Switch&lt;&gt; are keys, so callers
        /// receive type definitions rather than closed types.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> _overridableActivitiesDevelopment =
            new Dictionary<Type, string>
            {
                { typeof(AddToCollection<>), _programmingCollectionCategoryName },
                { typeof(ClearCollection<>), _programmingCollectionCategoryName },
                { typeof(ExistsInCollection<>), _programmingCollectionCategoryName },
                { typeof(RemoveFromCollection<>), _programmingCollectionCategoryName },
                { typeof(WriteLine), $"{LocalizationResources.strings.CategoryProgramming}.{LocalizationResources.strings.CategoryDebug}" },
                { typeof(InvokeMethod), $"{LocalizationResources.strings.CategoryProgramming}.{LocalizationResources.strings.CategoryExecute}" },
                { typeof(Assign), _workflowControlCategoryName },                
                { typeof(CancellationScope), _workflowControlCategoryName },
                { typeof(Delay), _workflowControlCategoryName },
                { typeof(DoWhile), _workflowControlCategoryName },
                { typeof(If), _workflowControlCategoryName },
                { typeof(Parallel), _workflowControlCategoryName },
                { typeof(ParallelForEachWithBodyFactory<>), _workflowControlCategoryName },
                { typeof(Pick), _workflowControlCategoryName },
                { typeof(Sequence), _workflowControlCategoryName },
                { typeof(Switch<>), _workflowControlCategoryName },
                { typeof(While), _workflowControlCategoryName },
                { typeof(Rethrow), _workflowErrorHandlingCategoryName },
                { typeof(TerminateWorkflow), _workflowErrorHandlingCategoryName },
                { typeof(Throw), _workflowErrorHandlingCategoryName },
                { typeof(TryCatch), _workflowErrorHandlingCategoryName }
            };

        /// <summary>
        /// Business toolbox set, with six entries. DelayFactory is listed in place of Delay, which
        /// is why the label and description methods below give DelayFactory the same Duration texts
        /// as Delay.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> _predefinedBusinessActivities =
            new Dictionary<Type, string>
            {
                { typeof(DelayFactory), _workflowControlCategoryName },
                { typeof(If), _workflowControlCategoryName },
                { typeof(Switch<>), _workflowControlCategoryName },
                { typeof(Sequence), _workflowControlCategoryName },
                { typeof(Assign), _workflowControlCategoryName },
                { typeof(WriteLine), $"{LocalizationResources.strings.CategoryProgramming}.{LocalizationResources.strings.CategoryDebug}" }
            };

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "business", an empty string or null all
        /// fall through to the development set. The result is the dictionary's key collection and
        /// not a copy.
        /// </summary>
        public static IEnumerable<Type> GetDefaultActivities(string profileKey)
        {
            return profileKey == "Business" ? _predefinedBusinessActivities.Keys : _overridableActivitiesDevelopment.Keys;
        }

        /// <summary>
        /// A Business profile gets an empty sequence, never null, so callers can enumerate the
        /// result without a check. Any other key gets the seven flowchart, state machine and
        /// PickBranch types.
        /// </summary>
        public static IEnumerable<Type> GetNonOverridableActivities(string profileKey)
        {
            return profileKey == "Business"
                ? Enumerable.Empty<Type>()
                : _nonOverridableActivitiesDevelopment.Keys;
        }

        /// <summary>
        /// Metadata is registered first, then designers, each in its own table. The profile must
        /// not be null: the metadata path reads ProfileKey and the designer path calls GetFlag on
        /// it.
        /// </summary>
        public static void RegisterDefaultAttributes(IProfile profile)
        {
            RegisterMetadataAttributes(profile);
            RegisterDesignerAttributes(profile);
        }

        /// <summary>
        /// The part of the table that depends on the profile's key alone: names, type editors,
        /// descriptions and the Business metadata hints.
        /// </summary>
        internal static void RegisterMetadataAttributes(IProfile profile)
        {
            var builder = new AttributeTableBuilder();
            AddDefaultNameAttribute(builder, profile);
            AddGenericTypeEditor(builder, profile);
            AddDescriptionAttribute(builder, profile);

            // Hides the ImplementationVersion property of ActivityBuilder from property browsing,
            // whatever the profile.
            builder.AddCustomAttributes(typeof(ActivityBuilder), "ImplementationVersion",
                new BrowsableAttribute(false));

            // Adds entries only for the Business profile; for other keys this call leaves the
            // builder unchanged.
            AddMetadataInfoAttribute(builder, profile);

            // Only the table created here is published. Attributes added to the builder after this
            // line would not appear in it.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        /// <summary>
        /// The part of the table that picks designers: the stand-in for unresolved activities and
        /// the overrides that the profile's flags turn on.
        /// </summary>
        internal static void RegisterDesignerAttributes(IProfile profile)
        {
            var builder = new AttributeTableBuilder();
            // The unresolved-activity entries are added unconditionally, before the flag-gated
            // overrides, so every profile gets them.
            ConfigureUiPathInvalidActivity(builder);
            // Each Configure call checks its own profile flag, so any combination of the Sequence,
            // If, Delay and Assign overrides can be active at the same time.
            ConfigureSequenceActivity(profile, builder);
            ConfigureIfActivity(profile, builder);
            ConfigureDelayActivity(profile, builder);
            ConfigureAssignActivity(profile, builder);

            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        private static void ConfigureSequenceActivity(IProfile profile, AttributeTableBuilder builder)
        {
            // The flag is checked first. When it is off, this table attaches no Sequence designer
            // even for the Business profile, and the profile key is never read.
            if (!profile.GetFlag("OverrideSequenceDesigner"))
                return;
            // With the flag on, the key picks the designer: "Business" gets
            // BusinessSequenceDesigner, and every other key, including a differently cased
            // "business", gets SequenceDesigner.
            var designerType = profile.ProfileKey == "Business"
                ? typeof(BusinessSequenceDesigner)
                : typeof(SequenceDesigner);
            builder.AddCustomAttributes(typeof(Sequence), new DesignerAttribute(designerType));
        }

        public static bool TryGetPathForClassName(string className, out string categoryPath)
        {
            // Does a linear scan of the seven keys and compares full assembly-qualified names by
            // ordinal string equality. A short name such as the namespace-qualified type name
            // alone never matches. For FlowSwitch only the open generic's name matches; a closed
            // FlowSwitch<int> has a different assembly-qualified name and returns false.
            var key = _nonOverridableActivitiesDevelopment.Keys.FirstOrDefault(t => t.AssemblyQualifiedName == className);
            if (key is null)
            {
                // On a miss the out value is null and the method returns false. Overridable
                // activities such as Sequence also land here, because only the non-overridable
                // table is searched.
                categoryPath = null;
                return false;
            }

            categoryPath = _nonOverridableActivitiesDevelopment[key];
            return true;
        }

        private static void ConfigureUiPathInvalidActivity(AttributeTableBuilder builder)
        {
            // The non-generic and the open generic UnresolvedActivity get the same designer, title
            // and DisplayName label. Only the generic form also gets a Result label.
            builder.AddCustomAttributes(typeof(UnresolvedActivity), new DesignerAttribute(typeof(UnresolvedActivityDesigner)));
            builder.AddCustomAttributes(typeof(UnresolvedActivity<>), new DesignerAttribute(typeof(UnresolvedActivityDesigner)));
            builder.AddCustomAttributes(typeof(UnresolvedActivity), new DisplayNameAttribute(LocalizationResources.strings.MissingActivityTitle));
            builder.AddCustomAttributes(typeof(UnresolvedActivity), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(UnresolvedActivity<>), new DisplayNameAttribute(LocalizationResources.strings.MissingActivityTitle));
            builder.AddCustomAttributes(typeof(UnresolvedActivity<>), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(UnresolvedActivity<>), "Result", new DisplayNameAttribute(LocalizationResources.strings.Result));
            
            // Marks both unresolved activity types as non-browsable at type level, alongside the
            // designer and names registered above.
            builder.AddCustomAttributes(typeof(UnresolvedActivity), new BrowsableAttribute(false));
            builder.AddCustomAttributes(typeof(UnresolvedActivity<>), new BrowsableAttribute(false));
        }

        private static void AddDefaultNameAttribute(AttributeTableBuilder builder, IProfile profile)
        {
            // Two-argument AddCustomAttributes calls label a whole type, and three-argument calls
            // label one named property. These first lines register base labels on Activity<> and
            // Activity. FlowDecision, FlowSwitch<>, PickBranch, Transition and State get
            // DisplayName entries of their own.
            builder.AddCustomAttributes(typeof(Activity<>), "Result",  new DisplayNameAttribute(LocalizationResources.strings.Result));
            builder.AddCustomAttributes(typeof(Activity), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(FlowDecision), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(PickBranch), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(Transition), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            builder.AddCustomAttributes(typeof(Transition), "Condition", new DisplayNameAttribute(LocalizationResources.strings.ConditionPropertyName));
            builder.AddCustomAttributes(typeof(State), "DisplayName", new DisplayNameAttribute(LocalizationResources.strings.DisplayNamePropertyName));
            
            // The four collection activities share the same Collection and Item label strings, and
            // the Result of ExistsInCollection and RemoveFromCollection shares one result label,
            // so changing one resource renames the property on several activities.
            builder.AddCustomAttributes(typeof(AddToCollection<>), "Collection", new DisplayNameAttribute(LocalizationResources.strings.CollectionDisplayName));
            builder.AddCustomAttributes(typeof(AddToCollection<>), "Item", new DisplayNameAttribute(LocalizationResources.strings.ItemDisplayName));
            builder.AddCustomAttributes(typeof(ClearCollection<>), "Collection", new DisplayNameAttribute(LocalizationResources.strings.CollectionDisplayName));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), "Collection", new DisplayNameAttribute(LocalizationResources.strings.CollectionDisplayName));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), "Item", new DisplayNameAttribute(LocalizationResources.strings.ItemDisplayName));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), "Result", new DisplayNameAttribute(LocalizationResources.strings.CollectionResultDisplayName));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), "Collection", new DisplayNameAttribute(LocalizationResources.strings.CollectionDisplayName));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), "Item", new DisplayNameAttribute(LocalizationResources.strings.ItemDisplayName));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), "Result", new DisplayNameAttribute(LocalizationResources.strings.CollectionResultDisplayName));
            builder.AddCustomAttributes(typeof(WriteLine), "Text", new DisplayNameAttribute(LocalizationResources.strings.WriteLineTextDisplayName));
            builder.AddCustomAttributes(typeof(WriteLine), "TextWriter", new DisplayNameAttribute(LocalizationResources.strings.WriteLineTextWriterDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "GenericTypeArguments", new DisplayNameAttribute(LocalizationResources.strings.GenericTypeArgumentsDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "MethodName", new DisplayNameAttribute(LocalizationResources.strings.MethodNameDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "Parameters", new DisplayNameAttribute(LocalizationResources.strings.ParametersDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "Result", new DisplayNameAttribute(LocalizationResources.strings.InvokeMethodResultDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "RunAsynchronously", new DisplayNameAttribute(LocalizationResources.strings.RunAsynchronouslyDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "TargetObject", new DisplayNameAttribute(LocalizationResources.strings.TargetObjectDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), "TargetType", new DisplayNameAttribute(LocalizationResources.strings.TargetTypeDisplayName));
            builder.AddCustomAttributes(typeof(FlowDecision), "Condition", new DisplayNameAttribute(LocalizationResources.strings.FlowDecisionConditionDisplayName));
            builder.AddCustomAttributes(typeof(FlowDecision), "True", new DisplayNameAttribute(LocalizationResources.strings.FlowDecisionTrueDisplayName));
            builder.AddCustomAttributes(typeof(FlowDecision), "False", new DisplayNameAttribute(LocalizationResources.strings.FlowDecisionFalseDisplayName));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), "Expression", new DisplayNameAttribute(LocalizationResources.strings.FlowDecisionExpressionDisplayName));
            builder.AddCustomAttributes(typeof(Flowchart), "ValidateUnconnectedNodes", new DisplayNameAttribute(LocalizationResources.strings.FlowchartValidateUnconnectedNodesDisplayName));
            builder.AddCustomAttributes(typeof(TerminateWorkflow), "Exception", new DisplayNameAttribute(LocalizationResources.strings.TerminateWorkflowExceptionDisplayName));
            builder.AddCustomAttributes(typeof(TerminateWorkflow), "Reason", new DisplayNameAttribute(LocalizationResources.strings.TerminateWorkflowReasonDisplayName));
            builder.AddCustomAttributes(typeof(Throw), "Exception", new DisplayNameAttribute(LocalizationResources.strings.ThrowExceptionDisplayName));
            builder.AddCustomAttributes(typeof(Assign), "To", new DisplayNameAttribute(LocalizationResources.strings.AssignToDisplayName));
            builder.AddCustomAttributes(typeof(Assign), "Value", new DisplayNameAttribute(LocalizationResources.strings.AssignValueDisplayName));
            builder.AddCustomAttributes(typeof(Delay), "Duration", new DisplayNameAttribute(LocalizationResources.strings.DelayDurationDisplayName));
            // DelayFactory's Duration reuses Delay's label, so the Business toolbox entry and the
            // development Delay show the same property name.
            builder.AddCustomAttributes(typeof(DelayFactory), "Duration", new DisplayNameAttribute(LocalizationResources.strings.DelayDurationDisplayName));
            builder.AddCustomAttributes(typeof(While), "Condition", new DisplayNameAttribute(LocalizationResources.strings.WhileConditionDisplayName));
            builder.AddCustomAttributes(typeof(DoWhile), "Condition", new DisplayNameAttribute(LocalizationResources.strings.DoWhileConditionDisplayName));
            builder.AddCustomAttributes(typeof(If), "Condition", new DisplayNameAttribute(LocalizationResources.strings.IfConditionDisplayName));
            builder.AddCustomAttributes(typeof(Parallel), "CompletionCondition", new DisplayNameAttribute(LocalizationResources.strings.ParallelCompletionConditionDisplayName));
            // ParallelForEach<> gets property labels here, and the type-level lines below give it
            // the same display name as ParallelForEachWithBodyFactory<>, so both forms read alike
            // in the designer.
            builder.AddCustomAttributes(typeof(ParallelForEach<>), "CompletionCondition", new DisplayNameAttribute(LocalizationResources.strings.ParallelForEachCompletionConditionDisplayName));
            builder.AddCustomAttributes(typeof(ParallelForEach<>), "Values", new DisplayNameAttribute(LocalizationResources.strings.ParallelForEachValuesDisplayName));
            builder.AddCustomAttributes(typeof(Switch<>), "Expression", new DisplayNameAttribute(LocalizationResources.strings.SwitchExpressionDisplayName));
            // The profile-aware extension receives both a SaveForLater name and the Assign name
            // and chooses between them by profile. This is the only profile-dependent label for
            // Assign in this method.
            builder.AddDisplayNameForProfile<Assign>(profile, LocalizationResources.strings.SaveForLaterDisplayName, LocalizationResources.strings.AssignDisplayName);

            // From here on, the calls attach type-level display names: the titles shown for each
            // activity rather than for its properties.
            builder.AddCustomAttributes(typeof(ForEach<>), new DisplayNameAttribute(LocalizationResources.strings.ForEachDisplayName));
            builder.AddCustomAttributes(typeof(TryCatch), new DisplayNameAttribute(LocalizationResources.strings.TryCatchDisplayName));
            builder.AddCustomAttributes(typeof(ParallelForEach<>), new DisplayNameAttribute(LocalizationResources.strings.ParallelForEachWithBodyFactoryDisplayName));
            builder.AddCustomAttributes(typeof(ParallelForEachWithBodyFactory<>), new DisplayNameAttribute(LocalizationResources.strings.ParallelForEachWithBodyFactoryDisplayName));
            builder.AddCustomAttributes(typeof(CancellationScope), new DisplayNameAttribute(LocalizationResources.strings.CancellationScopeDisplayName));
            builder.AddCustomAttributes(typeof(Delay), new DisplayNameAttribute(LocalizationResources.strings.DelayDisplayName));
            builder.AddCustomAttributes(typeof(DelayFactory), new DisplayNameAttribute(LocalizationResources.strings.DelayDisplayName));
            builder.AddCustomAttributes(typeof(DoWhile), new DisplayNameAttribute(LocalizationResources.strings.DoWhileDisplayName));
            builder.AddCustomAttributes(typeof(If), new DisplayNameAttribute(LocalizationResources.strings.IfDisplayName));
            builder.AddCustomAttributes(typeof(Parallel), new DisplayNameAttribute(LocalizationResources.strings.ParallelDisplayName));
            builder.AddCustomAttributes(typeof(Pick), new DisplayNameAttribute(LocalizationResources.strings.PickDisplayName));
            builder.AddCustomAttributes(typeof(PickBranch), new DisplayNameAttribute(LocalizationResources.strings.PickBranchDisplayName));
            // Sequence gets its type-level title the same way Assign does: the extension receives
            // a Group name and a Sequence name and chooses by profile.
            builder.AddDisplayNameForProfile<Sequence>(profile, LocalizationResources.strings.GroupDisplayName,
                LocalizationResources.strings.SequenceDisplayName);
            builder.AddCustomAttributes(typeof(Switch<>), new DisplayNameAttribute(LocalizationResources.strings.SwitchDisplayName));
            builder.AddCustomAttributes(typeof(While), new DisplayNameAttribute(LocalizationResources.strings.WhileDisplayName));
            builder.AddCustomAttributes(typeof(Flowchart), new DisplayNameAttribute(LocalizationResources.strings.FlowchartDisplayName));
            builder.AddCustomAttributes(typeof(FlowDecision), new DisplayNameAttribute(LocalizationResources.strings.FlowDecisionDisplayName));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), new DisplayNameAttribute(LocalizationResources.strings.FlowSwitchDisplayName));
            builder.AddCustomAttributes(typeof(StateMachine), new DisplayNameAttribute(LocalizationResources.strings.StateMachineDisplayName));
            builder.AddCustomAttributes(typeof(State), new DisplayNameAttribute(LocalizationResources.strings.StateDisplayName));
            builder.AddCustomAttributes(typeof(FinalState), new DisplayNameAttribute(LocalizationResources.strings.FinalStateDisplayName));
            builder.AddCustomAttributes(typeof(Transition), new DisplayNameAttribute(LocalizationResources.strings.TransitionDisplayName));
            builder.AddCustomAttributes(typeof(Rethrow), new DisplayNameAttribute(LocalizationResources.strings.RethrowDisplayName));
            builder.AddCustomAttributes(typeof(TerminateWorkflow), new DisplayNameAttribute(LocalizationResources.strings.TerminateWorkflowDisplayName));
            builder.AddCustomAttributes(typeof(Throw), new DisplayNameAttribute(LocalizationResources.strings.ThrowDisplayName));
            builder.AddCustomAttributes(typeof(AddToCollection<>), new DisplayNameAttribute(LocalizationResources.strings.AddToCollectionDisplayName));
            builder.AddCustomAttributes(typeof(ClearCollection<>), new DisplayNameAttribute(LocalizationResources.strings.ClearCollectionDisplayName));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), new DisplayNameAttribute(LocalizationResources.strings.ExistsInCollectionDisplayName));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), new DisplayNameAttribute(LocalizationResources.strings.RemoveFromCollectionDisplayName));
            builder.AddCustomAttributes(typeof(WriteLine), new DisplayNameAttribute(LocalizationResources.strings.WriteLineDisplayName));
            builder.AddCustomAttributes(typeof(InvokeMethod), new DisplayNameAttribute(LocalizationResources.strings.InvokeMethodDisplayName));
            
            // C# Activities
            builder.AddCustomAttributes(typeof(CSharpValue<>), new ExpressionMorphHelperAttribute(typeof(CSharpExpressionMorphHelper)));
            // CSharpReference<> gets the same morph helper as CSharpValue<>, so both value
            // expressions and reference expressions written in C# are covered.
            builder.AddCustomAttributes(typeof(CSharpReference<>), new ExpressionMorphHelperAttribute(typeof(CSharpExpressionMorphHelper)));
        }

        private static void AddGenericTypeEditor(AttributeTableBuilder builder, IProfile currentProfile)
        {
            // Both framework types are looked up by assembly-qualified name through reflection.
            // Type.GetType returns null when a name does not resolve, and a null attribute type
            // makes Activator.CreateInstance throw ArgumentNullException. This method therefore
            // needs System.Activities.Presentation to be loadable.
            var featureAttributeType = Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            var isUpdatableGenericTypeArgumentsFeature =
                Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");

            // CreateInstance passes the feature type to the FeatureAttribute constructor. The
            // single resulting instance is then attached to both FlowSwitch<> and Switch<> below.
            var isUpdatableGenericTypeArguments = Activator.CreateInstance(featureAttributeType, isUpdatableGenericTypeArgumentsFeature) as Attribute;
            builder.AddCustomAttributes(typeof(FlowSwitch<>), isUpdatableGenericTypeArguments);
            builder.AddCustomAttributes(typeof(Switch<>), isUpdatableGenericTypeArguments);
            // The designer uses DefaultTypeArgumentAttribute when it instantiates an open generic.
            // For example, AddToCollection<> dropped without a chosen type becomes
            // AddToCollection<object>.
            builder.AddCustomAttributes(typeof(AddToCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(ClearCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), new DefaultTypeArgumentAttribute(typeof(object)));
            
            // Example: with ProfileKey "Business" a new Switch defaults to Switch<string>, and
            // with any other key to Switch<int>. FlowSwitch<> is not profile-dependent and always
            // defaults to int.
            var switchDefaultDataType = currentProfile.ProfileKey == "Business"
                ? typeof(string)
                : typeof(int);
            builder.AddCustomAttributes(typeof(Switch<>), new DefaultTypeArgumentAttribute(switchDefaultDataType));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), new DefaultTypeArgumentAttribute(typeof(int)));
        }

        /// <summary>
        /// Plain DescriptionAttribute calls give one text for every profile.
        /// AddDescriptionForProfile calls pass a Business text and a general text and leave the
        /// choice to the profile-aware extension.
        /// </summary>
        private static void AddDescriptionAttribute(AttributeTableBuilder builder, IProfile profile)
        {
            builder.AddCustomAttributes(typeof(AddToCollection<>), new DescriptionAttribute(LocalizationResources.strings.AddToCollectionDescription));
            builder.AddCustomAttributes(typeof(ClearCollection<>), new DescriptionAttribute(LocalizationResources.strings.ClearCollectionDescription));
            builder.AddCustomAttributes(typeof(ExistsInCollection<>), new DescriptionAttribute(LocalizationResources.strings.ExistsInCollectionDescription));
            builder.AddCustomAttributes(typeof(RemoveFromCollection<>), new DescriptionAttribute(LocalizationResources.strings.RemoveFromCollectionDescription));
            builder.AddCustomAttributes(typeof(WriteLine), new DescriptionAttribute(LocalizationResources.strings.WriteLineDescription));
            builder.AddDescriptionForProfile<WriteLine>(profile, LocalizationResources.strings.WriteLineOnBusinessProfileDescription, LocalizationResources.strings.WriteLineDescription);
            builder.AddCustomAttributes(typeof(InvokeMethod), new DescriptionAttribute(LocalizationResources.strings.InvokeMethodDescription));
            builder.AddDescriptionForProfile<Assign>(profile, LocalizationResources.strings.SaveForLaterDescription, LocalizationResources.strings.AssignDescription);
            builder.AddCustomAttributes(typeof(CancellationScope), new DescriptionAttribute(LocalizationResources.strings.CancellationScopeDescription));
            builder.AddDescriptionForProfile<Delay>(profile, LocalizationResources.strings.DelayOnBusinessProfileDescription, LocalizationResources.strings.DelayDescription);
            builder.AddDescriptionForProfile<DelayFactory>(profile, LocalizationResources.strings.DelayOnBusinessProfileDescription, LocalizationResources.strings.DelayDescription);
            builder.AddCustomAttributes(typeof(DoWhile), new DescriptionAttribute(LocalizationResources.strings.DoWhileDescription));
            builder.AddDescriptionForProfile<If>(profile, LocalizationResources.strings.IfOnBusinessProfileDescription, LocalizationResources.strings.IfDescription);
            builder.AddCustomAttributes(typeof(Parallel), new DescriptionAttribute(LocalizationResources.strings.ParallelDescription));
            builder.AddCustomAttributes(typeof(ParallelForEachWithBodyFactory<>), new DescriptionAttribute(LocalizationResources.strings.ParallelForEachWithBodyFactoryDescription));
            builder.AddCustomAttributes(typeof(Pick), new DescriptionAttribute(LocalizationResources.strings.PickDescription));
            builder.AddCustomAttributes(typeof(PickBranch), new DescriptionAttribute(LocalizationResources.strings.PickBranchDescription));
            builder.AddCustomAttributes(typeof(Sequence), new DescriptionAttribute(LocalizationResources.strings.SequenceDescription));
            // This call uses the overload that takes a Type argument, because C# cannot use the
            // unbound generic Switch<> as a generic type argument.
            builder.AddDescriptionForProfile(profile, typeof(Switch<>), LocalizationResources.strings.SwitchOnBusinessProfileDescription, LocalizationResources.strings.SwitchDescription);
            builder.AddCustomAttributes(typeof(While), new DescriptionAttribute(LocalizationResources.strings.WhileDescription));
            builder.AddCustomAttributes(typeof(Flowchart), new DescriptionAttribute(LocalizationResources.strings.FlowchartDescription));
            builder.AddCustomAttributes(typeof(FlowDecision), new DescriptionAttribute(LocalizationResources.strings.FlowDecisionDescription));
            builder.AddCustomAttributes(typeof(FlowSwitch<>), new DescriptionAttribute(LocalizationResources.strings.FlowSwitchDescription));
            builder.AddCustomAttributes(typeof(StateMachine), new DescriptionAttribute(LocalizationResources.strings.StateMachineDescription));
            builder.AddCustomAttributes(typeof(State), new DescriptionAttribute(LocalizationResources.strings.StateDescription));
            builder.AddCustomAttributes(typeof(FinalState), new DescriptionAttribute(LocalizationResources.strings.FinalStateDescription));
            builder.AddCustomAttributes(typeof(Rethrow), new DescriptionAttribute(LocalizationResources.strings.RethrowDescription));
            builder.AddCustomAttributes(typeof(TerminateWorkflow), new DescriptionAttribute(LocalizationResources.strings.TerminateWorkflowDescription));
            builder.AddCustomAttributes(typeof(Throw), new DescriptionAttribute(LocalizationResources.strings.ThrowDescription));
            builder.AddCustomAttributes(typeof(TryCatch), new DescriptionAttribute(LocalizationResources.strings.TryCatchDescription));
            // From here the descriptions target individual properties. Delay and DelayFactory
            // share the Duration text, in line with their shared labels.
            builder.AddCustomAttributes(typeof(Delay), "Duration", new DescriptionAttribute(LocalizationResources.strings.Delay_DurationDescription));
            builder.AddCustomAttributes(typeof(DelayFactory), "Duration", new DescriptionAttribute(LocalizationResources.strings.Delay_DurationDescription));
            builder.AddCustomAttributes(typeof(If), "Condition", new DescriptionAttribute(LocalizationResources.strings.If_ConditionDescription));
            builder.AddCustomAttributes(typeof(Switch<>), "Expression", new DescriptionAttribute(LocalizationResources.strings.Switch_ExpressionDescription));
            builder.AddCustomAttributes(typeof(WriteLine), "Text", new DescriptionAttribute(LocalizationResources.strings.WriteLine_TextDescription));
            builder.AddCustomAttributes(typeof(WriteLine), "TextWriter", new DescriptionAttribute(LocalizationResources.strings.WriteLine_TextWriterDescription));
            // This overload takes a property name and a single SaveForLater description, and
            // applies it to Assign's To and Value through the profile-aware extension.
            builder.AddDescriptionForProfile<Assign>(
                "To", profile,
                LocalizationResources.strings.SaveForLater_SaveToDescription);
            builder.AddDescriptionForProfile<Assign>(
                "Value", profile,
                LocalizationResources.strings.SaveForLater_ValueDescription);
        }

        private static void AddMetadataInfoAttribute(AttributeTableBuilder builder, IProfile profile)
        {
            // Only the exact key "Business" continues, so development profiles get none of these
            // hints.
            if (profile.ProfileKey != "Business")
                return;

            // A MetadataInfoAttribute is a Key/Value pair attached to a property; here Delay's
            // Duration carries the pair Exclude/Hours.
            builder.AddCustomAttributes(typeof(Delay), "Duration", new MetadataInfoAttribute { Key = "Exclude", Value = "Hours"});
            // Assign.To carries only a key and leaves Value unset, so any reader has to handle a
            // hint without a value.
            builder.AddCustomAttributes(typeof(Assign), "To", new MetadataInfoAttribute {Key = "ShowAssignToOptions"});
            // AddCustomAttributes takes a params array, so six attributes share the key
            // DropdownOptions with different values. A reader of this property must gather every
            // instance with that key rather than stop at the first.
            builder.AddCustomAttributes(typeof(Assign), "Value", new MetadataInfoAttribute {Key = "DropdownOptions", Value = "ShowUseSavedValues"},
                new MetadataInfoAttribute { Key = "DropdownOptions", Value = "ShowClear" },
                new MetadataInfoAttribute { Key = "DropdownOptions", Value = "ShowAdvancedEditor" },
                new MetadataInfoAttribute { Key = "DropdownOptions", Value = "ShowIterator" },
                new MetadataInfoAttribute { Key = "DropdownOptions", Value = "ShowTools" },
                new MetadataInfoAttribute { Key = "DropdownOptions", Value = "ShowCard" });
        }

        /// <summary>
        /// This is a separate entry point that RegisterDefaultAttributes does not call, and it
        /// publishes its own table.
        /// </summary>
        public static void RegisterAttributesForCustomTypes(IProfile profile)
        {
            // The sequence type is resolved at runtime. When it cannot be found, the method
            // returns before creating a builder, and nothing is added to MetadataStore.
            var businessProjectType = BusinessProjectConstants.GetBusinessSequenceType();
            if (businessProjectType == null)
                return;
            
            var builder = new AttributeTableBuilder();
            // The null-conditional means a null profile selects SequenceDesigner instead of
            // throwing. Unlike ConfigureSequenceActivity, there is no flag check, so a designer is
            // always attached once the type resolves.
            var designerType = profile?.ProfileKey == "Business"
                ? typeof(BusinessSequenceDesigner)
                : typeof(SequenceDesigner);
            builder.AddCustomAttributes(businessProjectType, new DesignerAttribute(designerType));
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }

        private static void ConfigureIfActivity(IProfile profile, AttributeTableBuilder builder)
        {
            // The If designer override depends only on the flag; the profile key plays no part, so
            // Business and development profiles get the same IfDesigner.
            if (profile.GetFlag("OverrideIfDesigner"))
            {
                builder.AddCustomAttributes(typeof(If), new DesignerAttribute(typeof(IfDesigner)));
            }
        }

        private static void ConfigureDelayActivity(IProfile profile, AttributeTableBuilder builder)
        {
            // Delay gets DelayDesigner whenever the flag is set. DelayFactory is not covered here,
            // so it gets no designer from this table.
            if (profile.GetFlag("OverrideDelayDesigner"))
            {
                builder.AddCustomAttributes(typeof(Delay), new DesignerAttribute(typeof(DelayDesigner)));
            }
        }

        private static void ConfigureAssignActivity(IProfile profile, AttributeTableBuilder builder)
        {
            // Assign gets AssignDesigner whenever the flag is set, regardless of ProfileKey. With
            // the flag off, this table attaches no Assign designer.
            if (profile.GetFlag("OverrideAssignDesigner"))
            {
                builder.AddCustomAttributes(typeof(Assign), new DesignerAttribute(typeof(AssignDesigner)));
            }
        }
    }
}
