using UiPath.LanguageModel.Workflow.Models;
using System.Activities;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Threading;

namespace UiPath.LanguageModel.Workflow.Interfaces
{
    /// <summary>
    /// Defines the interface for serializing activities.
    /// </summary>
    public interface IActivitySerializer
    {
        /// <summary>
        /// Serializes the specified activities.
        /// </summary>
        /// <param name="activity">The activity instance.</param>
        /// <param name="context">The yaml serializer context.</param>
        /// <param name="ct">The cancellation token.</param>
        /// <returns>A set of objects of type <see cref="ActivityModel"/> representing the serialized activities.</returns>
        Task<ActivityModel> SerializeActivityAsync(Activity activity, LMYamlSerializerContext context, CancellationToken ct = default);

        /// <summary>
        /// Tries to find a trigger activity given an activity builder.
        /// </summary>
        /// <param name="activityBuilder">The activity builder</param>
        /// <param name="context">The yaml serializer context.</param>
        /// <returns>A task representing the asynchronous operation. Return a nullable activity. Return the object if there is a trigger in the workflow, otherwise null.</returns>
        Task<ActivityModel> TryFindTriggerActivityAsync(ActivityBuilder activityBuilder, LMYamlSerializerContext context);

        /// <summary>
        /// Tries to find a trigger activity given a collection of activities.
        /// </summary>
        /// <param name="activities">The activities to search.</param>
        /// <param name="context">The yaml serializer context.</param>
        /// <returns>A task representing the asynchronous operation. Return the object if there is a trigger among the activities, otherwise null.</returns>
        Task<ActivityModel> TryFindTriggerActivityAsync(Collection<Activity> activities, LMYamlSerializerContext context);
    }
}
