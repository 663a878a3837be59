/*
 * Merges runs of consecutive model entries that resolve to an empty Sequence into the first entry
 * of each run, and creates an NApplicationCard activity through reflection. Both paths use the
 * NApplicationCard type, which is resolved lazily through the type name resolver. When that type
 * cannot be resolved, merging is skipped and creation returns null. IsInvalidSequence decides
 * which entries are merged, and merging changes the list that was passed in and returns that same
 * list.
 */
using System.Activities;
using System.Activities.Statements;
using System.Reflection;
using System.Text;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;
using UiPath.LanguageModel.Workflow.TypeDefinitions;


namespace UiPath.LanguageModel.Workflow.Configurators;

internal class UIAActivityConfigurator : IUIAActivityConfigurator
{
    private readonly Lazy<Type> _nApplicationCardType;
    private readonly ITypeNameResolver _typeNameResolver;
    private readonly DeserializationOptions _deserializationOptions;

    public UIAActivityConfigurator(ITypeNameResolver typeNameResolver, DeserializationOptions deserializationOptions)
    {
        _typeNameResolver = typeNameResolver;
        _deserializationOptions = deserializationOptions;

        // The factory runs once, on the first access to Value; the result may be null, and callers
        // check for that before using it.
        _nApplicationCardType = new Lazy<Type>(() =>
        {
            var fullName = "UiPath.UIAutomationNext.Activities.NApplicationCard";
            _typeNameResolver.TryFindType(fullName, null, out var nApplicationCardType);
            return nApplicationCardType;
        });
    }

    public IEnumerable<ActivityModel> CoalesceConsecutiveInvalidSequences(List<ActivityModel> activityList, WorkflowGeneratorContext context)
    {
        if (!_deserializationOptions.ReplaceInvalidSequences || _nApplicationCardType.Value == null)
        {
            return activityList;
        }

        // The bound is read from the current Count, which shrinks after each RemoveRange.
        for (var i = 0; i < activityList.Count - 1; i++)
        {
            if (IsInvalidSequence(activityList[i], context) && IsInvalidSequence(activityList[i + 1], context))
            {
                var activity = activityList[i];

                var thoughtStringBuilder = new StringBuilder(activity.Thought);
                var displayNameStringBuilder = new StringBuilder(activity.DisplayName);

                var j = i + 1;
                for (; j < activityList.Count && IsInvalidSequence(activityList[j], context); j++)
                {
                    var otherActivity = activityList[j];

                    thoughtStringBuilder.Append(", ").Append(otherActivity.Thought.ToLowerInvariant());
                    displayNameStringBuilder.Append(", ").Append(otherActivity.DisplayName.ToLowerInvariant());
                }

                // For a run at indexes 2, 3 and 4 followed by a different entry, j stops at 5, and
                // RemoveRange(3, 2) drops the followers while index 2 is kept.
                activityList.RemoveRange(i + 1, j - i - 1);

                // With thoughts "Open app. (invalid activity)" and "Click. (invalid activity)",
                // the joined text loses both markers and ends as "Open app, click.".
                activity.Thought = thoughtStringBuilder.ToString().Replace(". (invalid activity)", "").TrimEnd();
                activity.Thought += ".";

                activity.DisplayName = displayNameStringBuilder.ToString();
            }
        }

        return activityList;
    }

    public bool IsInvalidSequence(ParameterModel model, WorkflowGeneratorContext context)
    {
        if ((model is not ActivityModel ami))
        {
            return false;
        }

        // Only a model with a resolvable type and no params counts; a null Type is looked up as an
        // empty string.
        if (!_typeNameResolver.TryFindType(ami.Type ?? "", context.NamespaceImports, out var type) ||
            ami.Params.Count != 0)
        {
            return false;
        }

        // True when the resolved type is Sequence itself or any base class or interface of it.
        return type.IsAssignableFrom(typeof(Sequence));
    }

    public Activity CreateNApplicationCardActivity(string displayName, string promptValue)
    {
        if (_nApplicationCardType.Value == null)
        {
            return null;
        }

        var result = (Activity)Activator.CreateInstance(_nApplicationCardType.Value);
        if (result is not null)
        {
            result.DisplayName = displayName;
            // If the type has no Prompt property, the prompt value is dropped without an error.
            var propertyInfo = result.GetType().GetProperty("Prompt");
            propertyInfo?.SetValue(result, promptValue);
        }

        return result;
    }
}
