using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// The object kinds' rules shared by the tree, the dialogs and the services: which kinds go under
    /// which, their display names and icon keys, content icons and the objects project's name.
    /// </summary>
    public static class Utils
    {
        private const string ObjectsProjectNameSuffix = ".Objects";

        /// <summary>The kinds an object of the given kind holds: a library its applications, an application its
        /// versions, a version its screens, a screen its elements, an element the elements inside it.</summary>
        public static IEnumerable<string> GetChildTypes(string parentType)
        {
            switch (parentType)
            {
                case ObjectType.LibraryCollection:
                    return new[] { ObjectType.Library };
                case ObjectType.Library:
                    return new[] { ObjectType.App };
                case ObjectType.App:
                    return new[] { ObjectType.AppVersion };
                case ObjectType.AppVersion:
                    return new[] { ObjectType.Screen };
                case ObjectType.Screen:
                case ObjectType.Element:
                    return new[] { ObjectType.Element };
                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>The kind's name as shown to the user; an unknown kind shows as it is.</summary>
        public static string GetDisplayName(this string type)
        {
            switch (type)
            {
                case ObjectType.Library:
                    return Resources.LibraryLabel;
                case ObjectType.App:
                    return Resources.GetObjectType_App;
                case ObjectType.AppVersion:
                    return Resources.GetObjectType_AppVersion;
                case ObjectType.Screen:
                    return Resources.Screen;
                case ObjectType.Element:
                    return Resources.GetObjectType_Element;
                default:
                    return type;
            }
        }

        /// <summary>The icon key of the kind; none for an unknown kind.</summary>
        public static string GetIconKey(string type)
        {
            switch (type)
            {
                case ObjectType.LibraryCollection:
                    return IconKeys.LibraryCollection;
                case ObjectType.Library:
                    return IconKeys.Library;
                case ObjectType.App:
                    return IconKeys.App;
                case ObjectType.AppVersion:
                    return IconKeys.AppVersion;
                case ObjectType.Screen:
                    return IconKeys.Screen;
                case ObjectType.Element:
                    return IconKeys.Element;
                default:
                    return null;
            }
        }

        /// <summary>The content's icon from its image bytes; null when there are none or they are no image.</summary>
        public static DrawingImage TryGetIcon(byte[] iconBytes)
        {
            if (iconBytes == null || iconBytes.Length == 0)
            {
                return null;
            }

            try
            {
                var bitmap = new BitmapImage();
                using (var stream = new MemoryStream(iconBytes))
                {
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                }

                bitmap.Freeze();
                var image = new DrawingImage(new ImageDrawing(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height)));
                image.Freeze();
                return image;
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is ArgumentException || ex is IOException)
            {
                return null;
            }
        }

        /// <summary>The name of the project that packs objects named after <paramref name="name"/>.</summary>
        public static string GetObjectsProjectNameWithSuffix(this string name)
        {
            return (name ?? string.Empty).Trim() + ObjectsProjectNameSuffix;
        }
    }
}
