// Stand-in for the tutorial library's texts (the host's resources, not in the sources): each text is its key.
namespace UiPath.Studio.Tutorial.Shared.LocalizationResources
{
    public static class strings
    {
        public static string PublishProject_OpenPublish_Message => nameof(PublishProject_OpenPublish_Message);

        public static string PublishProject_OpenPublish_Title => nameof(PublishProject_OpenPublish_Title);

        public static string PublishProject_PressPublish_Message => nameof(PublishProject_PressPublish_Message);

        public static string PublishProject_PressPublish_Title => nameof(PublishProject_PressPublish_Title);

        public static string PublishProject_ProjectInfo_Message => nameof(PublishProject_ProjectInfo_Message);

        public static string PublishProject_ProjectInfo_Title => nameof(PublishProject_ProjectInfo_Title);

        public static string PublishProject_PublishComplete_Message => nameof(PublishProject_PublishComplete_Message);

        public static string PublishProject_PublishComplete_NextLabel => nameof(PublishProject_PublishComplete_NextLabel);

        public static string PublishProject_PublishComplete_Title => nameof(PublishProject_PublishComplete_Title);

        public static string PublishProject_PublishOptions_Message => nameof(PublishProject_PublishOptions_Message);

        public static string PublishProject_PublishOptions_Title => nameof(PublishProject_PublishOptions_Title);

        public static string RunProject_Click_Message => nameof(RunProject_Click_Message);

        public static string RunProject_Click_Title => nameof(RunProject_Click_Title);

        public static string RunProject_GetTextProperties_Message => nameof(RunProject_GetTextProperties_Message);

        public static string RunProject_GetTextProperties_Title => nameof(RunProject_GetTextProperties_Title);

        public static string RunProject_GetText_Message => nameof(RunProject_GetText_Message);

        public static string RunProject_GetText_Title => nameof(RunProject_GetText_Title);

        public static string RunProject_MessageBox_Message => nameof(RunProject_MessageBox_Message);

        public static string RunProject_MessageBox_Title => nameof(RunProject_MessageBox_Title);

        public static string RunProject_OpenBrowser_Message => nameof(RunProject_OpenBrowser_Message);

        public static string RunProject_OpenBrowser_Title => nameof(RunProject_OpenBrowser_Title);

        public static string RunProject_TypeInto_Message => nameof(RunProject_TypeInto_Message);

        public static string RunProject_TypeInto_Title => nameof(RunProject_TypeInto_Title);
    }
}
