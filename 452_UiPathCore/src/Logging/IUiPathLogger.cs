/*
 * Declares a logger contract that extends Castle's ILogger with overloads taking an
 * ILogContextData as their first argument, so each entry can carry correlation, source, tenant and
 * component values plus extra properties. Each of the five levels, Debug, Error, Fatal, Info and
 * Warn, has seven overloads: a plain message, a message factory, a message with an exception, and
 * four format variants. WriteLog takes the level as a string instead of having one method per
 * level.
 */
using Castle.Core.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace UiPath.Core.Logging
{
    /// <summary>
    /// Values a caller passes with each context-aware log call. The identifiers are typed as
    /// object, so any value can be attached, while TenantId is a nullable int so a missing tenant
    /// can be represented.
    /// </summary>
    public interface ILogContextData
    {
        object CorrelationId { get; }
        object SourceId { get; }
        int? TenantId { get; }
        object ComponentId { get; }

        /// <summary>
        /// Exposed as a ReadOnlyDictionary, so consumers cannot add or remove entries through this
        /// property.
        /// </summary>
        ReadOnlyDictionary<string, object> Properties { get; }
    }

    public interface IUiPathLogger : ILogger
    {
        string Name { get; }
        IEnumerable<string> Filters { get; }

        #region Context-Enhanced Logging Methods

        void Debug(ILogContextData context, string message);
        /// <summary>
        /// The message is passed as a delegate that returns a string, so the caller hands over how
        /// to build the text rather than the built text.
        /// </summary>
        void Debug(ILogContextData context, Func<string> messageFactory);
        void Debug(ILogContextData context, string message, Exception exception);
        void DebugFormat(ILogContextData context, string format, params object[] args);
        /// <summary>
        /// The exception comes before the format string because a params array must be the last
        /// parameter, so nothing can follow args.
        /// </summary>
        void DebugFormat(ILogContextData context, Exception exception, string format, params object[] args);
        /// <summary>
        /// The IFormatProvider is the culture input for formatting args, as in string.Format.
        /// </summary>
        void DebugFormat(ILogContextData context, IFormatProvider formatProvider, string format, params object[] args);
        void DebugFormat(ILogContextData context, Exception exception, IFormatProvider formatProvider, string format, params object[] args);

        void Error(ILogContextData context, string message);
        void Error(ILogContextData context, Func<string> messageFactory);
        void Error(ILogContextData context, string message, Exception exception);
        void ErrorFormat(ILogContextData context, string format, params object[] args);
        void ErrorFormat(ILogContextData context, Exception exception, string format, params object[] args);
        void ErrorFormat(ILogContextData context, IFormatProvider formatProvider, string format, params object[] args);
        void ErrorFormat(ILogContextData context, Exception exception, IFormatProvider formatProvider, string format, params object[] args);

        void Fatal(ILogContextData context, string message);
        void Fatal(ILogContextData context, Func<string> messageFactory);
        void Fatal(ILogContextData context, string message, Exception exception);
        void FatalFormat(ILogContextData context, string format, params object[] args);
        void FatalFormat(ILogContextData context, Exception exception, string format, params object[] args);
        void FatalFormat(ILogContextData context, IFormatProvider formatProvider, string format, params object[] args);
        void FatalFormat(ILogContextData context, Exception exception, IFormatProvider formatProvider, string format, params object[] args);

        void Info(ILogContextData context, string message);
        void Info(ILogContextData context, Func<string> messageFactory);
        void Info(ILogContextData context, string message, Exception exception);
        void InfoFormat(ILogContextData context, string format, params object[] args);
        void InfoFormat(ILogContextData context, Exception exception, string format, params object[] args);
        void InfoFormat(ILogContextData context, IFormatProvider formatProvider, string format, params object[] args);
        void InfoFormat(ILogContextData context, Exception exception, IFormatProvider formatProvider, string format, params object[] args);

        void Warn(ILogContextData context, string message);
        void Warn(ILogContextData context, Func<string> messageFactory);
        void Warn(ILogContextData context, string message, Exception exception);
        void WarnFormat(ILogContextData context, string format, params object[] args);
        void WarnFormat(ILogContextData context, Exception exception, string format, params object[] args);
        void WarnFormat(ILogContextData context, IFormatProvider formatProvider, string format, params object[] args);
        void WarnFormat(ILogContextData context, Exception exception, IFormatProvider formatProvider, string format, params object[] args);

        /// <summary>
        /// Unlike the other members, this takes the level as a string and the timestamp as a
        /// nullable DateTime, so the caller can supply an entry's date or leave it null.
        /// </summary>
        void WriteLog(
            ILogContextData context,
            string level, string message, DateTime? date);

        #endregion
    }
}
