using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Shared.Activities.Design.Models
{
    /// <summary>
    /// Holds the input arguments that a designer's dialog edits outside any activity: each model item it gives
    /// wraps an InArgument of T in the editing context of the activity being designed, and expressions are
    /// written in the project's language. Subclasses put the expression box's options on Value.
    /// </summary>
    internal class ModelItemActivity<T> : CodeActivity
    {
        private readonly ModelItem _parentModelItem;
        private readonly Language _expressionLanguage;

        public ModelItemActivity(ModelItem parentModelItem, Language expressionLanguage)
        {
            _parentModelItem = parentModelItem;
            _expressionLanguage = expressionLanguage;
        }

        public virtual InArgument<T> Value { get; set; }

        /// <summary>An argument with no expression yet.</summary>
        public ModelItem GetNewEmptyModelItem() => ModelItemFromInArgument(new InArgument<T>());

        /// <summary>An argument holding the value as a literal.</summary>
        public ModelItem GetModelItemWithDefaultValue(T value) => ModelItemFromInArgument(new InArgument<T>(value));

        /// <summary>An argument holding the expression's text in the project language.</summary>
        public ModelItem GetModelItemWithDefaultExpression(string expression) =>
            ModelItemFromInArgument(_expressionLanguage == Language.CSharp
                ? new InArgument<T>(new CSharpValue<T>(expression))
                : new InArgument<T>(new VisualBasicValue<T>(expression)));

        /// <summary>A new model item of its own for the argument (null gives an empty one).</summary>
        public ModelItem ModelItemFromInArgument(InArgument<T> argument)
        {
            var editingContext = _parentModelItem?.GetEditingContext() ?? new EditingContext();
            return ModelFactory.CreateItem(editingContext, argument ?? new InArgument<T>());
        }

        /// <summary>The argument that a model item given here holds now; null for none.</summary>
        public InArgument<T> ModelItemToArgument(ModelItem modelItem) => modelItem?.GetCurrentValue() as InArgument<T>;

        protected override void Execute(CodeActivityContext context)
        {
        }
    }
}
