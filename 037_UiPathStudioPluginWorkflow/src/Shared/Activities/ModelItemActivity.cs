using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Shared.Activities
{
    /// <summary>
    /// Makes the model items that edit values of type T beside an activity (a variable's default
    /// value, say): each holds one InArgument&lt;T&gt; named Value and sits under the activity, so
    /// that its expression sees the activity's scope.
    /// </summary>
    public class ModelItemActivity<T>
    {
        private readonly ModelItem _parent;

        public ModelItemActivity(ModelItem parent)
        {
            _parent = parent;
        }

        /// <summary>A holder with no value.</summary>
        public ModelItem GetNewEmptyModelItem()
        {
            return CreateItem(new ValueHolder());
        }

        /// <summary>A holder whose value is the variable's default expression.</summary>
        public ModelItem ModelItemFromVariable(ModelItem variable)
        {
            var holder = new ValueHolder();
            if (variable?.GetCurrentValue() is Variable<T> typedVariable && typedVariable.Default != null)
            {
                holder.Value = new InArgument<T>(typedVariable.Default);
            }

            return CreateItem(holder);
        }

        private ModelItem CreateItem(ValueHolder holder)
        {
            var item = ModelFactory.CreateItem(_parent?.GetEditingContext(), holder);
            item.SetParent(_parent);
            return item;
        }

        /// <summary>
        /// The design-time holder of the edited value; it is never run.
        /// </summary>
        public sealed class ValueHolder : CodeActivity
        {
            public InArgument<T> Value { get; set; }

            protected override void Execute(CodeActivityContext context)
            {
            }
        }
    }
}
