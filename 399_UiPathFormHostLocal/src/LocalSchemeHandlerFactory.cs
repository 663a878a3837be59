/*
 * Serves the form designer and form display pages, with their scripts, styles, images and fonts,
 * from embedded resources when the browser requests a URL handled by this factory. It can also
 * stream files from disk. A static table, built on first use, maps each URL path to a lazily
 * loaded resource. Create looks up the request path there and wraps the value in a CefSharp
 * resource handler chosen by file extension. Paths beginning with the file prefix are read from
 * disk instead, and anything else gets no handler.
 */
namespace UiPath.Form.Host.Local
{
    using CefSharp;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using UiPath.Form.Host.Local.Properties;

    /// <summary>
    /// CefSharp calls Create for each request on the scheme this factory serves. The instance holds
    /// no state apart from the shared static table.
    /// </summary>
    public class LocalSchemeHandlerFactory : ISchemeHandlerFactory
    {
        /// <summary>
        /// Create never checks its schemeName argument, so requests are matched by path alone.
        /// </summary>
        internal const string SchemeName = "local";
        internal const string LocalFilePrefix = "/file://";
        /// <summary>
        /// The outer Lazy builds the table on first access, and each inner Lazy reads its resource
        /// only when that path is first requested, then reuses it. Keys must match Uri.LocalPath
        /// exactly, leading slash and letter case included, since the default string comparer is
        /// ordinal. The initializer calls Add, so a repeated key would throw while the table is
        /// built during the first Create call.
        /// </summary>
        private static readonly Lazy<IDictionary<string, Lazy<object>>> _resourceDictionary = new Lazy<IDictionary<string, Lazy<object>>>(delegate {
            // The value type must suit the extension: ".png" paths hold an Image, ".woff2" paths
            // hold a ready IResourceHandler, and all others are served as their ToString text.
            // Some paths share one resource, such as "/assets/render.html" and
            // "/UI/Formio/FormDisplay.html".
            return new Dictionary<string, Lazy<object>> { 
                { "/UI/Formio/FormBuilder.html", Lazy(() => FileResources.FormBuilder) }, { "/UI/Formio/FormDisplay.html", Lazy(() => FileResources.FormDisplay) }, { "/UI/Formio/css/formio.full.min.css", Lazy(() => FileResources.formio_full_min_css) }, { "/UI/Formio/css/bootstrap.min.css", Lazy(() => FileResources.bootstrap_min_css) }, { "/UI/Formio/css/font-awesome.min.css", Lazy(() => FileResources.font_awesome_min) }, { "/UI/Formio/css/custom.css", Lazy(() => FileResources.custom_css) }, 
                { "/UI/Formio/css/flatpickr.css", Lazy(() => FileResources.flatpickrcss) }, { "/UI/Formio/css/customformstyle.css", Lazy(() => FileResources.customformstyle_css) }, { "/UI/Formio/css/callout_styles.css", Lazy(() => FileResources.callout_styles) }, { "/UI/Formio/css/progressbar.css", Lazy(() => FileResources.progressbar) }, { "/UI/Formio/js/formio.full.min.js", Lazy(() => FileResources.formio_full_min_js) }, { "/UI/Formio/jquery/jquery-1.7.1.min.js", Lazy(() => FileResources.jquery_1_7_1_min_js) }, 
                { "/UI/Formio/js/flatpickr.js", Lazy(() => FileResources.flatpickrjs) }, { "/UI/Formio/js/uipath-formio-ext.js", Lazy(() => FileResources.uipath_formio_ext) }, { "/UI/Formio/js/uipath_render.js", Lazy(() => FileResources.uipath_render_js) }, { "/UI/Formio/js/uipath_formio_filepath_for_render.js", Lazy(() => FileResources.uipath_formio_filepath_for_render) }, { "/UI/Formio/js/uipath-formio-label.js", Lazy(() => FileResources.label) }, { "/UI/Formio/js/uipath-formio-filePath.js", Lazy(() => FileResources.FilePath) }, { "/UI/Formio/js/uipath_apply_theme.js", Lazy(() => FileResources.uipath_apply_theme_js) }, { "/UI/Formio/css/roboto.css", Lazy(() => FileResources.roboto_css) }, 
                { "/Designer/js/main.js", Lazy(() => FileResources.main) }, { "/Designer/js/runtime.js", Lazy(() => FileResources.runtime) }, { "/Designer/js/es2015-polyfills.js", Lazy(() => FileResources.es2015_polyfills) }, { "/Designer/js/polyfills.js", Lazy(() => FileResources.polyfills) }, { "/Designer/css/styles.css", Lazy(() => FileResources.styles) }, { "/Designer/js/bootstrap.min.js", Lazy(() => FileResources.bootstrap_min_js) }, { "/Designer/css/bootstrap.min.css", Lazy(() => FileResources.bootstrap_min_css) }, { "/Designer/css/font-awesome.min.css", Lazy(() => FileResources.font_awesome_min) }, { "/Designer/js/jquery-3.4.0.min.js", Lazy(() => FileResources.jquery_3_4_0_min) }, 
                { "/assets/render.html", Lazy(() => FileResources.FormDisplay) }, { "/assets/css/themes/cerulean.bootstrap.min.css", Lazy(() => FileResources.cerulean_bootstrap_min_css) }, { "/assets/css/themes/cosmo.bootstrap.min.css", Lazy(() => FileResources.cosmo_bootstrap_min_css) }, { "/assets/css/themes/cyborg.bootstrap.min.css", Lazy(() => FileResources.cyborg_bootstrap_min_css) }, { "/assets/css/themes/flatly.bootstrap.min.css", Lazy(() => FileResources.flatly_bootstrap_min_css) }, { "/assets/css/themes/journal.bootstrap.min.css", Lazy(() => FileResources.journal_bootstrap_min_css) }, { "/assets/css/themes/lumen.bootstrap.min.css", Lazy(() => FileResources.lumen_bootstrap_min_css) }, 
                { "/assets/css/themes/readable.bootstrap.min.css", Lazy(() => FileResources.readable_bootstrap_min_css) }, { "/assets/css/themes/sandstone.bootstrap.min.css", Lazy(() => FileResources.sandstone_bootstrap_min_css) }, { "/assets/css/themes/simplex.bootstrap.min.css", Lazy(() => FileResources.simplex_bootstrap_min_css) }, { "/assets/css/themes/slate.bootstrap.min.css", Lazy(() => FileResources.slate_bootstrap_min_css) }, { "/assets/css/themes/spacelab.bootstrap.min.css", Lazy(() => FileResources.spacelab_bootstrap_min_css) }, { "/assets/css/themes/superhero.bootstrap.min.css", Lazy(() => FileResources.superhero_bootstrap_min_css) }, 
                { "/assets/css/themes/united.bootstrap.min.css", Lazy(() => FileResources.united_bootstrap_min_css) }, { "/assets/css/themes/yeti.bootstrap.min.css", Lazy(() => FileResources.yeti_bootstrap_min_css) }, { "/assets/css/themes/uipath.bootstrap.min.css", Lazy(() => FileResources.uipath_bootstrap_min_css) }, { "/assets/css/themes/darkly.bootstrap.min.css", Lazy(() => FileResources.darkly_bootstrap_min_css) }, { "/assets/css/themes/paper.bootstrap.min.css", Lazy(() => FileResources.paper_bootstrap_min_css) }, { "/assets/css/themes/uipath.custom.css", Lazy(() => FileResources.uipath_custom_css) }, { "/assets/css/themes/uipath.dark.custom.css", Lazy(() => FileResources.uipath_dark_custom_css) }, 
                { "/assets/css/formio.full.min.css", Lazy(() => FileResources.formio_full_min_css) }, { "/assets/css/themes/callout-cerulean-white.css", Lazy(() => FileResources.callout_cerulean_white_css) }, { "/assets/css/themes/callout-cerulean-blue.css", Lazy(() => FileResources.callout_cerulean_blue_css) }, { "/assets/icons/default/Remove.png", Lazy(() => FileResources.remove) }, { "/assets/icons/default/Preview.png", Lazy(() => FileResources.preview) }, { "/assets/icons/default/ExitPreview.png", Lazy(() => FileResources.exitpreview) }, 
                { "/assets/icons/default/Reset.png", Lazy(() => FileResources.reset) }, { "/assets/icons/default/Theme.png", Lazy(() => FileResources.theme) }, { "/assets/icons/default/AddTemplate.png", Lazy(() => FileResources.addtemplate) }, { "/assets/icons/default/Save.png", Lazy(() => FileResources.save) }, { "/assets/icons/default/SaveAs.png", Lazy(() => FileResources.saveas) }, { "/assets/icons/dark/Remove.png", Lazy(() => FileResources.removedark) }, { "/assets/icons/dark/Preview.png", Lazy(() => FileResources.previewdark) }, 
                { "/assets/icons/dark/ExitPreview.png", Lazy(() => FileResources.exitpreviewdark) }, { "/assets/icons/dark/Theme.png", Lazy(() => FileResources.themedark) }, { "/assets/icons/dark/AddTemplate.png", Lazy(() => FileResources.addtemplatedark) }, { "/assets/icons/dark/Save.png", Lazy(() => FileResources.savedark) }, { "/assets/icons/dark/SaveAs.png", Lazy(() => FileResources.saveasdark) }, { "/assets/themeicons/cerulean.png", Lazy(() => FileResources.cerulean) }, { "/assets/themeicons/cyborg.png", Lazy(() => FileResources.cyborg) }, 
                { "/assets/themeicons/journal.png", Lazy(() => FileResources.journal) }, { "/assets/themeicons/lumen.png", Lazy(() => FileResources.lumen) }, { "/assets/themeicons/readable.png", Lazy(() => FileResources.readable) }, { "/assets/themeicons/sandstone.png", Lazy(() => FileResources.sandstone) }, { "/assets/themeicons/simplex.png", Lazy(() => FileResources.simplex) }, { "/assets/themeicons/slate.png", Lazy(() => FileResources.slate) }, { "/assets/themeicons/spacelab.png", Lazy(() => FileResources.spacelab) }, { "/assets/themeicons/superhero.png", Lazy(() => FileResources.superhero) }, 
                { "/assets/themeicons/united.png", Lazy(() => FileResources.united) }, { "/assets/themeicons/yeti.png", Lazy(() => FileResources.yeti) }, { "/assets/themeicons/flatly.png", Lazy(() => FileResources.flatly) }, { "/assets/themeicons/cosmo.png", Lazy(() => FileResources.cosmo) }, { "/assets/themeicons/paper.png", Lazy(() => FileResources.paper) }, { "/assets/themeicons/uipath.png", Lazy(() => FileResources.uipath_theme_icon) }, { "/assets/themeicons/addtheme.png", Lazy(() => FileResources.addtheme_image) }, { "/assets/themeicons/darkly.png", Lazy(() => FileResources.darkly) }, 
                { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu72xKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu72xKOzY, "font/woff2", null)) }, { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu5mxKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu5mxKOzY, "font/woff2", null)) }, { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7mxKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7mxKOzY, "font/woff2", null)) }, { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu4WxKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu4WxKOzY, "font/woff2", null)) }, { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7WxKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7WxKOzY, "font/woff2", null)) }, 
                { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu7GxKOzY.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu7GxKOzY, "font/woff2", null)) }, { "/assets/fonts/roboto/KFOmCnqEu92Fr1Mu4mxK.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.KFOmCnqEu92Fr1Mu4mxK, "font/woff2", null)) }, { "/Designer/fonts/glyphicons-halflings-regular.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.glyphicons_halflings_regular_woff2, "font/woff2", null)) }, { "/Designer/fonts/fontawesome-webfont.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.fontawesome_webfont_woff2, "font/woff2", null)) }, { "/UI/Formio/fonts/glyphicons-halflings-regular.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.glyphicons_halflings_regular_woff2, "font/woff2", null)) }, 
                { "/UI/Formio/fonts/fontawesome-webfont.woff2", Lazy(() => ResourceHandler.FromByteArray(FileResources.fontawesome_webfont_woff2, "font/woff2", null)) }
             };
        });

        /// <summary>
        /// Resolves one request to a handler: the embedded table first, then the disk prefix,
        /// otherwise null.
        /// </summary>
        public IResourceHandler Create(IBrowser browser, IFrame frame, string schemeName, IRequest request)
        {
            Uri uri = new Uri(request.Url);
            string localPath = uri.LocalPath;
            if (_resourceDictionary.Value.TryGetValue(localPath, out Lazy<object> item))
            {
                // The first read runs the resource factory, and later reads return the cached
                // object.
                object obj2 = item.Value;
                // A null or empty-text resource counts as not found and falls through. None of the
                // table paths begins with the file prefix, so such a path returns null. An Image
                // passes because its ToString gives its type name.
                if ((obj2 != null) && !string.IsNullOrEmpty(obj2.ToString()))
                {
                    // The comparisons are case-sensitive, so ".PNG" would not take the image
                    // branch.
                    string extension = Path.GetExtension(localPath);
                    if (extension == ".png")
                    {
                        // The image is turned into encoded bytes and sent as image/png.
                        return ResourceHandler.FromByteArray(this.ImageToByteArray((Image) obj2), "image/png", null);
                    }
                    if (extension == ".woff2")
                    {
                        // Font entries already hold a handler built in the table, and that cached
                        // object is returned as is.
                        return (IResourceHandler) obj2;
                    }
                    // HTML, CSS and JavaScript go out as text together with their extension, for
                    // example ".css".
                    return ResourceHandler.FromString(obj2.ToString(), extension);
                }
            }
            if (localPath.StartsWith("/file://"))
            {
                try
                {
                    // Replace removes every occurrence of the prefix, so the example leaves
                    // "C:/forms/data.json".
                    object obj3 = localPath.Replace("/file://", "");
                    // The MIME type comes from the requested path's extension, ".json" in the
                    // example.
                    string mimeType = ResourceHandler.GetMimeType(Path.GetExtension(localPath));
                    return ResourceHandler.FromFilePath(obj3.ToString(), mimeType, false);
                }
                catch (Exception)
                {
                    // A failure returns null, the same as an unserved path, so callers cannot tell
                    // the two apart.
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps each table entry short. The Lazy uses the default thread-safe mode, so the factory
        /// runs at most once.
        /// </summary>
        private static Lazy<object> Lazy(Func<object> factory)
        {
            return new Lazy<object>(factory);
        }

        private byte[] ImageToByteArray(Image imageIn)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // RawFormat keeps the format the image was loaded in, so an embedded PNG comes
                // back as PNG bytes. ToArray copies the buffer before the stream is disposed.
                imageIn.Save(stream, imageIn.RawFormat);
                return stream.ToArray();
            }
        }
    }
}
