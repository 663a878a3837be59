namespace UiPath.TorvaVio.TaxonomyManager.Host.Local.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class UiPath_TorvaVio_TaxonomyManager_Host_Local
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal UiPath_TorvaVio_TaxonomyManager_Host_Local()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.TorvaVio.TaxonomyManager.Host.Local.Properties.UiPath.TorvaVio.TaxonomyManager.Host.Local", typeof(UiPath_TorvaVio_TaxonomyManager_Host_Local).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ContentNotFoundException
        {
            get
            {
                return ResourceManager.GetString("ContentNotFoundException", resourceCulture);
            }
        }

        internal static string ErrorPerformingOperation
        {
            get
            {
                return ResourceManager.GetString("ErrorPerformingOperation", resourceCulture);
            }
        }

        internal static string UnsavedChangesWarning
        {
            get
            {
                return ResourceManager.GetString("UnsavedChangesWarning", resourceCulture);
            }
        }

        internal static string WindowTitle
        {
            get
            {
                return ResourceManager.GetString("WindowTitle", resourceCulture);
            }
        }
    }
}
