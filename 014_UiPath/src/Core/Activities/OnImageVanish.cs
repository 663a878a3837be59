using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Spies for a specified image to vanish. The image can be cleared from a specified application,
    /// Web page or desktop.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Block activity, or as a stand-alone activity. If
    /// you use it as an Application Event Block child, the checkbox for events by this activity are
    /// the same as those of the parent activity. If you use it as a stand-alone activity, you must
    /// check the events on which to trigger.
    /// </remarks>
    public sealed class OnImageVanish : OnWaitActivity, IImageActivity
    {
        /// <summary>
        /// Properties of the image to be clicked.
        /// </summary>
        [Category("Input")]
        public ImageTarget Image { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            // Base validation runs first, so a missing Target is still reported alongside a
            // missing Image.
            base.CacheMetadata(metadata);
            if (this.Image == null)
            {
                metadata.AddValidationError(new PropertyNotSetException(nameof(this.Image)));
                // Returning here skips Image.CacheMetadata, which would otherwise run on null.
                return;
            }
            this.Image.CacheMetadata(metadata);
        }

        /// <inheritdoc />
        public OnImageVanish()
        {
            // A new activity starts with an empty image target to fill in. CacheMetadata still
            // rejects it if it is later set to null.
            this.Image = new ImageTarget();
        }

        /// <inheritdoc />
        protected override Activity WaitBeforeActivity()
        {
            // Before step; shares this.Image and Target.
            return new WaitImageVanish() { Image = this.Image, Target = Target };
        }

        /// <inheritdoc />
        protected override Activity WaitAfterActivity()
        {
            // After step: waits for the image to reappear. Target and Image are rebuilt from the
            // original expressions so no argument object is shared with the Before step. An unset
            // Accuracy becomes 0, and an unset Image argument stays null.
            return new WaitImageAppear() 
            { 
                Target = new Target
                {
                    Selector = this.Target.Selector != null
                        ? new InArgument<string>(this.Target.Selector.Expression)
                        : null,
                    ClippingRegion = this.Target.ClippingRegion,
                    Element = this.Target.Element != null
                        ? new InArgument<UiElement>(this.Target.Element.Expression)
                        : null,
                    TimeoutMS = this.Target.TimeoutMS != null
                        ? new InArgument<int>(this.Target.TimeoutMS.Expression)
                        : null,
                    WaitForReady = this.Target.WaitForReady,
                },
                Image = new ImageTarget
                {
                    TargetImageBase64 = this.Image?.TargetImageBase64,
                    Image = this.Image != null && this.Image.Image != null
                        ? new InArgument<Image>(this.Image.Image.Expression)
                        : null,
                    Accuracy = this.Image != null && this.Image.Accuracy != null
                        ? new InArgument<double>(this.Image.Accuracy.Expression)
                        : 0
                }
            };
        }
    }
}
