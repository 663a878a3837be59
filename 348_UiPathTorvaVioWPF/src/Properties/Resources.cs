/*
 * Exposes the generated localized strings under the shorter Properties.Resources name.
 */
namespace UiPath.TorvaVio.WPF.Properties
{
    internal class Resources : UiPath_TorvaVio_WPF
    {
    }
}
