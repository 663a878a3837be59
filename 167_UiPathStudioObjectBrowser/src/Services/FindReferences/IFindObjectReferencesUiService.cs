/*
 * Declares a factory that builds a TaskCommand for an object node model.
 */
namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    using App.Desktop.MVVM.Commands;
    using ObjectBrowser.NodeModels;

    public interface IFindObjectReferencesUiService
    {
        TaskCommand CreateCommand(IObjectNodeModel model);
    }
}
