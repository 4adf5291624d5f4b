namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Класс конфигурации плагина
    /// </summary>
    public class PluginConfig : IPluginConfig
    {
        #region Public Properties

        /// <summary>
        /// Правило закрытия для доставки при открытии смены. Основанное на проверки статусов
        /// </summary>
        public DeliverySessionCloseRuleConfig DeliverySessionCloseRule { get; set; }

        /// <summary>
        /// Правило закрытия для доставки по истечению времени. Основаное на проверки статусов
        /// </summary>
        public DeliveryTimeCloseRuleConfig DeliveryTimeCloseRule { get; set; }

        /// <summary>
        /// Правило закрытия для доставки по статусу доставки
        /// </summary>
        public DeliveryStatusCloseRuleConfig DeliveryStatusCloseRule { get; set; }
        
        /// <summary>
        /// Правило закрытия для самовывоза при открытии смены. Основанное на проверки статусов
        /// </summary>
        public SelfDeliverySessionCloseRuleConfig SelfDeliverySessionCloseRule { get; set; }

        /// <summary>
        /// Правило закрытия для самовывоза по истечению времени. Основаное на проверки статусов
        /// </summary>
        public SelfDeliveryTimeCloseRuleConfig SelfDeliveryTimeCloseRule { get; set; }

        /// <summary>
        /// Правило закрытия для самовывоза по статусу доставки
        /// </summary>
        public SelfDeliveryStatusCloseRuleConfig SelfDeliveryStatusCloseRule { get; set; }
        #endregion
    }
}
