/*
 * Sends Serilog log events to the iiko plugin log. Each message is rendered with the format
 * provider passed in, then written through PluginContext.Log at a level picked from the Serilog
 * level.
 */
using System;
using Resto.Front.Api;
using Serilog.Core;
using Serilog.Events;

namespace Plugin.Extension.LogEventSinks
{
    /// <summary>
    ///     Сборщик логов для плагинов iiko
    /// </summary>
    public class IikoSink : ILogEventSink
    {
        /// <summary>
        /// Used by RenderMessage. It is null when the sink is added through the IikoSink extension
        /// without an argument.
        /// </summary>
        private readonly IFormatProvider _formatProvider;

        /// <summary>
        ///     Конструктор сборщика
        /// </summary>
        public IikoSink(IFormatProvider formatProvider)
        {
            _formatProvider = formatProvider;
        }

        /// <summary>
        ///     Метод обработки сообщений
        /// </summary>
        public void Emit(LogEvent logEvent)
        {
            // Verbose, Debug and Information go to Info, and Warning goes to Warn. Error and Fatal
            // go to Error, with the exception passed along only when the event carries one.
            var message = logEvent.RenderMessage(_formatProvider);

            // обработать ошибку
            if (logEvent.Level >= LogEventLevel.Error && logEvent.Exception != null)
                PluginContext.Log.Error(message, logEvent.Exception);
            else if (logEvent.Level >= LogEventLevel.Error)
                PluginContext.Log.Error(message);
            else if (logEvent.Level <= LogEventLevel.Information)
                PluginContext.Log.Info(message);
            else
                PluginContext.Log.Warn(message);
        }
    }
}
