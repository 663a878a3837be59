using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Determine if the UiElement exists. The result can be SelectorNotFound or UiElement will be empty.
    /// </summary>
    public class UiElementExists : TargetAsyncActivityWithResult<bool>
    {
        /// <summary>
        ///     Indicates whether the targeted UiElement was identified within the specified time.
        /// </summary>
        [Category("Output")]
        public OutArgument<bool> Exists { get; set; }

        public UiElementExists()
        {
            // Shortens the target's search timeout to 3000 ms, so a missing element yields false
            // after about three seconds.
            Target.TimeoutMS = new InArgument<int>(3000);
        }
        protected override void OutputResult(AsyncCodeActivityContext context, bool result)
        {
            Exists.Set(context, result);
        }

        protected override Task<bool> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // A null or invalid element counts as not existing.
            return Target.GetElementAsync(context, cancellationToken).Then(element => element != null && element.IsValid());
        }

        /// <summary>
        /// Any failure, including a search that finds nothing, becomes false instead of an error;
        /// Exists is set here as well as returned.
        /// </summary>
        protected override bool EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            try
            {
                return base.EndExecute(context, result);
            }
            catch
            {
                Exists.Set(context, false);
                return false;
            }
        }
    }
}
