/*
 * Reports whether an image can be found inside a target element, yielding true or false instead of
 * failing. When the context holds an anchor with an element, the search goes through that anchor.
 * Otherwise it uses the element's WaitImage. Exceptions while reading arguments, during the
 * search, or when the task completes are all turned into false.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class ImageFound : TargetAsyncActivityWithResult<bool>, IImageActivity
    {
        /// <summary>
        /// Image Target to be found
        /// </summary>
        [Category("Input")]
        public ImageTarget Image { get; set; }
        /// <summary>
        /// Out argument that returns true if the target is found
        /// </summary>
        [Category("Output")]
        public OutArgument<bool> Found { get; set; }

        public ImageFound()
        {
            Image = new ImageTarget();
            // Replaces the target's timeout with 3000 ms for this activity.
            Target.TimeoutMS = 3000;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The image counts as set when either the Image or the Base64 string is present. When
            // both are missing, a validation error is added and the image's arguments are not
            // registered.
            if (Image == null || (Image.Image == null && Image.TargetImageBase64 == null))
            {
                metadata.AddValidationError(new PropertyNotSetException("Image"));
                return;
            }
            Image.CacheMetadata(metadata);
        }

        protected override void OutputResult(AsyncCodeActivityContext context, bool result)
        {
            Found.Set(context, result);
        }

        protected override Task<bool> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            try
            {
                var acc = Image.Accuracy.Get(context);
                var image = Image.GetRuntimeImage(context);
                // Read here, while the context is usable, and captured by the continuation.
                var anchor = context.GetContextAnchor();
                return Target.GetElementAsync(context, cancellationToken).Then((element) =>
                {
                    try
                    {
                        if (anchor != null && anchor.Element != null)
                        {
                            return anchor.FindElementByImage(element, image, acc) != null;
                        }
                        else
                        {
                            return element.WaitImage(image, acc, true) != null;
                        }
                    }
                    catch
                    {
                        // Any error during the search counts as not found.
                        return false;
                    }
                });
            }
            catch
            {
                // Failures before the lookup starts, such as reading the accuracy or the image,
                // also produce a task that returns false.
                return Task.Factory.StartNew(() => false);
            }
        }

        protected override bool EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            try
            {
                // An exception surfacing from the task, such as a failed element lookup, is caught
                // below. Found is then set to false and false is returned.
                return base.EndExecute(context, result);
            }
            catch
            {
                Found.Set(context, false);
                return false;
            }
        }
    }
}
