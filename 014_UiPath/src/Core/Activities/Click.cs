using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Clicks the target element at the cursor position, with the key modifiers held during the
    ///     click.
    /// </summary>
    public class Click : TargetAsyncActivity
    {
        /// <summary>
        ///     Delay period (milliseconds) after action.
        /// </summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        /// <summary>
        ///     Delay period (miliseconds) before the required action is performed.
        /// </summary>
        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        [Category("Input")]
        public CursorPosition CursorPosition { get; set; }

        [Category("Input")]
        public ClickType ClickType { get; set; }

        [Category("Input")]
        public MouseButton MouseButton { get; set; }

        [Category("Options")]
        public KeyModifiers KeyModifiers { get; set; }

        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        public Click()
        {
            CursorPosition = new CursorPosition();
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            CursorPosition?.CacheMetadata(metadata);
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var delayBefore = DelayBefore.GetValueOrDefault(context, 200);
            var delayAfter = DelayMS.GetValueOrDefault(context, 300);
            var offsetX = CursorPosition?.OffsetX == null ? 0 : CursorPosition.OffsetX.Get(context);
            var offsetY = CursorPosition?.OffsetY == null ? 0 : CursorPosition.OffsetY.Get(context);
            var position = CursorPosition?.Position ?? Position.Center;
            var method = SendWindowMessages ? InputMethod.WINDOW_MESSAGES : InputMethod.SYNTHESIZE_INPUT;
            return Target.GetElementAsync(context, cancellationToken, delayBefore).Then(element =>
            {
                KeyModifiers.PressReleaseKeys(element, method, true);
                try
                {
                    element.Click(offsetX, offsetY, ClickType, MouseButton, method, position);
                }
                finally
                {
                    KeyModifiers.PressReleaseKeys(element, method, false);
                }
                Thread.Sleep(delayAfter);
            });
        }
    }
}
