using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Core.Activities.TextModifications;

namespace UiPath.Core.Activities
{
    /// <summary>Changes a text by the modification steps of its body, in order, and returns the result.</summary>
    public class ModifyText : NativeActivity<string>
    {
        [Category("Input")]
        public InArgument<string> Input { get; set; }

        /// <summary>A sequence of text modification steps.</summary>
        [Browsable(false)]
        public ActivityAction Body { get; set; } = new ActivityAction { Handler = new Sequence() };

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddDelegate(Body);
        }

        protected override void Execute(NativeActivityContext context)
        {
            Result.Set(context, Modify(Input.Get(context)));
        }

        /// <summary>The text after each step of the body's sequence.</summary>
        public string Modify(string text)
        {
            if (Body?.Handler is Sequence sequence)
            {
                foreach (var activity in sequence.Activities)
                {
                    if (activity is BaseTextModification modification)
                    {
                        text = modification.Apply(text);
                    }
                }
            }

            return text;
        }
    }
}
