/*
 * Read-only display data for the signed-in user (short and full name, tooltip, email, verification
 * state) with an async reload.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUserInfoViewModel
    {
        bool HasSignedInUser { get; }

        bool HasUnverifiedSignedInUser { get; }

        string ShortName { get; }

        string FullName { get; }

        string ToolTip { get; }

        string Email { get; }

        Task ReloadUserInfo();
    }
}
