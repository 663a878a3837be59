using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models
{
    /// <summary>
    /// What the shell tells the project process's settings wrapper.
    /// </summary>
    public interface ISettingsServiceWrapperProjectEndpoint
    {
        Task<Void> RaiseSettingsChanged();

        Task<Void> SettingsReset();

        Task<Void> SetEditorSettings(ExpressionEditorSettings settings, Size editorSize);
    }
}
