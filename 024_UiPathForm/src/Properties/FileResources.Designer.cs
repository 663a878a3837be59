namespace UiPath.Form.ActivityLibrary.Properties {
    /// <summary>
    /// The designer's file resources (edit-form settings and translations, as UTF-8 JSON).
    /// </summary>
    internal class FileResources {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new global::System.Resources.ResourceManager("UiPath.Form.ActivityLibrary.Properties.FileResources", typeof(FileResources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static byte[] FormEditProperties => (byte[])ResourceManager.GetObject("FormEditProperties");

        internal static byte[] FormEditPropertiesForTaskBasedForms => (byte[])ResourceManager.GetObject("FormEditPropertiesForTaskBasedForms");

        internal static byte[] formio_i18_en => (byte[])ResourceManager.GetObject("formio_i18_en");

        internal static byte[] designer_i18_en => (byte[])ResourceManager.GetObject("designer_i18_en");
    }
}
