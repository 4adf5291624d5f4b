namespace Plugin.AutoClosing.App.Models.Config
{
    /// <summary>
    /// Класс конфигурации для правила закрытия для доставки при режиме закрытия "По статусу".
    /// </summary>
    public class DeliveryStatusCloseRuleConfig : DeliverySessionCloseRuleConfig
    {
        #region Constructors

        #region Public Constructors

        #endregion

        #endregion
    }
}
