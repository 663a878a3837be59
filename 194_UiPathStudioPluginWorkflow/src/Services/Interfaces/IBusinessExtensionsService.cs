using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The extensions that business activity packages add to the simplified designer: the scope
/// assistant of a card, and the expression assistants that apply to a property.
/// </summary>
public interface IBusinessExtensionsService
{
    /// <summary>The assistant of the scope card; null for an activity that is no scope card.</summary>
    IScopeAssistant GetScopeAssistant(ModelItem activity);

    /// <summary>The assistants offered for the property, the innermost scope's on top.</summary>
    Stack<ExpressionAssistant> GetAssistantStack(ModelProperty property, Type targetType);

    /// <summary>
    /// The assistants (cards and variables in scope of the parent) that can supply a value of the
    /// desired type to the property.
    /// </summary>
    /// <summary>
    /// Null for an activity that is no business resource card.
    /// </summary>
    BusinessCardInfo GetBusinessCardInfo(ModelItem card);

    IEnumerable<ExpressionAssistant> GetExpressionAssistants(ModelItem parent, ModelProperty property, Type desiredType, bool includeAllTypes = false);
}
