/*
 * A fluent builder that fills an ActivityModel through chained With calls and hands it out with
 * GetActivityModel. That call also starts a new instance, so the builder can be reused.
 */
namespace UiPath.LanguageModel.Workflow.Models;

internal class ActivityModelBuilder
{
    private ActivityModel _instance = new ActivityModel();

    public ActivityModelBuilder()
    {
    }

    public void Reset()
    {
        _instance = new ActivityModel();
    }

    public ActivityModelBuilder WithThought(string thought)
    {
        _instance.Thought = thought;
        return this;
    }

    public ActivityModelBuilder WithDisplayName(string name)
    {
        _instance.DisplayName = name;
        return this;
    }

    public ActivityModelBuilder WithType(string type)
    {
        _instance.Type = type;
        return this;
    }

    public ActivityModelBuilder WithIsDynamic(bool isDynamic)
    {
        _instance.IsDynamic = isDynamic;
        return this;
    }

    public ActivityModelBuilder WithParams(params (string, ParameterModel)[] parameters)
    {
        foreach (var parameter in parameters)
        {
            // Add throws on a duplicate or null parameter name, so each name may be passed only
            // once per model.
            _instance.Params.Add(parameter.Item1, parameter.Item2);
        }

        return this;
    }

    public ActivityModel GetActivityModel()
    {
        var res = _instance;
        // Swapping in a fresh model keeps later With calls from changing the model already
        // returned.
        _instance = new ActivityModel();
        return res;
    }
}
