using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>Types a text, with its special keys ([k(enter)]), into a UI element.</summary>
    public class TypeInto : BaseTypeInto
    {
        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> Text { get; set; }

        protected override string GetText(AsyncCodeActivityContext context)
        {
            return Text.Get(context);
        }
    }
}
