using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Spies for a UI element to vanish. The element can be cleared from a specified application,
    /// Web page or desktop.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Block activity, or as a stand-alone activity. If
    /// you use it as an Application Event Block child, the checkbox for events by this activity are
    /// the same as those of the parent activity. If you use it as a stand-alone activity, you must
    /// check the events on which to trigger.
    /// </remarks>
    public class OnUiElementVanish : OnWaitActivity
    {
        /// <summary>
        /// Passed to the After step as WaitVisible, so reappearing is judged by the same rule.
        /// </summary>
        [Category("Input")]
        public bool WaitNotVisible { get; set; }

        [Category("Input")]
        public bool WaitNotActive { get; set; }

        /// <inheritdoc />
        protected override Activity WaitBeforeActivity()
        {
            // Before step; shares this.Target directly.
            return new WaitUiElementVanish
            {
                WaitNotActive = WaitNotActive,
                WaitNotVisible = WaitNotVisible,
                Target = this.Target
            };
        }

        /// <inheritdoc />
        protected override Activity WaitAfterActivity()
        {
            // After step: waits for the element to reappear, with the vanish flags mapped onto the
            // appear flags. The Target is rebuilt from the original expressions instead of reusing
            // the Before step's argument objects. Unset selector, element or timeout stay null,
            // and no FoundElement is read here.
            return new WaitUiElementAppear
            {
                WaitActive = this.WaitNotActive,
                WaitVisible = this.WaitNotVisible,
                Target = new Target
                {
                    Selector =
                        this.Target.Selector != null
                            ? new InArgument<string>(this.Target.Selector.Expression)
                            : null,
                    ClippingRegion = this.Target.ClippingRegion,
                    Element =
                        this.Target.Element != null
                            ? new InArgument<UiElement>(this.Target.Element.Expression)
                            : null,
                    TimeoutMS =
                        this.Target.TimeoutMS != null
                            ? new InArgument<int>(this.Target.TimeoutMS.Expression)
                            : null,
                    WaitForReady = this.Target.WaitForReady
                }
            };
        }
    }
}
