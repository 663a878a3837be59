// Stand-in for the workflow designer's activity designer and expression text box: WPF controls that hold the
// model item of the activity they show; the designer host that fills them is not here.
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace System.Activities.Presentation
{
    /// <summary>The view of one activity on the designer's canvas, over the activity's model item.</summary>
    public class ActivityDesigner : ContentControl
    {
        public static readonly DependencyProperty ModelItemProperty = DependencyProperty.Register(
            nameof(ModelItem), typeof(ModelItem), typeof(ActivityDesigner),
            new PropertyMetadata(null, (d, e) => ((ActivityDesigner)d).OnModelItemChanged(e.NewValue)));

        public ModelItem ModelItem
        {
            get => (ModelItem)GetValue(ModelItemProperty);
            set => SetValue(ModelItemProperty, value);
        }

        /// <summary>Called when the designer is given another model item.</summary>
        protected virtual void OnModelItemChanged(object newItem)
        {
        }
    }
}

namespace System.Activities.Presentation.View
{
    /// <summary>The box in which an activity's argument expression is edited.</summary>
    public class ExpressionTextBox : Control
    {
        public static readonly DependencyProperty ExpressionTypeProperty =
            DependencyProperty.Register(nameof(ExpressionType), typeof(Type), typeof(ExpressionTextBox));

        public static readonly DependencyProperty OwnerActivityProperty =
            DependencyProperty.Register(nameof(OwnerActivity), typeof(ModelItem), typeof(ExpressionTextBox));

        /// <summary>The type that the expression gives.</summary>
        public Type ExpressionType
        {
            get => (Type)GetValue(ExpressionTypeProperty);
            set => SetValue(ExpressionTypeProperty, value);
        }

        /// <summary>The model item of the activity that owns the expression.</summary>
        public ModelItem OwnerActivity
        {
            get => (ModelItem)GetValue(OwnerActivityProperty);
            set => SetValue(OwnerActivityProperty, value);
        }
    }
}
