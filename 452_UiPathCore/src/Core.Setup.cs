using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Text;
using System.Windows;
using UiPath.Core.Properties;
using Point = System.Drawing.Point;

namespace UiPath.Core
{
    /// <summary>
    /// UI Automation framework setup and options
    /// </summary>
    public static class Setup
    {
        /// <summary>
        /// Default timeout in milliseconds.
        /// </summary>
        public const int DefaultTimeout = 30000;

        /// <summary>
        /// Default delayAfter in milliseconds.
        /// </summary>
        public const int DefaultDelayAfter = 300;

        /// <summary>
        /// Default delayBefore in milliseconds.
        /// </summary>
        public const int DefaultDelayBefore = 200;

        /// <summary>
        /// Interactive logon type and default provider, as defined for LogonUser.
        /// </summary>
        private const int LOGON32_PROVIDER_DEFAULT = 0;
        private const int LOGON32_LOGON_INTERACTIVE = 2;

        [DllImport("advapi32.dll", EntryPoint = "LogonUser", SetLastError = true)]
        public static extern Boolean LogonUser(String pszUsername, String pszDomain, String pszPassword,
            Int32 dwLogonType, Int32 dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Path the to the folder containing the native libraries used by the default UI framework adapter.
        /// </summary>
        public static string NativeLibrariesFolder { get { return UiFactory.Instance.NativeLibrariesFolder; } }

        /// <summary>
        /// Takes the ownership of input devices (mouse and keyboards).
        /// </summary>
        /// <returns>An identifier that can be used to release input devices with ReleaseInput.</returns>
        public static object AquireInput()
        {
            // The UiSystem object is itself the handle, and the caller must pass it back to
            // ReleaseInput.
            UiSystem system = UiFactory.Instance.NewUiSystem();
            system.AquireInput();
            return system;
        }

        /// <summary>
        /// Releases input devices.
        /// </summary>
        /// <param name="o">The identified used when acquiring input.</param>
        /// <returns>True if operation succeeds.</returns>
        /// <remarks>The user must call ReleaseInput exactly once for each successful call to AcquireInput.</remarks>
        public static bool ReleaseInput(object o)
        {
            // Any failure, including a wrong object type, returns false instead of throwing.
            if (o == null)
            {
                return false;
            }

            UiSystem system = null;
            try
            {
                system = (UiSystem)o;
                system.ReleaseInput();
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                // The system is released even when ReleaseInput fails, so a second call with the
                // same handle is not supported.
                if (system != null)
                {
                    UiFactory.Instance.Release(system);
                    system = null;
                }
            }
        }

        /// <summary>
        /// Releases input devices, releases hooks and performs UI framework specific cleanups.
        /// </summary>
        public static void Cleanup()
        {
            // Uses a new UiSystem, not the one from AquireInput. The cleanup is system-wide, not
            // tied to one handle.
            UiSystem system = UiFactory.Instance.NewUiSystem();
            system.Cleanup();
            UiFactory.Instance.Release(system);
            system = null;
        }

        /// <summary>
        /// UI Automation OpenInteractiveWindowsSession implementation
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="flags">Open session flags</param>
        /// <param name="application">Application to be executed</param>
        /// <param name="arguments">Arguments to be passed to application</param>
        /// <param name="userToken">App user token; 0 if not applicable</param>
        /// <param name="preferredWidth">Preferred width</param>
        /// <param name="preferredHeight">Preferred height</param>
        /// <param name="preferredDepth">Preferred depth</param>
        /// <returns>The process id of the application</returns>
        /// <remarks>UIAutomation OpenInteractiveWindowsSession implementation</remarks>
        public static int OpenInteractiveWindowsSession(
            string username,
            string password,
            OpenSessionFlags flags,
            string application,
            string arguments,
            int userToken,
            int preferredWidth,
            int preferredHeight,
            int preferredDepth)
        {
            var options = UiFactory.Instance.NewUiGenericOptions();
            options.Set(OptionKey.PreferedScreenWidth, preferredWidth);
            options.Set(OptionKey.PreferedScreenHeight, preferredHeight);
            options.Set(OptionKey.PreferedScreenDepth, preferredDepth);

            // The UiSystem created here is never released.
            return UiFactory.Instance.NewUiSystem().OpenInteractiveWindowsSession(username, password, flags, application, arguments, 50, userToken, options);
        }

        /// <summary>
        /// UI Automation ExecuteProcessAsUser implementation
        /// </summary>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="application">Application to be executed</param>
        /// <param name="arguments">Arguments to be passed to application</param>
        /// <remarks>UIAutomation ExecuteProcessAsUser implementation</remarks>
        public static int ExecuteProcessAsUser(string username, string password, string application, string arguments)
        {
            return UiFactory.Instance.NewUiSystem().ExecuteProcessAsUser(username, password, application, arguments);
        }

        /// <summary>
        /// Checks credentials by doing an interactive logon. Blank input counts as valid.
        /// </summary>
        public static bool ValidateCredentials(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return true; // no credential provider will be registered in this case
            }

            string[] credentialParts = username.Split('\\');
            string domain = string.Empty;

            if (credentialParts.Count() == 2)
            {
                domain = credentialParts[0];
                username = credentialParts[1];
            }

            IntPtr token = IntPtr.Zero;
            bool ok = LogonUser(username, domain, password, LOGON32_LOGON_INTERACTIVE, LOGON32_PROVIDER_DEFAULT, ref token);

            if (!ok)
            {
                Trace.TraceError("Setup.ValidateCredentials: Unable to validate credentials");
                return false;
            }

            // The token is only needed to prove the logon worked, so it is closed right away.
            CloseHandle(token);

            return true; // successful login
        }
        /// <summary>
        /// UI Automation TrySetScreenResolution implementation
        /// </summary>
        /// <param name="preferredWidth">Preferred width</param>
        /// <param name="preferredHeight">Preferred height</param>
        /// <param name="preferredDepth">Preferred depth</param>
        /// <remarks>Attempts to set screen resolution</remarks>
        public static void TrySetScreenResolution(int preferredWidth, int preferredHeight, int preferredDepth)
        {
            // All zeros means no preference, so nothing is changed. Any non-zero value sends all
            // three.
            if (preferredWidth == 0 && preferredHeight == 0 && preferredDepth == 0)
            {
                return;
            }

            // Failures are only logged as a warning; the caller cannot tell whether the resolution
            // changed.
            try
            {
                UiSystem system = UiFactory.Instance.NewUiSystem();
                UiGenericOptions option = UiFactory.Instance.NewUiGenericOptions();
                option.Set(OptionKey.PreferedScreenWidth, preferredWidth);
                option.Set(OptionKey.PreferedScreenHeight, preferredHeight);
                option.Set(OptionKey.PreferedScreenDepth, preferredDepth);
                system.SetScreenResolution(option);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Setup: TrySetScreenResolution: " + ex.ToString());
            }
        }

        /// <summary>
        /// Installs the UiPath Java Accessibility Bridge to the Java instance associated with the provided UiElement
        /// </summary>
        /// <param name="node">UiElement node identifying the Java application</param>
        public static void InstallJavaAccBridge(UiElement node)
        {
            // The node must not be null itself; only its inner uiNode is checked.
            if (node.uiNode == null)
            {
                throw new InvalidUiElementException();
            }

            var uiSystem = UiFactory.Instance.NewUiSystem();
            uiSystem.InstallUiPathJavaBridge(node.uiNode);
            // If the install throws, the UiSystem is not released.
            UiFactory.Instance.Release(uiSystem);
            uiSystem = null;
        }

        /// <summary>
        /// Installs the UiPath Java Accessibility Bridge to the provided Java Runtime Environment (JRE)
        /// </summary>
        public static void InstallJavaAccBridge(string jrePath)
        {
            var uiSystem = UiFactory.Instance.NewUiSystem();
            uiSystem.InstallJreBridge(jrePath);
            UiFactory.Instance.Release(uiSystem);
            uiSystem = null;
        }

        /// <summary>
        /// Closes the application associated with the provided UiElement
        /// </summary>
        /// <param name="node">UiElement node identifying the application</param>
        public static void CloseApplication(UiElement node)
        {
            if (node.uiNode == null)
            {
                throw new InvalidUiElementException();
            }
            var uiSystem = UiFactory.Instance.NewUiSystem();
            uiSystem.CloseApp(node.uiNode);
            UiFactory.Instance.Release(uiSystem);
            uiSystem = null;

        }

        /// <summary>
        /// Starts the specified application
        /// </summary>
        public static void StartApplication(string command, string arguments = null)
        {

            // Disposing the Process only frees the managed handle; the started application keeps
            // running.
            using (Process proc = new Process { StartInfo = new ProcessStartInfo(command, arguments) })
            {
                if (!proc.Start())
                {
                    throw new Exception("Application could not be opened");
                }
            }

        }

        /// <summary>
        /// Checks if the java accessability bridge is required and if it's installed for the provided node
        /// </summary>
        /// <param name="node">UI element that identifies a java application</param>
        /// <returns>True if the bridge needs to be installed or False if it's not needed</returns>
        public static bool VerifyIfNeededJavaBridge(UiElement node)
        {
            if (node.uiNode == null)
            {
                return false;
            }
            // The framework must return boxed booleans for both attributes, or the cast throws.
            if ((bool)node.uiNode.Get("IsJavaWindow") && !(bool)node.uiNode.Get("IsUiPathJavaBridgeEnabled"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for the presence of required extensions, java bridge or other custom message, like install firefox - shows a message dialog and opens the url
        /// </summary>
        /// <param name="node">node used to check the missing extensions</param>
        /// <returns></returns>
        public static bool CheckAndInstallExtensions(UiElement node, bool showErrors = true)
        {
            // Returns true only when a prompt was shown or an action was taken. Errors are shown
            // if asked and then rethrown.
            if (node == null || node.uiNode == null) return false;

            try
            {

                if (VerifyIfNeededJavaBridge(node))
                {
                    // The JRE path is read before asking the user, so a failed read ends the
                    // method before any prompt.
                    var jrePath = (string)node.Get("jrepath", false);
                    if (NativeMessageBox.ShowQuestion(Properties.Resources.InstallJavaBridgeMessage, "Question", null))
                    {
                        InstallJavaAccBridge(jrePath);
                        NativeMessageBox.ShowInfo(Properties.Resources.InstallJavaBridgeResult, "Info", null);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (showErrors)
                    NativeMessageBox.ShowError(ex.Message, "Error", null);
                throw;
            }

            try
            {
                if (node.IsBrowser())
                {
                    var app = node.Get("app", false).ToString();

                    //check Silverlight and Flash -> use IE instead
                    if (node.IsFlashOrSilverlight() && app != "iexplore.exe")
                    {
                        NativeMessageBox.ShowInfo(Properties.Resources.UseIE, "Info", null);
                        return true;
                    }

                    // Any browser that is not Chrome gets the Firefox extension link.
                    if (!bool.Parse(node.Get("isbrowserextensionavailable", false).ToString()))
                    {
                        var url = app == "chrome.exe" ? Properties.Resources.EnableChromeExtensionLink : Properties.Resources.EnableFirefoxExtensionLink;
                        NativeMessageBox.ShowInfo(Properties.Resources.BrowserExtensionMessage, "Info", null);
                        // UseShellExecute lets the default browser open the link.
                        var proc = new Process { StartInfo = { UseShellExecute = true, FileName = url } };
                        proc.Start();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (showErrors)
                    NativeMessageBox.ShowError(ex.Message, "Error", null);
                throw;
            }

            return false;
        }

        /// <summary>
        /// Starts/Activates the UiExplorer tool with the provided selectors to highlight
        /// </summary>
        /// <param name="selector">Selector for the desired element</param>
        /// <param name="parentSelector">Selector for the desired element's parent; optional</param>
        /// <returns>The UiExplorer process that will be launched or activated</returns>
        public static Process StartUiExplorer(Selector selector, Selector parentSelector = null)
        {
            var file = "UiExplorer.exe";
            // The explorer must sit next to the host application's base directory.
            var uiExplorerPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            if (!System.IO.File.Exists(uiExplorerPath))
            {
                string title = "Error";
                NativeMessageBox.ShowError(uiExplorerPath + " not found", title, null);
                return null;
            }

            // Backslashes are doubled before quotes are escaped, so a quote is turned into \\\"
            // and not misread. For example, a"b becomes "a\"b".
            var selArg = "\"" + selector.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            if (parentSelector != null)
            {
                selArg += " \"" + parentSelector.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
            }
            var proc = new Process { StartInfo = { FileName = uiExplorerPath, Arguments = selArg } };
            if (!proc.Start())
            {
                return null;
            }

            return proc;
        }

        /// <summary>
        /// Parses a command line into its individual arguments
        /// </summary>
        /// <param name="commandLine">Command line to parse</param>
        /// <returns>An enumeration of individual command line arguments</returns>
        public static IEnumerable<string> ParseArguments(this string commandLine)
        {
            if (string.IsNullOrWhiteSpace(commandLine))
            {
                yield break;
            }

            var sb = new StringBuilder();
            var inQuote = false;
            foreach (var c in commandLine)
            {
                // An opening quote starts a quoted argument and is not copied into it.
                if (c == '"' && !inQuote)
                {
                    inQuote = true;
                    continue;
                }
                // A closing quote ends the argument only if the argument is not empty; otherwise
                // inQuote stays set. The quote also ends an argument even when it is not followed
                // by a space.
                if (c == '"' || (char.IsWhiteSpace(c) && !inQuote))
                {
                    if (sb.Length > 0)
                    {
                        var result = sb.ToString();
                        sb.Clear();
                        inQuote = false;
                        yield return result;
                    }
                    continue;
                }
                sb.Append(c);
            }
            if (sb.Length > 0)
                yield return sb.ToString();
        }

        /// <summary>
        /// Gets the clipboard text.
        /// </summary>
        public static string GetClipboardText()
        {
            var uiSystem = UiFactory.Instance.NewUiSystem();
            var text = uiSystem.GetClipboardText();
            UiFactory.Instance.Release(uiSystem);
            uiSystem = null;
            // An empty or missing clipboard throws instead of returning an empty string.
            if (string.IsNullOrEmpty(text))
            {
                throw new Exception("Empty clipboard");
            }
            return text;
        }

        /// <summary>
        /// Sets the clipboard text.
        /// </summary>
        /// <param name="text">Text to assign to clipboard</param>
        public static void SetClipboardText(string text)
        {
            var uiSystem = UiFactory.Instance.NewUiSystem();
            uiSystem.SetClipboardText(text);
            UiFactory.Instance.Release(uiSystem);
            uiSystem = null;
        }

        /// <summary>
        /// Transforms (creates a copy) of a point having the coordinates scaled with the screen DPI (device pixel independent)
        /// </summary>
        public static Point GetDeviceIndependentPoint(Point pointInPixels)
        {
            // Reads private WPF SystemParameters properties through reflection; if they are not
            // present, deviceDpi or systemDpi is null and the method throws.
            PropertyInfo deviceDpi = typeof(SystemParameters).GetProperty("DpiX", BindingFlags.NonPublic | BindingFlags.Static);
            PropertyInfo systemDpi = typeof(SystemParameters).GetProperty("Dpi", BindingFlags.NonPublic | BindingFlags.Static);

            int dotsPerInchDevice = (int)deviceDpi.GetValue(null, null);
            int dotsPerInchSystem = (int)systemDpi.GetValue(null, null);
            double scalingFactorX = dotsPerInchDevice / 96.0;
            // 96 DPI is scale 1.0. For example, at 144 DPI, pixel 300 maps to 300 / 1.5 = 200.
            double scalingFactorY = dotsPerInchSystem / 96.0;

            // The cast to int cuts off any fraction instead of rounding.
            return new Point((int)(pointInPixels.X / scalingFactorX), (int)(pointInPixels.Y / scalingFactorY));
        }
    }
}
