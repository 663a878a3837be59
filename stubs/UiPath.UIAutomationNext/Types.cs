// Stand-in for the UI-automation library (see the csproj): the types that part 275 names, with the members it calls.
namespace UiPath.UIAutomationNext
{
    /// <summary>A cancellation token with a timeout: cancelled when its token is, or when the time runs out.</summary>
    public class TimeoutToken
    {
        public static readonly TimeoutToken None = new TimeoutToken(Timeout.Infinite, CancellationToken.None);

        private readonly DateTime _start = DateTime.UtcNow;

        public TimeoutToken(int timeoutMilliseconds, CancellationToken token)
        {
            TimeoutMilliseconds = timeoutMilliseconds;
            Token = token;
        }

        public int TimeoutMilliseconds { get; }

        public CancellationToken Token { get; }

        public bool IsInitialTimeoutExpired => TimeoutMilliseconds >= 0 && (DateTime.UtcNow - _start).TotalMilliseconds >= TimeoutMilliseconds;

        public bool IsCancellationRequested => Token.IsCancellationRequested || IsInitialTimeoutExpired;

        public static TimeoutToken FromCancellationToken(CancellationToken token) => new TimeoutToken(Timeout.Infinite, token);
    }
}

namespace UiPath.UIAutomationNext.Contracts
{









    /// <summary>Reads the embedded resources of an assembly.</summary>
    public interface IEmbeddedResourceService
    {
        /// <summary>The text of a script resource.</summary>
        string GetResourceText(UiPath.UIAutomationNext.Enums.EmbeddedResource resource);
    }










    /// <summary>Registers the services of a plug-in.</summary>
    public interface IServiceRegister
    {
        void RegisterSingleton<T>(Func<IServiceResolver, T> factory) where T : class;
    }

    /// <summary>
    /// The services of a plug-in: each registered contract gets one instance, made by its factory when it is first
    /// asked for.
    /// </summary>
    public class ServiceContainer : IServiceRegister, IServiceResolver
    {
        private readonly Dictionary<Type, Lazy<object>> _services = new Dictionary<Type, Lazy<object>>();

        public void RegisterSingleton<T>(Func<IServiceResolver, T> factory) where T : class
        {
            lock (_services)
            {
                _services[typeof(T)] = new Lazy<object>(() => factory(this));
            }
        }

        public Lazy<T> GetLazy<T>() where T : class => new Lazy<T>(Get<T>);

        public T Get<T>() where T : class
        {
            Lazy<object> service;
            lock (_services)
            {
                if (!_services.TryGetValue(typeof(T), out service))
                {
                    throw new InvalidOperationException($"No service is registered for {typeof(T).Name}.");
                }
            }

            return (T)service.Value;
        }

        public object Get(Type serviceType)
        {
            Lazy<object> service;
            lock (_services)
            {
                if (!_services.TryGetValue(serviceType, out service))
                {
                    throw new InvalidOperationException($"No service is registered for {serviceType.Name}.");
                }
            }

            return service.Value;
        }
    }

    /// <summary>Gives the registered services.</summary>
    public interface IServiceResolver
    {
        T Get<T>() where T : class;

        /// <summary>The service, resolved on first use of the handle.</summary>
        Lazy<T> GetLazy<T>() where T : class;

        object Get(Type serviceType);
    }






}

namespace UiPath.UIAutomationNext.Contracts.ActivityActions
{







}


namespace UiPath.UIAutomationNext.Models
{
    /// <summary>An attribute that the UI driver reads from a node, by its name.</summary>
    public sealed class UiNodeAttribute
    {
        public static readonly UiNodeAttribute ActiveAccessibilityState = new UiNodeAttribute("aastate");
        public static readonly UiNodeAttribute Application = new UiNodeAttribute("app");
        public static readonly UiNodeAttribute AutoAnchor = new UiNodeAttribute("autoanchor");
        public static readonly UiNodeAttribute Checked = new UiNodeAttribute("checked");
        public static readonly UiNodeAttribute Disabled = new UiNodeAttribute("disabled");
        public static readonly UiNodeAttribute DomExtractor = new UiNodeAttribute("domextractor");
        public static readonly UiNodeAttribute HtmlVisibleInnerText = new UiNodeAttribute("visibleinnertext");
        public static readonly UiNodeAttribute InnerText = new UiNodeAttribute("innertext");
        public static readonly UiNodeAttribute Name = new UiNodeAttribute("name");
        public static readonly UiNodeAttribute ProcessId = new UiNodeAttribute("pid");
        public static readonly UiNodeAttribute SAPWebCellColumn = new UiNodeAttribute("sapwebcellcolumn");
        public static readonly UiNodeAttribute SAPWebCellRow = new UiNodeAttribute("sapwebcellrow");
        public static readonly UiNodeAttribute SAPWebColumnTooltip = new UiNodeAttribute("sapwebcolumntooltip");
        public static readonly UiNodeAttribute SAPWebId = new UiNodeAttribute("sapwebid");
        public static readonly UiNodeAttribute ScaleFactor = new UiNodeAttribute("scalefactor");
        public static readonly UiNodeAttribute Text = new UiNodeAttribute("text");
        public static readonly UiNodeAttribute Title = new UiNodeAttribute("title");
        public static readonly UiNodeAttribute TopLayer = new UiNodeAttribute("toplayer");
        public static readonly UiNodeAttribute Ui5CellColumn = new UiNodeAttribute("ui5cellcolumn");
        public static readonly UiNodeAttribute Ui5CellRow = new UiNodeAttribute("ui5cellrow");
        public static readonly UiNodeAttribute Ui5Label = new UiNodeAttribute("ui5label");
        public static readonly UiNodeAttribute Url = new UiNodeAttribute("url");
        public static readonly UiNodeAttribute WindowHandle = new UiNodeAttribute("hwnd");

        /// <summary>The attribute of the given name.</summary>
        public static UiNodeAttribute From(string attributeName) => new UiNodeAttribute(attributeName);

        public UiNodeAttribute(string attributeName)
        {
            AttributeName = attributeName;
        }

        public string AttributeName { get; }

        public override string ToString() => AttributeName;
    }


    /// <summary>A thread-safe cache of the last values added, by key: past its capacity, the oldest key goes.</summary>
    public class ConcurrentQueueCache<TKey, TValue>
    {
        private readonly object _lock = new object();
        private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();
        private readonly Queue<TKey> _order = new Queue<TKey>();
        private readonly int _capacity;

        public ConcurrentQueueCache(int capacity)
        {
            _capacity = Math.Max(1, capacity);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_lock)
            {
                return _values.TryGetValue(key, out value);
            }
        }

        /// <summary>Adds the value unless the key is there already.</summary>
        public bool TryAdd(TKey key, TValue value)
        {
            lock (_lock)
            {
                if (_values.ContainsKey(key))
                {
                    return false;
                }

                Add(key, value);
                return true;
            }
        }

        public void AddOrUpdate(TKey key, TValue value)
        {
            lock (_lock)
            {
                if (_values.ContainsKey(key))
                {
                    _values[key] = value;
                }
                else
                {
                    Add(key, value);
                }
            }
        }

        private void Add(TKey key, TValue value)
        {
            _values[key] = value;
            _order.Enqueue(key);
            while (_order.Count > _capacity)
            {
                _values.Remove(_order.Dequeue());
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Models.ExtractData
{
    /// <summary>An attribute of an extracted column.</summary>
    public class ColumnAttribute { }


    /// <summary>What an extraction extracts.</summary>
    public enum ExtractType { None, Table, List, Single }

    /// <summary>How an extraction is limited.</summary>
    public enum LimitType { None, Rows, Pages }
}

namespace UiPath.UIAutomationNext.API.Models
{
    /// <summary>A target application, as stored: its browser, address and application name.</summary>
    public class TargetAppDto
    {
        public UiPath.UIAutomationNext.Enums.NBrowserType BrowserType { get; set; }

        public string Url { get; set; }

        public string Application { get; set; }
    }

    /// <summary>A target with anchors, as stored: its selectors.</summary>
    public class TargetAnchorableDto
    {
        public string FullSelectorArgument { get; set; }

        public string FuzzySelectorArgument { get; set; }
    }
}

namespace UiPath.UIAutomationNext.Services
{
    /// <summary>A cached value that expires.</summary>
    public interface ICacheWithExpiration
    {
        Task<object> GetAsync(CancellationToken token);
    }

    /// <summary>A value that its factory makes when it is first asked for, and makes again once it has expired.</summary>
    public class CacheWithExpiration<T> : ICacheWithExpiration
    {
        private readonly Func<CancellationToken, Task<T>> _factory;
        private readonly int _expirationMilliseconds;
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private DateTime _expiresAt = DateTime.MinValue;
        private T _value;

        public CacheWithExpiration(Func<CancellationToken, Task<T>> factory, int expirationMilliseconds)
        {
            _factory = factory;
            _expirationMilliseconds = expirationMilliseconds;
        }

        public async Task<object> GetAsync(CancellationToken token)
        {
            await _lock.WaitAsync(token).ConfigureAwait(false);
            try
            {
                if (DateTime.UtcNow >= _expiresAt)
                {
                    _value = await _factory(token).ConfigureAwait(false);
                    _expiresAt = DateTime.UtcNow.AddMilliseconds(_expirationMilliseconds);
                }

                return _value;
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}


namespace UiPath.UIAutomationNext.Utils
{
    /// <summary>Tells whether a text is a month or day name of a culture.</summary>
    public class DateTimeFormatHelper
    {
        protected readonly System.Globalization.DateTimeFormatInfo _dateTimeFormatInfo;

        public DateTimeFormatHelper(System.Globalization.DateTimeFormatInfo dateTimeFormatInfo)
        {
            _dateTimeFormatInfo = dateTimeFormatInfo ?? System.Globalization.DateTimeFormatInfo.InvariantInfo;
        }

        public System.Globalization.DateTimeFormatInfo FormatInfo => _dateTimeFormatInfo;

        public virtual bool IsFullMonthName(string value) => IsOneOf(_dateTimeFormatInfo.MonthNames, value);

        public virtual bool IsAbbreviatedMonthName(string value) => IsOneOf(_dateTimeFormatInfo.AbbreviatedMonthNames, value);

        public virtual bool IsFullDayName(string value) => IsOneOf(_dateTimeFormatInfo.DayNames, value);

        public virtual bool IsAbbreviatedDayName(string value) => IsOneOf(_dateTimeFormatInfo.AbbreviatedDayNames, value);

        private bool IsOneOf(string[] names, string value) =>
            !string.IsNullOrEmpty(value) && names.Any(name => !string.IsNullOrEmpty(name) && string.Equals(name, value, StringComparison.CurrentCultureIgnoreCase));
    }
}

namespace UiPath.UIAutomationNext.Attributes
{
    /// <summary>A display name read from the resources (here: the resource key itself).</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceKey)
            : base(resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
    }

    /// <summary>A description read from the resources.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : Attribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
    }

    /// <summary>A category read from the resources.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedCategoryAttribute : Attribute
    {
        public LocalizedCategoryAttribute(string resourceKey)
        {
            ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
    }

    /// <summary>Which of the studio's activity filters lists the type.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityFilteringAttribute : Attribute
    {
        public ActivityFilteringAttribute(UiPath.UIAutomationNext.Enums.ActivityFilterType filterType)
        {
            FilterType = filterType;
        }

        public UiPath.UIAutomationNext.Enums.ActivityFilterType FilterType { get; }
    }
}

namespace UiPath.UIAutomationNext.Properties
{
    /// <summary>The library's message texts (its own wording here).</summary>
    public static class UiPath_UIAutomationNext
    {
        public static string ApplicationValidationFailed => "The application could not be validated.";

        public static string Autopilot => "Autopilot";

        public static string Close => "Close";

        public static string ContentFromAutopilot => "Content from Autopilot";

        public static string DetectionFailed => "The data could not be detected.";

        public static string DoNotShowAgain => "Do not show again";

        public static string Document => "Document";

        public static string ExceptionRequiredArgument => "The argument {0} is required.";

        public static string ExecutionFailed => "The data could not be pasted.";

        public static string ImageLabel => "Image";

        public static string InvalidExcelRange => "The range is not a valid Excel range.";

        public static string InvalidPageRange => "The page range is not valid; the document has {0} pages.";

        public static string MatchingFailed => "The fields could not be matched.";

        public static string OperationCanceled => "The operation was canceled.";

        public static string RangeValidationMessage => "Enter pages or ranges separated by commas, such as 1,3-5.";

        public static string Region => "Region";

        public static string Table => "Table";

        public static string UnableToFindTargetApplication => "The target application could not be found.";

        public static string UnableToLoadSchema => "The data could not be loaded.";

        public static string UnableToPerformOperation => "The operation could not be performed.";

        public static string UnexpectedConsumeError => "The usage could not be recorded.";

        public static string UnexpectedOperationResult => "The operation ended with an unexpected result.";

        public static string Window => "Window";

        public static string DestinationNotAvailableExceptionMessage => "The destination of the data is no longer available.";

        public static string CategorySemantic => "UI Automation.Semantic";

        public static string DetectionTypeKeyValue => "key-value detection";

        public static string DriverErrGetRectangle => "The position of the UI element could not be read.";

        public static string ErrorGeneratingActivities => "The activities could not be generated: {0}";

        public static string ExceptionFailedDependency => "The {0} service is not available right now.";

        public static string ExceptionFailedDependencyWithRetryAfter => "The {0} service is not available right now; try again in {1}.";

        public static string ExceptionNoTextExtracted => "No text could be extracted from the {0} input.";

        public static string ExceptionRateLimitExceeded => "The {0} limit is reached; try again in {1}.";

        public static string LimitComputerVision => "computer vision";

        public static string LimitDocumentUnderstanding => "document understanding";

        public static string LimitUnstructured => "unstructured data";

        public static string PageNavigatedExceptionMessage => "The page navigated away while the data was being entered.";

        public static string XDays => "{0} days";

        public static string XHours => "{0} hours";

        public static string XMinutes => "{0} minutes";

        public static string XSeconds => "{0} seconds";
    }
}

namespace UiPath.UIAutomationCore
{
    /// <summary>A value that is given, or not (null): a given null differs from nothing given.</summary>
    public class Optional<T>
    {
        public Optional(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public static implicit operator Optional<T>(T value) => new Optional<T>(value);

        public override string ToString() => Value?.ToString() ?? string.Empty;
    }
}
