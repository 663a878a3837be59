/*
 * Generic over its args factory, so CheckInArgsFactory returns the concrete factory type. Check-in
 * is exposed as a bindable TaskCommand, as a direct async call, and through a control builder
 * whose args default to null.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface ICheckInUiService<TCheckInArgsFactory> where TCheckInArgsFactory : ICheckInArgsFactory
    {
        TaskCommand<ICheckInCommandArgs> CheckInCommand { get; }

        Task CheckInAsync(ICheckInCommandArgs args);

        ActionControlDescription CreateCheckInControl(ICheckInCommandArgs args = null);

        TCheckInArgsFactory CheckInArgsFactory { get; }
    }
}
