// Stand-in for the UI-automation designer library's data extraction client, converters, window behaviours, theme and window
// placement (see the csproj): what part 400 calls. The extraction wizard is the library's own window over a live
// application, which no driver backs here: the client reports the extraction as started and stopped and brings back
// nothing. The converters, the behaviours, the theme setting and the placement do their plain work.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.ExtractData;
using Point = System.Drawing.Point;

namespace UiPath.UIAutomationNext.Activities.Design.Client.Contracts
{
    /// <summary>Told when a data extraction from an application node starts and when it stops.</summary>
    public interface IProgressCallback
    {
        Task NotifyExtractionStarted(IUiNodeX node);

        Task NotifyExtractionStopped();
    }

    /// <summary>A table extraction saved before: its table and next-page targets, its limits and settings.</summary>
    public interface IExtractDataConfiguration
    {
        bool IsEdit { get; }

        LimitType LimitType { get; }

        int MaxResults { get; }

        string EditSettings { get; }

        string EditMetadata { get; }

        TargetAnchorableDto TableTarget { get; }

        TargetAnchorableDto NextLinkTarget { get; }

        long Timestamp { get; }
    }

    /// <summary>What the extraction wizard is asked: the application, its saved extractions and its texts.</summary>
    public interface IExtractDataRequest
    {
        string ConfirmationDialogMessage { get; }

        string InvalidTargetMessage { get; }

        bool IsAutoFullTableExtraction { get; }

        bool ReverseSaveCloseButtons { get; }

        bool UseApolloTheme { get; }

        string ExtractionContent { get; }

        IntPtr Owner { get; }

        TargetAppDto TargetApp { get; }

        IEnumerable<IExtractDataConfiguration> Configs { get; }

        /// <summary>The saved extractions of an application (and, where given, of the container of a target).</summary>
        Func<IUiNodeX, TargetAppDto, IUiNodeX, CancellationToken, Task<IEnumerable<IExtractDataConfiguration>>> GetConfigsAsync { get; }
    }

    /// <summary>What the extraction wizard brings back: the table, where it came from and how it was extracted.</summary>
    public interface IExtractDataResponse
    {
        string Application { get; }

        TargetAppDto AppDto { get; }

        TargetAnchorableDto TargetDto { get; }

        TargetAnchorableDto NextLinkDto { get; }

        NBrowserType BrowserType { get; }

        string Url { get; }

        string Metadata { get; }

        string TableSettings { get; }

        int LimitCount { get; }

        LimitType LimitType { get; }

        ExtractType ExtractionType { get; }

        DataTable DataTable { get; }
    }

    /// <summary>Runs the extraction wizard.</summary>
    public interface IUIAutomationClient
    {
        Task<IExtractDataResponse> ExtractDataAsync(IExtractDataRequest request, IProgressCallback callback, CancellationToken token);
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Client.Models
{
    /// <summary>What the extraction wizard is asked.</summary>
    public class ExtractDataRequest : IExtractDataRequest
    {
        public string ConfirmationDialogMessage { get; set; }

        public string InvalidTargetMessage { get; set; }

        public bool IsAutoFullTableExtraction { get; set; }

        public bool ReverseSaveCloseButtons { get; set; }

        public bool UseApolloTheme { get; set; }

        public string ExtractionContent { get; set; }

        public IntPtr Owner { get; set; }

        public TargetAppDto TargetApp { get; set; }

        public IEnumerable<IExtractDataConfiguration> Configs { get; set; }

        public Func<IUiNodeX, TargetAppDto, IUiNodeX, CancellationToken, Task<IEnumerable<IExtractDataConfiguration>>> GetConfigsAsync { get; set; }
    }

    /// <summary>A table extraction saved before.</summary>
    public class ExtractDataConfiguration : IExtractDataConfiguration
    {
        public bool IsEdit { get; set; }

        public LimitType LimitType { get; set; }

        public int MaxResults { get; set; }

        public string EditSettings { get; set; }

        public string EditMetadata { get; set; }

        public TargetAnchorableDto TableTarget { get; set; }

        public TargetAnchorableDto NextLinkTarget { get; set; }

        public long Timestamp { get; set; }
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.ViewModels.ExtractData
{
    /// <summary>What the extraction wizard extracts.</summary>
    public enum ExtractionContent
    {
        AllTables,
        SingleTable,
        List
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.CommonConverters
{
    /// <summary>Converts between the target application as the driver gives it and as it is stored.</summary>
    public static class TargetConverters
    {
        public static TargetAppDto ToTargetAppDto(TargetAppModel model) => model is null
            ? null
            : new TargetAppDto { Application = model.Application, BrowserType = model.BrowserType, Url = model.Url };

        public static TargetAppModel ToTargetApp(this TargetAppDto dto) => dto is null
            ? null
            : new TargetAppModel { Application = dto.Application, BrowserType = dto.BrowserType, Url = dto.Url };
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Client
{
    /// <summary>
    /// The client of the extraction wizard. The wizard works on a live application, which no driver backs here: the
    /// extraction is reported as started and stopped, and nothing is extracted.
    /// </summary>
    public class UIAutomationClient : IUIAutomationClient
    {
        public async Task<IExtractDataResponse> ExtractDataAsync(IExtractDataRequest request, IProgressCallback callback, CancellationToken token)
        {
            if (request is null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            token.ThrowIfCancellationRequested();
            if (callback != null)
            {
                await callback.NotifyExtractionStarted(null);
                await callback.NotifyExtractionStopped();
            }

            return null;
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Enums
{
    /// <summary>The screen edge that a window is docked at.</summary>
    public enum WindowAlignment
    {
        Top,
        Bottom,
        Left,
        Right
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Converters
{
    /// <summary>True is visible, false collapsed (or the other way round when inverted).</summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public bool IsInverted { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b != IsInverted ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Visibility v && (v == Visibility.Visible) != IsInverted;
    }

    /// <summary>Visible when any of the values is true.</summary>
    public class BoolOrToVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values != null && values.OfType<bool>().Any(b => b) ? Visibility.Visible : Visibility.Collapsed;

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    /// <summary>Negates a boolean.</summary>
    public class BoolToReverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>True where the enum value has the name given as the parameter; back, that value when true.</summary>
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null && parameter != null && string.Equals(value.ToString(), parameter.ToString(), StringComparison.Ordinal);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool b && b && parameter != null ? Enum.Parse(Nullable.GetUnderlyingType(targetType) ?? targetType, parameter.ToString()) : Binding.DoNothing;
    }

    /// <summary>Adds the parameter (one by default) to a number.</summary>
    public class IncreaseIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToInt32(value, culture) + (parameter is null ? 1 : System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture));

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToInt32(value, culture) - (parameter is null ? 1 : System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture));
    }

    /// <summary>Cuts a text to the length given as the parameter, ending it with an ellipsis.</summary>
    public class MaxLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            if (text is null || !int.TryParse(parameter?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxLength) || text.Length <= maxLength)
            {
                return text;
            }

            return text.Substring(0, Math.Max(0, maxLength)) + "…";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value;
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Services.Contracts
{
    /// <summary>Keeps windows inside a screen's bounds.</summary>
    public interface IWindowPositionService
    {
        /// <summary>The location nearest to the wanted one at which the window area lies wholly inside the bounds.</summary>
        Point GetWindowPositionInScreenBounds(Rectangle screenBounds, Point location, Rectangle windowArea);
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Services
{
    using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

    /// <summary>Lets a window be dragged by a press of the left button anywhere on it.</summary>
    public sealed class DragWindowFromAnywhereBehavior : IDisposable
    {
        private readonly Window _window;

        public DragWindowFromAnywhereBehavior(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
            _window.MouseLeftButtonDown += OnMouseLeftButtonDown;
        }

        public void Dispose() => _window.MouseLeftButtonDown -= OnMouseLeftButtonDown;

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                _window.DragMove();
            }
        }
    }


    /// <summary>The designer's colour themes.</summary>
    public enum ThemeType
    {
        Light,
        Dark
    }

    /// <summary>The theme that the designer's own windows take.</summary>
    public static class ThemeService
    {
        public static ThemeType CurrentTheme { get; private set; }

        /// <summary>Whether the designer runs from a development build (its resources are then reloaded on change).</summary>
        public static bool IsDevelopment { get; private set; }

        public static void Initialize(ThemeType theme, bool isDevelopment)
        {
            CurrentTheme = theme;
            IsDevelopment = isDevelopment;
        }
    }

    /// <summary>Moves a window's area the least distance that puts it inside the bounds (its top left first).</summary>
    public class WindowPositionService : IWindowPositionService
    {
        public Point GetWindowPositionInScreenBounds(Rectangle screenBounds, Point location, Rectangle windowArea)
        {
            var x = Math.Max(screenBounds.Left, Math.Min(location.X, screenBounds.Right - windowArea.Width));
            var y = Math.Max(screenBounds.Top, Math.Min(location.Y, screenBounds.Bottom - windowArea.Height));
            return new Point(x, y);
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Behaviors
{
    using UiPath.Shared.Recorder.Services.Contracts;
    using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;

    /// <summary>
    /// Puts a window where it was last (kept inside the screen, and at least the minimum size on it) and saves where it
    /// is, on each move or when it closes.
    /// </summary>
    public class RememberLastPositionBehaviour
    {
        private readonly Window _window;
        private readonly IWindowPositionHandler _positionHandler;
        private readonly IWindowPositionService _positionService;
        private readonly IUiDpiService _dpiService;
        private readonly int _minWindowSize;

        public RememberLastPositionBehaviour(Window window, IWindowPositionHandler positionHandler, IWindowPositionService positionService,
            IUiDpiService dpiService, IWin32Service win32Service, int minWindowSize = 50, bool saveAtLocationChanged = true)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
            _positionHandler = positionHandler;
            _positionService = positionService;
            _dpiService = dpiService;
            _minWindowSize = minWindowSize;
            _window.SourceInitialized += (_, _) => Restore();
            if (saveAtLocationChanged)
            {
                _window.LocationChanged += (_, _) => Save();
            }

            _window.Closed += (_, _) => Save();
        }

        private string WindowType => _window.GetType().Name;

        private void Restore()
        {
            var position = _positionHandler?.LoadLastWindowPosition(WindowType);
            if (position is null)
            {
                return;
            }

            var location = position.Value;
            var screen = _dpiService?.GetScreenInfos()?.FirstOrDefault(s => s.SystemAwareWorkingArea.Contains(location));
            if (screen != null && _positionService != null)
            {
                var size = new System.Drawing.Size(Math.Max(_minWindowSize, (int)_window.Width), Math.Max(_minWindowSize, (int)_window.Height));
                location = _positionService.GetWindowPositionInScreenBounds(screen.SystemAwareWorkingArea, location, new Rectangle(location, size));
            }

            _window.Left = location.X;
            _window.Top = location.Y;
        }

        private void Save()
        {
            if (!double.IsNaN(_window.Left) && !double.IsNaN(_window.Top))
            {
                _positionHandler?.SaveLastWindowPosition(WindowType, new Point((int)_window.Left, (int)_window.Top));
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>Keeps where each kind of window was last.</summary>
    public interface IWindowPositionHandler
    {
        Point? LoadLastWindowPosition(string windowType);

        void SaveLastWindowPosition(string windowType, Point position);
    }
}
