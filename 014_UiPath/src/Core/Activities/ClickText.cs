/*
 * Clicks on a given occurrence of a text inside a UI element by running three child activities in
 * sequence inside a TryCatch. GetElementActivity resolves Target into the shared targetElement
 * variable. FindText searches that element for the text and writes back a clone clipped to the
 * text's region. Click then acts on that clipped element with the configured cursor position,
 * button, click type and modifiers. Any exception from the sequence is dropped when
 * ContinueOnError evaluates true and rethrown otherwise.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public class ClickText : ElementActivity, IMouseActivity
    {
        #region Properties

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }
        [Category("Input")]
        [RequiredArgument]
        public InArgument<int> Occurrence { get; set; }
        [Category("Options")]
        public bool SendWindowMessages { get; set; }
        [Category("Options")]
        public bool FormattedText { get; set; }
        [Category("Options")]
        public CursorPosition CursorPosition { get; set; }
        [Category("Input")]
        public ClickType ClickType { get; set; }
        [Category("Input")]
        public MouseButton MouseButton { get; set; }
        [Category("Options")]
        public KeyModifiers KeyModifiers { get; set; }
        /// <summary>
        /// Shown in the designer as DelayAfter. It is passed to Click as its DelayMS, and falls
        /// back to 300 when no expression is bound.
        /// </summary>
        [Category("Common")]
        [DisplayName("DelayAfter")]
        public InArgument<int> DelayMS { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        #endregion

        #region Constructors

        public ClickText() : base()
        {
            // By default the cursor goes to the centre of the found region, and both offsets are
            // unbound. CacheMetadata registers these offset arguments.
            CursorPosition = new CursorPosition()
            {
                OffsetX = new InArgument<int>(),
                OffsetY = new InArgument<int>(),
                Position = Position.Center
            };

            // Occurrence is 1-based for the user, so the default 1 means the first match. FindText
            // converts it to a zero-based index.
            Occurrence = new InArgument<int>(1);

            // Scoped to the Sequence. GetElementActivity writes it, FindText reads it and
            // overwrites it with the clipped clone, and Click reads that final value.
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");

            // Implementation is a factory lambda, so the plain property values copied into the
            // children (FormattedText, SendWindowMessages, ClickType and others) are read when the
            // runtime builds the implementation, not in this constructor.
            Implementation = () => new TryCatch()
            {
                Try = new Sequence()
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity()
                        {
                            // An unbound DelayBefore becomes 200 ms before the lookup. Click
                            // itself gets a DelayBefore of 0 so the delay is not applied twice.
                            // FindText's timeout is taken from the resolved element's own Timeout.
                            Target = Target,
                            UiElement = targetElement,
                            DelayBefore = new InArgument<int>(ctx => DelayBefore.Expression != null ? DelayBefore.Get(ctx) : 200)
                        },
                        new FindText()
                        {
                            FormattedText = FormattedText,
                            Text = new InArgument<string>(ctx => Text.Get(ctx)),
                            Occurrence = new InArgument<int>(ctx => Occurrence.Get(ctx)),
                            Target = new Target()
                            {
                                Element = targetElement,
                                TimeoutMS = new InArgument<int>(ctx => targetElement.Get(ctx).Timeout)
                            },
                            UiElement = targetElement
                        },
                        new Click()
                        {
                            SendWindowMessages = SendWindowMessages,
                            DelayBefore = new InArgument<int>(0),
                            DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                            CursorPosition = this.CursorPosition,
                            ClickType = this.ClickType,
                            MouseButton = this.MouseButton,
                            KeyModifiers = this.KeyModifiers,
                            Target = new Target() { Element = targetElement }
                        }
                    }
                },
                Catches =
                {
                    new Catch<Exception>()
                    {
                        // The If has no Then branch. With ContinueOnError true the exception ends
                        // here and the activity completes normally. Otherwise Throw rethrows the
                        // caught exception under this activity's display name.
                        Action = new ActivityAction<Exception>()
                        {
                            Argument = exception,
                            Handler = new If()
                            {
                                Condition = new InArgument<bool>((context) => ContinueOnError.Get(context)),
                                Else = new Throw()
                                {
                                    Exception = new InArgument<Exception>((context) => exception.Get(context)),
                                    DisplayName = DisplayName
                                }
                            }
                        }
                    }
                }
            };
        }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            // The base registers the activity's own arguments first. CursorPosition holds separate
            // InArguments (OffsetX, OffsetY) that must also be registered, and this step is
            // skipped when it is null.
            base.CacheMetadata(metadata);
            if (CursorPosition != null)
                CursorPosition.CacheMetadata(metadata);
        }

        #endregion
    }
}
