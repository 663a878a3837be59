using System.Resources;
using UiPath.TorvaVio.ValidationStation.Host.Local;

namespace UiPath.TorvaVio.ValidationStation.Host.Local.Properties
{
    internal class Resources : UiPath_TorvaVio_ValidationStation_Host_Local
    {
    }
}
