/*
 * Binds the generic config loader to PluginConfig. The settings file is config.xml in the front's
 * configs directory. If it is missing, default_config.xml next to the plugin assembly is used, and
 * if that is missing too, the object built below is used. As BaseConfigLoader.Load works, an
 * existing config.xml is returned as read, while either fallback is first written to config.xml so
 * that later loads find it.
 */
namespace Plugin.AutoClosing.App.Helpers.Config
{
    using System;
    using Models.Config;

    /// <inheritdoc cref="BaseConfigLoader{Plugin.AutoClosing.App.Models.Config.PluginConfig}" />
    /// <summary>
    /// Загрузчик конфигурации плагина.
    /// </summary>
    internal sealed class PluginConfigLoader : BaseConfigLoader<PluginConfig>
    {
        #region Abstract Implementation

        /// <inheritdoc />
        protected override string BaseConfigFileName => "default_config.xml";

        /// <inheritdoc />
        protected override string ConfigFileName => "config.xml";

        /// <inheritdoc />
        protected override PluginConfig GetDefaultConfig()
        {
            // Every rule starts inactive with each status flag off, so with this object the
            // session handler marks no order. Both time rules default to 24 hours, which their
            // TimeString property writes as 1.00:00:00 through TimeSpan.ToString.
            return new PluginConfig
            {
                DeliverySessionCloseRule = new DeliverySessionCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingOnWayStatus = false,
                    IsClosingDeliveredStatus = false
                },
                DeliveryTimeCloseRule = new DeliveryTimeCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingOnWayStatus = false,
                    IsClosingDeliveredStatus = false,
                    Time = TimeSpan.FromHours(24)
                },
                DeliveryStatusCloseRule = new DeliveryStatusCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingOnWayStatus = false,
                    IsClosingDeliveredStatus = false
                },
                SelfDeliverySessionCloseRule = new SelfDeliverySessionCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingCookingStatus = false,
                    IsClosingCookedStatus = false
                },
                SelfDeliveryTimeCloseRule = new SelfDeliveryTimeCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingCookingStatus = false,
                    IsClosingCookedStatus = false,
                    Time = TimeSpan.FromHours(24)
                },
                SelfDeliveryStatusCloseRule = new SelfDeliveryStatusCloseRuleConfig()
                {
                    IsActive = false,
                    IsClosingCookingStatus = false,
                    IsClosingCookedStatus = false
                }
            };
        }

        #endregion
    }
}
