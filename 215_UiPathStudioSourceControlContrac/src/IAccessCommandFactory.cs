/*
 * Builds the UI control descriptions that begin and end editing access to an item, each from its
 * matching begin or end arguments.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IAccessCommandFactory
    {
        ActionControlDescription CreateBeginEditControl(IBeginAccessArgs args);

        ActionControlDescription CreateEndEditControl(IEndAccessArgs args);
    }
}
