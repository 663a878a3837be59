using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Gets (finds) an element that is an ancestor of the UiElement.
    /// </summary>
    public class GetAncestor : TargetAsyncActivity<UiElement>
    {
        /// <summary>
        ///     An integer value that sets the level of the ancestor relative to the target.
        /// </summary>
        [Category("Input")]
        public int UpLevels { get; set; }


        /// <summary>
        ///     The ancestor element identified.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> Ancestor { get; set; }

        public GetAncestor()
        {
            // By default the direct parent is returned.
            UpLevels = 1;
        }

        protected override Task<UiElement> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            return Target.GetElementAsync(context, cancellationToken).Then(element =>
            {
                var result = element;
                // An UpLevels of zero or less returns the target element itself.
                for (var i = 0; i < UpLevels; i++)
                {
                    // When cancellation is requested, the element reached so far is returned
                    // instead of an error.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return result;
                    }

                    result = result.Parent();
                }
                return result;
            });
        }

        protected override void OutputResult(AsyncCodeActivityContext context, UiElement result)
        {
            Ancestor.Set(context, result);
        }
    }
}
