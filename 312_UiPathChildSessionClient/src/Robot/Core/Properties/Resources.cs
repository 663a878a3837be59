using System.Globalization;
using System.Resources;

namespace UiPath.Robot.Core.Properties
{
    /// <summary>
    /// The texts of the session windows, from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Robot.Core.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ChildSession_Title => ResourceManager.GetString("ChildSession_Title", Culture);

        internal static string ChildSession_Action_KeepOnTop => ResourceManager.GetString("ChildSession_Action_KeepOnTop", Culture);

        internal static string ChildSession_Action_KeepOnTop_Description => ResourceManager.GetString("ChildSession_Action_KeepOnTop_Description", Culture);

        internal static string ChildSession_Action_TakeControl => ResourceManager.GetString("ChildSession_Action_TakeControl", Culture);

        internal static string ChildSession_Action_TakeControl_Description => ResourceManager.GetString("ChildSession_Action_TakeControl_Description", Culture);

        internal static string ChildSession_AskCloseForm_Message => ResourceManager.GetString("ChildSession_AskCloseForm_Message", Culture);

        internal static string ChildSession_AskCloseForm_Warning => ResourceManager.GetString("ChildSession_AskCloseForm_Warning", Culture);

        internal static string ChildSession_Button_Close => ResourceManager.GetString("ChildSession_Button_Close", Culture);

        internal static string ChildSession_Button_Maximize => ResourceManager.GetString("ChildSession_Button_Maximize", Culture);

        internal static string ChildSession_Button_Minimize => ResourceManager.GetString("ChildSession_Button_Minimize", Culture);

        internal static string ChildSession_Button_Restore => ResourceManager.GetString("ChildSession_Button_Restore", Culture);

        internal static string ChildSession_SwitchToMainSession => ResourceManager.GetString("ChildSession_SwitchToMainSession", Culture);

        internal static string ChildSession_SwitchToPIPDesktop => ResourceManager.GetString("ChildSession_SwitchToPIPDesktop", Culture);

        internal static string ChildSession_SwitchToPIPDesktopFailed => ResourceManager.GetString("ChildSession_SwitchToPIPDesktopFailed", Culture);
    }
}
