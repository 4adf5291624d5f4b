namespace Plugin.Extension
{
    /// <summary>
    ///     Общая информация о проекте
    /// </summary>
    public static class Consts
    {
        /// <summary>
        ///     Идентификатор плагина
        /// </summary>
        public const int PluginLicenseModuleId = 0;

        /// <summary>
        ///     Пин пользователя для iiko
        /// </summary>
        public const string IikoUserPin = "<IIKO_USER_PIN>";
        
        /// <summary>
        ///     Sentry DSN
        /// </summary>
        public const string SentryDsn = "https://<SENTRY_KEY>@sentry.vendor.example/36";
        
        /// <summary>
        ///     URL ELK
        /// </summary>
        public const string ElkUrl = "https://elk.vendor.example";
        
        /// <summary>
        ///     Версия релиза
        /// </summary>
        public const string ReleaseVersion = "0.4.12";
        
        /// <summary>
        ///     Тип релиза
        /// </summary>
        // ReSharper disable once UnusedMember.Global
        public const string ReleaseType = "dev";
        
        /// <summary>
        ///     Имя проекта
        /// </summary>
        public const string ProjectName = "iiko-auto-delivery-closing";

        /// <summary>
        ///     Имя источника
        /// </summary>
        public const string SourceName = "plugin";
        
        /// <summary>
        /// These are const values, so they are copied into every assembly that uses them at compile
        /// time. After changing one, rebuild those assemblies too, or they keep the old value.
        /// </summary>
        public const string PluginName = "AutoDeliveryClosingPlugin";
        
    }
}
