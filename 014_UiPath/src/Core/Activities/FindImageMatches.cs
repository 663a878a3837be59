using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Finds every place where the image appears in the target element, as elements over the
    /// matches in screen coordinates (none gives an empty list).
    /// </summary>
    public class FindImageMatches : TargetAsyncActivity<IEnumerable<UiElement>>
    {
        [Category("Input")]
        public ImageTarget Image { get; set; }

        [Category("Output")]
        public OutArgument<IEnumerable<UiElement>> Matches { get; set; }

        public FindImageMatches()
        {
            Image = new ImageTarget();
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (Image == null || (Image.Image == null && Image.TargetImageBase64 == null))
            {
                metadata.AddValidationError(new PropertyNotSetException("Image"));
                return;
            }
            Image.CacheMetadata(metadata);
        }

        protected override Task<IEnumerable<UiElement>> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Arguments are read here: the context is valid only on the executing thread.
            var image = Image.GetRuntimeImage(context);
            var accuracy = Image.Accuracy.Get(context);
            return Target.GetElementAsync(context, cancellationToken).Then(element =>
            {
                var position = element.GetAbsolutePosition(true);
                using (var capture = new Image(position))
                {
                    return (IEnumerable<UiElement>)capture.FindAll(image, accuracy)
                        .Select(match => new UiElement(SelectorStrategy.DEFAULT)
                        {
                            uiNode = UiFactory.Instance.NewUiNode().FromScreenRegion(match.Offset(position.Location).uiRegion)
                        })
                        .ToList();
                }
            });
        }

        protected override void OutputResult(AsyncCodeActivityContext context, IEnumerable<UiElement> result)
        {
            Matches.Set(context, result);
        }
    }
}
