namespace Plugin.AutoClosing
{
    using System;
    using System.Collections.Generic;

    using App.Handlers;
    using App.Workers;
    using Serilog;

    /// <summary>
    /// Основной класс плагина
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Метод вызывается при запуске Frontend
        /// </summary>
        /// <param name="subscriptions">Список ссылок на активные подписки плагина </param>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            // Logs the resolved directories and the loaded configuration once at startup. The @
            // operator makes Serilog write out the config object's properties rather than its type
            // name.
            Log.Information("Storage directory: {DataStorageDirectoryPath}\n" +
                            "Configs directory: {ConfigsDirectoryPath}\n" +
                            "Plugin config: {@PluginConfig}\n",
                            PluginContext.Integration.GetDataStorageDirectoryPath(),
                            PluginContext.Integration.GetConfigsDirectoryPath(),
                            PluginContext.PluginConfig);

            // Подписливаемся на события
            subscriptions.Push(new CafeSessionChangeHandler());
            // Every handler goes onto the host's subscription stack. Stop is empty, so disposing
            // them is left to whoever owns that stack.
            subscriptions.Push(new OrderChangeHandler());
            subscriptions.Push(new TimeChangeHandler());

            // Запускаем воркеры.
            Workers.Initialize(subscriptions);
        }

        /// <summary>
        /// Метод вызывается при остановке Frontend
        /// </summary>
        public static void Stop() { }
    }
}
