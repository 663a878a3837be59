using System.Windows.Controls;

namespace UiPath.Shared.Activities.Design.Business
{
    /// <summary>The box in a card's designer in which the card's variable is named.</summary>
    public class CardVariableTextBox : TextBox
    {
    }
}
