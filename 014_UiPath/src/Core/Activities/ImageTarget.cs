/*
 * Describes an image to look for and the match accuracy, and waits on a background task until that
 * image appears inside a given UI element. Owning activities register its arguments through the
 * CacheMetadata overload matching their metadata type. During execution they call WaitImageAsync,
 * which resolves the image with GetRuntimeImage. When no Image value is supplied, the stored
 * Base64 text is used instead.
 */
using System.Activities;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class ImageTarget
    {
        #region Properties
        
        public InArgument<Image> Image { get; set; }

        public InArgument<double> Accuracy { get; set; }

        [System.ComponentModel.Browsable(false)]
        public string TargetImageBase64 { get; set; }
        #endregion

        public ImageTarget()
        {
            // Accuracy defaults to 0.8 when the designer leaves it untouched.
            Accuracy = new InArgument<double>(0.8);
        }

        #region Methods
        
        public Task<UiElement> WaitImageAsync(ActivityContext context, UiElement target, CancellationToken cancellationToken)
        {
            // Both values are read here, on the execution thread, so the background task below
            // works only with plain values and never touches the activity context.
            var searchedImage = GetRuntimeImage(context);
            var accuracy = Accuracy.Get(context);

            return Task.Factory.StartNew(() =>
            {
                // The handler answers the element's Cancel event with the token's current state,
                // which lets a cancelled caller stop the wait.
                target.Cancel += (out bool cancel) => cancel = cancellationToken.IsCancellationRequested;
                try
                {
                    target.BringToForeground();
                }
                catch (UninitializedNodeException)
                {
                    // on image contexts (VNC connections) the screenshot can be obtained also when another app is on top
                }

                return target.WaitImage(searchedImage, accuracy, true);
            });
        }
        #endregion
        #region Private Methods

        internal Image GetRuntimeImage(ActivityContext context)
        {
            // Falls back to an image built from TargetImageBase64 when the argument is absent or
            // evaluates to null.
            if (Image == null || Image.Get(context) == null)
            {
                return new Image(TargetImageBase64);
            }
            return Image.Get(context);
        }

        internal void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Image is optional because GetRuntimeImage can fall back to the Base64 text. Accuracy
            // is declared required, and a null Accuracy becomes a validation error.
            if (Image != null)
            {
                RuntimeArgument imageArg = new RuntimeArgument("Image", typeof(Image), ArgumentDirection.In);
                metadata.Bind(Image, imageArg);
                metadata.AddArgument(imageArg);
            }

            if (Accuracy != null)
            {
                var runtimeArg = new RuntimeArgument("Accuracy", typeof(double), ArgumentDirection.In, true);
                metadata.Bind(Accuracy, runtimeArg);
                metadata.AddArgument(runtimeArg);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Accuracy"));
            }
        }

        internal void CacheMetadata(ActivityMetadata metadata)
        {
            if (Image != null && Image.Expression != null)
            {
                metadata.AddImportedChild(Image.Expression);
            }

            if (Accuracy != null && Accuracy.Expression != null)
            {
                metadata.AddImportedChild(Accuracy.Expression);
            }
        }

        /// <summary>
        /// Mirrors the CodeActivityMetadata overload for native activities.
        /// </summary>
        internal void CacheMetadata(NativeActivityMetadata metadata)
        {
            if (Image != null)
            {
                RuntimeArgument imageArg = new RuntimeArgument("Image", typeof(Image), ArgumentDirection.In);
                metadata.Bind(Image, imageArg);
                metadata.AddArgument(imageArg);
            }

            if (Accuracy != null)
            {
                var runtimeArg = new RuntimeArgument("Accuracy", typeof(double), ArgumentDirection.In, true);
                metadata.Bind(Accuracy, runtimeArg);
                metadata.AddArgument(runtimeArg);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Accuracy"));
            }
        }
        #endregion
    }
}
