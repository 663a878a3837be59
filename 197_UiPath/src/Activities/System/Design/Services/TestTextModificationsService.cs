/*
 * Reports whether a Modify Text activity's body is a Sequence in which every child is a text
 * modification whose fields are all constant. A body that is not a Sequence, or any other kind of
 * child, gives false, while an empty sequence gives true.
 */
namespace UiPath.Activities.System.Design.Services
{
    using global::System.Activities.Statements;
    using Core.Activities;
    using Core.Activities.TextModifications;

    internal class TestTextModificationsService
    {
        internal bool AllModificationsAreConstant(ModifyText modifyText)
        {
            var rootSeq = modifyText.Body.Handler as Sequence;
            if (rootSeq == null)
            {
                return false;
            }

            foreach (var activity in rootSeq.Activities)
            {
                var modification = activity as BaseTextModification;
                if (modification == null || !modification.AllFieldsAreConstant())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
