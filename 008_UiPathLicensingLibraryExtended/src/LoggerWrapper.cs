/*
 * Forwards each log call to the wrapped logger with "Licensing Library:" placed directly before
 * the message, with no space, so "Saved" is logged as "Licensing Library:Saved". The level of each
 * call is kept.
 */
using System;
using UiPath.Licensing.Library.Core;

namespace UiPath.Licensing.Library.Extended
{
    internal class LoggerWrapper : ILicenseLibraryLogger
    {
        private const string LicensePrefix = "Licensing Library:";

        /// <summary>
        /// The constructor does not check for null, so a null logger fails only on the first log
        /// call.
        /// </summary>
        private readonly ILicenseLibraryLogger _logger;

        public LoggerWrapper(ILicenseLibraryLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Log a debug message on the logger
        /// </summary>
        /// <param name="message">message to be logged</param>
        public void Debug(string message) => _logger.Debug($"{LicensePrefix}{message}");


        /// <summary>
        /// Log an error on the logger
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void Error(string message) => _logger.Error($"{LicensePrefix}{message}");

        /// <summary>
        /// Log an error on the logger
        /// </summary>
        /// <param name="message">Message to be logged</param>
        /// <param name="ex">The rised exception</param>
        public void Error(string message, Exception ex) => _logger.Error($"{LicensePrefix}{message}", ex);

        /// <summary>
        /// Log an info message on the logger
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void Info(string message) => _logger.Info($"{LicensePrefix}{message}");

        /// <summary>
        /// Log a warn message on the logger
        /// </summary>
        /// <param name="message">Message to be logged</param>
        public void Warn(string message) => _logger.Warn($"{LicensePrefix}{message}");
    }
}
