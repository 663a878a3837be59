// Stand-in for the UI-automation library's general extensions (see the csproj) that part 400 calls: versions,
// friendly times, base64 images scaled down, local file addresses and domains, collections, and the asynchronous
// cancel, task waits and process wait that .NET Framework lacks; with the access provider contract that a host hands in.
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.Reflection;

namespace UiPath.UIAutomationNext.Extensions
{
    /// <summary>Hands out access tokens for a scope.</summary>
    public interface IAccessProvider
    {
        Task<string> GetAccessTokenAsync(string scope, bool requestRefreshToken = false);

        /// <summary>The address of the resource (service) that the scope names.</summary>
        Task<string> GetResourceURL(string scope);
    }

    /// <summary>The extensions of the host's values.</summary>
    public static class HostExtensions
    {
        private const int FullHdWidth = 1920;
        private const int FullHdHeight = 1080;

        /// <summary>The assembly's file version (its assembly version where it has none).</summary>
        public static string GetVersionAsString(this Assembly assembly)
        {
            var fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;
            return string.IsNullOrEmpty(fileVersion) ? assembly.GetName().Version?.ToString() : fileVersion;
        }

        /// <summary>How long ago the time was: now, minutes, hours, or the date.</summary>
        public static string ToFriendlyTime(this DateTime time)
        {
            var elapsed = DateTime.Now - time;
            if (elapsed < TimeSpan.FromMinutes(1))
            {
                return "Just now";
            }

            if (elapsed < TimeSpan.FromHours(1))
            {
                var minutes = (int)elapsed.TotalMinutes;
                return minutes == 1 ? "1 minute ago" : $"{minutes} minutes ago";
            }

            if (elapsed < TimeSpan.FromDays(1))
            {
                var hours = (int)elapsed.TotalHours;
                return hours == 1 ? "1 hour ago" : $"{hours} hours ago";
            }

            return time.ToString("d", CultureInfo.CurrentCulture);
        }

        public static byte[] Base64ToByteArray(this string base64) => string.IsNullOrEmpty(base64) ? null : Convert.FromBase64String(base64);

        /// <summary>The base64 image made no larger than full HD (its proportions kept); as it was where it is not larger.</summary>
        public static string ScaleDownToFullHd(this string base64Image)
        {
            if (string.IsNullOrEmpty(base64Image))
            {
                return base64Image;
            }

            using var input = new MemoryStream(Convert.FromBase64String(base64Image));
            using var image = Image.FromStream(input);
            var scale = Math.Min((double)FullHdWidth / image.Width, (double)FullHdHeight / image.Height);
            if (scale >= 1)
            {
                return base64Image;
            }

            using var scaled = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
            using (var graphics = Graphics.FromImage(scaled))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, scaled.Width, scaled.Height);
            }

            using var output = new MemoryStream();
            scaled.Save(output, ImageFormat.Png);
            return Convert.ToBase64String(output.ToArray());
        }

        /// <summary>The local path of a file address (file:///...), or null for any other address.</summary>
        public static string GetLocalFileUrl(this string url)
            => Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : null;

        /// <summary>The host and path of a web address (no query), or the file of a local one.</summary>
        public static string GetDomainWithPathOrLocalFile(this string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {
                return null;
            }

            return uri.IsFile ? Path.GetFileName(uri.LocalPath) : uri.Host + uri.AbsolutePath;
        }

        /// <summary>Removes the items that match; how many it removed.</summary>
        public static int RemoveAll<T>(this ObservableCollection<T> collection, Func<T, bool> match)
        {
            var removed = collection.Where(match).ToList();
            foreach (var item in removed)
            {
                collection.Remove(item);
            }

            return removed.Count;
        }

        /// <summary>The first index of the value in the array; false where it is not there.</summary>
        public static bool TryGetElementFirstIndex<T>(this T[] array, T value, out int index)
        {
            index = array is null ? -1 : Array.IndexOf(array, value);
            return index >= 0;
        }
    }
}

namespace UiPath.UIAutomationNext.HelperMethods
{
    /// <summary>Point helpers.</summary>
    public static class PointExtensions
    {
        /// <summary>The point rounded to whole pixels.</summary>
        public static Point ToPoint(this PointF point) => Point.Round(point);
    }
}

namespace UiPath.UIAutomationNext.Infrastructure
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>A node found by a selector, kept with that selector.</summary>
    public class LabelCached<TLabel, TNode>
    {
        public LabelCached(TLabel selector, TNode nodeX)
        {
            Selector = selector;
            NodeX = nodeX;
        }

        public TLabel Selector { get; }

        public TNode NodeX { get; }
    }
}

namespace UiPath.UIAutomationNext.Services
{
    /// <summary>What selectors and process names tell about an application.</summary>
    public static class SelectorService
    {
        private static readonly string[] BrowserExecutables = { "chrome.exe", "msedge.exe", "firefox.exe", "iexplore.exe" };

        public static bool IsBrowserExe(string processName)
            => processName != null && BrowserExecutables.Contains(processName.Trim(), StringComparer.OrdinalIgnoreCase);
    }
}

namespace System.Drawing
{
    /// <summary>Rectangle helpers.</summary>
    public static class RectangleExtensions
    {
        /// <summary>The top right corner (the last pixel column inside the rectangle).</summary>
        public static Point TopRight(Rectangle rectangle) => new Point(rectangle.Right - 1, rectangle.Top);
    }
}

namespace System.Threading.Tasks
{
    using System.Diagnostics;

    /// <summary>
    /// The timed wait, cancel and process wait that newer frameworks have and .NET Framework lacks (the waits for a
    /// token are the served Nito.AsyncEx's); internal, for part 400 only, so that parts with their own (131) keep theirs.
    /// </summary>
    internal static class FrameworkTaskExtensions
    {
        /// <summary>The task's own outcome, unless the time runs out first (then it throws TimeoutException).</summary>
        public static async Task<T> WaitAsync<T>(this Task<T> task, TimeSpan timeout)
        {
            if (await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false) != task)
            {
                throw new TimeoutException();
            }

            return await task.ConfigureAwait(false);
        }

        /// <summary>Cancels, on the thread pool (the asynchronous cancel of newer frameworks).</summary>
        public static Task CancelAsync(this CancellationTokenSource source) => Task.Run(source.Cancel);

        /// <summary>Waits for the process to exit, or for the token (the asynchronous wait of newer frameworks).</summary>
        public static Task WaitForExitAsync(this Process process, CancellationToken token = default)
        {
            var exited = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            process.EnableRaisingEvents = true;
            process.Exited += (_, _) => exited.TrySetResult(true);
            if (process.HasExited)
            {
                exited.TrySetResult(true);
            }

            var registration = token.Register(() => exited.TrySetCanceled(token));
            return exited.Task.ContinueWith(t =>
            {
                registration.Dispose();
                return t;
            }, TaskScheduler.Default).Unwrap();
        }
    }
}
