using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The Business profile's card extensions: the scope assistant of a card that opens a resource, a card's data
    /// manager entry and the expression assistants that cards offer. No activity of this version's sources (nor
    /// any registration) provides a scope assistant or card information, so no card has one: the callers then
    /// treat every activity as a plain one and offer no assistant.
    /// </summary>
    public class BusinessExtensionsService : IBusinessExtensionsService
    {
        public IScopeAssistant GetScopeAssistant(ModelItem activity) => null;

        public BusinessCardInfo GetBusinessCardInfo(ModelItem card) => null;

        public Stack<ExpressionAssistant> GetAssistantStack(ModelProperty property, Type targetType) => new Stack<ExpressionAssistant>();

        public IEnumerable<ExpressionAssistant> GetExpressionAssistants(ModelItem parent, ModelProperty property, Type desiredType, bool includeAllTypes = false)
            => Enumerable.Empty<ExpressionAssistant>();
    }
}
