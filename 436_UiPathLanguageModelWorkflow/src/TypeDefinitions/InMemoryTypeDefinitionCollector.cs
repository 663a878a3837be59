/*
 * Acts as a visitor that waits for one activity instance, matched by reference. When that instance
 * is visited, it builds a C# type definition for the activity's type, along with any additional
 * type definitions and the namespaces they need. Results are stored in fields and exposed through
 * read-only properties, so they stay null until a traversal has reached the target activity.
 * Callers must therefore run the visit before reading them.
 */
using System.Activities;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.TypeDefinitions
{
    /// <summary>
    /// Extracts and generates a C# class definition (including referenced types) from an activity.
    /// </summary>
    internal class InMemoryTypeDefinitionCollector: IActivityModelVisitor
    {
        private readonly Activity _activityOfInterest;
        private string _activityTypeDefinition;
        private string _additionalTypeDefinitions;
        private IReadOnlyCollection<string> _namespaces;

        private ActivityModel _currentActivity;

        public InMemoryTypeDefinitionCollector(Activity activityOfInterest)
        {
            _activityOfInterest = activityOfInterest;
        }

        public string ActivityTypeDefinition => _activityTypeDefinition;

        public string AdditionalTypeDefinitions => _additionalTypeDefinitions;

        public IReadOnlyCollection<string> Namespaces => _namespaces;

        public ActivityModel CurrentActivity => _currentActivity;

        public Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context, LMYamlModel model = null)
        {
            // Reference equality, not Equals, is used, so only the exact instance passed to the
            // constructor triggers generation; every other activity returns a completed task with
            // no effect.
            if (ReferenceEquals(activity, _activityOfInterest))
            {
                // The same model object is flagged here and also kept in _currentActivity, so both
                // views point to one instance.
                activityModel.CurrentActivity = true;

                // Variable types from the current scope are fed to the builder alongside the
                // activity type, and namespaces are not fully qualified in the output; the needed
                // namespaces come back separately in Namespaces.
                var builder = new TypeDefinitionBuilder()
                    .WithTypes(context.GetCurrentScopeVariables().Values.ToList())
                    .WithClassMembersSeparator(Environment.NewLine)
                    .WithTypeDefSeparator(Environment.NewLine)
                    .FullyQualifyNamespaces(false)
                    .WithMaxDfsDepths(1);

                var buildResult = builder
                    .BuildActivityDefinition(activity.GetType());

                _activityTypeDefinition = buildResult.ActivityDefinition;
                _additionalTypeDefinitions = buildResult.AdditionalTypeDefinitions;
                _namespaces = buildResult.Namespaces;
                _currentActivity = activityModel;
            }

            return Task.CompletedTask;
        }
    }
}
