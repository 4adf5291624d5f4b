/*
 * Host-created entry point of the plug-in: the constructor replaces the global Serilog logger,
 * initializes the plug-in context, then lets Main.Run push its subscriptions onto the stack;
 * Dispose stops Main first, then disposes the subscriptions, last pushed first.
 */
namespace Plugin.AutoClosing
{
    using System;
    using System.Collections.Generic;

    using Extension;
    using Resto.Front.Api;
    using Serilog;

    /// <summary>
    /// Класс плагина, который создаёт программа
    /// </summary>
    public sealed class AutoDeliveryClosingPlugin : IFrontPlugin
    {
        /// <summary>
        /// Активные подписки плагина
        /// </summary>
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        public AutoDeliveryClosingPlugin()
        {
            Log.Logger = new LoggerConfiguration().WriteTo.IikoSink().CreateLogger();
            PluginContext.Initialize();
            Main.Run(subscriptions);
        }

        public void Dispose()
        {
            Main.Stop();
            while (subscriptions.Count > 0)
                subscriptions.Pop().Dispose();
        }
    }
}
