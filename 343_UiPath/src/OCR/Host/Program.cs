/*
 * Entry point that launches the shared host with the OCR service type and the command-line
 * arguments.
 */
using UiPath.OCR.Host.Service;
using UiPath.Vision.Host.Shared;

namespace UiPath.OCR.Host
{
    internal static class Program
    {
        [System.STAThread]
        private static void Main(params string[] args)
        {
            HostLauncher.Launch(typeof(OCRHostService), args);
        }
    }
}
