/*
 * Controls the ribbon dynamic island: visibility, the current message, highlighting, enabling and
 * disabling, and showing or hiding messages.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities.Design.ViewModels.Contracts;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IRibbonToolbarDynamicIslandViewModel : IBaseViewModel
    {
        bool IsVisible { get; }

        string Message { get; }

        void StartHighlight();

        void StopHighlight();

        /// <summary>
        /// ShowMessage returns a uint id; HideMessage takes an id, which is 0 when omitted.
        /// </summary>
        uint ShowMessage(RibbonDynamicIslandRequest request);

        uint ShowMessage(RibbonDynamicIslandRequest[] requests);

        void HideMessage(uint id = 0);

        void Disable();

        void Enable();
    }
}
