using System.Activities;

namespace UiPath.Core.Activities.TextModifications
{
    /// <summary>
    /// A step of Modify Text: changes the text it is handed. Its fields may be constants or
    /// expressions; a text can be modified outside a run (the designer's test) only when all are constant.
    /// </summary>
    public abstract class BaseTextModification : CodeActivity
    {
        /// <summary>Whether every field of the step holds a constant value.</summary>
        public abstract bool AllFieldsAreConstant();

        /// <summary>The text after this step, with the step's constant field values.</summary>
        public abstract string Apply(string text);

        protected override void Execute(CodeActivityContext context)
        {
        }
    }
}
