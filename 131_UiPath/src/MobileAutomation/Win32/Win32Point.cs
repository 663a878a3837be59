using System.Runtime.InteropServices;

namespace UiPath.MobileAutomation.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int X;
        public int Y;
    }
}
