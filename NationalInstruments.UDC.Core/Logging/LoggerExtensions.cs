/*
 * Reduces exceptions, warnings and arbitrary objects to one string each and writes it through
 * ILogger.Log, so decorators see these as plain Log calls.
 */
using System;
using Newtonsoft.Json;

namespace NationalInstruments.UDC.Core.Logging
{
    /// <summary>
    /// Records that every logger writes through ILogger.Log.
    /// </summary>
    public static class LoggerExtensions
    {
        internal const string ExceptionKey = "EXCEPTION";
        internal const string WarningKey = "WARNING";

        public static void LogException(this ILogger logger, string context, Exception exception)
        {
            // Only the exception's full type name and its message are kept. The stack trace and
            // inner exceptions are dropped.
            logger.Log(ExceptionKey, $"{context}: {exception.GetType().FullName}: {exception.Message}");
        }

        public static void LogWarning(this ILogger logger, string message)
        {
            logger.Log(WarningKey, message);
        }

        public static void LogJson(this ILogger logger, string key, object value)
        {
            // Json.NET enumerates a lazy sequence here, so errors raised while producing its items
            // surface from this call.
            logger.Log(key, JsonConvert.SerializeObject(value));
        }
    }
}
