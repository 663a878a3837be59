namespace UiPath.Form.Host.Local.Properties {
    // The form pages' styles, scripts and fonts that the local scheme handler serves. Their files are not
    // in the sources and FileResources.resx has no entries for them, so each reads as null.
    public partial class FileResources {
        public static string FilePath => ResourceManager.GetString("FilePath", resourceCulture);
        public static string bootstrap_min_css => ResourceManager.GetString("bootstrap_min_css", resourceCulture);
        public static string bootstrap_min_js => ResourceManager.GetString("bootstrap_min_js", resourceCulture);
        public static string callout_cerulean_blue_css => ResourceManager.GetString("callout_cerulean_blue_css", resourceCulture);
        public static string callout_cerulean_white_css => ResourceManager.GetString("callout_cerulean_white_css", resourceCulture);
        public static string callout_styles => ResourceManager.GetString("callout_styles", resourceCulture);
        public static string cerulean_bootstrap_min_css => ResourceManager.GetString("cerulean_bootstrap_min_css", resourceCulture);
        public static string cosmo_bootstrap_min_css => ResourceManager.GetString("cosmo_bootstrap_min_css", resourceCulture);
        public static string custom_css => ResourceManager.GetString("custom_css", resourceCulture);
        public static string customformstyle_css => ResourceManager.GetString("customformstyle_css", resourceCulture);
        public static string cyborg_bootstrap_min_css => ResourceManager.GetString("cyborg_bootstrap_min_css", resourceCulture);
        public static string darkly_bootstrap_min_css => ResourceManager.GetString("darkly_bootstrap_min_css", resourceCulture);
        public static string es2015_polyfills => ResourceManager.GetString("es2015_polyfills", resourceCulture);
        public static string flatly_bootstrap_min_css => ResourceManager.GetString("flatly_bootstrap_min_css", resourceCulture);
        public static string flatpickrcss => ResourceManager.GetString("flatpickrcss", resourceCulture);
        public static string flatpickrjs => ResourceManager.GetString("flatpickrjs", resourceCulture);
        public static string font_awesome_min => ResourceManager.GetString("font_awesome_min", resourceCulture);
        public static string formio_full_min_css => ResourceManager.GetString("formio_full_min_css", resourceCulture);
        public static string formio_full_min_js => ResourceManager.GetString("formio_full_min_js", resourceCulture);
        public static string journal_bootstrap_min_css => ResourceManager.GetString("journal_bootstrap_min_css", resourceCulture);
        public static string jquery_3_4_0_min => ResourceManager.GetString("jquery_3_4_0_min", resourceCulture);
        public static string label => ResourceManager.GetString("label", resourceCulture);
        public static string lumen_bootstrap_min_css => ResourceManager.GetString("lumen_bootstrap_min_css", resourceCulture);
        public static string paper_bootstrap_min_css => ResourceManager.GetString("paper_bootstrap_min_css", resourceCulture);
        public static string progressbar => ResourceManager.GetString("progressbar", resourceCulture);
        public static string readable_bootstrap_min_css => ResourceManager.GetString("readable_bootstrap_min_css", resourceCulture);
        public static string roboto_css => ResourceManager.GetString("roboto_css", resourceCulture);
        public static string sandstone_bootstrap_min_css => ResourceManager.GetString("sandstone_bootstrap_min_css", resourceCulture);
        public static string simplex_bootstrap_min_css => ResourceManager.GetString("simplex_bootstrap_min_css", resourceCulture);
        public static string slate_bootstrap_min_css => ResourceManager.GetString("slate_bootstrap_min_css", resourceCulture);
        public static string spacelab_bootstrap_min_css => ResourceManager.GetString("spacelab_bootstrap_min_css", resourceCulture);
        public static string styles => ResourceManager.GetString("styles", resourceCulture);
        public static string superhero_bootstrap_min_css => ResourceManager.GetString("superhero_bootstrap_min_css", resourceCulture);
        public static string uipath_apply_theme_js => ResourceManager.GetString("uipath_apply_theme_js", resourceCulture);
        public static string uipath_bootstrap_min_css => ResourceManager.GetString("uipath_bootstrap_min_css", resourceCulture);
        public static string uipath_custom_css => ResourceManager.GetString("uipath_custom_css", resourceCulture);
        public static string uipath_dark_custom_css => ResourceManager.GetString("uipath_dark_custom_css", resourceCulture);
        public static string united_bootstrap_min_css => ResourceManager.GetString("united_bootstrap_min_css", resourceCulture);
        public static string yeti_bootstrap_min_css => ResourceManager.GetString("yeti_bootstrap_min_css", resourceCulture);

        public static byte[] KFOmCnqEu92Fr1Mu4WxKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu4WxKOzY", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu4mxK => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu4mxK", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu5mxKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu5mxKOzY", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu72xKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu72xKOzY", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu7GxKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu7GxKOzY", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu7WxKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu7WxKOzY", resourceCulture);
        public static byte[] KFOmCnqEu92Fr1Mu7mxKOzY => (byte[])ResourceManager.GetObject("KFOmCnqEu92Fr1Mu7mxKOzY", resourceCulture);
        public static byte[] fontawesome_webfont_woff2 => (byte[])ResourceManager.GetObject("fontawesome_webfont_woff2", resourceCulture);
        public static byte[] glyphicons_halflings_regular_woff2 => (byte[])ResourceManager.GetObject("glyphicons_halflings_regular_woff2", resourceCulture);
    }
}
