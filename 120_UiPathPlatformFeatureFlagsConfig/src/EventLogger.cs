/*
 * Wraps an ILogger so callers can log either with a message template and arguments, or as a
 * feature-evaluation event. The event overloads build one line from the UTC time, the event value
 * and the feature key, then a new line and an optional message. The shorter event forms pass an
 * empty message, so the entry ends right after the key line.
 */
using System;
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.FeatureFlags.ConfigMap;

internal class EventLogger
{
    private readonly ILogger _logger;
    
    internal EventLogger(ILogger logger)
    {
        _logger = logger;
    }

    internal void Log(LogLevel level, string message, params object?[] args)
    {
        _logger.Log(level, message, args);
    }
    
    internal void Log(LogLevel level, Exception? ex, string message, params object?[] args)
    {
        _logger.Log(level, ex, message, args);
    }

    internal void Log(LogLevel logLevel, string key, RequestSegmentationOptions requestOptions, EventLoggerAction featureEvaluationEvent)
    {
        Log(logLevel, key, requestOptions, featureEvaluationEvent, string.Empty);
    }
    
    internal void Log(LogLevel logLevel, string key, RequestSegmentationOptions requestOptions, EventLoggerAction featureEvaluationEvent, string message)
    {
        // Example: for key "k" and message "m" the text is "<UTC time> : <event> : feature key -
        // k", a newline, then "m".
        _logger.Log(logLevel, $"{DateTime.UtcNow} : {featureEvaluationEvent} : feature key - {key}{Environment.NewLine}{message}");
    }
    
    internal void Log(LogLevel logLevel, string key, FeatureContext context, EventLoggerAction featureEvaluationEvent)
    {
        Log(logLevel, key, context, featureEvaluationEvent, string.Empty);
    }

    internal void Log(LogLevel logLevel, string key, FeatureContext context, EventLoggerAction featureEvaluationEvent, string message)
    {
        _logger.Log(logLevel, $"{DateTime.UtcNow} : {featureEvaluationEvent} : feature key - {key}{Environment.NewLine}{message}");
    }
}
