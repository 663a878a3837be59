/*
 * Exposes the message strings under the short name Resources through inheritance.
 */
namespace UiPath.TorvaVio.Host.Local.Infrastructure.Properties
{
    using System.Resources;

    internal class Resources : UiPath_TorvaVio_Host_Local_Infrastructure
    {
    }
}
