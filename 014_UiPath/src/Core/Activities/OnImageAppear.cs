/*
 * Waits for an image to appear inside a UI target and then for it to vanish, supplying the two
 * wait activities that its base class runs before and after. The appear wait shares this
 * activity's Target and Image objects and binds its FoundElement to this activity's own output.
 * The vanish wait gets new Target and ImageTarget objects rebuilt from the same expressions.
 */
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Monitors a UI element for the appearance of an image.
    /// </summary>
    public class OnImageAppear : OnWaitActivity, IImageActivity
    {
        /// <summary>
        /// Represents a reference to the argument holding the Image attribute.
        /// </summary>
        readonly Variable<Image> _imageValue = new Variable<Image>();
        readonly Variable<double> _accuracy = new Variable<double>();

        /// <summary>
        /// Gets or sets the found element, if any.
        /// </summary>
        [Category("Output")]                   
        public OutArgument<UiElement> FoundElement { get; set; }

        /// <summary>
        /// Gets or sets the image to check for.
        /// </summary>
        [Category("Input")]        
        public ImageTarget Image { get; set; }

        public OnImageAppear()
        {
            // A default ImageTarget means CacheMetadata reports a missing image only if the
            // property is later cleared.
            this.Image = new ImageTarget();
        }

        protected override Activity WaitBeforeActivity()
        {
            // The FoundElement reference points by name to this activity's FoundElement argument,
            // so the element found is written to this activity's output.
            return new WaitImageAppear
            {
                Image = this.Image,
                FoundElement = new OutArgument<UiElement>(new System.Activities.Expressions.ArgumentReference<UiElement>("FoundElement")),
                Target = this.Target
            };
        }

        protected override Activity WaitAfterActivity()
        {
            // A workflow argument can belong to only one activity, so new arguments are built from
            // the existing expressions. Selector, Element, TimeoutMS and Image stay null when
            // unset, while Accuracy falls back to 0.
            return new WaitImageVanish
            {
                Target = new Target
                {
                    Selector = this.Target?.Selector != null ? new InArgument<string>(this.Target.Selector.Expression) : null,
                    ClippingRegion = this.Target.ClippingRegion,
                    Element = this.Target?.Element != null ? new InArgument<UiElement>(this.Target.Element.Expression) : null,
                    TimeoutMS = this.Target?.TimeoutMS != null ? new InArgument<int>(this.Target.TimeoutMS.Expression) : null,
                    WaitForReady = this.Target.WaitForReady
                },
                Image = new ImageTarget()
                {
                    TargetImageBase64 = this.Image.TargetImageBase64,
                    Image = this.Image?.Image != null ? new InArgument<Image>(this.Image.Image.Expression) : null,
                    Accuracy = this.Image?.Accuracy != null ? new InArgument<double>(this.Image.Accuracy.Expression) : 0
                }
            };
        }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            metadata.AddVariable(_imageValue);
            metadata.AddVariable(_accuracy);
            base.CacheMetadata(metadata);

            // A missing Image becomes a validation error rather than a run-time failure. Otherwise
            // the ImageTarget registers its own arguments.
            if (this.Image == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Image"));
            }
            else
            {
                this.Image.CacheMetadata(metadata);
            }
        }
    }
}
