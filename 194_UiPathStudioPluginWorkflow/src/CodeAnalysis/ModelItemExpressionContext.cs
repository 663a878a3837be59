using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis
{
    /// <summary>
    /// The expressions under a workflow's root model item: a derived context finds them (this one knows no
    /// tokenizer, so it finds none) and may also give the model item each came from.
    /// </summary>
    public class ModelItemExpressionContext : ExpressionContext
    {
        protected readonly ModelItem _rootItem;
        protected readonly ModelService _modelService;

        public ModelItemExpressionContext(ModelItem rootItem)
        {
            _rootItem = rootItem;
            _modelService = rootItem?.GetEditingContext()?.Services.GetService<ModelService>();
        }

        public virtual IEnumerable<UiPathExpressionWithModelItem> GetAllOutExpressionsAndSourceModelItems() => Enumerable.Empty<UiPathExpressionWithModelItem>();

        public override IEnumerable<UiPathExpression> GetAllExpressions() => GetAllOutExpressionsAndSourceModelItems().Select(e => e.Expression);
    }

    public class UiPathExpressionWithModelItem
    {
        public UiPathExpression Expression { get; set; }

        public ModelItem SourceModelItem { get; set; }
    }

    /// <summary>A value saved under a name: its expression, its preview and the model item it was found at.</summary>
    public class BindingDefinition
    {
        public UiPathExpression Expression { get; set; }

        public ExpressionPreview ExpressionPreview { get; set; }

        public ModelItem SourceModelItem { get; set; }
    }
}
