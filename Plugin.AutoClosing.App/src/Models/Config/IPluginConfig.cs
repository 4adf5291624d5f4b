/*
 * Declares six closing-rule settings: session, time and status rules for courier delivery and for
 * self-delivery. PluginConfig implements the interface, and handlers read it through
 * PluginContext.PluginConfig.
 */
namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Интерфейс для конфигурации
    /// </summary>
    public interface IPluginConfig
    {
        DeliverySessionCloseRuleConfig DeliverySessionCloseRule { get; set; }

        DeliveryTimeCloseRuleConfig DeliveryTimeCloseRule { get; set; }

        DeliveryStatusCloseRuleConfig DeliveryStatusCloseRule { get; set; }

        SelfDeliverySessionCloseRuleConfig SelfDeliverySessionCloseRule { get; set; }

        SelfDeliveryTimeCloseRuleConfig SelfDeliveryTimeCloseRule { get; set; }

        SelfDeliveryStatusCloseRuleConfig SelfDeliveryStatusCloseRule { get; set; }
    }
}
