/*
 * Card info for WordDocument values that offers no default variable name and returns null instead.
 */
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Word.Activities.Design.Business
{
    internal class WordCardInfo : BaseCardInfo<WordDocument>
    {
        #region Properties

        public override string DefaultVariableName => null;

        #endregion
    }
}
