using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners
{
    /// <summary>
    /// The parts the plug-in's activity designers are built from, each bound to a property of the
    /// designer's model item: an expression box for an argument, a presenter for a child activity, a
    /// presenter for a list of activities, a label.
    /// </summary>
    internal static class DesignerContent
    {
        /// <summary>
        /// An expression box over an argument property ("In" or "Out"); an Out argument is edited as
        /// a location (what is written to).
        /// </summary>
        public static ExpressionTextBox CreateArgumentBox(ActivityDesigner designer, string propertyName, Type expressionType, string direction, string hintText)
        {
            var box = new ExpressionTextBox
            {
                ExpressionType = expressionType,
                HintText = hintText,
                UseLocationExpression = direction == "Out",
                Margin = new Thickness(0, 2, 0, 2),
            };
            box.SetBinding(ExpressionTextBox.OwnerActivityProperty, new Binding(nameof(ActivityDesigner.ModelItem)) { Source = designer });
            box.SetBinding(ExpressionTextBox.ExpressionProperty, new Binding($"{nameof(ActivityDesigner.ModelItem)}.{propertyName}")
            {
                Source = designer,
                Mode = BindingMode.TwoWay,
                Converter = new ArgumentToExpressionConverter(),
                ConverterParameter = direction,
            });
            return box;
        }

        public static WorkflowItemPresenter CreateItemPresenter(ActivityDesigner designer, string propertyName, string hintText)
        {
            var presenter = new WorkflowItemPresenter { HintText = hintText, Margin = new Thickness(0, 2, 0, 2) };
            presenter.SetBinding(WorkflowItemPresenter.ItemProperty, new Binding($"{nameof(ActivityDesigner.ModelItem)}.{propertyName}")
            {
                Source = designer,
                Mode = BindingMode.TwoWay,
            });
            return presenter;
        }

        public static WorkflowItemsPresenter CreateItemsPresenter(ActivityDesigner designer, string propertyName, string hintText)
        {
            var presenter = new WorkflowItemsPresenter { HintText = hintText };
            presenter.SetBinding(WorkflowItemsPresenter.ItemsProperty, new Binding($"{nameof(ActivityDesigner.ModelItem)}.{propertyName}")
            {
                Source = designer,
            });
            return presenter;
        }

        public static TextBlock CreateLabel(string text) => new TextBlock { Text = text, Margin = new Thickness(0, 4, 0, 0) };

        public static StackPanel Stack(params UIElement[] children)
        {
            var panel = new StackPanel();
            foreach (var child in children)
            {
                panel.Children.Add(child);
            }

            return panel;
        }
    }
}
