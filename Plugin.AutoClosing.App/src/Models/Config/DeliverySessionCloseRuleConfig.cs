namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Класс конфигурации для правила закрытия при открытии смены для доставки.
    /// </summary>
    public class DeliverySessionCloseRuleConfig : BaseRuleConfig
    {
        #region Public Properties

        /// <summary>
        /// Значение определяющее будет ли действовать правило, если заказ находится в статусе В пути
        /// </summary>
        public bool IsClosingOnWayStatus { get; set; }

        /// <summary>
        /// Значение определяющее будет ли действовать правило, если заказ находится в статусе Доставлен
        /// </summary>
        public bool IsClosingDeliveredStatus { get; set; }

        #endregion
    }
}
