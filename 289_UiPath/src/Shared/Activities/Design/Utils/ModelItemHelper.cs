using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Statements;

namespace UiPath.Shared.Activities.Design.Utils
{
    /// <summary>
    /// Reads a card's design-time state from its model item.
    /// </summary>
    internal static class ModelItemHelper
    {
        /// <summary>
        /// The number of actions in the card: the activities of the sequence in its Body, or 1 for a single
        /// activity there; 0 when the body is empty or the card has none.
        /// </summary>
        public static int GetActionCount(ModelItem modelItem)
        {
            var handler = (modelItem.Properties.Find("Body")?.ComputedValue as ActivityDelegate)?.Handler;
            return handler switch
            {
                null => 0,
                Sequence sequence => sequence.Activities.Count,
                _ => 1,
            };
        }
    }
}
