/*
 * Widget tagged Target, with an indicate button shown by default and its own external-mode image
 * widget.
 */
namespace System.Activities.DesignViewModels
{
    public sealed class TargetWidget : DefaultWidget
    {
        public TargetWidget()
        {
            Type = "Target";
        }

        public bool ShowIndicateButton { get; set; } = true;

        public ImageWidget ImageWidget { get; set; } = ImageWidget.External;
    }
}
