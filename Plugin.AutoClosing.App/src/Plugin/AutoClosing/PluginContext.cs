namespace Plugin.AutoClosing
{
    using System;
    using Ninject;
    using Ninject.Modules;
    using Resto.Front.Api;
    using Resto.Front.Api.Data.Security;
    using LazyCache;

    using App.DependencyInjection.Modules;
    using App.Models.Config;

    /// <summary>
    /// Контекст плагина
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Ядро внедрения зависимостей
        /// </summary>
        public static IKernel Kernel => Controller.Kernel;

        /// <summary>
        /// Логгер из IIKO
        /// </summary>
        public static ILog IikoLogger => Kernel.Get<ILog>();

        /// <summary>
        /// Глобальный кэш плагина
        /// </summary>
        public static IAppCache AppCache => Kernel.Get<IAppCache>();

        /// <summary>
        /// Доступ к учетным данным
        /// </summary>
        public static ICredentials Credentials => Kernel.Get<ICredentials>();

        /// <summary>
        /// Глобальная служба, позволяющая разрешать зависимости
        /// </summary>
        public static IServiceProvider Services => Kernel.Get<IServiceProvider>();

        /// <summary>
        /// Информация о введённой лицензии. Содержит статус лицензии, состав лицензии (по опциям/по модулям) и.т.д.
        /// </summary>
        public static ILicensingService Licensing => Kernel.Get<ILicensingService>();

        /// <summary>
        /// Сервис для доступа к большинству информации по заказам в ресторане
        /// </summary>
        public static IOperationService Operations => Kernel.Get<IOperationService>();

        /// <summary>
        /// Служба для добавления уведомлений, действий, подтверждений.
        /// </summary>
        public static INotificationService Notifications => Kernel.Get<INotificationService>();

        /// <summary>
        /// Служба для интеграции с IIKOFront
        /// </summary>
        public static IPluginIntegrationService Integration => Kernel.Get<IPluginIntegrationService>();

        /// <summary>
        /// Конфигурация плагина
        /// </summary>
        public static IPluginConfig PluginConfig => Kernel.Get<IPluginConfig>();

        /// <summary>
        /// Ное правило управления зависимостями.
        /// </summary>
        private static readonly NinjectController Controller = new NinjectController(new PluginContextModule());

        /// <summary>
        /// Удаление текущего правила зависимостей
        /// </summary>
        public static void ResetModule() => Controller.ResetModule();

        /// <summary>
        /// Применение нового правила зависимостей
        /// </summary>
        public static void SetModule(NinjectModule module) => Controller.SetModule(module);

        /// <summary>
        /// Инициализация плагина
        /// </summary>
        public static void Initialize() { }
    }
}
