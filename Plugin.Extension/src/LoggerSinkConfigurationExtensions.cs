/*
 * Lets a Serilog configuration add the iiko sink through WriteTo.IikoSink(), so log output goes to
 * the iiko plugin log.
 */
using System;
using Plugin.Extension.LogEventSinks;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension
{
    /// <summary>
    ///     Расширения Serilog
    /// </summary>
    public static class LoggerSinkConfigurationExtensions
    {
        /// <summary>
        ///     Метод для интеграции с iiko
        /// </summary>
        public static LoggerConfiguration IikoSink(this LoggerSinkConfiguration loggerConfiguration,
            IFormatProvider formatProvider = null)
        {
            // Each call builds a new sink, and the returned configuration allows further chaining.
            return loggerConfiguration.Sink(new IikoSink(formatProvider));
        }
    }
}
