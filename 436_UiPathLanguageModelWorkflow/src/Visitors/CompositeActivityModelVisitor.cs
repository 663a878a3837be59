/*
 * Runs a fixed list of activity-model visitors one after another on the same activity, model and
 * context. Each visitor is awaited before the next starts, so later visitors see the edits made by
 * earlier ones.
 */
using System.Activities;
using System.Threading.Tasks;

using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Visitors;

internal class CompositeActivityModelVisitor : IActivityModelVisitor
{
    private readonly IActivityModelVisitor[] _visitors;

    public CompositeActivityModelVisitor(params IActivityModelVisitor[] visitors)
    {
        // A null params array becomes empty, so VisitAsync then does nothing.
        _visitors = visitors
            ?? [];
    }

    public async Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        foreach (var visitor in _visitors)
            await visitor.VisitAsync(activity, activityModel, context, model);
    }
}
