namespace UiPath.Studio.WebViewPanels.LocalizationResources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class strings {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Studio.WebViewPanels.LocalizationResources.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AutopilotChatCard_ActionName => ResourceManager.GetString("AutopilotChatCard_ActionName", resourceCulture);

        internal static string AutopilotChatCard_Description => ResourceManager.GetString("AutopilotChatCard_Description", resourceCulture);

        internal static string AutopilotChatCard_Title => ResourceManager.GetString("AutopilotChatCard_Title", resourceCulture);

        internal static string AutopilotExperienceBanner_ChatMessage => ResourceManager.GetString("AutopilotExperienceBanner_ChatMessage", resourceCulture);

        internal static string AutopilotExperienceBanner_SwitchToPanel => ResourceManager.GetString("AutopilotExperienceBanner_SwitchToPanel", resourceCulture);

        internal static string WebViewPanelPlaceholder_DisabledDescription => ResourceManager.GetString("WebViewPanelPlaceholder_DisabledDescription", resourceCulture);

        internal static string WebViewPanelPlaceholder_DisconnectedDescription => ResourceManager.GetString("WebViewPanelPlaceholder_DisconnectedDescription", resourceCulture);

        internal static string WebViewPanelPlaceholder_LegacyDescription => ResourceManager.GetString("WebViewPanelPlaceholder_LegacyDescription", resourceCulture);

        internal static string WebViewPanel_DisplayName => ResourceManager.GetString("WebViewPanel_DisplayName", resourceCulture);
    }
}
