using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;


namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Highlight the UiElement on screen for a period of time.
    /// </summary>
    public class Highlight : TargetAsyncActivity
    {
        /// <summary>
        ///     The highlight color.
        /// </summary>
        [Category("Options")]
        public Color Color { get; set; }

        /// <summary>
        /// The highlighting time, in miliseconds.
        /// </summary>
        [Category("Options")]
        public int HighlightTime { get; set; }

        public Highlight()
        {
            // Defaults: the highlight lasts 1000 ms, in a color built from RGB 255, 215, 0.
            HighlightTime = 1000;
            Color = Color.FromArgb(255, 215, 0);
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            return Target.GetElementAsync(context, cancellationToken).Then(t =>
            {
                t.StartHighlight(Color);
                // Blocks the task thread for the full HighlightTime; the cancellation token is not
                // checked during the wait, so StopHighlight always follows it.
                Thread.Sleep(HighlightTime);
                t.StopHighlight();
            });
        }
    }
}
