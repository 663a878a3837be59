/*
 * Turns a workflow Activity into an ActivityModel. SerializeActivityAsync pushes a sequence's
 * scoped variables onto the shared context stack and builds the base model. A new property
 * serializer then fills the parameters, unless the activity is exactly a Flowchart or
 * StateMachine. The visitor sees the model last, and the scope is popped. The trigger lookups
 * serialize only a root sequence's first activity, when the options class it as a trigger, and
 * record it in the context's processed set.
 */
using System.Activities;
using System.Activities.Statements;
using System.Activities.Presentation.ViewState;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.Utils;


namespace UiPath.LanguageModel.Workflow
{
    internal class ActivitySerializer : IActivitySerializer
    {
        private readonly SerializationOptions _options;
        private readonly IActivityModelVisitor _activityModelVisitor;
        private readonly Func<IPropertySerializer> _propertySerializer;
        /// <summary>
        /// Matched by exact runtime type through List.Contains, so a subclass of these is not
        /// skipped. Skipped types lose only their parameters; the visitor still runs on them.
        /// </summary>
        private static readonly List<Type> IgnoredActivityTypes = new()
        {
            typeof(Flowchart),
            typeof(StateMachine),
        };

        public ActivitySerializer(
            SerializationOptions options,
            IActivityModelVisitor activityModelVisitor,
            Func<IPropertySerializer> propertySerializer)
        {
            _options = options;
            _activityModelVisitor = activityModelVisitor;
            _propertySerializer = propertySerializer;
        }

        public async Task<ActivityModel> SerializeActivityAsync(Activity activity, LMYamlSerializerContext context, CancellationToken ct = default)
        {
            var hasScopedVariables = false;
            // The variables are pushed before parameters and visitor run, so everything serialized
            // beneath this sequence sees them on the context stack.
            if (activity.IsSequence())
            {
                var scopedVariables = activity.CollectScopeActivityVariables();
                if (!scopedVariables.IsEmpty)
                {
                    context.ScopedVariables.Push(scopedVariables);
                    hasScopedVariables = true;
                }
            }

            var resultModel = BuildActivityModel(activity);
            if (!IgnoredActivityTypes.Contains(activity.GetType()))
            {
                await _propertySerializer().SerializeParamsAsync(activity, resultModel.Params, context);
            }

            await _activityModelVisitor.VisitAsync(activity, resultModel, context);

            // Pops only what this call pushed, which keeps the stack balanced across nested calls.
            if (hasScopedVariables)
            {
                context.ScopedVariables.TryPop(out _);
            }

            // Checked only after the scope is popped, so a cancellation thrown here leaves the
            // stack as it was found.
            ct.ThrowIfCancellationRequested();

            return resultModel;
        }

        private ActivityModel BuildActivityModel(Activity activity)
        {
            // Thought uses DisplayName when it is non-null, or else the closed generic type name
            // built with the true flag instead of false.
            var resultModel = new ActivityModel()
            {
                Type = activity.GetType().GetClosedGenericTypeName(false),
                Thought = activity.DisplayName ?? activity.GetType().GetClosedGenericTypeName(true),
            };

            if (_options.IncludeActivityIds)
            {
                // Id is set only when IncludeActivityIds is on; otherwise it keeps its default.
                resultModel.Id = WorkflowViewState.GetIdRef(activity);
            }
            return resultModel;
        }

        public async Task<ActivityModel> TryFindTriggerActivityAsync(ActivityBuilder activityBuilder, LMYamlSerializerContext context)
        {
            // A builder with no Implementation is given an empty Sequence before its activities
            // are listed.
            var sequenceActivities = (activityBuilder.Implementation ?? new Sequence()).GetSequenceActivities();

            return await TryFindTriggerActivityAsync(sequenceActivities, context);
        }

        public async Task<ActivityModel> TryFindTriggerActivityAsync(Collection<Activity> activities, LMYamlSerializerContext context)
        {
            // An empty list has no trigger and yields null rather than throwing from First.
            if (activities.Count == 0)
            {
                return null;
            }

            var firstActivity = activities.First();
            ActivityModel triggerModel = null;
            // Only the first activity can be a trigger; any later match is ignored.
            if (_options.IsTrigger(firstActivity))
            {
                triggerModel = await SerializeActivityAsync(firstActivity, context);
                // Recorded on the shared context only after it has been serialized.
                context.ProcessedActivities.Add(firstActivity);
            }

            return triggerModel;
        }

        /// <summary>
        /// Does nothing when callCacheMetadata is false; any exception from metadata caching is
        /// swallowed, so the caller carries on either way.
        /// </summary>
        public static void CacheMetadata(Activity root, bool callCacheMetadata)
        {
            if (!callCacheMetadata)
                return;
            try
            {
                WorkflowInspectionServices.CacheMetadata(root);
            }
            catch
            {
            }
        }
    }
}
