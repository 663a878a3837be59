namespace UiPath.TorvaVio.WPF.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    public class UiPath_TorvaVio_WPF
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal UiPath_TorvaVio_WPF()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("UiPath.TorvaVio.WPF.Properties.UiPath.TorvaVio_WPF", typeof(UiPath_TorvaVio_WPF).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string DefaultMessageBoxCaption => ResourceManager.GetString("DefaultMessageBoxCaption", resourceCulture);

        public static string ForceApplyOCRLabel => ResourceManager.GetString("ForceApplyOCRLabel", resourceCulture);

        public static string ForceApplyOcrToolTip => ResourceManager.GetString("ForceApplyOcrToolTip", resourceCulture);

        public static string MessageBoxButtonContentNo => ResourceManager.GetString("MessageBoxButtonContentNo", resourceCulture);

        public static string MessageBoxButtonContentOK => ResourceManager.GetString("MessageBoxButtonContentOK", resourceCulture);

        public static string MessageBoxButtonContentYes => ResourceManager.GetString("MessageBoxButtonContentYes", resourceCulture);

        public static string MultiSelectDropdown_None => ResourceManager.GetString("MultiSelectDropdown_None", resourceCulture);

        public static string NoOcrEnginesFound => ResourceManager.GetString("NoOcrEnginesFound", resourceCulture);

        public static string SelectAll => ResourceManager.GetString("SelectAll", resourceCulture);

        public static string SelectedFilesCount => ResourceManager.GetString("SelectedFilesCount", resourceCulture);

        public static string SelectFilesPlaceholder => ResourceManager.GetString("SelectFilesPlaceholder", resourceCulture);
    }
}
