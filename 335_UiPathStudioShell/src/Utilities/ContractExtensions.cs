using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.Contracts
{
    /// <summary>Helpers over the contracts and the file system that the shell's code calls.</summary>
    public static class ContractExtensions
    {
        /// <summary>Runs the action on the value when there is one.</summary>
        public static void IfNotNull<T>(this T value, Action<T> action) where T : class
        {
            if (value != null)
            {
                action(value);
            }
        }

        /// <summary>The error that a remote call or a task wrapped: the single inner exception of aggregates and invocations.</summary>
        public static Exception UnwrapRemoteException(this Exception exception)
        {
            while (exception is AggregateException aggregate && aggregate.InnerExceptions.Count == 1
                || exception is System.Reflection.TargetInvocationException && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception;
        }

        /// <summary>The value under the key; the type's default when the key is not there.</summary>
        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            => key != null && dictionary.TryGetValue(key, out var value) ? value : default;

        public static bool IsDirectoryEmpty(this IFileSystem fileSystem, string path)
            => !fileSystem.Directory.EnumerateFileSystemEntries(path).Any();

        /// <summary>The path relative to the folder when it lies in it, else the path itself.</summary>
        public static string GetPathRelativeTo(this string path, string basePath)
            => path != null && basePath != null && basePath.IsPathBaseOf(path)
                ? path.Substring(basePath.TrimEnd('/', '\\').Length).TrimStart('/', '\\')
                : path;

        /// <summary>
        /// Runs the action on the dispatcher's thread; with dontWaitIfOnUiThread, a caller already on
        /// that thread queues it instead of running it in the middle of its own work.
        /// </summary>
        public static void Invoke(this IDispatcherService dispatcherService, Action action, bool dontWaitIfOnUiThread)
        {
            if (dontWaitIfOnUiThread && System.Windows.Application.Current?.Dispatcher.CheckAccess() == true)
            {
                dispatcherService.BeginInvoke(action, onlyBeginInvokeWhenNoAccess: false);
                return;
            }

            dispatcherService.Invoke(action);
        }

        /// <summary>Queues the action on the dispatcher's thread; no trace of its time is kept here.</summary>
        public static void BeginInvoke(this IDispatcherService dispatcherService, Action action, bool onlyBeginInvokeWhenNoAccess = true, bool saveToPerformanceTrace = false)
            => dispatcherService.BeginInvoke(action, onlyBeginInvokeWhenNoAccess);

        /// <summary>
        /// The path itself when nothing is there yet, else the first free name " (n)" after it (before
        /// the extension, for a file).
        /// </summary>
        public static string GetUniquePath(this IExtendedFileSystem fileSystem, string path)
        {
            bool Taken(string candidate) => fileSystem.File.Exists(candidate) || fileSystem.Directory.Exists(candidate);
            if (!Taken(path))
            {
                return path;
            }

            var isFolder = fileSystem.Directory.Exists(path);
            var folder = fileSystem.Path.GetDirectoryName(path);
            var name = isFolder ? fileSystem.Path.GetFileName(path) : fileSystem.Path.GetFileNameWithoutExtension(path);
            var extension = isFolder ? string.Empty : fileSystem.Path.GetExtension(path);
            for (var i = 1; ; i++)
            {
                var candidate = fileSystem.Path.Combine(folder, $"{name} ({i}){extension}");
                if (!Taken(candidate))
                {
                    return candidate;
                }
            }
        }

        /// <summary>The telemetry operation of a dialog, tracked when the scope ends, with the user's answer.</summary>
        public static DialogTrackingScope NewDialogTrackingScope(this ITelemetryProvider telemetryProvider, string name)
            => new DialogTrackingScope(telemetryProvider.CreateTelemetryOperationScope(name));
    }

    /// <summary>A dialog's telemetry operation and the answer the user gave (null while none is given).</summary>
    public sealed class DialogTrackingScope : IDisposable
    {
        private readonly IDisposable _operation;

        public DialogTrackingScope(IDisposable operation)
        {
            _operation = operation;
        }

        public bool? Result { get; set; }

        public void Dispose() => _operation.Dispose();
    }
}
