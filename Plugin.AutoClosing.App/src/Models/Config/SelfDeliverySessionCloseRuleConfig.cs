namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Класс конфигурации для правила закрытия при открытии смены.
    /// </summary>
    public class SelfDeliverySessionCloseRuleConfig : BaseRuleConfig
    {
        #region Public Properties

        /// <summary>
        /// Значение определяющее будет ли действовать правило, если в заказе все блюда в статусе Готовится
        /// </summary>
        public bool IsClosingCookingStatus { get; set; }

        /// <summary>
        /// Значение определяющее будет ли действовать правило, если в заказе все блюда в статусе Приготовлено
        /// </summary>
        public bool IsClosingCookedStatus { get; set; }
        #endregion
    }
}
