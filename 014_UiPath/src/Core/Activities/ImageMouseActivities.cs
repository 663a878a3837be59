using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>Clicks the place of the target element where the image is found.</summary>
    public sealed class ClickImage : ElementActivity, IMouseActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public ImageTarget Image { get; set; }

        public bool SendWindowMessages { get; set; }
        public CursorPosition CursorPosition { get; set; }
        public ClickType ClickType { get; set; }
        public MouseButton MouseButton { get; set; }
        public KeyModifiers KeyModifiers { get; set; }

        [Category("Common")]
        public InArgument<int> DelayMS { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        public ClickImage()
        {
            CursorPosition = new CursorPosition { OffsetX = new InArgument<int>(), OffsetY = new InArgument<int>(), Position = Position.Center };
            Implementation = () => ImageElementActions.Build(this, Target, Image, DelayBefore, ContinueOnError, element => new Click
            {
                SendWindowMessages = SendWindowMessages,
                DelayBefore = new InArgument<int>(0),
                DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                CursorPosition = CursorPosition,
                ClickType = ClickType,
                MouseButton = MouseButton,
                KeyModifiers = KeyModifiers,
                Target = new Target { Element = element }
            });
        }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            CursorPosition?.CacheMetadata(metadata);
        }
    }

    /// <summary>Hovers over the place of the target element where the image is found.</summary>
    public sealed class HoverImage : ElementActivity, IMouseActivity
    {
        [RequiredArgument]
        [Category("Input")]
        public ImageTarget Image { get; set; }

        public bool SendWindowMessages { get; set; }
        public CursorPosition CursorPosition { get; set; }
        public KeyModifiers KeyModifiers { get; set; }

        [Category("Common")]
        public InArgument<int> DelayMS { get; set; }

        [Category("Common")]
        public InArgument<int> DelayBefore { get; set; }

        public HoverImage()
        {
            CursorPosition = new CursorPosition { OffsetX = new InArgument<int>(), OffsetY = new InArgument<int>(), Position = Position.Center };
            Implementation = () => ImageElementActions.Build(this, Target, Image, DelayBefore, ContinueOnError, element => new Hover
            {
                SendWindowMessages = SendWindowMessages,
                DelayBefore = new InArgument<int>(0),
                DelayMS = new InArgument<int>(ctx => DelayMS.Expression != null ? DelayMS.Get(ctx) : 300),
                CursorPosition = CursorPosition,
                Target = new Target { Element = element }
            });
        }

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            CursorPosition?.CacheMetadata(metadata);
        }
    }

    /// <summary>
    /// The body of the image mouse activities: the target element is found, the image is found in it, and the action
    /// runs on the image's place; a failure is thrown unless ContinueOnError is set.
    /// </summary>
    static class ImageElementActions
    {
        internal static Activity Build(Activity owner, Target target, ImageTarget image, InArgument<int> delayBefore,
            InArgument<bool> continueOnError, Func<Variable<UiElement>, Activity> action)
        {
            var targetElement = new Variable<UiElement>("targetElement");
            var exception = new DelegateInArgument<Exception>("exception");
            return new TryCatch
            {
                Try = new Sequence
                {
                    Variables = { targetElement },
                    Activities =
                    {
                        new GetElementActivity
                        {
                            Target = target,
                            UiElement = targetElement,
                            DelayBefore = new InArgument<int>(ctx => delayBefore.Expression != null ? delayBefore.Get(ctx) : 200)
                        },
                        new GetElementFromImageActivity
                        {
                            FromImage = image,
                            Element = targetElement,
                            Result = targetElement
                        },
                        action(targetElement)
                    }
                },
                Catches =
                {
                    new Catch<Exception>
                    {
                        Action = new ActivityAction<Exception>
                        {
                            Argument = exception,
                            Handler = new If
                            {
                                Condition = new InArgument<bool>(context => continueOnError.Get(context)),
                                Else = new Throw
                                {
                                    Exception = new InArgument<Exception>(context => exception.Get(context)),
                                    DisplayName = owner.DisplayName
                                }
                            }
                        }
                    }
                }
            };
        }
    }
}
