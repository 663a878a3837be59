using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// One radio option together with its label node and label text.
    /// </summary>
    internal interface IRadioItemInfo
    {
        /// <summary>
        /// Radio node
        /// </summary>
        IUiNodeX RadioNode { get; }

        /// <summary>
        /// Indicate if radio is selected (or not)
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Node with label
        /// </summary>
        IUiNodeX LabelNode { get; }

        /// <summary>
        /// Label text
        /// </summary>
        string LabelText { get; }
    }
}
