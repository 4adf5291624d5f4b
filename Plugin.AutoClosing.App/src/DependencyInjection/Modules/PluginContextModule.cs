namespace Plugin.AutoClosing.App.DependencyInjection.Modules
{
    using System;
    using LazyCache;
    using Ninject.Modules;
    using Plugin.Extension;
    using Resto.Front.Api;
    using Resto.Front.Api.Data.Security;

    using Helpers.Config;
    using Models.Config;
    using HostContext = Resto.Front.Api.PluginContext;

    /// <summary>
    /// Привязки сервисов, которые читает PluginContext
    /// </summary>
    public class PluginContextModule : NinjectModule
    {
        /// <summary>
        /// Один кэш на всё время работы плагина
        /// </summary>
        private readonly IAppCache appCache = new CachingService();

        public override void Load()
        {
            // The host's services are read at each Get, so they are the ones the host holds now.
            Bind<ILog>().ToMethod(context => HostContext.Log);
            Bind<IOperationService>().ToMethod(context => HostContext.Operations);
            Bind<INotificationService>().ToMethod(context => HostContext.Notifications);
            Bind<IPluginIntegrationService>().ToMethod(context => HostContext.Integration);
            Bind<ILicensingService>().ToMethod(context => HostContext.Licensing);
            Bind<ICredentials>().ToMethod(context => HostContext.Operations.AuthenticateByPin(Consts.IikoUserPin));
            Bind<IAppCache>().ToMethod(context => appCache);
            Bind<IServiceProvider>().ToMethod(context => context.Kernel);
            // Each read loads config.xml again, so an edited file counts from the next pass.
            Bind<IPluginConfig>().ToMethod(context => new PluginConfigLoader().Load());
        }
    }
}
