// Stand-in for the UI-automation designer library's own design-time services (see the csproj) that its service
// resolver hands to part 400: the message windows (through the host's message box service), the file dialogs, the
// screens with their DPI (user32 and shcore, Windows only), and the screen selection, which needs the UI driver that
// doesn't run here (each call throws the library's exception).
using System;
using System.Collections.Generic;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Services.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Recorder.Contracts;

namespace UiPath.UIAutomationNext.Activities.Design.Services
{
    /// <summary>The designer's message windows, shown by the host's message box service.</summary>
    internal sealed class WindowService : IWindowService
    {
        private readonly Lazy<IMessageBoxService> _messageBoxService;

        public WindowService(Lazy<IMessageBoxService> messageBoxService)
        {
            _messageBoxService = messageBoxService;
        }

        public MessageBoxResult Show(IMessageSettings settings) => _messageBoxService.Value.Show(settings);

        public void ShowError(string message) => Show(message, MessageBoxImage.Error, false);

        public void ShowWarning(string message) => Show(message, MessageBoxImage.Warning, false);

        public void ShowException(string message) => Show(message, MessageBoxImage.Error, true);

        private void Show(string message, MessageBoxImage icon, bool enableCopyToClipboard) =>
            Show(new MessageSettings { Message = message, Caption = string.Empty, Icon = icon, EnableCopyToClipboard = enableCopyToClipboard });
    }

    /// <summary>The designer's open and save file dialogs.</summary>
    public sealed class WindowBuilderService : IWindowBuilderService
    {
        public IFileDialog CreateFileDialog(FileDialogOptions options)
        {
            Microsoft.Win32.FileDialog dialog = options.IsSaveDialog ? new Microsoft.Win32.SaveFileDialog() : new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = options.Filter ?? string.Empty;
            dialog.FileName = options.FileName ?? string.Empty;
            dialog.Title = options.Title ?? string.Empty;
            dialog.InitialDirectory = options.InitialDirectory ?? string.Empty;
            return new FileDialog(dialog);
        }

        private sealed class FileDialog : IFileDialog
        {
            private readonly Microsoft.Win32.FileDialog _dialog;

            public FileDialog(Microsoft.Win32.FileDialog dialog)
            {
                _dialog = dialog;
            }

            public string FileName => _dialog.FileName;

            public bool? ShowDialog() => _dialog.ShowDialog();
        }
    }

    /// <summary>The screen selection: it needs the UI driver, which doesn't run here.</summary>
    public sealed class NoSelectionService : IUISelectionService, ISelectionBuilder
    {
        public ISelection CreateSelection(SelectionProvider selectionProvider, IDescriptorProviderCore descriptorProvider) => throw NoDriver();

        public Task<ISelectionData> StartSelectionAsync(ISelection selection, UiPath.Shared.Recorder.Main.SelectionOptions options) => throw NoDriver();

        public bool IsDebugModeEnabled() => throw NoDriver();

        public Task ProcessValidationsAsync(IDescriptorProviderCore descriptorProvider) => throw NoDriver();

        private static UiAutomationException NoDriver() => new UiAutomationException("No UI-automation driver runs here to select on the screen.");
    }

    /// <summary>The screens, read per-monitor aware: their working areas, bounds and scale (user32 and shcore, Windows only).</summary>
    public sealed class UiDpiService : IUiDpiService
    {
        private const int MONITOR_DEFAULTTONEAREST = 2;

        public IDisposable ChangeDpiAwareness(DpiAwareness awareness)
        {
            var previous = SetThreadDpiAwarenessContext(new IntPtr(-1 - (int)awareness));
            return new Restore(() => SetThreadDpiAwarenessContext(previous));
        }

        public IEnumerable<IScreenInfo> GetScreenInfos()
        {
            var monitors = new List<IntPtr>();
            using (ChangeDpiAwareness(DpiAwareness.PerMonitorAwareV2))
            {
                EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (monitor, _, _, _) =>
                {
                    monitors.Add(monitor);
                    return true;
                }, IntPtr.Zero);
                return monitors.Select(Read).ToList();
            }
        }

        public IScreenInfo ScreenFromWindow(IntPtr windowHandle, Point? point)
        {
            using (ChangeDpiAwareness(DpiAwareness.PerMonitorAwareV2))
            {
                return Read(point is { } p ? MonitorFromPoint(p, MONITOR_DEFAULTTONEAREST) : MonitorFromWindow(windowHandle, MONITOR_DEFAULTTONEAREST));
            }
        }

        private static IScreenInfo Read(IntPtr monitor)
        {
            var info = new MONITORINFO { cbSize = Marshal.SizeOf<MONITORINFO>() };
            GetMonitorInfo(monitor, ref info);
            var dpiFactor = GetDpiForMonitor(monitor, 0, out var dpi, out _) == 0 ? dpi / 96.0 : 1.0;
            var toSystem = GetDpiForSystem() / 96.0 / dpiFactor;
            var work = info.rcWork.ToRectangle();
            var system = new Rectangle((int)(work.X * toSystem), (int)(work.Y * toSystem), (int)(work.Width * toSystem), (int)(work.Height * toSystem));
            return new ScreenInfo(system, work, info.rcMonitor.ToRectangle(), dpiFactor);
        }

        private sealed class ScreenInfo : IScreenInfo
        {
            public ScreenInfo(Rectangle systemAwareWorkingArea, Rectangle perMonitorAwareWorkingArea, RectangleF perMonitorAwareBounds, double dpiFactor)
            {
                SystemAwareWorkingArea = systemAwareWorkingArea;
                PerMonitorAwareWorkingArea = perMonitorAwareWorkingArea;
                PerMonitorAwareBounds = perMonitorAwareBounds;
                DpiFactor = dpiFactor;
            }

            public Rectangle SystemAwareWorkingArea { get; }

            public Rectangle PerMonitorAwareWorkingArea { get; }

            public RectangleF PerMonitorAwareBounds { get; }

            public double DpiFactor { get; }
        }

        private sealed class Restore : IDisposable
        {
            private readonly Action _restore;

            public Restore(Action restore)
            {
                _restore = restore;
            }

            public void Dispose() => _restore();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;

            public Rectangle ToRectangle() => Rectangle.FromLTRB(Left, Top, Right, Bottom);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        private delegate bool MonitorEnumProc(IntPtr monitor, IntPtr hdc, IntPtr rect, IntPtr data);

        [DllImport("user32.dll")]
        private static extern IntPtr SetThreadDpiAwarenessContext(IntPtr dpiContext);

        [DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr clip, MonitorEnumProc callback, IntPtr data);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(Point point, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFO info);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);
    }
}
