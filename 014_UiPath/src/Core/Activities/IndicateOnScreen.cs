using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Obtain a UiElement from the screen by moving the mouse over the wanted area and use a custom hotkey to confirm.
    /// </summary>
    public class IndicateOnScreen : TaskAsyncCodeActivityWithResult<UiElement>
    {
        /// <summary>
        ///     Manually specify the screen area that needs to be captured to identify the element.
        /// </summary>
        [Category("Options")]
        public bool SelectScreenRegion { get; set; }

        /// <summary>
        ///     Hide the preview that appears during element selection.
        /// </summary>
        [Category("Options")]
        public bool HidePreview { get; set; }

        /// <summary>
        ///     The selected UiElement variable.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> SelectedUiElement { get; set; }

        /// <summary>
        /// Selection runs on its own task because Select does not return until the user confirms or
        /// cancels.
        /// </summary>
        protected override Task<UiElement> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {

            return Task.Factory.StartNew(() =>
            {
                var node = new UiElement(SelectorStrategy.Auto);
                // SelectScreenRegion switches from picking an element to capturing a region.
                if (!node.Select(SelectScreenRegion ? SelectionType.Region : SelectionType.UiElement, HidePreview))
                {
                    // A cancelled selection becomes an error, so this activity never outputs an
                    // unselected element.
                    throw new Exception("Selection was canceled.");
                }

                return node;
            });
        }


        protected override void OutputResult(AsyncCodeActivityContext context, UiElement result)
        {
            SelectedUiElement.Set(context, result);
        }
    }
}
