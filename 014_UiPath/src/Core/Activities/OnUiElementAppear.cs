using System.Activities;
using System.Activities.Expressions;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Spies for a UI element to appear. The element can be inside a specified application, Web
    /// page or desktop.
    /// </summary>
    /// <remarks>
    /// Can be used as child of an Application Event Block activity, or as a stand-alone activity. If
    /// you use it as an Application Event Block child, the checkbox for events by this activity are
    /// the same as those of the parent activity. If you use it as a stand-alone activity, you must
    /// check the events on which to trigger.
    /// </remarks>
    public class OnUiElementAppear : OnWaitActivity
    {
        /// <summary>
        /// Also passed to the After step as WaitNotVisible, so the same visibility rule applies to
        /// both appearing and vanishing.
        /// </summary>
        [Category("Options")]
        public bool WaitVisible { get; set; }

        [Category("Options")]
        public bool WaitActive { get; set; }

        /// <summary>
        /// Output. The found element.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> FoundElement { get; set; }

        /// <inheritdoc />
        protected override Activity WaitBeforeActivity()
        {
            // Before step. It shares this.Target, and FoundElement is bound by name to this
            // activity's own FoundElement argument, so the found element lands in this activity's
            // output.
            return new WaitUiElementAppear
            {
                WaitActive = this.WaitActive,
                WaitVisible = this.WaitVisible,
                FoundElement = new OutArgument<UiElement>(new ArgumentReference<UiElement>("FoundElement")),
                Target = this.Target
            };
        }

        /// <inheritdoc />
        protected override Activity WaitAfterActivity()
        {
            // After step: waits for the same element to vanish. It uses a new Target rebuilt from
            // the original expressions, because the Before step already holds this.Target's
            // argument objects. Unset selector, element or timeout stay null.
            return new WaitUiElementVanish
            {
                WaitNotActive = WaitActive,
                WaitNotVisible = WaitVisible,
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
