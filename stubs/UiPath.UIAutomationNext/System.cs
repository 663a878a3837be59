// Stand-in for the UI-automation library's general extensions (see the csproj), which it declares in the System
// namespace so that every file sees them: collections, geometry, images, file names, JSON, tasks and exceptions, as
// far as part 275 calls them.
using System.Activities;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UiPath.UIAutomationNext.Enums;

namespace System
{
    /// <summary>Helpers that the library adds to the framework's types.</summary>
    public static class SystemExtensions
    {
        private static readonly string[] PdfExtensions = { ".pdf" };
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
        private static readonly string[] TextExtensions = { ".txt", ".csv", ".json", ".xml", ".html", ".htm" };
        private static readonly string[] AdobeExecutables = { "acrobat.exe", "acrord32.exe", "acrord64.exe" };

        // Collections.
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static bool IsNullOrEmpty(this Rectangle? rectangle) => rectangle == null || rectangle.Value.IsEmpty;

        public static ISet<T> ToSet<T>(this IEnumerable<T> source) => new HashSet<T>(source ?? Enumerable.Empty<T>());

        public static IReadOnlyList<T> AsReadOnlyList<T>(this IEnumerable<T> source) => (source ?? Enumerable.Empty<T>()).ToList().AsReadOnly();

        public static void ForEachWithIndex<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in source ?? Enumerable.Empty<T>())
            {
                action(item, index++);
            }
        }

        /// <summary>The same over a collection that is not generic (a table's columns, say), its items taken as T.</summary>
        public static void ForEachWithIndex<T>(this IEnumerable source, Action<T, int> action) =>
            source?.Cast<T>().ForEachWithIndex(action);

        public static bool AllWithIndex<T>(this IEnumerable<T> source, Func<T, int, bool> predicate) =>
            (source ?? Enumerable.Empty<T>()).Select((item, index) => predicate(item, index)).All(result => result);

        public static bool AllWithIndex(this IEnumerable source, Func<object, int, bool> predicate) =>
            source.Cast<object>().AllWithIndex(predicate);

        /// <summary>The largest value that the selector gives, or the default value for an empty source.</summary>
        public static TResult MaxOrDefault<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector, TResult defaultValue = default)
        {
            var values = (source ?? Enumerable.Empty<T>()).Select(selector).ToList();
            return values.Count == 0 ? defaultValue : values.Max();
        }

        /// <summary>The item with the smallest key, or the default for an empty source.</summary>
        public static T MinByOrDefault<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            var items = (source ?? Enumerable.Empty<T>()).ToList();
            return items.Count == 0 ? default : items.OrderBy(keySelector).First();
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) where T : class =>
            (source ?? Enumerable.Empty<T>()).Where(item => item != null);

        /// <summary>Whether the two hold the same items, in any order, as the comparison tells.</summary>
        public static bool ContentEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, Func<T, T, bool> equals)
        {
            var left = (first ?? Enumerable.Empty<T>()).ToList();
            var right = (second ?? Enumerable.Empty<T>()).ToList();
            if (left.Count != right.Count)
            {
                return false;
            }

            foreach (var item in left)
            {
                var index = right.FindIndex(other => equals(item, other));
                if (index < 0)
                {
                    return false;
                }

                right.RemoveAt(index);
            }

            return true;
        }

        /// <summary>The index of the first item that matches, or -1.</summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in source ?? Enumerable.Empty<T>())
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public static bool Contains(this IEnumerable<string> source, string value, StringComparison comparison) =>
            (source ?? Enumerable.Empty<string>()).Any(item => string.Equals(item, value, comparison));

        /// <summary>Whether the smaller of the two is at least the given share of the larger.</summary>
        public static bool IsSimilar(this int value, int other, double minimumShare)
        {
            var larger = Math.Max(Math.Abs(value), Math.Abs(other));
            return larger == 0 || (double)Math.Min(Math.Abs(value), Math.Abs(other)) / larger >= minimumShare;
        }

        public static bool IsNullOrWhiteSpace(this string text) => string.IsNullOrWhiteSpace(text);

        public static Task<string> ReadAsStringAsync(this System.Net.Http.HttpContent content, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            return content.ReadAsStringAsync();
        }

        /// <summary>The only item that matches, or the default when none or more than one does.</summary>
        public static T SingleOrDefaultSafe<T>(this IEnumerable<T> source, Func<T, bool> predicate = null)
        {
            var matches = (source ?? Enumerable.Empty<T>()).Where(predicate ?? (_ => true)).Take(2).ToList();
            return matches.Count == 1 ? matches[0] : default;
        }

        public static int RemoveWhere<T>(this List<T> list, Predicate<T> match) => list?.RemoveAll(match) ?? 0;

        /// <summary>Removes the items that match (from a collection that can't remove by a predicate); how many it removed.</summary>
        public static int RemoveWhere<T>(this System.Collections.ObjectModel.Collection<T> collection, Predicate<T> match)
        {
            var removed = collection?.Where(item => match(item)).ToList() ?? new List<T>();
            foreach (var item in removed)
            {
                collection.Remove(item);
            }

            return removed.Count;
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
        {
            foreach (var pair in source ?? Enumerable.Empty<KeyValuePair<TKey, TValue>>())
            {
                target[pair.Key] = pair.Value;
            }
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default) =>
            key != null && dictionary != null && dictionary.TryGetValue(key, out var value) ? value : defaultValue;

        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
        {
            key = pair.Key;
            value = pair.Value;
        }

        /// <summary>
        /// Items in reading order: items whose areas overlap vertically form a row, rows go from top to bottom and the
        /// items of a row from left to right.
        /// </summary>
        public static IEnumerable<T> OrderByRow<T>(this IEnumerable<T> source, Func<T, Rectangle> areaSelector) =>
            source.GroupByRow(areaSelector).SelectMany(row => row.Items);

        /// <summary>The rows of the items (see <see cref="OrderByRow{T}"/>): each row's area and its items from left to right.</summary>
        public static IEnumerable<(Rectangle Area, IEnumerable<T> Items)> GroupByRow<T>(this IEnumerable<T> source, Func<T, Rectangle> areaSelector)
        {
            var rows = new List<(Rectangle Area, List<T> Items)>();
            foreach (var item in (source ?? Enumerable.Empty<T>()).OrderBy(i => areaSelector(i).Top))
            {
                var area = areaSelector(item);
                var index = rows.FindIndex(row => area.Top < row.Area.Bottom && row.Area.Top < area.Bottom + (area.Height == 0 ? 1 : 0));
                if (index < 0)
                {
                    rows.Add((area, new List<T> { item }));
                }
                else
                {
                    rows[index].Items.Add(item);
                    rows[index] = (rows[index].Area.UnionWith(area), rows[index].Items);
                }
            }

            return rows.Select(row => (row.Area, (IEnumerable<T>)row.Items.OrderBy(i => areaSelector(i).Left).ToList())).ToList();
        }

        // Geometry.
        public static Rectangle GetUnionArea(this IEnumerable<Rectangle> areas) =>
            (areas ?? Enumerable.Empty<Rectangle>()).Aggregate(Rectangle.Empty, (union, area) => union.UnionWith(area));

        /// <summary>The union of the two; an empty rectangle adds nothing.</summary>
        public static Rectangle UnionWith(this Rectangle rectangle, Rectangle other) =>
            rectangle.IsEmpty ? other : other.IsEmpty ? rectangle : Rectangle.Union(rectangle, other);

        public static long Area(this Rectangle rectangle) => (long)rectangle.Width * rectangle.Height;

        public static Point Center(this Rectangle rectangle) => new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);

        public static Rectangle OffsetWith(this Rectangle rectangle, Point offset) =>
            new Rectangle(rectangle.X + offset.X, rectangle.Y + offset.Y, rectangle.Width, rectangle.Height);

        public static Point Minus(this Point point) => new Point(-point.X, -point.Y);

        public static Rectangle Scale(this Rectangle rectangle, double factor) =>
            new Rectangle((int)Math.Round(rectangle.X * factor), (int)Math.Round(rectangle.Y * factor), (int)Math.Round(rectangle.Width * factor), (int)Math.Round(rectangle.Height * factor));

        public static Size Scale(this Size size, double factor) => new Size((int)Math.Round(size.Width * factor), (int)Math.Round(size.Height * factor));

        /// <summary>Whether the two cover nearly the same area: their intersection is at least the given share of their union.</summary>
        public static bool IsSimilar(this Rectangle rectangle, Rectangle other, double minimumShare = 0.9)
        {
            var union = rectangle.UnionWith(other).Area();
            return union == 0 ? rectangle == other : (double)Rectangle.Intersect(rectangle, other).Area() / union >= minimumShare;
        }

        /// <summary>Whether at least the given share of the other rectangle's area lies inside this one.</summary>
        public static bool Contains(this Rectangle rectangle, Rectangle other, double threshold)
        {
            var inside = Rectangle.Intersect(rectangle, other);
            return other.Area() > 0 ? (double)inside.Area() / other.Area() >= threshold : rectangle.Contains(other.Location);
        }

        /// <summary>Whether the two overlap by at least the given share of the smaller one's area.</summary>
        public static bool Overlaps(this Rectangle rectangle, Rectangle other, double threshold)
        {
            var smaller = Math.Min(rectangle.Area(), other.Area());
            return smaller > 0 && (double)Rectangle.Intersect(rectangle, other).Area() / smaller >= threshold;
        }

        /// <summary>Of the two candidates, the one whose area is nearer to this rectangle's area.</summary>
        public static Rectangle ClosestByArea(this Rectangle rectangle, Rectangle first, Rectangle second) =>
            Math.Abs(first.Area() - rectangle.Area()) <= Math.Abs(second.Area() - rectangle.Area()) ? first : second;

        public static double GetMegapixelsAsDouble(this Size size) => (double)size.Width * size.Height / 1_000_000d;

        public static string GetMegapixels(this Size size) => size.GetMegapixelsAsDouble().GetMegapixels();

        public static string GetMegapixels(this double megapixels) => megapixels.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);

        // Images.
        public static string ToBase64(this Image image)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static Image Base64ToImage(this string base64)
        {
            var stream = new System.IO.MemoryStream(Convert.FromBase64String(base64));
            return Image.FromStream(stream);
        }

        // Texts.
        public static string ToBase64(this string text) => text == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        public static string FormatWith(this string format, params object[] args) => string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);

        public static string ToBold(this string text) => string.IsNullOrEmpty(text) ? text : $"**{text}**";

        public static bool IsPdfFile(this string path) => HasExtension(path, PdfExtensions);

        public static bool IsImageFile(this string path) => HasExtension(path, ImageExtensions);

        public static bool IsTextFile(this string path) => HasExtension(path, TextExtensions);

        public static bool IsAdobeExe(this string processName) =>
            !string.IsNullOrEmpty(processName) && AdobeExecutables.Contains(System.IO.Path.GetFileName(processName).ToLowerInvariant());

        /// <summary>The address of the site's icon: /favicon.ico at the root of the address, or null for no web address.</summary>
        public static string GetFavIconUrl(this string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? $"{uri.Scheme}://{uri.Authority}/favicon.ico"
                : null;

        /// <summary>A hash code that stays the same from one run to the next (FNV-1a over the characters).</summary>
        public static int GetNonRandomizedHashCode(this string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in text ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }

                return hash;
            }
        }

        /// <summary>The text with its key-marker brackets doubled, so that it is typed as it stands.</summary>
        public static string EscapeSpecialKeyMarkers(this string text, InputMethod inputMethod) =>
            string.IsNullOrEmpty(text) ? text : text.Replace("[", "[[");

        // JSON.
        public static string ToJson(this object value, Formatting formatting = Formatting.None, bool useCamelCase = false, bool ignoreNullValues = false)
        {
            var settings = new JsonSerializerSettings
            {
                Formatting = formatting,
                NullValueHandling = ignoreNullValues ? NullValueHandling.Ignore : NullValueHandling.Include,
            };
            if (useCamelCase)
            {
                settings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            }

            return JsonConvert.SerializeObject(value, settings);
        }

        public static string ToJson(this object value, bool enableIndentation) => value.ToJson(enableIndentation ? Formatting.Indented : Formatting.None);

        // HTTP.
        public static bool IsTooManyRequests(this HttpStatusCode code) => (int)code == 429;

        public static bool IsFailedDependency(this HttpStatusCode code) => (int)code == 424;

        public static bool IsGatewayTimeout(this HttpStatusCode code) => code == HttpStatusCode.GatewayTimeout;

        // Browsers.
        public static ExtensionType GetExtensionType(this NBrowserType browserType) =>
            browserType == NBrowserType.Firefox ? ExtensionType.Firefox : browserType == NBrowserType.Edge ? ExtensionType.Edge : ExtensionType.Chrome;

        /// <summary>Whether the browser's date and time inputs show sections that can't be edited (Chromium browsers).</summary>
        public static bool SupportsDateTimeDisabledSections(this NBrowserType browserType) =>
            browserType == NBrowserType.Chrome || browserType == NBrowserType.Edge;

        // Positions.
        /// <summary>The point of the rectangle that the position names.</summary>
        public static Point From(this NPosition position, Rectangle rectangle)
        {
            switch (position)
            {
                case NPosition.TopLeft:
                    return rectangle.Location;
                case NPosition.Top:
                    return new Point(rectangle.X + rectangle.Width / 2, rectangle.Y);
                case NPosition.BottomLeft:
                    return new Point(rectangle.X, rectangle.Bottom);
                case NPosition.BottomRight:
                    return new Point(rectangle.Right, rectangle.Bottom);
                case NPosition.L:
                    return new Point(rectangle.X, rectangle.Y + rectangle.Height / 2);
                default:
                    return rectangle.Center();
            }
        }

        /// <summary>The element type that a computer-vision category stands for.</summary>
        public static UIElementType ToUIElementType(this VisionCategoryType category)
        {
            switch (category)
            {
                case VisionCategoryType.Button:
                    return UIElementType.Button;
                case VisionCategoryType.Checkbox:
                    return UIElementType.CheckBox;
                case VisionCategoryType.Radiobutton:
                    return UIElementType.RadioButton;
                case VisionCategoryType.Combobox:
                case VisionCategoryType.ComboboxArrow:
                case VisionCategoryType.Dropdown:
                    return UIElementType.Dropdown;
                case VisionCategoryType.Input:
                    return UIElementType.Input;
                case VisionCategoryType.Image:
                    return UIElementType.Image;
                case VisionCategoryType.Table:
                    return UIElementType.Table;
                case VisionCategoryType.Text:
                    return UIElementType.Text;
                default:
                    return UIElementType.Unknown;
            }
        }

        // Activities.
        /// <summary>A duration given in seconds, in milliseconds.</summary>
        public static int GetAsMilliseconds(this InArgument<double> argument, UiPath.UIAutomationNext.Activities.IActivityContextWrapper context) =>
            argument == null ? 0 : (int)Math.Round(argument.Get(context.Context) * 1000);

        /// <summary>The argument's value in the wrapped activity context.</summary>
        public static T Get<T>(this InArgument<T> argument, UiPath.UIAutomationNext.Activities.IActivityContextWrapper context) =>
            argument == null ? default : argument.Get(context.Context);

        // Tasks and exceptions.
        /// <summary>Writes the exception to the trace listeners at the given level.</summary>
        public static void Trace(this Exception exception, TraceEventType eventType = TraceEventType.Error)
        {
            if (exception != null)
            {
                System.Diagnostics.Trace.WriteLine($"[{eventType}] {exception.GetType().Name}: {exception.Message}");
            }
        }

        /// <summary>Lets a task run on without waiting for it; a fault it ends with is traced, not thrown.</summary>
        public static void DoNotAwait(this Task task)
        {
            task?.ContinueWith(t => t.Exception?.GetBaseException().Trace(TraceEventType.Warning), TaskContinuationOptions.OnlyOnFaulted);
        }

        private static bool HasExtension(string path, string[] extensions)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            try
            {
                return extensions.Contains(System.IO.Path.GetExtension(path).ToLowerInvariant());
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}

namespace UiPath
{
    /// <summary>The library's loop over a sequence, seen by every file of the product's namespaces.</summary>
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source ?? Enumerable.Empty<T>())
            {
                action(item);
            }
        }
    }
}
