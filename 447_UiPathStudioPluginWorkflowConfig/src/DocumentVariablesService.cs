using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// The arguments, imports and variables of one designer's workflow (the host makes one per designer, for its
    /// editing context): the root's argument properties, the imports collection that the designer attaches to
    /// the root, and the variables declared around an activity.
    /// </summary>
    public class DocumentVariablesService : IAdvancedDocumentVariablesService
    {
        private const string ImportsPropertyName = "Imports";

        private readonly EditingContext _context;

        public DocumentVariablesService(EditingContext context)
        {
            _context = context;
        }

        private ModelItem Root => _context.GetRootModelItem();

        /// <summary>The workflow's arguments (its dynamic activity properties); none before a workflow is loaded.</summary>
        public IEnumerable<ModelItem> GetArguments() => Root.GetProperties();

        /// <summary>The workflow's imports (items with their namespace); none before a workflow is loaded.</summary>
        public IEnumerable<ModelItem> GetImports() => GetCollection(ImportsPropertyName);

        /// <summary>
        /// The variables that the activity can read, nearest first; with includeSelf, those it declares itself too.
        /// </summary>
        public IEnumerable<ModelItem> GetVariablesInScope(ModelItem modelItem, bool includeSelf)
            => includeSelf ? modelItem?.GetAllVariablesToRoot() ?? Enumerable.Empty<ModelItem>() : modelItem.GetVariablesInScope();

        private IEnumerable<ModelItem> GetCollection(string propertyName)
            => Root?.Properties.Find(propertyName)?.Collection ?? Enumerable.Empty<ModelItem>();
    }
}
