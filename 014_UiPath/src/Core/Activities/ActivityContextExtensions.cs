using System;
using System.Activities;
using ActivityContext = System.Activities.ActivityContext;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using UiPath.Core.Activities.Properties;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    // Part 452 (same assembly) has a UiPath.Core.Resources namespace, which would hide this class.
    using Resources = UiPath.Core.Activities.Properties.Resources;
    /// <summary>
    /// Extensions methods for activities
    /// </summary>
    public static class ActivityContextExtensions
    {
        /// <summary>
        /// Returns null on any failure, because every exception is swallowed.
        /// </summary>
        public static object GetContextItem(this ActivityContext context)
        {
            object item = null;

            try
            {
                //- no DataContext on native activities
                if (context is NativeActivityContext)
                {
                    item = (context as NativeActivityContext).Properties.Find(Resources.ContextItemName);
                }
                else
                {
                    item = context.DataContext.GetProperties()[Resources.ContextItemName].GetValue(context.DataContext);
                }
            }
            catch { }

            return item;
        }

        /// <summary>
        /// Gets the specialized current context item (parent)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="context">The context where to lookup the item</param>
        /// <returns></returns>
        public static T GetContextItem<T>(this ActivityContext context, string name)
        {
            // Returns default(T) when the item is missing or when the cast to T fails.
            T item = default(T);

            try
            {
                //- no DataContext on native activities
                if (context is NativeActivityContext)
                {
                    item = (T)(context as NativeActivityContext).Properties.Find(name);
                }
                else
                {
                    item = (T)context.DataContext.GetProperties()[name].GetValue(context.DataContext);
                }
            }
            catch { }
            return item;
        }

        /// <summary>
        /// Sets a value in context
        /// </summary>
        /// <param name="context">The context where to lookup the item</param>
        /// <param name="name">The name of the item to set</param>
        /// <param name="value">The value to set</param>
        internal static void SetContextItemValue(this ActivityContext context, string name, Object value)
        {
            try
            {
                //- no DataContext on native activities
                // NOTE: the 'if' test must be as is, to enable caching the object in the native activity context.
                if (context is NativeActivityContext _context)
                {
                    // The old entry is removed first because adding a name that is already present
                    // would throw.
                    _context.Properties.Remove(name);
                    _context.Properties.Add(name, value);
                }
            }
            catch { }

            // Runs independently of the first block. It only overwrites the anchor property when
            // it already holds a non-null value.
            try
            {
                // This code applies to element picked from data context, such as AnchorBase
                if ((Anchor)context.DataContext.GetProperties()[Resources.AnchorName].GetValue(context.DataContext) != null)
                {
                    context.DataContext.GetProperties()[Resources.AnchorName].SetValue(context.DataContext, value);
                }
            }
            catch { }
        }

        /// <summary>
        /// Gets the current context browser (parent)
        /// </summary>
        /// <param name="context">The context where to lookup the item</param>
        /// <returns></returns>
        public static Browser GetContextBrowser(this ActivityContext context)
        {
            var browserInstance = context.GetContextItem<Browser>(Resources.ContextItemName);
            return browserInstance;
        }

        /// <summary>
        /// Gets the current context anchor
        /// </summary>
        /// <param name="context">The context where to lookup the item</param>
        internal static Anchor GetContextAnchor(this ActivityContext context)
        {
            var anchorInstance = context.GetContextItem<Anchor>(Resources.AnchorName);
            return anchorInstance;
        }

        /// <summary>
        /// Set the value of an out argument
        /// </summary>
        /// <param name="context">Current activity context</param>
        /// <param name="outArgument">The out argument to set</param>
        /// <param name="value">The value to set</param>
        public static void SetOutArgument(this ActivityContext context, OutArgument outArgument, object value)
        {
            // A null out argument makes this call do nothing.
            if (outArgument == null)
            {
                return;
            }

            try
            {
                outArgument.Set(context, value);
            }
            catch (InvalidOperationException)
            {
                // When the direct set is rejected, the value is converted to the argument's
                // declared type and set again.
                outArgument.Set(context, TypeDescriptor.GetConverter(outArgument.ArgumentType).ConvertFrom(value));
            }
        }

        /// <summary>
        /// 300000 ms is 5 minutes.
        /// </summary>
        private const int _defaultTimeout = 300000;

        /// <summary>
        /// The same, called on the argument.
        /// </summary>
        public static T GetValueOrDefault<T>(this InArgument<T> source, ActivityContext context, T defaultValue)
        {
            return context.GetValueOrDefault(source, defaultValue);
        }

        public static T GetValueOrDefault<T>(this ActivityContext context, InArgument<T> source, T defaultValue)
        {
            T value = defaultValue;
            // An argument that is unset, or has no expression, yields defaultValue. An expression
            // that evaluates to 0 still returns 0.
            if (source != null && source.Expression != null)
                value = source.Get(context);

            return value;
        }

        /// <summary>
        /// Gets the cancellation token source from AsyncCodeActivityContext's UserState
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CancellationTokenSource GetCTS(this AsyncCodeActivityContext context)
        {
            // Returns null when UserState holds anything other than a CancellationTokenSource.
            if (context.UserState is CancellationTokenSource)
            {
                return context.UserState as CancellationTokenSource;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the cancellation token from AsyncCodeActivityContext's UserState
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static CancellationToken GetCT(this AsyncCodeActivityContext context)
        {
            // Falls back to CancellationToken.None when no source is stored.
            return context.GetCTS()?.Token ?? CancellationToken.None;
        }

        /// <summary>
        /// Create a new CancellationTokenSource from AsyncCodeActivityContext and set it in AsyncCodeActivityContext's UserState
        /// </summary>
        /// <param name="context"></param>
        public static void CreateAndSetCancellationTokenSource(this AsyncCodeActivityContext context)
        {
            CancellationTokenSource cts = new CancellationTokenSource();
            context.UserState = cts;
        }


        /// <summary>
        /// Generates a OrchestratorActivitiesClient from activity context
        /// </summary>
        /// <param name="context">AsyncCodeActivityContext provided by the activity context</param>
        /// <param name="timeoutArgument">The timeout in the current activity</param>
        /// <param name="baseUri">The base uri from the AcitivityContextSensitiveActivity</param>
        /// <returns></returns>
        internal static OrchestratorActivitiesClient GenerateClientFromContext(this AsyncCodeActivityContext context, InArgument<int> timeoutArgument, string baseUri)
        {
            // Without a timeout expression, the client gets 300000 ms, which is 5 minutes.
            TimeSpan timeout = TimeSpan.FromMilliseconds(context.GetValueOrDefault(timeoutArgument, _defaultTimeout));
            return OrchestratorClientFactory.GenerateClient(context, baseUri, timeout);
        }
    }
}
