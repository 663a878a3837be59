/*
 * Chooses a UI-framework helper, WPF or WinForms, for a native window, and wraps raw UI elements
 * as visuals. Both public methods first check which of the two framework assemblies are loaded in
 * the current domain, and return null if neither is. CreateTools climbs from the given handle up
 * the parent-window chain, trying each loaded framework at every level. It stops when the
 * framework it found changes or disappears, and keeps the helpers from the last matching level.
 * CreateVisualFromRaw tries WPF first and falls back to WinForms.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Interop;

namespace UiPath.WebAppDotNetHook
{
    class FrameworkToolsFactory
    {
        const string WpfAssemblyName = "PresentationCore";
        const string WinFormsAssemblyName = "System.Windows.Forms";

        [MethodImpl(MethodImplOptions.NoOptimization)]
        public static IFrameworkTools CreateTools(IntPtr hWnd)
        {
            using (new PerfCounter($"{nameof(FrameworkToolsFactory)}.{nameof(CreateTools)}"))
            {
                bool[] loadedFrameworks
                    = CSharpTools.CurrentDomainContainsAssemblies(WpfAssemblyName, WinFormsAssemblyName);

                // The flags are positional and follow the argument order: [0] is WPF and [1] is
                // WinForms. Any other shape is treated as unusable and yields null.
                if (loadedFrameworks == null || loadedFrameworks.Length != 2)
                {
                    WebAppLogger.Info($"CreateTools - invalid result from {nameof(CSharpTools.CurrentDomainContainsAssemblies)}.");
                    return null;
                }

                bool useWPF = loadedFrameworks[0];
                bool useWinForms = loadedFrameworks[1];

                if (!useWPF && !useWinForms)
                {
                    WebAppLogger.Warning($"{nameof(CreateTools)} failed - known frameworks are not loaded.");
                    return null;
                }

                // walk up the hierarchy until we find a window container;
                // being resilient to bugs like embedded browsers without widgets allows us to support chrome's software rendering
                IntPtr nullPtr = new IntPtr(0);
                IFrameworkTools wpfTools = null;
                IFrameworkTools winFormsTools = null;

                IntPtr owner = hWnd;
                int iterations;
                // Bounded at 100 levels. GetParent returns zero at the top of the chain, which
                // also ends the loop.
                for (iterations = 0; iterations < 100 && owner != nullPtr; owner = Win32Native.GetParent(owner), iterations++)
                {

                    IFrameworkTools wpfToolsOwner = useWPF ? CreateWpf(owner) : null;
                    IFrameworkTools winFormsToolsOwner = useWinForms ? CreateWinForms(owner) : null;

                    // iteration stop conditions
                    if ((winFormsTools != null && (wpfToolsOwner != null || winFormsToolsOwner == null)) ||
                        (wpfTools != null && (winFormsToolsOwner != null || wpfToolsOwner == null)))
                    {
                        break;
                    }

                    // Overwriting with this level's helpers makes the outermost of a run of
                    // same-framework windows the one that wins.
                    wpfTools = wpfToolsOwner;
                    winFormsTools = winFormsToolsOwner;
                }

                // Only reached when the chain was still going after 100 levels without a stop
                // condition; the helpers from the last level tried are still returned.
                if (iterations >= 100)
                {
                    WebAppLogger.Warning($"{nameof(CreateTools)} hit the iteration limit of {100}");
                }

                // When both helpers are set at the same level, WPF is preferred.
                IFrameworkTools result = wpfTools ?? winFormsTools;
                if (result == null)
                {
                    WebAppLogger.Warning($"{nameof(CreateTools)} failed - no compatible helper available.");
                }
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoOptimization)]
        public static IVisual CreateVisualFromRaw(object elem)
        {
            bool[] loadedFrameworks
                = CSharpTools.CurrentDomainContainsAssemblies(WpfAssemblyName, WinFormsAssemblyName);

            if (loadedFrameworks == null || loadedFrameworks.Length != 2)
            {
                WebAppLogger.Info($"CreateTools - invalid result from {nameof(CSharpTools.CurrentDomainContainsAssemblies)}.");
                return null;
            }

            bool useWPF = loadedFrameworks[0];
            bool useWinForms = loadedFrameworks[1];

            if (!useWPF && !useWinForms)
            {
                WebAppLogger.Warning($"{nameof(CreateTools)} failed - known frameworks are not loaded.");
                return null;
            }

            IVisual visual = null;
            // WinForms is tried only when WPF is not loaded or yields no visual.
            if (useWPF)
            {
                visual = CreateWpfVisual(elem);
            }

            if (visual != null)
            {
                return visual;
            }

            if (useWinForms)
            {
                visual = CreateWinFormsVisual(elem);
            }

            return visual;
        }

        static IFrameworkTools CreateWpf(IntPtr hWnd)
        {
            // HwndSource.FromHwnd returns null for windows that are not WPF-hosted in this
            // process, which makes this level count as having no WPF helper.
            var source = HwndSource.FromHwnd(hWnd);
            if (source == null)
            {
                return null;
            }
            WebAppLogger.Info($"{nameof(CreateTools)} - creating WPFTools.");
            return new WPFTools(source.RootVisual, hWnd);
        }

        static IFrameworkTools CreateWinForms(IntPtr hWnd)
        {
            // FromChildHandle also resolves a handle to the WinForms control that contains it, so
            // non-control child windows can still produce a helper.
            var ctrl = System.Windows.Forms.Control.FromChildHandle(hWnd);
            if (ctrl == null)
            {
                return null;
            }
            WebAppLogger.Info($"{nameof(CreateTools)} - creating WinFormsTools.");
            return new WinFormsTools(ctrl, hWnd);
        }

        static IVisual CreateWpfVisual(object elem)
        {
            return WPFTools.CreateVisualFromRaw(elem);
        }

        static IVisual CreateWinFormsVisual(object elem)
        {
            return WinFormsTools.CreateVisualFromRaw(elem);
        }
    }
}
