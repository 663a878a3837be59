/*
 * Loads package icons asynchronously for WPF elements. Setting the SourceUri attached property
 * binds the element's target property (Image.Source unless overridden) to a fresh PackageIcon,
 * which shows the bundled default icon until a background fetch completes. PackageIconHelper keeps
 * one lazily started download task per URI, so repeated or concurrent requests for the same icon
 * share a single download. The downloaded bitmap is frozen and then assigned on the UI dispatcher.
 * Fetch failures are swallowed, so the default icon stays in place.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace UiPath.PackageExplorer.UI.Helpers
{
    public class PackageIcon : DependencyObject
    {
        public static readonly DependencyProperty ImageSourceProperty;
        
        /// <summary>
        /// A single bitmap serves as the property default for every PackageIcon, so each instance
        /// shows the default icon until ImageSource is set.
        /// </summary>
        private static readonly BitmapImage s_defaultPackageIcon;

        static PackageIcon()
        {
            s_defaultPackageIcon = new BitmapImage(PackageIconHelper.DefaultImageUri);
            ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(PackageIcon), new PropertyMetadata(s_defaultPackageIcon));
        }

        public ImageSource ImageSource
        {
            get { return (ImageSource) GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }
    }

    public class PackageIconAsyncHelper : DependencyObject
    {
        public static readonly DependencyProperty SourceUriProperty = DependencyProperty.RegisterAttached(nameof(SourceUri),
            typeof(System.Uri), typeof(PackageIconAsyncHelper), new PropertyMetadata()
            {
                DefaultValue = PackageIconHelper.DefaultImageUri,
                PropertyChangedCallback = SourceUriChanged
            });

        /// <summary>
        /// Marked Inherits, so setting this on an ancestor applies to descendants; if it is never
        /// set, Image.SourceProperty is used.
        /// </summary>
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached(nameof(TargetProperty),
            typeof(DependencyProperty), typeof(PackageIconAsyncHelper), new FrameworkPropertyMetadata(Image.SourceProperty, FrameworkPropertyMetadataOptions.Inherits));

        public System.Uri SourceUri
        {
            get => (System.Uri)GetValue(SourceUriProperty);
            set => SetValue(SourceUriProperty, value);
        }

        public DependencyProperty TargetProperty
        {
            get => (DependencyProperty)GetValue(TargetPropertyProperty);
            set => SetValue(TargetPropertyProperty, value);
        }

        public static System.Uri GetSourceUri(DependencyObject obj) => (System.Uri)obj.GetValue(SourceUriProperty);
        public static void SetSourceUri(DependencyObject obj, System.Uri value) => obj.SetValue(SourceUriProperty, value);

        public static DependencyProperty GetTargetProperty(DependencyObject obj) => (DependencyProperty)obj.GetValue(TargetPropertyProperty);
        public static void SetTargetProperty(DependencyObject obj, DependencyProperty value) => obj.SetValue(TargetPropertyProperty, value);



        private static void SourceUriChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The helper can only bind on a FrameworkElement, so other hosts are ignored.
            if (sender is not FrameworkElement fe)
            {
                return;
            }

            if (fe.GetValue(TargetPropertyProperty) is not DependencyProperty targetProperty)
            {
                return;
            }

            // Each change creates a new PackageIcon, and SetBinding replaces the earlier binding.
            // A fetch still running for a previous URI then writes to a PackageIcon that is no
            // longer bound, so the latest URI wins.
            PackageIcon packageIcon = new PackageIcon();
            fe.SetBinding(targetProperty, new Binding(nameof(PackageIcon.ImageSource)) { Source = packageIcon });

            // A null URI leaves the default icon bound.
            if (e.NewValue == null)
            {
                return;
            }
            // The fetch runs on the thread pool and is not awaited, so this callback returns
            // without blocking the UI thread.
            Task.Run(() => PackageIconHelper.TryFetchIcon(packageIcon, (System.Uri)e.NewValue));
        }
    }

    public static class PackageIconHelper
    {
        public static readonly System.Uri DefaultImageUri = new System.Uri("pack://application:,,,/UiPath.PackageExplorer.UI;component/Resources/Images/packageDefaultIcon.png", System.UriKind.Absolute);
        
        /// <summary>
        /// Wrapping each task in Lazy means GetImage starts at most once per URI, even if
        /// concurrent GetOrAdd calls race to create entries for the same key.
        /// </summary>
        private static readonly ConcurrentDictionary<System.Uri, Lazy<Task<BitmapImage>>> _iconCache
            = new ConcurrentDictionary<System.Uri, Lazy<Task<BitmapImage>>>();

        private static BitmapImage _defaultImage;

        public static async Task TryFetchIcon(PackageIcon packageIcon, System.Uri uri)
        {
            try
            {
                BitmapImage image = await _iconCache
                    .GetOrAdd(uri, uriKey => new Lazy<Task<BitmapImage>>(() => GetImage(uriKey))).Value;

                if (image == null)
                {
                    return;
                }

                // The PackageIcon was created on the UI thread, so its dependency property must be
                // set through the dispatcher. The bitmap is frozen, so it can cross threads.
                await Application.Current.Dispatcher.InvokeAsync(() => packageIcon.ImageSource = image);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Returns the cached or newly fetched image for the URI, or the default image when the URI
        /// is null or the fetch throws.
        /// </summary>
        public static async Task<BitmapImage> TryGetImage(System.Uri uri)
        {
            if (uri is not null)
            {
                try
                {
                    return await _iconCache
                        .GetOrAdd(uri, uriKey => new Lazy<Task<BitmapImage>>(() => GetImage(uriKey))).Value;
                }
                catch
                {
                    //ignored
                }
            }

            return GetDefaultImage();
        }

        public static async Task<BitmapImage> GetImage(System.Uri uri)
        {
            BitmapImage iconImage;
            // The bundled pack URI is loaded directly, while any other URI is downloaded.
            if (uri == DefaultImageUri)
            {
                iconImage = new BitmapImage(uri);
            }
            else
            {
                using (WebClient webClient = new WebClient())
                using (MemoryStream ms = new MemoryStream(await webClient.DownloadDataTaskAsync(uri)))
                {
                    iconImage = new BitmapImage();
                    iconImage.BeginInit();
                    // OnLoad decodes the image fully during EndInit, which lets the MemoryStream
                    // be disposed when the using block ends.
                    iconImage.CacheOption = BitmapCacheOption.OnLoad;
                    iconImage.StreamSource = ms;
                    // Setting only the width preserves the aspect ratio, so a 512x256 icon decodes
                    // to 128x64.
                    iconImage.DecodePixelWidth = 128;
                    iconImage.EndInit();
                }
            }

            // Freezing allows an image built on a thread-pool thread to be used on the UI thread.
            iconImage.Freeze();
            return iconImage;
        }

        public static void Cleanup()
        {
            // Drops every cached task, so later requests download again.
            _iconCache.Clear();
        }

        private static BitmapImage GetDefaultImage()
        {
            // The cache object doubles as the lock guarding creation of the shared default image.
            lock (_iconCache)
            {
                if (_defaultImage == null)
                {
                    _defaultImage = new BitmapImage(DefaultImageUri);
                    _defaultImage.Freeze();
                }
            }
            return (BitmapImage)_defaultImage.GetAsFrozen();
        }
    }
}
