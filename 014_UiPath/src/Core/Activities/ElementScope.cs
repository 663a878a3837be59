using System.Activities;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Core.Activities.Properties;
namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    /// <summary>
    ///     Execute a series of steps within the scope of the UiElement.
    /// </summary>
    public class ElementScope : ScopeActivity, ITargetActivity
    {
        /// <summary>
        /// The UiElement or container passed into the activity from another (previous) activity.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> UiElement { get; set; }


        /// <summary>
        ///     The element or UiElement container.
        /// </summary>
        [Category("Input")]
        public Target Target { get; set; }

        public ElementScope()
        {
            Target = new Target();
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (Target == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
            else
            {
                Target.CacheMetadata(metadata);
            }
        }

        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            // Uses the token source that the scope keeps in its CancellationToken variable.
            var cancellationToken = CancellationToken.Get(context).Token;
            return Target.GetElementAsync(context, cancellationToken).Then(node => (object)node);
        }

        /// <summary>
        /// The result arrives as object, so it is set through the untyped Argument.
        /// </summary>
        protected override void SetResult(NativeActivityContext context, object result)
        {
            UiElement.Set(context, result);
            // A fresh Anchor is stored under Resources.AnchorName each time the scope sets its
            // result.
            context.SetContextItemValue(Resources.AnchorName, new Anchor());
        }
    }
}
