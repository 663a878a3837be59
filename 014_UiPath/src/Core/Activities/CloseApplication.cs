using System.Activities;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Closes the application to which the specified UI element belongs.
    /// </summary>
    public class CloseApplication : TargetAsyncActivity
    {
        /// <inheritdoc />
        protected override Task ExecuteAsync(AsyncCodeActivityContext context, System.Threading.CancellationToken cancellationToken)
        {
            // Resolves the target element first, then closes the application that owns it. The
            // token is passed only to the lookup.
            return Target.GetElementAsync(context, cancellationToken).Then(
                (element) =>
                {
                    Setup.CloseApplication(element);
                });
        }
    }
}
